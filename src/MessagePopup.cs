using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Message box with an OK button or Yes and No buttons. A button closes the box and then, when
	/// it was given a target and a method name, sends that method to the target with the given
	/// parameter (SendMessage), so the screen that asked gets its answer by name. Boxes go on the
	/// PopupManager's stack, except the reconnect boxes, which wait for an answer.
	/// </summary>
	public class MessagePopup : MonoBehaviour
	{
		private const string PREFAB = "Prefab/MessagePopup";
		private const string RECONNECT_PREFAB = "Prefab/ReConnectPopup";

		private enum Parts
		{
			kMessage = 1,
			kOK = 2,
			kYes = 3,
			kNo = 4,
			kIcon = 5,
			kIconTexture = 6,
			kAmount = 7,
			kItems = 8,
			kCount = 9,
			kMinus = 10,
			kPlus = 11,
		}

		/// <summary>
		/// The box opened last.
		/// </summary>
		public static GameObject _current;

		/// <summary>
		/// How many the player picked in the last SaleMaterial box.
		/// </summary>
		public static int ActualSaleItemCount;

		private Dictionary<int, GameObject> _parts;
		private bool _isStacked;
		private GameObject _targetYes;
		private string _onClickYes;
		private object _paramYes;
		private GameObject _targetNo;
		private string _onClickNo;
		private object _paramNo;
		private int _maxCount;

		public static GameObject OK(string msg, string okText = null, GameObject target = null, string onClickOK = null, object paramOK = null)
		{
			MessagePopup popup = Open(PREFAB, true, msg, target, onClickOK, paramOK, null, null, null);
			popup.SetButton(Parts.kOK, okText);
			return popup.gameObject;
		}

		public static GameObject YesNo(string msg, string yesText, string noText, GameObject target, string onClickYes, object paramYes = null,
			GameObject targetNo = null, string onClickNo = null, object paramNo = null)
		{
			MessagePopup popup = Open(PREFAB, true, msg, target, onClickYes, paramYes, targetNo, onClickNo, paramNo);
			popup.SetButton(Parts.kYes, yesText);
			popup.SetButton(Parts.kNo, noText);
			return popup.gameObject;
		}

		/// <summary>
		/// Yes and No with an icon (a sprite name, or a texture path when isTexture) and an amount,
		/// as for a price.
		/// </summary>
		public static GameObject IconAndAmountYesNoPopup(string msg, string iconName, bool isTexture, long amount, string yesText, string noText,
			GameObject target, string onClickYes, object paramYes = null, GameObject targetNo = null, string onClickNo = null, object paramNo = null)
		{
			GameObject go = YesNo(msg, yesText, noText, target, onClickYes, paramYes, targetNo, onClickNo, paramNo);
			go.GetComponent<MessagePopup>().SetIconAndAmount(iconName, isTexture, amount);
			return go;
		}

		public static GameObject IconAndAmountYesNoSpritePopup(string msg, string spriteName, long amount, string yesText, string noText,
			GameObject target, string onClickYes, object paramYes = null, GameObject targetNo = null, string onClickNo = null, object paramNo = null)
		{
			return IconAndAmountYesNoPopup(msg, spriteName, false, amount, yesText, noText, target, onClickYes, paramYes, targetNo, onClickNo, paramNo);
		}

		/// <summary>
		/// The same, for the callers that name the No answer DefaultNegativeCB.
		/// </summary>
		public static GameObject IconAndAmountYesNoSpritePopup(string msg, string spriteName, long amount, string yesText, string noText,
			GameObject target, string onClickYes, object paramYes, GameObject targetNo, string DefaultNegativeCB)
		{
			return IconAndAmountYesNoPopup(msg, spriteName, false, amount, yesText, noText, target, onClickYes, paramYes, targetNo, DefaultNegativeCB);
		}

		/// <summary>
		/// The box for a lost connection, with one button (its text comes with the prefab).
		/// </summary>
		public static GameObject ReConnectPopupOK(string msg, GameObject target, string onClickOK)
		{
			MessagePopup popup = Open(RECONNECT_PREFAB, false, msg, target, onClickOK, null, null, null, null);
			popup.SetButton(Parts.kOK, null);
			return popup.gameObject;
		}

		/// <summary>
		/// The box for a lost connection, asking to try again (Yes) or to go back to the start
		/// (No); an empty msg keeps the prefab's message.
		/// </summary>
		public static GameObject ReConnectPopupYesNo(GameObject target, string onClickYes, string onClickNo, string msg)
		{
			MessagePopup popup = Open(RECONNECT_PREFAB, false, msg, target, onClickYes, null, target, onClickNo, null);
			popup.SetButton(Parts.kYes, null);
			popup.SetButton(Parts.kNo, null);
			return popup.gameObject;
		}

		/// <summary>
		/// OK with the item (its icon and name) that the message is about.
		/// </summary>
		public static GameObject OKMaterial(Item.ETYPE type, int itemID, GameObject target, string onClickOK, object paramOK, string msg)
		{
			MessagePopup popup = Open(PREFAB, true, msg, target, onClickOK, paramOK, null, null, null);
			popup.SetButton(Parts.kOK, null);
			popup.SetItem(type, itemID);
			return popup.gameObject;
		}

		/// <summary>
		/// Yes and No with the item (its icon and name) that the question is about.
		/// </summary>
		public static GameObject YesNoMaterial(Item.ETYPE type, int itemID, GameObject target, string onClickYes, object paramYes,
			GameObject targetNo, string onClickNo, object paramNo, string msg)
		{
			GameObject go = YesNo(msg, null, null, target, onClickYes, paramYes, targetNo, onClickNo, paramNo);
			go.GetComponent<MessagePopup>().SetItem(type, itemID);
			return go;
		}

		/// <summary>
		/// Asks how many of the item to sell, from one up to maxCount (with minus and plus buttons);
		/// the pick is in ActualSaleItemCount when Yes sends its method.
		/// </summary>
		public static GameObject SaleMaterial(Item.ETYPE type, int itemID, GameObject target, string onClickYes, object paramYes,
			GameObject targetNo, string onClickNo, object paramNo, int maxCount)
		{
			GameObject go = YesNoMaterial(type, itemID, target, onClickYes, paramYes, targetNo, onClickNo, paramNo, null);
			MessagePopup popup = go.GetComponent<MessagePopup>();
			popup._maxCount = maxCount;
			ActualSaleItemCount = Mathf.Min(1, maxCount);
			popup._parts[(int)Parts.kCount].SetActive(true);
			popup._parts[(int)Parts.kMinus].SetActive(true);
			popup._parts[(int)Parts.kPlus].SetActive(true);
			EventDelegate.Set(popup._parts[(int)Parts.kMinus].GetComponent<UIButton>().onClick, () => popup.ChangeCount(-1));
			EventDelegate.Set(popup._parts[(int)Parts.kPlus].GetComponent<UIButton>().onClick, () => popup.ChangeCount(1));
			popup.ChangeCount(0);
			return go;
		}

		/// <summary>
		/// Yes and No over the items to sell, each given as "type_id_count".
		/// </summary>
		public static GameObject ItemAllSellMsg(List<string> sellList, string msg, string yesText, string noText, GameObject target, string onClickYes,
			object paramYes, GameObject targetNo, string onClickNo, object paramNo = null)
		{
			GameObject go = YesNo(msg, yesText, noText, target, onClickYes, paramYes, targetNo, onClickNo, paramNo);
			List<string> lines = new List<string>();
			foreach (string sellItem in sellList)
			{
				string[] itemInfo = sellItem.Split('_');
				lines.Add(Util.StringFormat(GetItemName((Item.ETYPE)int.Parse(itemInfo[0]), int.Parse(itemInfo[1])), " x", itemInfo[2]));
			}
			go.GetComponent<MessagePopup>().SetItemText(string.Join("\n", lines.ToArray()));
			return go;
		}

		public void ClosePopup()
		{
			if (_current == gameObject)
			{
				_current = null;
			}
			if (_isStacked)
			{
				MonoSingleton<PopupManager>.Instance.ClosePopup(gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		private static MessagePopup Open(string prefab, bool isStacked, string msg, GameObject targetYes, string onClickYes, object paramYes,
			GameObject targetNo, string onClickNo, object paramNo)
		{
			GameObject go = Util.CreatePrefabOnUI(prefab, true);
			MessagePopup popup = go.GetComponent<MessagePopup>();
			popup._parts = UI.GetUIChildList<GameObject>(go);
			popup._isStacked = isStacked;
			popup._targetYes = targetYes;
			popup._onClickYes = onClickYes;
			popup._paramYes = paramYes;
			popup._targetNo = targetNo;
			popup._onClickNo = onClickNo;
			popup._paramNo = paramNo;
			foreach (Parts part in new Parts[] { Parts.kOK, Parts.kYes, Parts.kNo, Parts.kIcon, Parts.kIconTexture, Parts.kAmount,
				Parts.kItems, Parts.kCount, Parts.kMinus, Parts.kPlus })
			{
				popup._parts[(int)part].SetActive(false);
			}
			if (!string.IsNullOrEmpty(msg))
			{
				popup._parts[(int)Parts.kMessage].GetComponent<UILabel>().text = msg;
			}
			EventDelegate.Set(popup._parts[(int)Parts.kOK].GetComponent<UIButton>().onClick, popup.OnClickYes);
			EventDelegate.Set(popup._parts[(int)Parts.kYes].GetComponent<UIButton>().onClick, popup.OnClickYes);
			EventDelegate.Set(popup._parts[(int)Parts.kNo].GetComponent<UIButton>().onClick, popup.OnClickNo);
			if (isStacked)
			{
				MonoSingleton<PopupManager>.Instance.OpenPopup(go);
			}
			_current = go;
			return popup;
		}

		/// <summary>
		/// Shows a button, with text when given (else the prefab's).
		/// </summary>
		private void SetButton(Parts part, string text)
		{
			GameObject button = _parts[(int)part];
			button.SetActive(true);
			if (!string.IsNullOrEmpty(text))
			{
				button.GetComponentInChildren<UILabel>().text = text;
			}
		}

		private void SetIconAndAmount(string iconName, bool isTexture, long amount)
		{
			if (isTexture)
			{
				_parts[(int)Parts.kIconTexture].SetActive(true);
				_parts[(int)Parts.kIconTexture].GetComponent<UITexture>().mainTexture = ResourceLoader.LoadResource(iconName) as Texture;
			}
			else
			{
				_parts[(int)Parts.kIcon].SetActive(true);
				_parts[(int)Parts.kIcon].GetComponent<UISprite>().spriteName = iconName;
			}
			_parts[(int)Parts.kAmount].SetActive(true);
			_parts[(int)Parts.kAmount].GetComponent<UILabel>().text = Util.GetNumberStr(amount);
		}

		private void SetItem(Item.ETYPE type, int itemID)
		{
			_parts[(int)Parts.kIcon].SetActive(true);
			_parts[(int)Parts.kIcon].GetComponent<UISprite>().spriteName = Util.StringFormat(Item.ItemImagePrefixes[(int)type], itemID.ToString());
			SetItemText(GetItemName(type, itemID));
		}

		private void SetItemText(string text)
		{
			_parts[(int)Parts.kItems].SetActive(true);
			_parts[(int)Parts.kItems].GetComponent<UILabel>().text = text;
		}

		private static string GetItemName(Item.ETYPE type, int itemID)
		{
			BaseData.BaseItem item = Singleton<BaseData>.Instance.GetItem(type, itemID);
			return item != null ? item.GetName : string.Empty;
		}

		/// <summary>
		/// Moves the sale count by step, kept from one (none when there is none) to the most.
		/// </summary>
		private void ChangeCount(int step)
		{
			ActualSaleItemCount = Mathf.Clamp(ActualSaleItemCount + step, Mathf.Min(1, _maxCount), _maxCount);
			_parts[(int)Parts.kCount].GetComponent<UILabel>().text = ActualSaleItemCount.ToString();
		}

		private void OnClickYes()
		{
			Answer(_targetYes, _onClickYes, _paramYes);
		}

		private void OnClickNo()
		{
			Answer(_targetNo, _onClickNo, _paramNo);
		}

		private void Answer(GameObject target, string method, object param)
		{
			ClosePopup();
			if (target != null && !string.IsNullOrEmpty(method))
			{
				target.SendMessage(method, param);
			}
		}
	}
}
