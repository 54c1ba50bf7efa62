/*
 * Shows the result of a character rebirth. OnInitialize loads the result prefab, records where the
 * property icon sits and wires the back button. SetData must be called next, with the character's
 * stats from before the change. It looks the character up by CSN, fills the portraits and the
 * class, attack type, genii, name, element and star widgets, and lists old stats beside new ones
 * with equipment bonuses taken out. The callback passed to SetData runs when the back button is
 * pressed, just before the popup closes.
 */
using UnityEngine;
using System;

namespace MELNERIO
{
	/// <summary>
	/// 캐릭터 윤회(정제) 팝업 
	/// </summary>
	internal class RebirthPopup : PopupBase
	{
		/// <summary>
		/// Root of the prefab created in OnInitialize. Every lookup in SetData searches under it,
		/// so SetData cannot run before initialization.
		/// </summary>
		private Transform		_popupRoot;

		/// <summary>
		/// Portrait of the rebirthed character, set on both the main full-body image and its effect
		/// layer.
		/// </summary>
		private Texture			_charCenter;
		/// <summary>
		/// Side portraits, loaded from the targetImageName and recipeImageName passed to SetData.
		/// </summary>
		private Texture			_charLeft;
		private Texture			_charRight;

		/// <summary>
		/// Property icon position as laid out in the prefab. SetData restores it on each call, so
		/// the icon starts from the same spot every time.
		/// </summary>
		private Vector3			_initPropertyPos;

		private int				_leftCharValue;
		private int				_rightCharValue;

		// 완료 버튼
		private UIButton		_okButton;

		/// <summary>
		/// Stored by SetData and run by OnOKClick. Null is allowed and is just skipped.
		/// </summary>
		private Action			_callback;
		
		public RebirthPopup() : base()
		{
		}


		protected override void OnInitialize()
		{
			// The prefab is parented to this popup's transform, so the popup's hierarchy carries
			// it.
			_popupRoot = ResourceLoader.CreatePrefab("RenewalPrefab/RebirthResultPopup", transform).transform;

			// Captured here, before any SetData call can move the icon.
			_initPropertyPos = _popupRoot.FindChild("Get/Img/Img_Char_Property").localPosition;

			_okButton = _popupRoot.FindChild("Get/Btn/BtnBack").GetComponent<UIButton>();
			EventDelegate.Add(_okButton.onClick, OnOKClick);
		}
		
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
		}

