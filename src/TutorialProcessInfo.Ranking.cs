using System.Collections.Generic;

namespace MELNERIO
{
	public partial class TutorialProcessInfo
	{
		/// <summary>
		/// A screen's one-time guide.
		/// </summary>
		public enum SoftGuideFlag
		{
			Ranking,
			GarrisonBuildingInfo,
		}

		private HashSet<SoftGuideFlag> _shownSoftGuides = new HashSet<SoftGuideFlag>();

		public bool IsShowenSoftGuide(SoftGuideFlag flag)
		{
			return _shownSoftGuides.Contains(flag);
		}

		/// <summary>
		/// Shows the screen's guide; this build's data has no guide pages, so it is only marked shown.
		/// </summary>
		public void ShowSoftGuide(SoftGuideFlag flag)
		{
			_shownSoftGuides.Add(flag);
		}
	}
}
