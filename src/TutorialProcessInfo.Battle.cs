using System;

namespace MELNERIO
{
	/// <summary>The tutorials as the battle reads them.</summary>
	public partial class TutorialProcessInfo
	{
		/// <summary>The first tutorial (in order) the player has not cleared.</summary>
		public TutorialFlag curTutorialFlag
		{
			get
			{
				foreach (TutorialFlag flag in Enum.GetValues(typeof(TutorialFlag)))
				{
					if (!IsClearTutorial(flag))
					{
						return flag;
					}
				}
				return TutorialFlag.kMasterTutorialComplete;
			}
		}

		public void SetClearTutorial(TutorialFlag flag)
		{
			_clearedTutorials.Add(flag);
		}
	}
}