		/// <summary>
		/// 데이터 SET
		/// </summary>
		public void SetData(ulong CSN, int oldAtk, int oldDef, int oldHP, int oldSpeed, int oldCtr,
							int oldAcc, int oldCrt, int oldEvs, int oldCrtR, string targetImageName, string recipeImageName, Action callback)
		{
			// Read by CSN from the inventory. The new-stat column reads this object directly, so
			// the inventory must already hold the post-rebirth values.
			SelfInfo.Character targetChar = SelfInfo.Instance.CharInven[CSN];

			BaseData.Character charData = Singleton<BaseData>.Instance.GetCharacter(targetChar.ID);

			_charCenter = Util.GetCharacterTexture(charData.ImageName);

			// 전신 이미지 
			UITexture charShot = _popupRoot.FindChild("Get/Img/Img_Char/Img_Char_Center/Char_Center/Char").GetComponent<UITexture>();

			// 전신 이펙트
			UITexture charShotEffect = _popupRoot.FindChild("Get/Img/Img_Char/Img_Char_Center/Char_Center_Effects/Char").GetComponent<UITexture>();

			// 좌우 전신이미지
			_charLeft = Util.GetCharacterTexture(targetImageName);
			// Unlike the center portrait, the side portraits come from the image names given by
			// the caller, not from the character's base data.
			_charRight = Util.GetCharacterTexture(recipeImageName);
			_popupRoot.FindChild("Get/Img/Img_Char/Img_Char_Right/Char_Right/Char").GetComponent<UITexture>().mainTexture = _charRight;
			_popupRoot.FindChild("Get/Img/Img_Char/Img_Char_Left/Char_Left/Char").GetComponent<UITexture>().mainTexture = _charLeft;

			// The same texture goes to the image and its effect overlay, so the two stay aligned.
			charShot.mainTexture = _charCenter;
			charShotEffect.mainTexture = _charCenter;

			// 직업
			_popupRoot.FindChild("Get").FindChild("Info").FindChild("Img_Char_Info").FindChild("Info_Class").FindChild("Job").GetComponent<UISprite>().spriteName = "class_" + charData.Class.ToString().ToLower();
			// 어태커 타입
			_popupRoot.FindChild("Get/Info/Img_Char_Info/Info_AttackType/AttackType").GetComponent<UISprite>().spriteName = charData.GetAttackType2ImageName;
			// 지니이미지 
			_popupRoot.FindChild("Get").FindChild("Info").FindChild("Img_Char_Info").FindChild("Info_Tendency").FindChild("Tendency").GetComponent<UISprite>().spriteName = "genii_" + targetChar.GeniiID;
			// 클래스
			_popupRoot.FindChild("Get").FindChild("Label").FindChild("Class_Label").FindChild("Label_0").GetComponent<UILabel>().text = BaseData.Character.GetClassName(charData.Class);
			// 이름
			_popupRoot.FindChild("Get").FindChild("Label").FindChild("Name_Label").FindChild("Label_0").GetComponent<UILabel>().text = charData.Name;
			_popupRoot.FindChild("Get").FindChild("Label").FindChild("Name_Label").FindChild("Label_0").GetComponent<UILabel>().color = Util.GetGradeColor(charData.GradeStar, false);

			// The sprite name is the element enum lowercased; an element named Water would give
			// "water". The class sprite above works the same way with a "class_" prefix.
			_popupRoot.FindChild("Get").FindChild("Img").FindChild("Img_Char_Property").FindChild("Char_Property").FindChild("Property").GetComponent<UISprite>().spriteName = charData.Element.ToString().ToLower();

			// Undoes any movement of the icon left over from an earlier showing.
			_popupRoot.FindChild("Get").FindChild("Img").FindChild("Img_Char_Property").localPosition = _initPropertyPos;

			Util.SetGradeStarSprite(_popupRoot.FindChild("Get").FindChild("Img").FindChild("Img_Char_Star").FindChild("Char_Star").FindChild("Star_1"),
			                        new Vector3(0f, 0f, 0f), charData.Grade, 18, false, true, false, charData.AwakenType);

			// The success sound plays on every SetData call.
			Util.PlayAudio("Audio_Global", "CombinationSuccess", 1f);

			Transform trans = _popupRoot.FindChild("Get/Info/InfoBoxItem");
			// The NGUI tag [FFFFFF] turns the genii name on the following line white, after the
			// genius label.
			trans.FindChild("type").GetComponent<UILabel>().text = _Lang.Str(_Lang.eCOM.CHARACTER_GENIUS) + " [FFFFFF]\n" + Singleton<BaseData>.Instance.GetGenii(targetChar.GeniiID).GetName;

			// 장비 스탯
			int equipAtk = targetChar.GetEquipStat(BaseData.Character.ESTAT.ATT);
			int equipDef = targetChar.GetEquipStat(BaseData.Character.ESTAT.DEF);
			int equipHP = targetChar.GetEquipStat(BaseData.Character.ESTAT.HP);
			int equipCtr = targetChar.GetEquipStat(BaseData.Character.ESTAT.CA);
			int equipAcc = targetChar.GetEquipStat(BaseData.Character.ESTAT.ACC);
			int equipCrt = targetChar.GetEquipStat(BaseData.Character.ESTAT.CT);
			int equipEvs = targetChar.GetEquipStat(BaseData.Character.ESTAT.ET);
			int equipCrtR = targetChar.GetEquipStat(BaseData.Character.ESTAT.CR);

			// Example: oldAtk 1200 with equipAtk 200 shows 1000.
			trans.FindChild("PrevStatGroup/PrevAttStat").GetComponent<UILabel>().text    =   (oldAtk - equipAtk).ToString();
			trans.FindChild("PrevStatGroup/PrevDefenceStat").GetComponent<UILabel>().text = (oldDef - equipDef).ToString();
			trans.FindChild("PrevStatGroup/PrevHPStat").GetComponent<UILabel>().text      = (oldHP - equipHP).ToString();
			trans.FindChild("PrevStatGroup/PrevSpeedStat").GetComponent<UILabel>().text   = oldSpeed.ToString();
			trans.FindChild("PrevStatGroup/PrevCounterAttStat").GetComponent<UILabel>().text = (oldCtr - equipCtr).ToString();
			trans.FindChild("PrevStatGroup/PrevTagettingStat").GetComponent<UILabel>().text  = (oldAcc - equipAcc).ToString();
			trans.FindChild("PrevStatGroup/PrevCriticalStat").GetComponent<UILabel>().text    = (oldCrt - equipCrt).ToString();
			trans.FindChild("PrevStatGroup/PrevAvoidanceStat").GetComponent<UILabel>().text   = (oldEvs - equipEvs).ToString();
			trans.FindChild("PrevStatGroup/PrevCriticalrangStat").GetComponent<UILabel>().text  = (oldCrtR - equipCrtR).ToString();

			// The color comes from the full change, current minus old. The number shown is the
			// current stat minus equipment. Example: Attack 1350, oldAtk 1200, equipAtk 200 gives
			// "[00FF00]1150[-]", where [-] ends the color.
			trans.FindChild("NewStatGroup/newAttStat").GetComponent<UILabel>().text    = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.Attack - oldAtk), targetChar.Attack - equipAtk);
			trans.FindChild("NewStatGroup/newDefenceStat").GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.Defense - oldDef), targetChar.Defense - equipDef);
			trans.FindChild("NewStatGroup/newHPStat").GetComponent<UILabel>().text      = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.MaxHP - oldHP), targetChar.MaxHP - equipHP);
			trans.FindChild("NewStatGroup/newSpeedStat").GetComponent<UILabel>().text   = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.Speed - oldSpeed), targetChar.Speed);
			trans.FindChild("NewStatGroup/newCounterAttStat").GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.CounterAttack - oldCtr), targetChar.CounterAttack - equipCtr);
			trans.FindChild("NewStatGroup/newTagettingStat").GetComponent<UILabel>().text  = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.Accuracy - oldAcc), targetChar.Accuracy - equipAcc);
			trans.FindChild("NewStatGroup/newCriticalStat").GetComponent<UILabel>().text    = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.CriticalTrigger - oldCrt), targetChar.CriticalTrigger - equipCrt);
			trans.FindChild("NewStatGroup/newAvoidanceStat").GetComponent<UILabel>().text   = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.EvasionTrigger - oldEvs), targetChar.EvasionTrigger - equipEvs);
			trans.FindChild("NewStatGroup/newCriticalrangStat").GetComponent<UILabel>().text  = string.Format("[{0}]{1}[-]", GetColorByValue(targetChar.CriticalRange - oldCrtR), targetChar.CriticalRange - equipCrtR);

			_callback = callback;
		}

		/// <summary>
		/// Picks the color tag for a stat change: green (00FF00) when positive, red (FF0000) when
		/// negative, and FFFFC8 when there is no change.
		/// </summary>
		private string GetColorByValue(int value)
		{
			if(value > 0) return "00FF00";
			else if(value < 0) return "FF0000";
			return "FFFFC8";
		}
		
		private void OnOKClick()
		{
			// The callback runs before ClosePopup, so it still sees the popup open.
			if(_callback != null)
				_callback();
			
			ClosePopup();
		}
	}
}
