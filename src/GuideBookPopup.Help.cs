using System;
using UnityEngine;

namespace MELNERIO
{
	public partial class GuideBookPopup
	{
		/// <summary>
		/// A help button of a page, named after its HelpPopup.HelpType without the leading k, opens
		/// that help on top of the book (its layout binds the button to this method).
		/// </summary>
		private void OpenHelp(GameObject button)
		{
			HelpPopup help = PopupBase.GetPopup<HelpPopup>(PopupUINo.kHelpPopup);
			help.SetHelpTexture((HelpPopup.HelpType)Enum.Parse(typeof(HelpPopup.HelpType), "k" + button.name));
			help.OpenSeparatePopup();
		}
	}
}
