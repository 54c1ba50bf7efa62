/*
 * Opens a shared equipment detail popup and fills it with one item's image, name, grade, enchant,
 * stats and action buttons. Callers use one of the Btn* methods or NoUserInfoBtnOne, and each of
 * them passes its buttons to CreatePopup. CreatePopup decides whether the item comes from the
 * player's own inventory or from a visited friend's. It then opens the popup prefab, copies the
 * receiver and button entries onto that prefab's EquipPopup component and writes every label.
 * Clicks come back through OnBtnClick, which forwards them to the receiver by SendMessage.
 * CreatePopup sets the static popupObj, equipISN and selEquipment, which UpdateInfo reads later,
 * so CreatePopup must run first.
 */
using UnityEngine;

namespace MELNERIO
{
	public class EquipPopup : MonoBehaviour
	{

		/// <summary>
		/// The phase picks which branch in CreatePopup fills the description and reinforce labels.
		/// OTHERS_SHOW also skips the friend lookup, so the ISN is resolved in the player's own
		/// inventory.
		/// </summary>
		public enum EPHASE
		{
			//장비제작
			BLACKSMITH,
			//강화제작
			REINFORCE,
			//장착창
			MANAGEMENT,
			//보기
			SHOW,
			OTHERS_SHOW,
		}

		/// <summary>
		/// One action button: the label text, the method name that SendMessage calls on
		/// ReceiveMessageObj, and the single argument passed with that call.
		/// </summary>
		public class ButtonInfo
		{
			public string text;
			public string funcName;
			public object parameter;
			public ButtonInfo(string _text, string _funcName, object _parameter)
			{
				text = _text;
				funcName = _funcName;
				parameter = _parameter;
			}
		}

		/// <summary>
		/// Number of click slots kept in ButtonInfoes. Below this count, the button row is resized
		/// and recentred.
		/// </summary>
		private const int MAX_BUTTON = 3;
		/// <summary>
		/// When fewer than MAX_BUTTON buttons are shown, this is the button grid's cell width, and
		/// half of it is the grid's shift for each button past the first.
		/// </summary>
		private const float LESS_THREE_BUTTON_GAP = 278f;
		/// <summary>
		/// Background width in pixels given to every button child when fewer than MAX_BUTTON
		/// buttons are shown.
		/// </summary>
		private const float LESS_THREE_BUTTON_SIZE = 260f;
		/// <summary>
		/// Object that receives button clicks; CreatePopup sets it on the prefab instance each time
		/// the popup opens.
		/// </summary>
		public GameObject ReceiveMessageObj;
		/// <summary>
		/// Indexed by the clicked button object's name. CreatePopup sets slots past the number of
		/// passed buttons to null, so entries from an earlier popup are not dispatched.
		/// </summary>
		public ButtonInfo[] ButtonInfoes = new ButtonInfo[MAX_BUTTON];
		/// <summary>
		/// Root of the popup prefab from the latest CreatePopup call; UpdateInfo finds its child
		/// transforms through it.
		/// </summary>
		public static GameObject popupObj;
		/// <summary>
		/// Holds the shown item's ISN only when the item belongs to the player. It is zero for a
		/// friend's item or when no ISN was given, and UpdateInfo hands it to the management popup.
		/// </summary>
		public static ulong equipISN;
		/// <summary>
		/// Overwritten only when ISN is non-zero. Otherwise it keeps the item from the previous
		/// popup, and UpdateInfo reads it.
		/// </summary>
		public static Item.Equipment selEquipment = null;

