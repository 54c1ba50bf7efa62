/// <summary>
/// Declares twenty-one int constants, each a distinct power of two from 1 to 1048576, so any set of
/// them can be OR-ed into one mask and tested with AND; the class keeps no state.
/// </summary>
public class DGWTargetGetter
{
    public const int MYSELF = 1;
    public const int ALIVE = 2;
    public const int DEAD = 4;
    public const int ALLY = 8;
    public const int ENEMY = 16;
    public const int FRONT = 32;
    public const int REAR = 64;
    public const int MEZER = 128;
    public const int DEALER = 256;
    public const int TANKER = 512;
    public const int HEALER = 1024;
    public const int FIRE = 2048;
    public const int WATER = 4096;
    public const int LIGHT = 8192;
    public const int DARKNESS = 16384;
    public const int TREE = 32768;
    /// <summary>
    /// The doubling continues past 32768, so combined flags never collide; for example, ENEMY |
    /// FRONT is 16 + 32 = 48, and 48 &amp; FRONT is nonzero.
    /// </summary>
    public const int SAME_ROW = 65536;
    public const int MY_FRONT = 131072;
    public const int MY_REAR = 262144;
    public const int BIGGEST_DEFENSE = 524288;
    public const int BIGGEST_ATTACK = 1048576;

    public DGWTargetGetter()
    {
    }

}
