/*
 * Handles clicks on one chat line. Awake fills defaults, then the creator sets ID, LocationType
 * and UserNick. Clicks are refused in the battle scene. Otherwise the link under the last NGUI hit
 * opens the item popup or character book for ID, or the user info for UserNick.
 */
using System.Collections.Generic;
using UnityEngine;
using static MELNERIO.BaseData;

namespace MELNERIO
{
	public class Chat : MonoBehaviour
	{
		private UILabel _chatLabel;

		public int ID { get; set; }
		public ChattingManager.SystemMsg.LOCATION_TYPE LocationType { get; set; }
		public string UserNick { get; set; }

		private void Awake()
		{
			ID = -1;
			LocationType = ChattingManager.SystemMsg.LOCATION_TYPE.NUM;
			UserNick = string.Empty;
			_chatLabel = transform.FindChild("label").GetComponent<UILabel>();
		}

		private void OnClick()
		{
			if (_chatLabel != null)
			{
				if (SceneChanger.curScene == SceneList.Battle)
				{
					MessagePopup.OK(_Lang.Str(1805), "확인", null, "OnOKClicked", null);
					return;
				}

				// Link names come from the label's url markup; a click outside a link returns an
				// empty string and does nothing.
				string linkUrl = _chatLabel.GetUrlAtPosition(UICamera.lastHit.point);
				if (!string.IsNullOrEmpty(linkUrl))
				{
					switch (linkUrl)
					{
					case "ItemLink":
						EquipPopup.NoUserInfoBtnOne(ID, EquipPopup.EPHASE.SHOW, base.gameObject, _Lang.Str(55), string.Empty, 0, "OnOKClick", null);
						break;
					case "HeroLink":
						List<int> heroIDs = new List<int>();
						var view = ContentsViewBase.GetView<CharacterBookInfo>(ViewNo.kCharacterBookInfo);
						view.OpenView();
						view.SetData(ID, Singleton<BaseData>.Instance.GetCharacter(ID), heroIDs, true);
						if (PopupBase.current != null)
						{
							PopupBase.current.ClosePopup();
						}
						break;
					case "NickLink":
						OnNickClick();
						break;
					}
				}
			}
		}

		#region 장비링크 팝업 확인
		public void OnOKClick()
		{
			var popup = PopupBase.GetPopup(PopupUINo.kEquipmentPopup);
			popup.ClosePopup();
		}
		#endregion

		/// <summary>
		/// 닉네임클릭하면 팝업에서 정보 확인
		/// </summary>
		public void OnNickClick()
		{
			// An empty nick or the player's own nick opens nothing.
			if (string.IsNullOrEmpty(UserNick) || SelfInfo.Instance.UserInfo.Nick == UserNick)
			{
				return;
			}

			UIManager.Instance.OpenChatUserInfo(UserNick);
		}
	}
}
