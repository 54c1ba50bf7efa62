namespace OtherUserInfo
{
	/// <summary>
	/// What the game shows of another user: nickname, level and face hero.
	/// </summary>
	public class Base
	{
		public string Nick;
		public int Lv;
		public int FaceCharID;

		public Base()
		{
		}

		public Base(string nick, int lv, int faceCharID)
		{
			Nick = nick;
			Lv = lv;
			FaceCharID = faceCharID;
		}
	}
}
