/*
 * Shows one tutorial image chosen by HelpType.
 */
using UnityEngine;

namespace MELNERIO
{
	public class HelpPopup : PopupBase
	{
		public enum HelpType
		{
			kCraftEquipment = 1
			, kRevolution
			, kReinforce
			, kRebirth
			, kParty
			, kItemReinforce
			, kElemental
		}

		public enum Parts
		{
			kHelpImage = 1
		}

		private UITexture _helpImage;
		
		protected override void OnInitialize()
		{
			_helpImage = GetPart<UITexture>(Parts.kHelpImage);
		}

		public void SetHelpTexture(HelpType helpType)
		{
			// The number is zero-padded to two digits, so kReinforce (3) loads key "tutor03" and
			// kElemental (7) loads "tutor07".
			string number = string.Format("{0:D2}", (int)helpType);
			string tutorialKey = Util.StringFormat("tutor", number);

			_helpImage.mainTexture = Util.GetTutorialTexture(tutorialKey);
		}
	}
}//end of namespace MELNERIO
