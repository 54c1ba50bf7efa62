/*
 * Shows one daily mission row in the arena mission list. SetData reads the mission's fixed
 * definition and the player's local progress, then fills the title, progress text and bar, reward
 * icon and amount, and picks one of three button states. Update moves the local reset time forward
 * and redraws the row once that time has passed. Clicking the enabled button sends a reward
 * request, and a successful reply marks the mission received and refreshes marks elsewhere.
 * SetData must run before the widgets are used, because it builds the cached references on its
 * first call.
 */
namespace MELNERIO
{
	using UnityEngine;
	using System.Collections.Generic;
	public class ArenaMissionListItem : MonoBehaviour
	{
		/// <summary>
		/// Values are the keys into the dictionary from UI.GetUIChildList and start at 1, so
		/// changing them breaks the lookups in OnInitialize.
		/// </summary>
		enum Parts
		{
			TitleLabel = 1,
			ProgressBar,
			ProgressValue,
			RewardIcon,
			RewardQty,
			CompensationBtn,
			CompleteMark,
		}

		UILabel _title;
		UISlider _progressBar;
		UILabel _progressValue;
		UITexture _rewardIcon;
		UILabel _rewardQty;
		UIButton _compensationBtn;
		GameObject _completeMark;
		
		bool _isInitialize = false;

		/// <summary>
		/// Stays -1 until SetData assigns an ID, yet Update looks this ID up every frame.
		/// </summary>
		int _missionID = -1;


		//----------------------------
		void Update()
		{
			DailyMission dailyMissionLocalData = SelfInfo.Instance.DailyMissions.GetDailyMission( _missionID );

			if( dailyMissionLocalData != null )
			{
				bool isResetMission = false;
				// 데일리 퀘스트 리셋 시간 체크
				while( dailyMissionLocalData.NextResetTime <= ServerTime.Now )
				{
					isResetMission = true;
					dailyMissionLocalData.NextResetTime = dailyMissionLocalData.NextResetTime.AddDays( 1 );
				}
				if( isResetMission )
				{
					dailyMissionLocalData.Reset();
					SetData( _missionID );
				}
			}
		}
		
		
		void OnInitialize()
		{
			Dictionary<int, GameObject> goList = UI.GetUIChildList<GameObject>( gameObject );
			
			_title				= goList[(int)Parts.TitleLabel].GetComponent<UILabel>();
			_progressBar		= goList[(int)Parts.ProgressBar].GetComponent<UISlider>();
			_progressValue		= goList[(int)Parts.ProgressValue].GetComponent<UILabel>();
			_rewardIcon			= goList[(int)Parts.RewardIcon].GetComponent<UITexture>();
			_rewardQty			= goList[(int)Parts.RewardQty].GetComponent<UILabel>();
			_compensationBtn	= goList[(int)Parts.CompensationBtn].GetComponent<UIButton>();
			// The handler is added only here, and the _isInitialize guard keeps it from being
			// added again on later SetData calls.
			EventDelegate.Add( _compensationBtn.onClick, CompensationButtonClick );
			_completeMark		= goList[(int)Parts.CompleteMark];

			_isInitialize = true;
		}
		

