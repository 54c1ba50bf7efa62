/*
 * Shows the result of a character reinforcement attempt. OnInitialize builds the direction prefab
 * and caches its images, info box and close button. SetData records the level, stats and
 * probability from before the attempt, reads the character's current state by CSN and then calls
 * OnSetUp. OnSetUp judges success by comparing reinforcement levels, then fills either the success
 * box with old, new and gained stats or the failure box with the probability bonus. OpenPopup may
 * start a timed tutorial step, and closing leads either to the main view (tutorial) or, at
 * reinforce level 5 or more, to the hero info view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// 캐릭터 단련 연출 결과 팝업 
	/// </summary>
	public class ReinforceDirectionPopup : PopupBase
	{
		private Transform		_directionPrefab;
		
		/// <summary>
		/// Values from before the attempt. OnSetUp compares them with the current values in
		/// _selfChar.
		/// </summary>
		private int				_oldCharReinforceLv;
		private int				_oldCharAttack;
		private int				_oldCharDefense;
		private int				_oldCharMaxHP;
		
		private int				_oldCharExp;
		private int				_oldCharLv;
		
		/// <summary>
		/// Probability before the attempt. On failure it is subtracted from the current
		/// ReinforceProb to show the bonus gained.
		/// </summary>
		private int				_oldReinforceProb;

		/// <summary>
		/// Image name of the material character, shown on the right.
		/// </summary>
		private string			_stuffImageName;
		
		/// <summary>
		/// Inventory entry and base data for the character, both resolved in SetData and read by
		/// OnSetUp.
		/// </summary>
		private SelfInfo.Character _selfChar;
		private BaseData.Character _baseChar;
		
		/// <summary>
		/// Kept so OnCloseClick can look the character up again after SetData.
		/// </summary>
		private ulong			_charCSN;
		
		private GameObject		_characterObj;
		
		// 전신 무표정 이미지
		private UITexture			_charFullShotCenter;
		
		// 전신 반짝 이펙트
		private UITexture			_charFullShotCenterEffect;
		
		private UITexture			_charFullShotLeft;
		/// <summary>
		/// Parent whose first three children each hold a UITexture. SetData puts the character
		/// portrait on all of them.
		/// </summary>
		private Transform			_charFullShotLeftEffect;
		private UITexture			_charFullShotRecipe;
		
		private Transform			_charPropertyTrans;
		private UISprite			_charPropertyMain;
		/// <summary>
		/// Container for the Success, Fail, Lv, CharName and ProbBonus children that OnSetUp fills.
		/// </summary>
		private Transform			_infoBoxItemTrans;
		
		private UIButton			_closeButton;
		
		
		public ReinforceDirectionPopup() : base()
		{
		}
		
		protected override void OnInitialize()
		{
			_directionPrefab = ResourceLoader.CreatePrefab("RenewalPrefab/ReinforceSuccessDirection", transform).transform;

			_charFullShotCenter = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Center/Char_Center/Char").GetComponent<UITexture>();
			_charFullShotCenterEffect = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Center/Char_Center_Effects/Char").GetComponent<UITexture>();
			_charFullShotLeft = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Left/Char_Left/Char").GetComponent<UITexture>();
			_charFullShotLeftEffect = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Left/Char_Left_Effects");
			_charFullShotRecipe = _directionPrefab.FindChild("CharactarUpGrade/Img/Img_Char/Img_Char_Right/Char_Right/Char").GetComponent<UITexture>();

			_infoBoxItemTrans = _directionPrefab.FindChild("CharactarUpGrade/Info/InfoBoxItem");

			_closeButton = _directionPrefab.FindChild("CharactarUpGrade/Btn/BtnBack").GetComponent<UIButton>();

			// The back button only closes; where the player goes next is decided in OnCloseClick.
			EventDelegate.Add(_closeButton.onClick, OnCloseClick);
		}
		
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);

			// The tutorial step starts only while that reinforce tutorial and speech are not yet
			// marked complete.
			if(!MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kHeroReinforceComplete, TutorialProcessInfo.SpeechFlag.kHeroReinforceClick))
				StartCoroutine(this.HeroTutorialProcess());
		}

		private IEnumerator HeroTutorialProcess()
		{
			// Input is blocked for 5 seconds so the animation can play, then released before the
			// tutorial speech starts.
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true);
			yield return new WaitForSeconds(5f);
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);

			// TutorialComplete is given as the callback for the end of the speech.
			EventDelegate ev = new EventDelegate(this.TutorialComplete);
			MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kHeroReinforceComplete, ev);

			yield break;
		}

		private void TutorialComplete()
		{
			// Closes this popup and every open view, then opens the main contents view, so the
			// tutorial ends on the main screen.
			ClosePopup();
			MonoSingleton<BackButton>.Instance.CloseAllOpenView();
			ContentsViewBase.GetView(ViewNo.kContentsMainView).OpenView();
		}
		
		private void OnCloseClick()
		{
			// The popup closes first. The character is then read again by the CSN stored in
			// SetData, which must have run.
			ClosePopup();

			SelfInfo.Character charInfo = SelfInfo.Instance.CharInven[_charCSN];
			// At reinforce level 5 or above, the hero info view opens with this character and the
			// last hero list. Below 5, nothing else opens here.
			if(charInfo.ReinforceLv >= 5)
			{
				HeroInfoView heroInfoView = ContentsViewBase.GetView<HeroInfoView>(ViewNo.kHeroInfoView);
				heroInfoView.OpenView();
				heroInfoView.SetViewData(charInfo, heroInfoView.GetLastHeroList(), false);
			}

			// Runs on both paths.
			SelfInfo.Instance.UpdateMissionPopup();
		}
		
		/// <summary>
		/// 데이터 SET
		/// </summary>
		public void SetData(ulong CSN, int oldCharReinforceLv, int oldcharMaxHP, int oldCharAttack, int oldcharDefense, int oldCharExp, int oldCharLv, string stuffImageName, int oldReinforceRate = 0)
		{
			_charCSN = CSN;
			
			_oldCharReinforceLv		= oldCharReinforceLv;
			_oldCharMaxHP			= oldcharMaxHP;
			_oldCharAttack			= oldCharAttack;
			_oldCharDefense			= oldcharDefense; 
			_oldCharExp				= oldCharExp;
			_oldCharLv				= oldCharLv;
			
			_stuffImageName			= stuffImageName;
			_oldReinforceProb		= oldReinforceRate;
			
			// The inventory must already reflect the attempt's result, since success is judged
			// against it.
			_selfChar = SelfInfo.Instance.CharInven[CSN];
			_baseChar = Singleton<BaseData>.Instance.GetCharacter(_selfChar.ID);

			Texture charTexture = Util.GetCharacterTexture(_baseChar.ImageName);
			// One portrait goes to the three effect children, the left image and both center
			// layers.
			_charFullShotLeftEffect.GetChild(2).GetComponent<UITexture>().mainTexture = charTexture;
			_charFullShotLeft.mainTexture = charTexture;
			_charFullShotLeftEffect.GetChild(1).GetComponent<UITexture>().mainTexture = charTexture;
			_charFullShotLeft.mainTexture = charTexture;
			_charFullShotLeftEffect.GetChild(0).GetComponent<UITexture>().mainTexture = charTexture;
			_charFullShotLeft.mainTexture = charTexture;
			_charFullShotCenterEffect.mainTexture = charTexture;
			_charFullShotCenter.mainTexture = charTexture;
			
			_charFullShotRecipe.mainTexture = Util.GetCharacterTexture(_stuffImageName);

			// OnSetUp reads the fields set above, so it must come last.
			OnSetUp();
		}
		
		private void OnSetUp()
		{
			// Success is judged only by a change in level. Old 3 and current 4 counts as success;
			// equal levels count as failure.
			bool isSuccess = (_selfChar.ReinforceLv != _oldCharReinforceLv);
			
			GameObject successInfoBox = isSuccess ? _infoBoxItemTrans.FindChild("Success").gameObject : _infoBoxItemTrans.FindChild("Fail").gameObject;
			
			GameObject lvUpInfoBox = _infoBoxItemTrans.FindChild("Lv").gameObject;
			Transform lvUpTrans = lvUpInfoBox.transform.FindChild("Grid");

			UILabel charNameLabel = _infoBoxItemTrans.FindChild("CharName").GetComponent<UILabel>();
			
			string lvGap = string.Empty;
			// Example: old level 10 and current 12 give "[27FE91](+2)" and show the lvUp marker.
			// With no gain the text stays empty and addLv is hidden below.
			if(_oldCharLv < _selfChar.Lv)
			{
				lvGap = string.Format("[27FE91](+{0})", _selfChar.Lv - _oldCharLv);
				NGUITools.SetActive(lvUpInfoBox.transform.FindChild("lvUp").gameObject, true);
			}
			else
			{
				NGUITools.SetActive(lvUpInfoBox.transform.FindChild("lvUp").gameObject, false);
			}

			
			lvUpInfoBox.transform.FindChild("oldLv").GetComponent<UILabel>().text = _oldCharLv.ToString();
			lvUpTrans.FindChild("newLv").GetComponent<UILabel>().text = _selfChar.Lv.ToString();
			lvUpTrans.FindChild("addLv").GetComponent<UILabel>().text = lvGap;
			lvUpTrans.FindChild("addLv").gameObject.SetActive(!string.IsNullOrEmpty(lvGap));

			if(isSuccess)
			{
				// The name is followed by the new level, for example " +4".
				string charNameLabelStr = string.Format("[FC9313]{0}[-][FEDA01]{1}", _baseChar.Name, " +" + _selfChar.ReinforceLv);
				charNameLabel.text = charNameLabelStr;

				_directionPrefab.FindChild("CharactarUpGrade").FindChild("Label").FindChild("Upgrade_Number_Label").FindChild("Label_0").GetComponent<UILabel>().text = "+" + _selfChar.ReinforceLv;
				
				successInfoBox.transform.FindChild("ATPrevAbility").GetComponent<UILabel>().text = _oldCharAttack.ToString();
				successInfoBox.transform.FindChild("DFPrevAbility").GetComponent<UILabel>().text = _oldCharDefense.ToString();
				successInfoBox.transform.FindChild("HPPrevAbility").GetComponent<UILabel>().text = _oldCharMaxHP.ToString();
				// New values are the current stats minus equipment bonuses.
				successInfoBox.transform.FindChild("ATNewAbility").GetComponent<UILabel>().text = (_selfChar.Attack - _selfChar.GetEquipStat(BaseData.Character.ESTAT.ATT)).ToString();
				successInfoBox.transform.FindChild("DFNewAbility").GetComponent<UILabel>().text = (_selfChar.Defense - _selfChar.GetEquipStat(BaseData.Character.ESTAT.DEF)).ToString();
				successInfoBox.transform.FindChild("HPNewAbility").GetComponent<UILabel>().text = (_selfChar.MaxHP - _selfChar.GetEquipStat(BaseData.Character.ESTAT.HP)).ToString();
				
				// Gap equals current minus equipment minus old. With Attack 1500, equipment 300
				// and old 1100, new shows 1200 and gap "(+100)". Previous, new and gap only agree
				// if the old stats passed in already exclude equipment.
				string atkGap = string.Format("[27FE91](+{0})", _selfChar.Attack - _oldCharAttack - _selfChar.GetEquipStat(BaseData.Character.ESTAT.ATT));
				string defGap = string.Format("[27FE91](+{0})", _selfChar.Defense - _oldCharDefense - _selfChar.GetEquipStat(BaseData.Character.ESTAT.DEF));
				string hpGap = string.Format("[27FE91](+{0})", _selfChar.MaxHP - _oldCharMaxHP - _selfChar.GetEquipStat(BaseData.Character.ESTAT.HP));
				
				successInfoBox.transform.FindChild("ATAddAbility").GetComponent<UILabel>().text = atkGap;
				successInfoBox.transform.FindChild("DFAddAbility").GetComponent<UILabel>().text = defGap.ToString();
				successInfoBox.transform.FindChild("HPAddAbility").GetComponent<UILabel>().text = hpGap.ToString();
			}
			else
			{
				// On failure the old level is shown. The name gets no suffix when the old level is
				// 0.
				_directionPrefab.FindChild("CharactarUpGrade").FindChild("Label").FindChild("Upgrade_Number_Label").FindChild("Label_0").GetComponent<UILabel>().text = "+" + _oldCharReinforceLv;
				string charNameLabelStr = string.Format("[FC9313]{0}[-][FEDA01]{1}", _baseChar.Name, _oldCharReinforceLv > 0 ? " +" + _oldCharReinforceLv : string.Empty);
				// Example: current ReinforceProb 15 and old 10 show "+5%". If the caller leaves
				// oldReinforceRate at its default of 0, the whole current value is shown.
				_infoBoxItemTrans.FindChild("ProbBonus/prob").GetComponent<UILabel>().text = "+" + (_selfChar.ReinforceProb - _oldReinforceProb) + "%";
				charNameLabel.text = charNameLabelStr;
			}
			
			// Plays after either branch.
			Util.PlayAudio("Audio_Global", "HeroReinforceSuccess", 1.0f);
		}
	}

}
