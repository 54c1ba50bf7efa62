using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The buff visuals shown on one visual character.
	/// </summary>
	public class DGWVisualBuffManager
	{
		public List<BuffVisual> VisibleBuffs = new List<BuffVisual>();

		public void AddVisibleBuff(BuffVisual type)
		{
			VisibleBuffs.Add(type);
		}
	}
}