		public void SetData( int id )
		{
			if( !_isInitialize ) OnInitialize();

			_missionID = id;

			BaseData.DailyMission dailyMissionBase	= Singleton<BaseData>.Instance.GetDailyMission( _missionID );
			DailyMission dailyMissionLocalData		= SelfInfo.Instance.DailyMissions.GetDailyMission( _missionID );
			BaseData.DailyMission.MISSION_STATE missionState = BaseData.DailyMission.MISSION_STATE.MISSION_DOING;
			// IsReceived == 1 wins; otherwise points below GoalQty mean in progress and points at
			// or above it mean waiting for the reward. With no local data, or IsReceived other
			// than 0 or 1 with points below goal, the state stays DOING.
			if( dailyMissionLocalData != null )
			{
				if( dailyMissionLocalData.IsReceived == 1 )
				{
					// 보상 받기 끝
					missionState = BaseData.DailyMission.MISSION_STATE.MISSION_GET_REWARD;
				}
				else if( dailyMissionLocalData.IsReceived == 0 && dailyMissionLocalData.Point < dailyMissionBase.GoalQty )
				{
					// 미션중
					missionState = BaseData.DailyMission.MISSION_STATE.MISSION_DOING;
				}
				else if( dailyMissionLocalData.Point >= dailyMissionBase.GoalQty )
				{
					// 보상 받기 대기
					missionState = BaseData.DailyMission.MISSION_STATE.MISSION_COMP;
				}
			}
			
			_title.text = dailyMissionBase.GetName;

			int curCount = 0;
			if( dailyMissionLocalData != null ) curCount = dailyMissionLocalData.Point;
			// The text is clamped to the goal, so 7 points against a goal of 5 shows "5/5", but
			// the bar value is not clamped here and gets 1.4.
			_progressValue.text = Util.StringFormat( Mathf.Min( curCount, dailyMissionBase.GoalQty ).ToString(), "/", dailyMissionBase.GoalQty.ToString() );
			_progressBar.value = (float)curCount / (float)dailyMissionBase.GoalQty;

			if( dailyMissionBase.RewardType == BaseData.Achievement.REWARD.SHOPDATA )
			{
				// For SHOPDATA rewards, RewardQty is used as a shop item ID rather than as an
				// amount.
				ShopData.ShopItemData reward = Singleton<ShopData>.Instance.GetShopItem( dailyMissionBase.RewardQty );
				_rewardIcon.mainTexture = Util.GetMaterialTexture( reward.ImageName );
				_rewardQty.text = Util.GetShopDataValueStr( reward );
			}
			else
			{
				// Other reward types index RewardImageName by the enum value of RewardType.
				_rewardIcon.mainTexture = Util.GetMaterialTexture( BaseData.Achievement.RewardImageName[(int)dailyMissionBase.RewardType] );
				_rewardQty.text = Util.GetNumberStr( dailyMissionBase.RewardQty );
			}


			// Only the COMP state enables the collider, so clicks reach CompensationButtonClick
			// only while a reward is waiting.
			switch( missionState )
			{
			case BaseData.DailyMission.MISSION_STATE.MISSION_DOING:
				{
					_compensationBtn.UpdateButtonColor( false, null );
					_compensationBtn.GetComponent<BoxCollider>().enabled = false;
					_completeMark.SetActive( false );
				}
				break;
			case BaseData.DailyMission.MISSION_STATE.MISSION_COMP:
				{
					_compensationBtn.UpdateButtonColor( true, null );
					_compensationBtn.GetComponent<BoxCollider>().enabled = true;
					_completeMark.SetActive( false );
				}
				break;
			case BaseData.DailyMission.MISSION_STATE.MISSION_GET_REWARD:
				{
					_compensationBtn.UpdateButtonColor( false, null );
					_compensationBtn.GetComponent<BoxCollider>().enabled = false;
					_completeMark.SetActive( true );
				}
				break;
			}
		}


		//----------------------------
		private void CompensationButtonClick()
		{
			RequestMissionReward();
		}


		//----------------------------
		void RequestMissionReward()
		{
			HTTPRequest req = new HTTPRequest( "questClearReward" );
			req.EncodeInt( "MissionID", _missionID );
			NetSingleton< GameHTTPHandler_Clone >.instance.SendRequest( req, ResponseMissionReward );
		}

		void ResponseMissionReward( HTTPResponse res, params object[] param )
		{
			// A missing or null RewardTake does nothing; false shows message 1953 and leaves the
			// row unchanged.
			if( res.DecodeDic().ContainsKey( "RewardTake" ) == true && !res.DecodeDic()["RewardTake"].IsDataNull() )
			{
				if( !res.DecodeDic()["RewardTake"].DecodeBool() )
				{
					MessagePopup.OK( _Lang.Str( 1953 ), "확인", null, "OnOKClicked", null );
					return;
				}

				// Set before SetData so the redraw shows the complete mark and disables the
				// button.
				SelfInfo.Instance.DailyMissions.GetDailyMission( _missionID ).IsReceived = 1;
				SetData( _missionID );
				ContentsViewBase.GetView<ArenaView>( ViewNo.kArenaView ).SetMissionNoticeMark();
				MonoSingleton<FixedUI>.Instance.SetNewMail();
				MessagePopup.OK( _Lang.Str( 1878 ), "확인", null, "OnOKClicked", null );
			}
		}
	} // class
}
