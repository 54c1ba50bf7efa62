/*
 * Delegate signatures for thread entry points, with or without an argument.
 */
namespace LegacySystem
{
    public delegate void ParameterizedThreadStart(object target);
    public delegate void ThreadStart();
}
