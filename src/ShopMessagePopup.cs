using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The shop's question before a purchase (Prefab/ShopMessagePopup, made by
	/// UIManager.OpenShopMessagePopup): the item's name, picture and price, Yes and No. Yes closes
	/// it and sends onClickYes (with paramYes when given) to the target by name; No only closes it.
	/// </summary>
	public class ShopMessagePopup : MonoBehaviour
	{
		private enum Parts
		{
			Name = 1,
			Image,
			Message,
			PriceIcon,
			Price,
			YesButton,
			NoButton,
		}

		private GameObject _target;
		private string _onClickYes;
		private object _paramYes;

		/// <summary>
		/// msg, yesText and noText: null keeps the prefab's own.
		/// </summary>
		public static GameObject YesNo(string itemName, int shopID, string msg, string yesText, string noText, GameObject target, string onClickYes, object paramYes = null)
		{
			GameObject go = MonoSingleton<UIManager>.Instance.OpenShopMessagePopup();
			ShopMessagePopup popup = go.GetComponent<ShopMessagePopup>();
			popup._target = target;
			popup._onClickYes = onClickYes;
			popup._paramYes = paramYes;

			ShopData.ShopItemData item = Singleton<ShopData>.Instance.GetShopItem(shopID);
			Dictionary<int, GameObject> parts = UI.GetUIChildList<GameObject>(go);
			parts[(int)Parts.Name].GetComponent<UILabel>().text = itemName;
			parts[(int)Parts.Image].GetComponent<UITexture>().mainTexture = Util.GetSpendItemTexture(item.ImageName);
			parts[(int)Parts.PriceIcon].GetComponent<UISprite>().spriteName = item.SaleType.ToString().ToLower();
			parts[(int)Parts.Price].GetComponent<UILabel>().text = Util.GetPriceStringFromValue(item.Price);
			SetText(parts[(int)Parts.Message], msg);
			SetText(parts[(int)Parts.YesButton], yesText);
			SetText(parts[(int)Parts.NoButton], noText);
			EventDelegate.Set(parts[(int)Parts.YesButton].GetComponent<UIButton>().onClick, popup.OnClickYes);
			EventDelegate.Set(parts[(int)Parts.NoButton].GetComponent<UIButton>().onClick, popup.Close);
			return go;
		}

		private static void SetText(GameObject part, string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				part.GetComponentInChildren<UILabel>().text = text;
			}
		}

		private void OnClickYes()
		{
			Close();
			if (_target != null && !string.IsNullOrEmpty(_onClickYes))
			{
				_target.SendMessage(_onClickYes, _paramYes);
			}
		}

		private void Close()
		{
			MonoSingleton<PopupManager>.Instance.ClosePopup(gameObject);
		}
	}
}
