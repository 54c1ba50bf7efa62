using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's controller. Its static part is the setup the screens leave for the next
	/// battle: the game mode, the battle mode, what the mode needs (initialEtcInfo) and the repeated
	/// auto play. When the Battle scene loads it puts up the scene (the game camera, the stage, the
	/// in-battle UI), builds the rule of initialGameMode (DGWGameRule_mode) with the drops of the
	/// battle's start answer, and hands it to the mode's visual, which runs the battle. The camera
	/// moves and shakes are its own.
	/// </summary>
	public partial class PanelBattle : MonoBehaviour
	{
		public enum GameMode
		{
			Adventure,
			Daily,
			Hades,
			Honor,
			Equip,
			PvPArena,
			SandbagBoss,
			FriendHelpingTeaching,
			/// <summary>
			/// A battle computed without factors (DGWCharacter.GetFactor gives 0).
			/// </summary>
			AUTO,
		}

		/// <summary>
		/// Saved per dungeon kind as an int (SelfInfo's battle modes), Manual being 0.
		/// </summary>
		public enum BattleMode
		{
			Manual = 0,
			SemiAuto = 1,
			FullAuto = 2,
		}

		public static GameMode initialGameMode = GameMode.Adventure;
		public static BattleMode initialBattleMode = BattleMode.Manual;
		public static Dictionary<string, object> initialEtcInfo = new Dictionary<string, object>();
		public static bool AutoPlayRepeat;
		public static int TotalAutoPlayCount;

		private const string IN_GAME_UI_PREFAB = "InGamePrefab/Global/InGameUI";
		private const float NORMAL_SHAKE = 4f;
		private const float CRITICAL_SHAKE = 10f;
		private const float SHAKE_TIME = 0.15f;

		public static PanelBattle Instance { get; private set; }

		/// <summary>The game camera ("GameCamera"); the visuals move it from round to round.</summary>
		public Camera camera;

		/// <summary>What stands on the stage: the map and the fighters.</summary>
		public Transform Stage;

		/// <summary>The battle scene's start (SceneChanger): the scene's controller.</summary>
		public static PanelBattle CreateBattleScene()
		{
			return new GameObject("PanelBattle").AddComponent<PanelBattle>();
		}

		void Awake()
		{
			Instance = this;
			camera = new GameObject("GameCamera").AddComponent<Camera>();
			Stage = new GameObject("Stage").transform;
			gameObject.AddComponent<TimeScaleAnimator>();
			gameObject.AddComponent<DGWVisualSimulator>();
			Util.CreatePrefabOnUI(IN_GAME_UI_PREFAB, true);
		}

		void Start()
		{
			// The first stage's clear ends the tutorial of the dungeon's clear.
			if (Util.DidClearDungeon(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY))
			{
				MonoSingleton<TutorialProcessInfo>.Instance.SetClearTutorial(TutorialProcessInfo.TutorialFlag.kDungeonClear);
			}
			StartBattle();
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>The rule of initialGameMode, set up and handed to the mode's visual.</summary>
		private void StartBattle()
		{
			switch (initialGameMode)
			{
			case GameMode.Adventure:
				DGWGameRule_Adventure adventure = new DGWGameRule_Adventure();
				SetFriend(adventure.FriendHandler);
				StartPvE<DGWGameRule_AdventureVisual>(adventure, adventure.InitGame);
				break;
			case GameMode.Daily:
				DGWGameRule_Daily daily = new DGWGameRule_Daily();
				StartPvE<DGWGameRule_DailyVisual>(daily, daily.InitGame);
				break;
			case GameMode.Hades:
				DGWGameRule_Hades hades = new DGWGameRule_Hades();
				StartPvE<DGWGameRule_HadesVisual>(hades, hades.InitGame);
				break;
			case GameMode.Honor:
				DGWGameRule_Honor honor = new DGWGameRule_Honor();
				StartPvE<DGWGameRule_HonorVisual>(honor, honor.InitGame);
				break;
			case GameMode.Equip:
				DGWGameRule_Equip equip = new DGWGameRule_Equip();
				StartPvE<DGWGameRule_EquipVisual>(equip, equip.InitGame);
				break;
			case GameMode.SandbagBoss:
				DGWGameRule_SandbagBoss sandbagBoss = new DGWGameRule_SandbagBoss();
				StartPvE<DGWGameRule_SandbagBossVisual>(sandbagBoss, sandbagBoss.InitGame);
				break;
			case GameMode.PvPArena:
				OtherUserInfo.BriefInfo enemyDeck = (OtherUserInfo.BriefInfo)initialEtcInfo["EnemyDeckInfo"];
				DGWGameRule_PVP pvp = new DGWGameRule_PVP();
				pvp.SetEnemyInfo(enemyDeck, (OtherUserInfo.Base)initialEtcInfo["EnemyInfo"]);
				pvp.InitPVP();
				pvp.RewardManager.PVPInit(SelfInfo.Instance.StartedBattleRewards, SelfInfo.Instance.StartedBattleCharPieces, pvp.SelectedDungeonKey, enemyDeck.CharDeck);
				gameObject.AddComponent<DGWGameRule_PVPVisual>().InitPVP(pvp);
				break;
			case GameMode.FriendHelpingTeaching:
				DGWGameRule_FriendHelp friendHelp = new DGWGameRule_FriendHelp();
				SelfInfo self = SelfInfo.Instance;
				friendHelp.playerCharDeck = self.GetNormalSelCharDeck();
				friendHelp.playerFaceCharID = self.GetFaceCharacter().ID;
				friendHelp.playerLv = self.UserInfo.Lv;
				friendHelp.playerNick = self.UserInfo.Nick;
				friendHelp.playerBattleItem = self.BattleItems;
				friendHelp.InitFriendHelp();
				gameObject.AddComponent<DGWGameRule_FriendVisual>().InitFriendHelp(friendHelp);
				break;
			}
		}

		/// <summary>
		/// The rule set up (initGame) with the stage's drops (from the battle's start answer); the
		/// mode's visual starts the battle.
		/// </summary>
		private void StartPvE<TVisual>(DGWGameRule rule, System.Action initGame) where TVisual : DGWGameRule_PVEVisual
		{
			initGame();
			rule.RewardManager.Init(SelfInfo.Instance.StartedBattleRewards, SelfInfo.Instance.StartedBattleCharPieces, rule.SelectedDungeonKey);
			gameObject.AddComponent<TVisual>().InitPvE(rule);
		}

		/// <summary>The friend chosen to help (SelfInfo's TogetherUsn) lends its deck, if one is chosen.</summary>
		private static void SetFriend(DGWFriendHandler friendHandler)
		{
			SelfInfo.FriendList friends = SelfInfo.Instance.FriendListInfo;
			OtherUserInfo.BriefInfo deck;
			OtherUserInfo.Friend friend;
			if (friends.TogetherUsn == 0 || !friends.BrifeInfoDic.TryGetValue(friends.TogetherUsn, out deck)
				|| !friends.GameFriendsDic.TryGetValue(friends.TogetherUsn, out friend))
			{
				return;
			}
			friendHandler.SetFriendInfo(deck.CharDeck, friend.FaceCharID, friend.Nick, friend.Lv, deck.TeamEffectID);
		}

		#region The camera
		/// <summary>The camera moves to pos in time seconds.</summary>
		public void TweenCamera(Vector3 pos, iTween.EaseType easeType, float time)
		{
			iTween.MoveTo(camera.gameObject, iTween.Hash("position", pos, "easetype", easeType, "time", time, "islocal", true));
		}

		public void SkillNormalHitShakeCam()
		{
			StartCoroutine(ShakeCamera(NORMAL_SHAKE, SHAKE_TIME));
		}

		public void SkillCriticalHitShakeCam()
		{
			StartCoroutine(ShakeCamera(CRITICAL_SHAKE, SHAKE_TIME));
		}

		/// <summary>The guild battle's boss shakes the ground as it appears.</summary>
		public void SandbagBossCameraEffectPlay()
		{
			StartCoroutine(ShakeCamera(CRITICAL_SHAKE, 1f));
		}

		private IEnumerator ShakeCamera(float amount, float time)
		{
			Vector3 offset = new Vector3(amount, amount, 0f);
			camera.transform.localPosition += offset;
			yield return new WaitForSeconds(time);
			camera.transform.localPosition -= offset;
		}
		#endregion
	}
}
