using System;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's in-battle UI (prefab InGamePrefab/Global/InGameUI): the dungeon's name,
	/// the round, turns and the gold and items got, the battle mode, speed, tactics and friend
	/// buttons, the boss's bar, the fighters' bars, and the player's heroes with the skills of the
	/// one picked. Its buttons hand the player's choices to the battle (PanelBattle and the rule's
	/// visual).
	/// </summary>
	public class DGWInGameUI : MonoBehaviour
	{
		public const float ROUND_SHOW_TIME = 1f;

		public static DGWInGameUI Instance;

		public int LeftCornerCharIdx = -1;

		public GameObject dungeonNameUIObject;
		public UILabel dungeonNameLabel;
		public GameObject autoUIObject;
		public GameObject speedUIObject;
		public GameObject tacticsUIObject;
		public GameObject ChatBtn;
		public GameObject pauseUIObject;
		public UILabel roundLabel;
		public UILabel turnLabel;
		public UILabel goldLabel;
		public UILabel itemLabel;
		public GameObject roundInfoObject;
		public GameObject BossUIObject;
		public GameObject SandbagBossUIObject;
		/// <summary>The guild battle boss's parts: its name and the damage dealt to it.</summary>
		public GameObject[] _sandbagBossUIParts;
		public GameObject friendBtnObject;
		public UITexture friendBtnThumbnail;
		public UILabel friendBtnBtnNameLabel;
		/// <summary>The player's heroes, a button each by deck slot.</summary>
		public UIButton[] heroButtons;
		public GameObject skillPresetObject;
		/// <summary>The skills of the hero picked, a button each.</summary>
		public UIButton[] skillButtons;
		public Transform BarParent;
		public Transform LabelParent;
		public Transform ZoneParent;

		private DGWVisualChar[] _heroes = new DGWVisualChar[MELNERIOTeam.SLOT_COUNT];
		private int _pickedHero = -1;
		private DGWVisualChar _boss;
		private Action<DGWVisualChar> _bossUISetting;
		private Action _bossStatusUpdate;

		void Awake()
		{
			Instance = this;
			EventDelegate.Set(autoUIObject.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnAutoButtonClicked());
			EventDelegate.Set(speedUIObject.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnSpeedButtonClicked());
			EventDelegate.Set(tacticsUIObject.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnTacticsButtonClicked());
			EventDelegate.Set(friendBtnObject.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnFriendButtonClicked());
			EventDelegate.Set(BossUIObject.GetComponent<UIButton>().onClick, () => DGWGameRule_Visual.Instance.OnCharClicked(_boss));
			for (int i = 0; i < heroButtons.Length; i++)
			{
				int slot = i;
				EventDelegate.Set(heroButtons[i].onClick, () => SetLeftCornerClicked(slot));
			}
			for (int i = 0; i < skillButtons.Length; i++)
			{
				int skill = i;
				EventDelegate.Set(skillButtons[i].onClick, () => DGWGameRule_Visual.Instance.OnSkillPresetClicked(_heroes[_pickedHero], skill));
			}
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		void Update()
		{
			if (_boss != null)
			{
				BossUIObject.GetComponent<UISlider>().value = _boss.orig.MaxHP > 0 ? (float)Mathf.Max(_boss.orig.CurrentHP, 0) / _boss.orig.MaxHP : 0f;
				if (_bossStatusUpdate != null)
				{
					_bossStatusUpdate();
				}
			}
			if (skillPresetObject.activeSelf)
			{
				ShowSkills();
			}
		}

		/// <summary>The player's hero (by deck slot) whose turn it is.</summary>
		public void SetLeftCornerCharIdx(int idx)
		{
			LeftCornerCharIdx = idx;
		}

		/// <summary>The battle mode button shows the battle's mode.</summary>
		public void SetAutoIcon()
		{
			autoUIObject.GetComponentInChildren<UILabel>().text = DGWGameRule_Visual.Instance.BattleMode.ToString();
		}

		public void SetSpeedIcon(float speed)
		{
			speedUIObject.GetComponentInChildren<UILabel>().text = "x" + speed;
		}

		public void SetTacticsIcon(BaseData.SkillTactics.ETYPE tactics)
		{
			tacticsUIObject.GetComponentInChildren<UILabel>().text = tactics.ToString();
		}

		/// <summary>Whether the battle mode, chat and pause buttons take clicks.</summary>
		public void SetTopRightCollider(bool isEnabled)
		{
			autoUIObject.GetComponent<BoxCollider>().enabled = isEnabled;
			ChatBtn.GetComponent<BoxCollider>().enabled = isEnabled;
			pauseUIObject.GetComponent<BoxCollider>().enabled = isEnabled;
		}

		/// <summary>Shows the dungeon's rounds and the player's progress through them.</summary>
		public void DisplayRoundInfoInitialize(bool isBossStage)
		{
			roundInfoObject.SetActive(true);
			roundInfoObject.GetComponent<DisplayRoundInfo>().Initialize(isBossStage);
		}

		/// <summary>
		/// Shows the round's number (round from 0) with the stage's name (isHades: the tower's
		/// floor); returns how long it is shown.
		/// </summary>
		public float ShowRound(int round, bool isLastRound, string stageName, bool isHades)
		{
			roundLabel.text = Util.StringFormat(stageName, isHades ? " " : " Round ", (round + 1).ToString());
			return ROUND_SHOW_TIME;
		}

		public void SetTurnCount(int remainingTurns)
		{
			turnLabel.text = remainingTurns.ToString();
		}

		/// <summary>The gold and items got in the battle so far.</summary>
		public void SetGoldCount(int gold)
		{
			goldLabel.text = Util.GetNumberStr(gold);
		}

		public void SetItemCount(int items)
		{
			itemLabel.text = items.ToString();
		}

		public void AddZoneEffect(string zoneName)
		{
			GameObject zone = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + zoneName);
			zone.name = zoneName;
			zone.transform.SetParent(ZoneParent, false);
		}

		public void RemoveZoneEffect(string zoneName)
		{
			Transform zone = ZoneParent.Find(zoneName);
			if (zone != null)
			{
				Destroy(zone.gameObject);
			}
		}

		/// <summary>Takes away the effects of the zones (the round is over).</summary>
		public void DisposeZoneEffects()
		{
			foreach (Transform zone in ZoneParent)
			{
				Destroy(zone.gameObject);
			}
		}

		#region Boss
		/// <summary>The boss's bar shows boss (or the mode's own boss UI, when it has one).</summary>
		public void SetBossUI(DGWVisualChar boss)
		{
			_boss = boss;
			if (_bossUISetting != null)
			{
				_bossUISetting(boss);
				return;
			}
			BossUIObject.SetActive(true);
			BossUIObject.GetComponentInChildren<UILabel>().text = boss.orig.BaseDataCharacter.Name;
		}

		public void SetBossUISettingFunction(Action<DGWVisualChar> setting)
		{
			_bossUISetting = setting;
		}

		/// <summary>update runs every frame while a boss is shown.</summary>
		public void SetBossStatusUIUpdateFunction(Action update)
		{
			_bossStatusUpdate = update;
		}
		#endregion

		#region Friend
		public void SetFriendBtnVisual(bool isShown)
		{
			friendBtnObject.SetActive(isShown);
		}

		/// <summary>
		/// The friend button's face: the friend's face hero, or, for a face ID of -1, a fixed NPC
		/// thumbnail and label instead of a character lookup.
		/// </summary>
		public void SetFriendBtnFace(int faceCharID)
		{
			if (faceCharID == -1)
			{
				friendBtnThumbnail.mainTexture = Util.GetThumbnailTexture("npc_varol_s");
				friendBtnBtnNameLabel.text = _Lang.Str(545);
				return;
			}
			BaseData.Character face = Singleton<BaseData>.Instance.GetCharacter(faceCharID);
			SetFriendBtnInitialInfo(face.ImageName, face.GradeStar, _Lang.Str(533));
		}

		/// <summary>The friend's face hero (its thumbnail) and the button's text.</summary>
		public void SetFriendBtnInitialInfo(string imageName, int gradeStar, string btnName)
		{
			friendBtnThumbnail.mainTexture = Util.GetThumbnailTexture(imageName);
			friendBtnBtnNameLabel.text = btnName;
		}
		#endregion

		#region The player's heroes and their skills
		/// <summary>The hero buttons show deck (the team on the player's side).</summary>
		public void SetCharacterVisual(DGWVisualChar[] deck, bool isPlayerSide)
		{
			_heroes = deck;
			UpdateHeroes();
		}

		/// <summary>Each hero's button shows its name, and whether it has fallen.</summary>
		public void UpdateHeroes()
		{
			for (int i = 0; i < heroButtons.Length; i++)
			{
				DGWVisualChar hero = i < _heroes.Length ? _heroes[i] : null;
				heroButtons[i].gameObject.SetActive(hero != null);
				if (hero != null)
				{
					heroButtons[i].isEnabled = !hero.orig.IsDead;
					heroButtons[i].GetComponentInChildren<UILabel>().text = hero.orig.BaseDataCharacter.Name;
				}
			}
			if (_pickedHero >= 0 && (_heroes[_pickedHero] == null || _heroes[_pickedHero].orig.IsDead))
			{
				OnCharDeselect();
			}
		}

		/// <summary>The hero of that deck slot is picked: its skills are shown.</summary>
		public void SetLeftCornerClicked(int idx)
		{
			if (_heroes[idx] == null || _heroes[idx].orig.IsDead)
			{
				return;
			}
			_pickedHero = idx;
			SetCharacterSkillPresetUIVisible(true);
		}

		public void OnCharDeselect()
		{
			_pickedHero = -1;
			SetCharacterSkillPresetUIVisible(false);
		}

		public void SetCharacterSkillPresetUIVisible(bool isVisible)
		{
			skillPresetObject.SetActive(isVisible && _pickedHero >= 0);
			if (skillPresetObject.activeSelf)
			{
				ShowSkills();
			}
		}

		/// <summary>Each skill of the hero picked: its name, whether it is ready, and whether it is chosen.</summary>
		private void ShowSkills()
		{
			DGWCharacter hero = _heroes[_pickedHero].orig;
			int chosenSkill;
			DGWCharacter chosenHero = hero.CurrentTeam.GetPreselectedSkill(out chosenSkill);
			for (int i = 0; i < skillButtons.Length; i++)
			{
				DGWNewSkill skill = i < hero.ActiveSkill.Length ? hero.ActiveSkill[i] : null;
				skillButtons[i].gameObject.SetActive(skill != null);
				if (skill == null)
				{
					continue;
				}
				bool isReady = skill.CanUseSkill();
				skillButtons[i].isEnabled = isReady;
				string state = chosenHero == hero && chosenSkill == i ? " (chosen)" : isReady ? string.Empty : " (cool time)";
				skillButtons[i].GetComponentInChildren<UILabel>().text = skill.BaseSkill.GetSkillName + state;
			}
		}
		#endregion
	}
}
