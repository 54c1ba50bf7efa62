/*
 * Collects a name from a text input and passes it to a callback only when it is 2 to 8 characters
 * long and passes the base data's nickname banned-word filter. OpenGarrisonNameInputPopup stores
 * the callback and shows the popup. The OK button runs EnterName, which shows a message and keeps
 * the popup open when a name is rejected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// 캐릭터명(닉네임) 생성에 쓰이는 입력 팝업
	/// </summary>
	public class GarrisonNameInputPopup : PopupBase
	{
		private enum Parts
		{
			kTitle = 1
			, kDescription
			, kInput
			, kButtonOK
		}

		private Dictionary<int, GameObject> _popupParts;
		
		private Action<string> _enterNameAction;

		private UILabel _titleLabel;
		private UILabel _descriptionLabel;
		
		private UIInput _inputFiled;
		
		private UIFont _currentUseFont;

		protected override void OnInitialize()
		{
			_popupParts = UI.GetUIChildList<GameObject>(gameObject);
			
			_titleLabel = _popupParts[(int)Parts.kTitle].GetComponent<UILabel>();
			_descriptionLabel = _popupParts[(int)Parts.kDescription].GetComponent<UILabel>();
			
			_inputFiled = _popupParts[(int)Parts.kInput].GetComponent<UIInput>();
			
			EventDelegate.Add(_popupParts[(int)Parts.kButtonOK].GetComponent<UIButton>().onClick, EnterName);
			
			GameObject fonObj = Resources.Load("Font/NanumBarunGothicBold", typeof(GameObject)) as GameObject;
			
			_currentUseFont = fonObj.GetComponent<UIFont>();
		}

		public void OpenGarrisonNameInputPopup(Action<string> enterNameAction)
		{
			_enterNameAction = enterNameAction;

			OpenDefaultPopup();
		}

		private void EnterName()
		{
			// The text is taken as typed, so leading or trailing spaces count toward the length
			// limit.
			string name = _inputFiled.value;

			if(!isPossibleName(name))
			{
				MessagePopup.OK(_Lang.Str(4074), "확인");				
				
				return;
			}
				
			// The popup closes before the callback runs, so the callback can open another popup.
			ClosePopup();
			
			if( _enterNameAction != null )
				_enterNameAction(name);
		}

		// 이름 가능여부 체크
		private bool isPossibleName(string text)
		{
			// Length is counted in string characters: "ab" passes, while a 9-character name fails.
			if(text.Length < 2 || text.Length > 8)
			{
				return false;
			}
			
			if(Singleton<BaseData>.Instance.BannedWordFilter(text, BaseData.BannedWord.FilterType.NICK))
			{
				return false;
			}

			return true;
		}
	}
}//end of namespace MELNERIO
