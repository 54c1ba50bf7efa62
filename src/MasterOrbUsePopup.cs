/*
 * Confirmation popup for using master orbs. OnInitialize caches the labels and the button and
 * hooks the button to UseButtonClick. SetData fills the labels from the user's info, a
 * constant-table limit and the given counts, and stores the action. A click runs the stored action
 * at most once and then closes the popup.
 */
namespace MELNERIO
{
	public class MasterOrbUsePopup : PopupBase {
		private enum Parts
		{
			UseLimitCountLabel = 1,
			MasterOrbCountLabel,
			UseAPLabel,
			UseMasterOrbLabel,
			UseMessageLabel,
			UseButton,
		}

		UILabel _useLimitCnt;
		UILabel _masterOrbCnt;
		UILabel _useAP;
		UILabel _useMasterOrb;
		UILabel _useMsg;
		UIButton _useBtn;

		EventDelegate.Callback _useAction;

		protected override void OnInitialize()
		{
			_useLimitCnt = GetPart<UILabel>(Parts.UseLimitCountLabel);
			_masterOrbCnt = GetPart<UILabel>(Parts.MasterOrbCountLabel);
			_useAP = GetPart<UILabel>(Parts.UseAPLabel);
			_useMasterOrb = GetPart<UILabel>(Parts.UseMasterOrbLabel);
			_useMsg = GetPart<UILabel>(Parts.UseMessageLabel);
			_useBtn = GetPart<UIButton>(Parts.UseButton);
			EventDelegate.Add(_useBtn.onClick, UseButtonClick);
		}
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
		}
		public void SetData(int useCount, int useAP, EventDelegate.Callback useAction)
		{
			// Shows the user's MasterOrbUseLimit value over the first value of the
			// "MasterOrbUseLimit" constant, as "current/limit".
			_useLimitCnt.text = Util.StringFormat(Util.GetNumberStr(SelfInfo.Instance.UserInfo.MasterOrbUseLimit), "/",
														Util.GetNumberStr(Singleton<BaseData>.Instance.GetConstantValueDefinition("MasterOrbUseLimit").Value[0]));
			_masterOrbCnt.text = Util.StringFormat("x ", Util.GetNumberStr(SelfInfo.Instance.UserInfo.MasterOrb));
			_useAP.text = Util.StringFormat("x ", Util.GetNumberStr(useAP));
			_useMasterOrb.text = Util.StringFormat("x ", Util.GetNumberStr(useCount));
			_useMsg.text = string.Format(_Lang.Str(2459), useCount);
			_useAction = useAction;
		}
		private void UseButtonClick()
		{
			// Clearing the action after it runs stops a repeat on a second click; if no action was
			// set, the button only closes the popup.
			if(_useAction != null)
			{
				_useAction();
				_useAction = null;
			}
			ClosePopup();
		}
	}
}
