using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The cubic room's list of the player's cubics (ViewNo.kCubicUseView): a row a cubic
	/// (CubicUseListItem, keyed by the cubic's id) with how many the player holds, a button that
	/// summons with one and one that summons with all of them (as many as the hero inventory has
	/// room for). The heroes summoned show in the result popup (UIManager.OpenResultGetChar, or
	/// OpenResultGetChars for several).
	/// </summary>
	public class CubicUseView : ContentsViewBase
	{
		private enum PART
		{
			CUBIC_USE_LIST = 1,
		}

		private enum ROW_PART
		{
			SUMMON_ONE = 3,
			SUMMON_ALL = 4,
		}

		private CubicUseList _cubicUseList;

		protected override void OnInitialize()
		{
			_cubicUseList = GetPart<CubicUseList>(PART.CUBIC_USE_LIST);
			foreach (KeyValuePair<int, GameObject> row in UI.GetUIChildList<GameObject>(_cubicUseList.GridTrans.gameObject))
			{
				int cubicID = row.Key;
				Dictionary<int, GameObject> rowParts = UI.GetUIChildList<GameObject>(row.Value);
				EventDelegate.Add(rowParts[(int)ROW_PART.SUMMON_ONE].GetComponent<UIButton>().onClick, () => Summon(cubicID, false));
				EventDelegate.Add(rowParts[(int)ROW_PART.SUMMON_ALL].GetComponent<UIButton>().onClick, () => Summon(cubicID, true));
			}
		}

		public override void OpenView()
		{
			base.OpenView();
			UpdateCubicCounts();
		}

		private void UpdateCubicCounts()
		{
			for (int i = 0; i < _cubicUseList.GridTrans.childCount; i++)
			{
				_cubicUseList.GridTrans.GetChild(i).GetComponent<CubicUseListItem>().UpdateCubicCount();
			}
		}

		/// <summary>
		/// cubicuse {CubicID, Count}; refused here without a cubic of the kind or a free hero slot.
		/// </summary>
		private void Summon(int cubicID, bool all)
		{
			int owned;
			SelfInfo.Instance.CubicEnergy.TryGetValue(cubicID, out owned);
			int room = SelfInfo.Instance.UserInfo.HeroInventoryCount - SelfInfo.Instance.CharInven.Count;
			if (owned <= 0)
			{
				MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_CUBIC_ENERGY), "확인", null, "OnOKClicked");
				return;
			}
			if (room <= 0)
			{
				MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.CHAR_INVENTORY_FULL), "확인", null, "OnOKClicked");
				return;
			}
			HTTPRequest req = new HTTPRequest("cubicuse");
			req.EncodeInt("CubicID", cubicID);
			req.EncodeInt("Count", all ? Mathf.Min(owned, room) : 1);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCubicUseResponse, cubicID);
		}

		/// <summary>
		/// {CubicID, Cnt, Chars}: the heroes join the inventory and show in the result popup.
		/// </summary>
		private void OnCubicUseResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.UsingCubic(res);
			UpdateCubicCounts();
			Util.UpdateMainBar();
			List<ulong> csns = new List<ulong>();
			foreach (HTTPResponse hero in res.DecodeArr("Chars"))
			{
				csns.Add(hero.DecodeUInt64("CSN"));
			}
			if (csns.Count == 1)
			{
				MonoSingleton<UIManager>.Instance.OpenResultGetChar(csns[0], (int)param[0]);
			}
			else
			{
				MonoSingleton<UIManager>.Instance.OpenResultGetChars(csns, (int)param[0]);
			}
		}
	}
}
