using System;

namespace MELNERIO
{
	/// <summary>
	/// Bit tests on a flags enum T.
	/// </summary>
	public static class BaseBitMask<T> where T : struct, IConvertible
	{
		public static bool Equal(T mask, T value)
		{
			return mask.ToInt64(null) == value.ToInt64(null);
		}

		/// <summary>
		/// Whether every bit of flag is set in mask.
		/// </summary>
		public static bool Contains(T mask, T flag)
		{
			long bits = flag.ToInt64(null);
			return (mask.ToInt64(null) & bits) == bits;
		}
	}
}