		//-------------------------------------------------------------------
		// 각종 UI 이벤트 처리 콜백
		//-------------------------------------------------------------------
		//Button Event 처리
		void OnBtnClick(GameObject obj)
		{
			// The button GameObject's name must be a decimal index such as "0". Convert.ToInt32
			// throws on a non-numeric name, and an index of MAX_BUTTON or more throws on the array
			// access.
			int idx = System.Convert.ToInt32(obj.name);
			if (ReceiveMessageObj != null && ButtonInfoes[idx] != null && !string.IsNullOrEmpty(ButtonInfoes[idx].funcName))
			{
				// With DontRequireReceiver, a receiver that lacks the method raises no error. Null
				// slots and empty method names are skipped by the check above.
				ReceiveMessageObj.SendMessage(ButtonInfoes[idx].funcName, ButtonInfoes[idx].parameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		//이 Popup을 띄우는 쪽에서 메모리 정리를 위해서 Prefab을 알고있길 바람

		//정보만 있는 Popup (유저 정보 확인 Popup)
		public static void NoUserInfoBtnOne(
			int equipID,
			EPHASE selPhase,
			GameObject receiveMessageObj,
			string btn00Text,
			string btn01Text = "",
			ulong ISN = 0,
			string btn00FuncName = "OnBtnClick",
			object btn00Param = null)
		{
			// Passes a single button and always the OTHERS_SHOW phase, whatever selPhase says. The
			// ISN is therefore looked up in the player's own inventory, and the description label
			// ends hidden.
			CreatePopup(equipID, EPHASE.OTHERS_SHOW, ISN, receiveMessageObj,
				new ButtonInfo(btn00Text, btn00FuncName, btn00Param));
		}

		public static void BtnOne(
			int equipID,
			EPHASE selPhase,
			GameObject receiveMessageObj,
			string btn00Text,
			string btn01Text = "",
			ulong ISN = 0,
			string btn00FuncName = "OnBtnClick",
			object btn00Param = null)
		{
			// Single-button form; CreatePopup centres the grid at x = 0, because (1 - 1) * 139 is
			// zero.
			CreatePopup(equipID, selPhase, ISN, receiveMessageObj,
				new ButtonInfo(btn00Text, btn00FuncName, btn00Param));
		}

		public static void BtnTwo(
			int equipID,
			EPHASE selPhase,
			GameObject receiveMessageObj,
			string btn00Text,
			string btn01Text,
			ulong ISN = 0,
			string btn00FuncName = "OnBtnClick",
			object btn00Param = null,
			string btn01FuncName = "OnBtnClick",
			object btn01Param = null)
		{
			// Two-button form; CreatePopup shifts the grid to x = (2 - 1) * 278 / 2 = 139 and sets
			// the cell width to 278.
			CreatePopup(equipID, selPhase, ISN, receiveMessageObj,
				new ButtonInfo(btn00Text, btn00FuncName, btn00Param),
				new ButtonInfo(btn01Text, btn01FuncName, btn01Param));
		}

		public static void BtnThree(
			int equipID,
			EPHASE selPhase,
			GameObject receiveMessageObj,
			string btn00Text,
			string btn01Text,
			string btn02Text,
			ulong ISN = 0,
			string btn00FuncName = "OnBtnClick",
			object btn00Param = null,
			string btn01FuncName = "OnBtnClick",
			object btn01Param = null,
			string btn02FuncName = "OnBtnClick",
			object btn02Param = null)
		{
			// Three buttons fill every stored slot, so CreatePopup leaves the grid's cell width,
			// position and button sizes as they already are.
			CreatePopup(equipID, selPhase, ISN, receiveMessageObj,
				new ButtonInfo(btn00Text, btn00FuncName, btn00Param),
				new ButtonInfo(btn01Text, btn01FuncName, btn01Param),
				new ButtonInfo(btn02Text, btn02FuncName, btn02Param));
		}

		public static void BtnFour(
			int equipID,
			EPHASE selPhase,
			GameObject receiveMessageObj,
			string btn00Text,
			string btn01Text,
			string btn02Text,
			string btn03Text,
			ulong ISN = 0,
			string btn00FuncName = "OnBtnClick",
			object btn00Param = null,
			string btn01FuncName = "OnBtnClick",
			object btn01Param = null,
			string btn02FuncName = "OnBtnClick",
			object btn02Param = null,
			string btn03FuncName = "OnBtnClick",
			object btn03Param = null)
		{
			// Four entries are passed; ButtonInfoes keeps only the first MAX_BUTTON (three) of
			// them for click dispatch.
			CreatePopup(equipID, selPhase, ISN, receiveMessageObj,
				new ButtonInfo(btn00Text, btn00FuncName, btn00Param),
				new ButtonInfo(btn01Text, btn01FuncName, btn01Param),
				new ButtonInfo(btn02Text, btn02FuncName, btn02Param),
				new ButtonInfo(btn03Text, btn03FuncName, btn03Param));
		}

		//최초 Popup 정보를 작성
		private static void CreatePopup(
			int equipID,
			EPHASE selPhase,
			ulong ISN,
			GameObject receiveMessageObj,
			params ButtonInfo[] buttonInfoes)
		{
			OtherUserInfo.DetailInfo friendInfo = null;

			// The other-user view always reads the player's own inventory. Otherwise, when a
			// FriendExpedition object is in the scene and VisitUsn is non-zero, that friend's
			// detail info supplies the inventories.
			if (selPhase == EPHASE.OTHERS_SHOW)
				friendInfo = null;

			//원정
			else if (FindObjectOfType(typeof(FriendExpedition)) as FriendExpedition != null)
				friendInfo = SelfInfo.Instance.FriendListInfo.VisitUsn == 0 ? null : SelfInfo.Instance.FriendListInfo.GetDetailInfo(SelfInfo.Instance.FriendListInfo.VisitUsn);
			// A zero ISN means there is no concrete item, only base data for equipID. equip then
			// stays null, and the reinforce and enchant data below fall back to their defaults.
			Item.Equipment equip = ISN == 0 ? null : (friendInfo == null ? SelfInfo.Instance.ItemInven.GetEquipment(ISN) : friendInfo.ItemInven.GetEquipment(ISN));
			//ID가 비정상이거나 친구 정보가 없으면 화면을 띄우지 않는다
			if (equipID <= 0 && ISN <= 0 && friendInfo == null)
				return;

			//장비 정보
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(equipID);
			// Uses the same inventory choice as equip above.
			if (ISN != 0)
				selEquipment = friendInfo == null ? SelfInfo.Instance.ItemInven.GetEquipment(ISN) : friendInfo.ItemInven.GetEquipment(ISN);
			// 장비 상세 보기
			PopupBase.GetPopup(PopupUINo.kEquipmentPopup).OpenSeparatePopup();
			// The prefab root carries this EquipPopup component, a UIPanel and the child hierarchy
			// looked up below. The static method configures that existing instance rather than
			// creating one.
			popupObj = PopupBase.GetPopup(PopupUINo.kEquipmentPopup).GetComponent<EquipmentPopup>().PrefabRoot;

			popupObj.GetComponent<EquipPopup>().ReceiveMessageObj = receiveMessageObj;
			// Copies up to MAX_BUTTON entries and clears any slot past buttonInfoes.Length.
			for (int i = 0; i < MAX_BUTTON; i++)
				popupObj.GetComponent<EquipPopup>().ButtonInfoes[i] = i < buttonInfoes.Length ? buttonInfoes[i] : null;

			// The popup starts fully transparent and fades to opaque over 0.4 s, while Main scales
			// from zero to full size over 0.2 s, so the opening animation replays on every call.
			popupObj.GetComponent<UIPanel>().alpha = 0.0f;
			TweenAlpha.Begin(popupObj, 0.4f, 1.0f);
			popupObj.transform.FindChild("Main").localScale = Vector2.zero;
			TweenScale.Begin(popupObj.transform.FindChild("Main").gameObject, 0.2f, Vector3.one);

			//컴포넌트 찾기
			Transform equipView = popupObj.transform.FindChild("Main/Equip");
			Transform equipImage = equipView.FindChild("Image");
			// These paths are fixed child names in the prefab. FindChild returns null for a
			// missing child, and the chained calls below would then throw.
			Transform equipInfoViewer = popupObj.transform.FindChild("Main/Info");
			Transform abilityViewer = equipInfoViewer.FindChild("Ability");
			Transform buttonGrid = popupObj.transform.FindChild("Main/Menu");
			// AbilityPlus/AbilityGrid holds the reinforce rows, which pair row for row with the
			// Ability grid.
			Transform reinforceGrid = equipInfoViewer.FindChild("AbilityPlus").FindChild("AbilityGrid");

			SelfInfo.Character charInfo = null;
			BaseData.Character baseChar = null;
			// Owner data is loaded only for a concrete, equipped item. Otherwise charInfo and
			// baseChar stay null, and they are read only behind another IsEquipped check.
			if (ISN != 0 && equip.IsEquipped())
			{
				// OwnerCSN indexes the character inventory of the same side the item came from.
				charInfo = friendInfo == null ? SelfInfo.Instance.CharInven[equip.OwnerCSN] : friendInfo.CharInven[equip.OwnerCSN];
				baseChar = Singleton<BaseData>.Instance.GetCharacter(charInfo.ID);
			}
			//Desc Label(인원정보도 마찬가지)
			UILabel descLabel = equipView.FindChild("Desc").GetComponent<UILabel>();
			// Re-enabled on every call, because the viewing phases hide it and the prefab is
			// reused.
			NGUITools.SetActive(descLabel.gameObject, true);
			UILabel equipReinforceLabel = equipImage.FindChild("ReinforceLv").GetComponent<UILabel>();
			// The viewing phases write the text and colour but then hide the label. Only the
			// reinforce level on the image stays visible, taken from equip when there is one.
			if (selPhase == EPHASE.SHOW || selPhase == EPHASE.OTHERS_SHOW)
			{
				descLabel.text = baseEquip.GetDesc;
				descLabel.color = Util.GetGradeColor(baseEquip.GradeStar, false);
				//Equip Reinforce, EquipmentPopup에서 FriendInfo가 null이 아니면, 상대의 아이템정보에서 가져옴
				equipReinforceLabel.text = equip != null ? (equip.ReinforceLv > 0 ? "+" + equip.ReinforceLv : string.Empty) : string.Empty;
				NGUITools.SetActive(descLabel.gameObject, false);
			}
			else if (selPhase == EPHASE.BLACKSMITH)
			{

				//장비를 만들때는 장착에 대한 정보가 없다.
				//장비 보유량과 수량 보여주기.
				descLabel.text = _Lang.Str(340) + " : " + SelfInfo.Instance.ItemInven.GetEquipmentCount(equipID).ToString() + _Lang.Str(7);
				descLabel.color = new Color(0.980392f, 0.752941f, 0.568627f);
				descLabel.effectColor = Color.black;
				// A crafting preview has no concrete item, so there is no reinforce level or
				// enchant, and those displays are reset to their empty and off states.
				equipReinforceLabel.text = string.Empty;
				equipInfoViewer.FindChild("EnchantEffect/Icon").GetComponent<UISprite>().spriteName = "Enchant_off";
				equipInfoViewer.FindChild("EnchantEffect/Text").GetComponent<UILabel>().text = _Lang.Str(10007);
				equipImage.FindChild("Enchant").gameObject.SetActive(false);
			}
			//강화
			//장비 장착창
			else if (selPhase == EPHASE.REINFORCE || selPhase == EPHASE.MANAGEMENT)
			{
				// This branch needs a concrete item (non-zero ISN) because equip is dereferenced.
				// An equipped item shows the owner's level in a colour tag, then the name and a
				// reinforce suffix, e.g. "[FFFF00]Lv30[-] Name +2"; an unequipped one shows
				// localised string 209.
				descLabel.text = equip.IsEquipped() ? string.Format("[FFFF00]Lv{0}[-] {1}{2}", charInfo.Lv, baseChar.Name, charInfo.ReinforceLv > 0 ? " +" + charInfo.ReinforceLv : string.Empty) : _Lang.Str(209);
				// The colour follows the owner's grade; an unequipped item gets black text with a
				// white outline.
				descLabel.color = equip.IsEquipped() ? Util.GetGradeColor(baseChar.GradeStar, false) : Color.black;
				descLabel.effectColor = equip.IsEquipped() ? Color.black : Color.white;
				//강화 레벨
				equipReinforceLabel.text = equip.ReinforceLv <= 0 ? string.Empty : "+" + equip.ReinforceLv;
			}

			// 내 장비일 경우에만 변수 값 대입
			equipISN = ((friendInfo != null) || (ISN == 0)) ? 0 : ISN;

			//Grade BG Sprite
			equipImage.FindChild("GradeBG").GetComponent<UISprite>().spriteName = "light_" + baseEquip.GradeStar.ToString().ToLower();
			//Icon
			equipImage.FindChild("Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			// The shadow uses the same texture as the icon.
			equipImage.FindChild("IconShadow").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			//등급 Stat
			Util.SetGradeStarSprite(equipView.FindChild("Grade"), new Vector3(370f, -264f, 0f), baseEquip.Grade, 16, true, true, baseEquip.Type == 1, BaseData.Character.EAWAKEN_TYPE.NORMAL);
			//Name
			UILabel nameLabel = equipView.FindChild("Name").GetComponent<UILabel>();
			nameLabel.text = baseEquip.GetName;
			// The name colour follows the equipment grade, using the same helper as the
			// viewing-phase description.
			nameLabel.color = Util.GetGradeColor(baseEquip.GradeStar, false);

			//Info Desc(효과설명)
			equipInfoViewer.FindChild("Desc/Text").GetComponent<UILabel>().text = baseEquip.GetDesc;
			if (equip != null)
			{
				// EnchantID -1 marks no enchant. In that case the text falls back to localised
				// string 10007, the icon gets the off sprite and the image's Enchant badge is
				// hidden.
				equipInfoViewer.FindChild("EnchantEffect/Text").GetComponent<UILabel>().text = equip.EnchantID == -1 ? _Lang.Str(10007) : Singleton<BaseData>.Instance.GetEquipEnchant(equip.EnchantID).GetDesc;
				equipInfoViewer.FindChild("EnchantEffect/Icon").GetComponent<UISprite>().spriteName = equip.EnchantID == -1 ? "Enchant_off" : "Enchantoff_on";
				equipImage.FindChild("Enchant").gameObject.SetActive(equip.EnchantID != -1);
			}
			else
			{
				// Without a concrete item, the enchant section is shown in its off state.
				equipInfoViewer.FindChild("EnchantEffect/Icon").GetComponent<UISprite>().spriteName = "Enchant_off";
				equipInfoViewer.FindChild("EnchantEffect/Text").GetComponent<UILabel>().text = _Lang.Str(10007);
				equipImage.FindChild("Enchant").gameObject.SetActive(false);
			}
			//Stat				
			//강화된 스탯 수치를 구한다 [기본스탯 + (기본스탯*강화레벨보너스)]
			int atkStat = 0;
			int defStat = 0;
			int hpStat = 0;

			// Only the reinforcement gain is kept. For example, base Attack 100 with a returned
			// bonus of 0.1 rounds to 110, and subtracting 100 leaves 10. With no concrete item,
			// all three gains stay 0.
			if (equip != null)
			{
				//아이템 강화스탯
				atkStat = Util.RoundToInt((1f + Singleton<BaseData>.Instance.GetEquipReinforceStat(equip.ReinforceLv, baseEquip.Grade, BaseData.Reinforcement.ESTAT.ATTACK)) * baseEquip.Attack);
				defStat = Util.RoundToInt((1f + Singleton<BaseData>.Instance.GetEquipReinforceStat(equip.ReinforceLv, baseEquip.Grade, BaseData.Reinforcement.ESTAT.DEFENSE)) * baseEquip.Defense);
				hpStat = Util.RoundToInt((1f + Singleton<BaseData>.Instance.GetEquipReinforceStat(equip.ReinforceLv, baseEquip.Grade, BaseData.Reinforcement.ESTAT.HP)) * baseEquip.MaxHP);
				// Subtracting the base here lets SetStatToUI add it back from sumStat, so the
				// displayed value is base plus gain.
				atkStat -= baseEquip.Attack;
				defStat -= baseEquip.Defense;
				hpStat -= baseEquip.MaxHP;
			}

			////Stat Sum
			Stat sumStat = Util.GetStat(baseEquip);
			// sumStat carries the base-data value of every stat and decides which rows appear. The
			// three gains are added only to attack, defence and HP.
			SetEquipReinforceInfo(baseEquip, atkStat, defStat, hpStat, reinforceGrid, sumStat, abilityViewer);

			//버튼
			for (int i = 0; i < buttonGrid.childCount; i++)
			{
				// Every child of the Menu grid is visited, not just MAX_BUTTON of them. A child
				// past the number of entries is hidden.
				Transform trans = buttonGrid.GetChild(i);
				UISprite spr = trans.FindChild("Background").GetComponent<UISprite>();
				//생성된 버튼일 경우
				if (i < buttonInfoes.Length)
				{
					// Only the label text comes from the entry; OnBtnClick later finds the click
					// target in ButtonInfoes by the child's name.
					UILabel label = trans.FindChild("Label").GetComponent<UILabel>();
					label.text = buttonInfoes[i].text;
					NGUITools.SetActive(trans.gameObject, true);
				}
				else
				{
					NGUITools.SetActive(trans.gameObject, false);
				}

				//버튼 갯수에 따른 커스텀 조절
				if (buttonInfoes.Length < MAX_BUTTON)
				{
					// Applied to every child, hidden or not. The BoxCollider is resized to the new
					// sprite size so the click area matches the background.
					spr.width = (int)LESS_THREE_BUTTON_SIZE;
					trans.GetComponent<BoxCollider>().size = new Vector3(spr.width, spr.height, 1);
				}
			}

			//버튼 갯수에 따른 커스텀 조절
			if (buttonInfoes.Length < MAX_BUTTON)
			{
				// Shifts the grid right by half a gap for each button past the first: 2 buttons
				// give x = 139 and 1 button gives x = 0. y and z keep their current values.
				buttonGrid.localPosition = new Vector3((buttonInfoes.Length - 1) * (LESS_THREE_BUTTON_GAP / 2f), buttonGrid.localPosition.y, buttonGrid.localPosition.z);
				buttonGrid.GetComponent<UIGrid>().cellWidth = LESS_THREE_BUTTON_GAP;
			}
			// Reposition lays out the active children with the current cell width, so it must come
			// after the size and activation changes above.
			buttonGrid.GetComponent<UIGrid>().Reposition();
			buttonGrid.gameObject.SetActive(true);
		}

		private static void SetEquipReinforceInfo(BaseData.Equipment baseEquip, int atk, int def, int hp, Transform reinforceTrans, Stat sumStat, Transform abilityTrans)
		{
			// Starts from the base stat so every field is filled, then replaces attack, defence
			// and HP with the reinforcement gains. SetStatToUI reads only those three fields from
			// this second Stat.
			Stat newStat = Util.GetStat(baseEquip);
			newStat.Attack = atk;
			newStat.Defense = def;
			newStat.MaxHP = hp;

			SetStatToUI(sumStat, newStat, abilityTrans, reinforceTrans);
		}

		//Info를 갱신한다
		private void UpdateInfo()
		{
			//컴포넌트 찾기
			Transform equipView = popupObj.transform.FindChild("Main/Equip");
			// Rebuilds the ability rows from the base data of selEquipment, without reinforce
			// gains or icon changes, then refreshes other open popups. It relies on popupObj and
			// selEquipment already being set by CreatePopup, and throws if selEquipment is null.
			Transform abilityViewer = popupObj.transform.FindChild("Main/Info/Ability");

			//장비 정보
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(selEquipment.ID);
			Transform equipImage = equipView.FindChild("Image");

			//Stat
			Stat sumStat = Util.GetStat(baseEquip);
			// Uses the two-argument overload, so the reinforce grid is left as it was.
			SetStatToUI(sumStat, abilityViewer);

			// 1.
			// 장비 인벤토리에서 강화 버튼을 누른 상태에서
			// 강화 팝업 안에서 장비 능력치 팝업을 팝업 했을 경우 
			GameObject manageObject = GameObject.Find("PopupCharEquipManagement(Clone)");
			// Open popups are found by their instantiated clone names, and each refresh runs only
			// if that popup exists.
			if (manageObject != null)
			{
				// equipISN is zero for a friend's item or an item shown without an ISN.
				manageObject.GetComponent<PopupCharEquipManagement>().UpdateCharAbility(equipISN);
				manageObject.GetComponent<PopupCharEquipManagement>().UpdateEquipment();
			}
			// 1.
			//장비인벤 버튼을 누른 상태에서
			//그 장비 아이템에서 장비 능력치 팝업을 팝업 했을 경우
			GameObject equipmentObject = GameObject.Find("PopupItemInven(Clone)");
			if (equipmentObject != null)
			{
				// Refreshes the inventory list through the ItemInvenList child of the inventory
				// popup.
				equipmentObject.transform.FindChild("ItemInvenList").GetComponent<ItemInvenList>().UpdateList(false);
			}
		}

		/// <summary>
		/// Lists each positive stat of sumStat as a row in both grids, in a fixed order from attack
		/// through skill resist. Both grids need as many children as there are positive stats, up
		/// to ten. reinforceTrans needs at least as many children as abilityTrans.
		/// </summary>
		private static void SetStatToUI(Stat sumStat, Stat sumReinforceStat, Transform abilityTrans, Transform reinforceTrans)
		{
			//꺼준다
			for (int i = 0; i < abilityTrans.childCount; i++)
			{
				// Hides every row first, so rows from a previous item do not remain when this item
				// has fewer stats.
				abilityTrans.GetChild(i).gameObject.SetActive(false);
				reinforceTrans.GetChild(i).gameObject.SetActive(false);
			}

			// counter packs the visible rows with no gaps: with Attack 0, Defense 50 and MaxHP
			// 200, defence fills row 0 and HP fills row 1.
			int counter = 0;
			int value;

			bool isPercent = false;
			string labelText = string.Empty;
			string percentUnit = "%";

			if (sumStat.Attack > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				// Only attack, defence and HP add the gain from sumReinforceStat; e.g. 100 + 10
				// shows as "+110". A "%" suffix is added when IsPercentStat says so.
				value = sumStat.Attack + sumReinforceStat.Attack;
				isPercent = Stat.IsPercentStat(Stat.EStat.ATTACK);
				labelText = "[FFDC8C]" + _Lang.Str(185) + ": [FEFACD]+" + value.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_0";
				// The reinforce row is activated but its text is cleared, so it only keeps the two
				// grids aligned row for row.
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.Defense > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				value = sumStat.Defense + sumReinforceStat.Defense;
				isPercent = Stat.IsPercentStat(Stat.EStat.DEFENSE);
				labelText = "[FFDC8C]" + _Lang.Str(186) + ": [FEFACD]+" + value.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_1";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.MaxHP > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				value = sumStat.MaxHP + sumReinforceStat.MaxHP;
				isPercent = Stat.IsPercentStat(Stat.EStat.MAX_HP);
				labelText = "[FFDC8C]" + _Lang.Str(1652) + ": [FEFACD]+" + value.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_2";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			// From here on, each stat is shown from sumStat alone.
			if (sumStat.CounterAttack > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.COUNTER_ATTACK);
				labelText = "[FFDC8C]" + _Lang.Str(219) + ": [FEFACD]+" + sumStat.CounterAttack.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_3";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.CriticalTrigger > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.CRITICAL_TRIGGER);
				labelText = "[FFDC8C]" + _Lang.Str(1653) + ": [FEFACD]+" + sumStat.CriticalTrigger.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_4";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.EvasionTrigger > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.EVASION_TRIGGER);
				labelText = "[FFDC8C]" + _Lang.Str(220) + ": [FEFACD]+" + sumStat.EvasionTrigger.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_5";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.Accuracy > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.ACCURACY);
				labelText = "[FFDC8C]" + _Lang.Str(221) + ": [FEFACD]+" + sumStat.Accuracy.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_6";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.CriticalRange > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.CRITICAL_RANGE);
				labelText = "[FFDC8C]" + _Lang.Str(630) + ": [FEFACD]+" + sumStat.CriticalRange.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_7";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.SkillAccuracy > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.SKILL_ACCURACY);
				labelText = "[FFDC8C]" + _Lang.Str(1654) + ": [FEFACD]+" + sumStat.SkillAccuracy.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_8";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}
			if (sumStat.SkillResist > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				reinforceTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.SKILL_RESIST);
				labelText = "[FFDC8C]" + _Lang.Str(1655) + ": [FEFACD]+" + sumStat.SkillResist.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				abilityTrans.GetChild(counter).FindChild("Icon").GetComponent<UISprite>().spriteName = "ability_9";
				reinforceTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = string.Empty;
				counter++;
			}

			// Both grids are repositioned so the active rows close up after rows were turned on
			// and off.
			abilityTrans.GetComponent<UIGrid>().Reposition();
			reinforceTrans.GetComponent<UIGrid>().Reposition();
		}

		/// <summary>
		/// Same row order and label format as the four-argument overload, but for one grid only,
		/// with no reinforce gain and no icon sprite changes.
		/// </summary>
		private static void SetStatToUI(Stat sumStat, Transform abilityTrans)
		{
			//꺼준다
			for (int i = 0; i < abilityTrans.childCount; i++)
			{
				// Hides all rows first, so rows left from an earlier item do not stay visible.
				abilityTrans.GetChild(i).gameObject.SetActive(false);
			}

			// Packs the visible rows from index 0 in the same way as the other overload.
			int counter = 0;
			bool isPercent = false;
			string labelText = string.Empty;
			string percentUnit = "%";
			if (sumStat.Attack > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.ATTACK);
				labelText = "[FFDC8C]" + _Lang.Str(185) + ": [FEFACD]+" + sumStat.Attack.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;

				counter++;
			}
			if (sumStat.Defense > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.DEFENSE);
				labelText = "[FFDC8C]" + _Lang.Str(186) + ": [FEFACD]+" + sumStat.Defense.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.MaxHP > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.MAX_HP);
				labelText = "[FFDC8C]" + _Lang.Str(1652) + ": [FEFACD]+" + sumStat.MaxHP.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.CounterAttack > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.COUNTER_ATTACK);
				labelText = "[FFDC8C]" + _Lang.Str(219) + ": [FEFACD]+" + sumStat.CounterAttack.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.CriticalTrigger > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.CRITICAL_TRIGGER);
				labelText = "[FFDC8C]" + _Lang.Str(1653) + ": [FEFACD]+" + sumStat.CriticalTrigger.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.EvasionTrigger > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.EVASION_TRIGGER);
				labelText = "[FFDC8C]" + _Lang.Str(220) + ": [FEFACD]+" + sumStat.EvasionTrigger.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.Accuracy > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.ACCURACY);
				labelText = "[FFDC8C]" + _Lang.Str(221) + ": [FEFACD]+" + sumStat.Accuracy.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.CriticalRange > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.CRITICAL_RANGE);
				labelText = "[FFDC8C]" + _Lang.Str(630) + ": [FEFACD]+" + sumStat.CriticalRange.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.SkillAccuracy > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.SKILL_ACCURACY);
				labelText = "[FFDC8C]" + _Lang.Str(1654) + ": [FEFACD]+" + sumStat.SkillAccuracy.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			if (sumStat.SkillResist > 0)
			{
				abilityTrans.GetChild(counter).gameObject.SetActive(true);
				isPercent = Stat.IsPercentStat(Stat.EStat.SKILL_RESIST);
				labelText = "[FFDC8C]" + _Lang.Str(1655) + ": [FEFACD]+" + sumStat.SkillResist.ToString() + (isPercent ? percentUnit : string.Empty);
				abilityTrans.GetChild(counter).FindChild("Text").GetComponent<UILabel>().text = labelText;
				counter++;
			}
			// Reposition closes the gaps left by hidden rows.
			abilityTrans.GetComponent<UIGrid>().Reposition();
		}
	}

}	// end of namespace MELNERIO
