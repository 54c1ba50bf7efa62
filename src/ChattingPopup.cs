/*
 * Drives the chat window: it builds the UI from a prefab, turns typed text into normal or guild
 * chat sends, and turns incoming messages into stacked label rows. OnInitialize registers
 * AddNewChatLabel and AddNewGuildLabel with ChattingManager, and Update hands the same pair over
 * again every frame, along with checking the Return key, the input label's pivot and the
 * repeat-send window. Sending goes through OnEnterClick, which applies the block timer, a
 * five-message flood limit and the banned-word filter, then picks the target by _isNormalChat. The
 * channel picker pages ten buttons at a time and stores each button's channel in its object name.
 */
using UnityEngine;
using System.Collections.Generic;
using static MELNERIO.BaseData;

namespace MELNERIO
{				
	public class ChattingPopup : PopupBase
	{
		Transform _prefabRoot;
		public Transform _ChatListTrans;
		/// <summary>
		/// Caps both row lists and the log; a row list that reaches this count right after an add
		/// drops its oldest row, so at most 99 rows stay on screen.
		/// </summary>
		const int MAX_CHATTINGLOG = 100;
		/// <summary>
		/// Only used as MAX_LINEWIDTH - 370, which gives the 770-wide threshold at which Update
		/// switches the input label's pivot.
		/// </summary>
		const int MAX_LINEWIDTH = 1140;
        const float CHECK_INTERVAL = 5f;
        const int MAX_CHATT_REPEAT_ALLOW = 5;

        /// <summary>
        /// Holds every text that OnEnterClick has taken in since the window last reset; its size,
        /// not its content, triggers a block. The flood-control fields are static, so counts and
        /// the block step carry over when the popup is destroyed and rebuilt.
        /// </summary>
        static List<string> tempChattArray = new List<string>();
        /// <summary>
        /// Seconds since the last accepted send; Update clears the window once this reaches
        /// CHECK_INTERVAL.
        /// </summary>
        static float tickChecker = 0f;
        static bool isRepeatChatt = false;
        /// <summary>
        /// Index into CHATT_BLOCK_TIME for the next block; nothing shown here ever lowers it, so
        /// escalation persists for as long as the static field lives.
        /// </summary>
        static int blockTimeCounter = 0;
		static float[] CHATT_BLOCK_TIME = new float[] { 10f, 30f, 60f };

		List<GameObject> _chatList;

		/// <summary>
		/// Chooses the target of OnEnterClick: true sends to the normal channel, false to the
		/// guild.
		/// </summary>
		bool _isNormalChat = true;
		string _sendText = string.Empty;

		public static bool _Activate = false;
		/// <summary>
		/// Draft input saved by OnDestroy and put back into the input box by OnInitialize, so
		/// unsent text survives the popup being rebuilt.
		/// </summary>
		public static string _inputStr = string.Empty; 

		Equipment _baseEquip;
		Character _baseChar;

		UILabel _myChatting;
		UIInput _inputBox;

		Transform _labelClipTrans;
		/// <summary>
		/// True while the input label is pivoted BottomRight for long text; OnEnterClick sets it so
		/// the next Update resets the pivot and position.
		/// </summary>
		bool _pivotCheck = false;
		Vector3 _initLabelPos;
		
		UILabel _channelLabel;

		Vector4 _originListPanelPos;

		List<GameObject> _guildChatList;

		List<string> _chattingLog;

		// 채널 선택 쪽.
		Transform _channelButtons;
		Transform _buttonList;
		/// <summary>
		/// Zero-based page of ten channel buttons; page 2 covers channel indexes 20 to 29.
		/// </summary>
		int _currChannelButtonPage;

		UIButton _enterButton;
		UIButton _channelChangeButton;
		UIButton _normalChattingButton;
		UIButton _guildChattingButton;
		UIButton _closeButton;

		UILabel _channelChangeLabel;

		UIButton _prevButton;
		UIButton _nextButton;

		GameObject _newGuildChattingMark;

		protected override void OnInitialize()
		{
			_prefabRoot = ResourceLoader.CreatePrefab("RenewalPrefab/ChattingPopup", transform).transform;

			_ChatListTrans = _prefabRoot.FindChild("List").transform;

			_channelLabel = _prefabRoot.FindChild( "Channel" ).GetComponent< UILabel >();
			// ServerIdx -1 shows the fallback text; any other index is shown 1-based, so ServerIdx
			// 0 displays as 1.
			if( MonoSingleton<ChattingManager>.Instance.ServerIdx != -1 )
				_channelLabel.text = Util.StringFormat(_Lang.Str(106), (MonoSingleton<ChattingManager>.Instance.ServerIdx + 1).ToString());
			else
				_channelLabel.text = _Lang.Str(229);

			_initLabelPos = new Vector3(216f, -216f, -1f);

			_myChatting = _prefabRoot.FindChild("ChatBox/LabelClip/ChattLabel").GetComponent<UILabel>();
			
			_inputBox = _prefabRoot.FindChild("ChatBox/bg").GetComponent<UIInput>();
			_inputBox.characterLimit = ChattingManager.MAX_CHARS;
			
			_labelClipTrans = _prefabRoot.FindChild("ChatBox/LabelClip");
			
			_chatList = new List<GameObject>();
			_guildChatList = new List<GameObject> ();

			// Registers the two row builders with the manager; Update passes the same pair again
			// on every frame.
			MonoSingleton<ChattingManager>.Instance.StartChatPopup( AddNewChatLabel, AddNewGuildLabel );

	
			_originListPanelPos = _prefabRoot.FindChild("List").GetComponent<UIPanel>().baseClipRegion;

			_inputBox.value = _inputStr;

			_channelButtons = _prefabRoot.FindChild( "ChannelButtons" );
			_buttonList = _channelButtons.FindChild("ButtonList");

			_enterButton = _prefabRoot.FindChild("ChatBox/Enter").GetComponent<UIButton >();
			EventDelegate.Add( _enterButton.onClick, OnEnterClick );

			_channelChangeButton = _prefabRoot.FindChild( "BtnChannelChange" ).GetComponent< UIButton >();
			EventDelegate.Add( _channelChangeButton.onClick, OnChangeClick );

			_normalChattingButton = _prefabRoot.FindChild("BtnNormal").GetComponent<UIButton > ();
			EventDelegate.Add( _normalChattingButton.onClick, OnNormalChatClick );

			_guildChattingButton = _prefabRoot.FindChild("BtnGuild").GetComponent<UIButton > ();
			EventDelegate.Add( _guildChattingButton.onClick, OnGuildChatClick );

			_newGuildChattingMark = _guildChattingButton.transform.FindChild("NewGuildChatting").gameObject;

			_closeButton = _prefabRoot.FindChild("BtnClose").GetComponent<UIButton > ();
			EventDelegate.Add( _closeButton.onClick, OnCloseClick );

			_channelChangeLabel = _prefabRoot.FindChild( "BtnChannelChange/Label" ).GetComponent< UILabel >();

			_prevButton = _prefabRoot.FindChild( "ChannelButtons/Prev" ).GetComponent< UIButton >();
			EventDelegate.Add( _prevButton.onClick, OnPrevClick );

			_nextButton = _prefabRoot.FindChild( "ChannelButtons/Next" ).GetComponent< UIButton >();
			EventDelegate.Add( _nextButton.onClick, OnNextClick );

			for( int i = 0; i < _buttonList.childCount; i++ )
			{
				UIButton button = _buttonList.GetChild( i ).GetComponent< UIButton >();

				// The delegate targets OnChannelClick by name, with the button's own GameObject as
				// its argument; OnChannelClick reads the channel from that object's name, which
				// SetChannelButtonList sets.
				EventDelegate del = new EventDelegate( gameObject.GetComponent<ChattingPopup>(), "OnChannelClick" );
				del.parameters[ 0 ].obj = button.gameObject;

				EventDelegate.Add( button.onClick, del );
			}
		}
		
		//------ 팝업 기능 -------//
		
		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);

			// The guild tab is visible only when the player has a guild, and the new-message mark
			// mirrors the stored flag.
			_guildChattingButton.gameObject.SetActive( SelfInfo.Instance.GuildInfo.HasGuild );

			_newGuildChattingMark.SetActive( SelfInfo.Instance.UserInfo.NewGuildChatting );

			_channelChangeLabel.text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName( MonoSingleton<ChattingManager>.Instance.CurrentChannel );
		}
		
		public override void ClosePopup()
		{
    		base.ClosePopup();
		}
		
		void OnDestroy()
		{			
			_inputStr = _inputBox.value;
			_Activate = false;
		}

		void SetChannel( int index )
		{
			// Picking the channel that is already current changes nothing and only posts a local
			// notice into the chat list.
			if( index == MonoSingleton<ChattingManager>.Instance.CurrentChannel )
			{
				MonoSingleton<ChattingManager>.Instance.AddChat( new ChattingManager.ChannelMsg( Util.StringFormat("[FFDC8C]", _Lang.Str(903))) );
				return;
			}
			
			_channelChangeLabel.text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName( index );
			
			MonoSingleton<ChattingManager>.Instance.ChangeChannel( index );
		}
		
		void OnChangeClick()
		{
			// A negative ServerIdx leaves the picker closed.
			if( MonoSingleton<ChattingManager>.Instance.ServerIdx < 0 )
				return;
			
			if( _channelButtons.gameObject.activeInHierarchy )
			{
				_channelButtons.gameObject.SetActive( false );
			}
			else
			{
				_channelButtons.gameObject.SetActive( true );
				_inputBox.isSelected = false;
				
				// Opens on the page that holds ServerIdx: ServerIdx 23 gives page 2.
				_currChannelButtonPage = MonoSingleton<ChattingManager>.Instance.ServerIdx / 10;

				SetChannelButtonList();
			}
		}
		
		void SetChannelNum()
		{
			if( MonoSingleton<ChattingManager>.Instance.ServerIdx != -1 )
				_channelLabel.text = Util.StringFormat(_Lang.Str(106), (MonoSingleton<ChattingManager>.Instance.ServerIdx + 1).ToString());
			else
				_channelLabel.text = _Lang.Str(229);
		}
		
		public void CheckEmptyLog()
		{
			// Removes only one entry from the front when the log is at capacity, so the cap holds
			// only if this runs before every add.
			if(_chattingLog.Count >= MAX_CHATTINGLOG)
			{
				_chattingLog.RemoveAt(0);
			}
		}
		
		public void OnCloseClick()
		{
			ClosePopup();
		}
		
		void OnSubmit()
		{
			_inputBox.isSelected = true;
		}

		void OnGuildChatResponse( HTTPResponse res, params object[] param )
		{

		}
		
		public void OnEnterClick()
		{
			if( _channelButtons.gameObject.activeInHierarchy )
			{
				_channelButtons.gameObject.SetActive( false );
			}

			// Forcing this true makes the next Update see the emptied label below the width
			// threshold and restore the BottomLeft pivot and the initial position.
			_pivotCheck = true;
			
			// The text is read from the display label rather than from _inputBox.value, and both
			// are cleared before the empty check, so even an empty submit wipes the box.
			_sendText = _myChatting.text;

			_inputBox.value = string.Empty;
            _inputBox.label.text = string.Empty;
			
			_myChatting.text = string.Empty;
			
			if(string.IsNullOrEmpty(_sendText))
				return;

			// Newlines become spaces, so the sent text holds no line breaks.
			_sendText = _sendText.Replace( '\n', ' ' );

            // 블락걸려있을땐 채팅 요청 보내지 않음.
			if( ChattingManager.BlockTime > 0 )
			{
                // While a block is running nothing is recorded or sent; the notice shows the
                // remaining seconds after Convert.ToInt32 rounds them.
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChannelMsg(string.Format( _Lang.Str(1566), System.Convert.ToInt32(ChattingManager.BlockTime))));
                return;

			}
            

			// 반복채팅 중 리밋에 도달했을 때는 차단시키고 리스트 비움.
            tempChattArray.Add(_sendText);
            // Every attempt is added before this check, including ones the filter later rejects,
            // so within one window four attempts pass and the fifth starts a block instead of
            // being sent.
            if (tempChattArray.Count >= MAX_CHATT_REPEAT_ALLOW)
            {
                isRepeatChatt = false;
                
				// Escalates 10s, 30s, then 60s: counter 0 gives 10 and becomes 1, counter 1 gives
				// 30 and becomes 2, and after that the counter is pulled back to 2, so every later
				// block is 60s.
				if( blockTimeCounter + 1 >= 3 )
				{
					blockTimeCounter = 2;
				}

                ChattingManager.BlockTime = CHATT_BLOCK_TIME[blockTimeCounter++];

                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChannelMsg(string.Format(_Lang.Str(1566), System.Convert.ToInt32(ChattingManager.BlockTime))));
                // Clearing the list, with the timer already stopped above, starts a fresh count
                // once the block ends.
                tempChattArray.Clear();

                return;
            }

            // 리밋 체크
            isRepeatChatt = true;
            // Each accepted attempt restarts the five-second window, so the list empties only
            // after a five-second pause between sends.
            tickChecker = 0f;

			if( Singleton<BaseData>.Instance.BannedWordFilter(_sendText, BannedWord.FilterType.CHAT) )
			{
				// A filtered message is replaced and shown locally under the player's nick, and
				// nothing is sent.
				_sendText = DGWMsg.BANNEDWORD_CHAT;
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChatMsg(SelfInfo.Instance.UserInfo.Nick, _sendText));
                
				return;
			}

			// Guild or normal send follows the tab that was last picked.
			if( !_isNormalChat )
			{
				MonoSingleton<ChattingManager>.Instance.SendGuildChatMsg( _sendText );
			}

			else
				MonoSingleton<ChattingManager>.Instance.SendChatMsg( _sendText );

		}
		
		void OnNormalChatClick()
		{
			if(_isNormalChat)
				return;

			// Each tab handler returns early when its tab is already active, then swaps the
			// checkmarks and list visibility and resets the scroll position of the list now shown.
			_prefabRoot.FindChild("BtnNormal/Checkmark").gameObject.SetActive(true);
			_prefabRoot.FindChild("BtnGuild/Checkmark").gameObject.SetActive(false);
			_ChatListTrans.gameObject.SetActive(true);
			_prefabRoot.FindChild("GuildList").gameObject.SetActive(false);
			_ChatListTrans.GetComponent<UIScrollView>().ResetPosition();

			_isNormalChat = true;
		}
		
		void OnGuildChatClick()
		{
			if(!_isNormalChat)
				return;
			
			_prefabRoot.FindChild("BtnNormal/Checkmark").gameObject.SetActive(false);
			_prefabRoot.FindChild("BtnGuild/Checkmark").gameObject.SetActive(true);
			// Opening the guild tab clears the new-guild-message mark.
			_newGuildChattingMark.SetActive(false);
			_ChatListTrans.gameObject.SetActive(false);
			_prefabRoot.FindChild("GuildList").gameObject.SetActive(true);	
			_prefabRoot.FindChild("GuildList").GetComponent<UIScrollView>().ResetPosition();

			_isNormalChat = false;
		}
		
		void Update()
		{
            if(isRepeatChatt)
            {
                // The window check runs before deltaTime is added, so the list clears on the first
                // frame after five seconds have built up.
                if( tickChecker >= CHECK_INTERVAL )
                {
                    tickChecker = 0f;
                    tempChattArray.Clear();
                    isRepeatChatt = false;
                }

                tickChecker += Time.deltaTime;
            }
            
			// The channel label is refreshed on every frame, so ServerIdx changes made elsewhere
			// show up without a callback.
			SetChannelNum();
			
			if(!_pivotCheck)
			{
				// Once the typed text is at least 770 wide, the label pivots BottomRight so it
				// grows leftward from a fixed right edge; dropping below the threshold restores
				// BottomLeft and the starting position.
				if(_myChatting.printedSize.x >= MAX_LINEWIDTH - 370)
				{
					_myChatting.pivot = UIWidget.Pivot.BottomRight;
					_pivotCheck = true;
				}
			}
			else
			{
				if(_myChatting.printedSize.x < MAX_LINEWIDTH - 370)
				{
					_myChatting.pivot = UIWidget.Pivot.BottomLeft;
					_myChatting.transform.localPosition = _initLabelPos;
					_pivotCheck = false;
				}
			}		
			
			if( Input.GetKeyDown( KeyCode.Return ) )
			{
				// Return submits the same way as the Enter button.
				_inputBox.isSelected = false;
				OnEnterClick();
			}

			MonoSingleton<ChattingManager>.Instance.UpdateChatPopup( AddNewChatLabel, AddNewGuildLabel );
		}

		string MakeSentenceToItemFront( ChattingManager.SystemMsg systemMsg )
		{
			string message = string.Empty;

			// Cubic-use and ticket-use messages take a fixed template with the nick and
			// LocationStr; other messages are matched by comparing LocationStr with localized
			// strings, and a location that matches none yields an empty string.
			if( systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CUBIC_USE || systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CHAR_TICKET_USE ) 
			{

				// Util.StringFormat joins the template with a single space before string.Format
				// fills it in.
				message = string.Format( Util.StringFormat(_Lang.Str( 1280 ), " "), systemMsg.Nick, systemMsg.LocationStr );

				return message;
			}

			if( systemMsg.LocationStr == _Lang.Str( 62 ) )
			{
				message = string.Format( Util.StringFormat(_Lang.Str( 1210 ), " "), systemMsg.Nick );
			}

			else if( systemMsg.LocationStr == _Lang.Str( 61 ) )
			{
				message = string.Format( Util.StringFormat(_Lang.Str( 1316 ), " "), systemMsg.Nick );
			}

			else if( systemMsg.LocationStr == _Lang.Str( 63 ) )
			{
				message = string.Format( Util.StringFormat(_Lang.Str( 1247 ), " "), systemMsg.Nick );
			}

			else if( systemMsg.LocationStr == _Lang.Str( 39 ) )
			{
				message = string.Format( Util.StringFormat(_Lang.Str( 1281 ), " "), systemMsg.Nick, systemMsg.DungeonName );
			}

			else if( systemMsg.LocationStr == _Lang.Str( 602 ) )
			{
				message = string.Format( Util.StringFormat(_Lang.Str( 1349 ), " "), systemMsg.Nick );
			}

			return message;
		}
		
		string MakeSentenceToItemBehind( ChattingManager.SystemMsg systemMsg )
		{
			string message = string.Empty;

			if( systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CUBIC_USE || systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CHAR_TICKET_USE ) 
			{
				// Builds the longer sentence for the same location cases; cubic and ticket use
				// take the character's GradeStar from base data, while the other branches use the
				// message's GradeStar and look up the ID as equipment or as a character, depending
				// on the location.
				message = string.Format( _Lang.Str( 1475 ), systemMsg.Nick, systemMsg.LocationStr, Singleton<BaseData>.Instance.GetCharacter( systemMsg.ID ).Name, Singleton<BaseData>.Instance.GetCharacter( systemMsg.ID ).GradeStar );

				return message;
			}

			if( systemMsg.LocationStr == _Lang.Str( 62 ) )
			{
				message = string.Format( _Lang.Str( 1459 ), systemMsg.Nick, Singleton<BaseData>.Instance.GetEquipment( systemMsg.ID ).GetName, systemMsg.GradeStar );
			}
			
			else if( systemMsg.LocationStr == _Lang.Str( 61 ) )
			{
				message = string.Format( _Lang.Str( 1488), systemMsg.Nick, Singleton<BaseData>.Instance.GetCharacter( systemMsg.ID ).Name, systemMsg.GradeStar );
			}
			
			else if( systemMsg.LocationStr == _Lang.Str( 63 ) )
			{
				message = string.Format( _Lang.Str( 1464 ), systemMsg.Nick, Singleton<BaseData>.Instance.GetEquipment( systemMsg.ID ).GetName, systemMsg.GradeStar );
			}
			
			else if( systemMsg.LocationStr == _Lang.Str( 39 ) )
			{
				message = string.Format( _Lang.Str( 1476 ), systemMsg.Nick, systemMsg.DungeonName, Singleton<BaseData>.Instance.GetEquipment( systemMsg.ID ).GetName, systemMsg.GradeStar );
			}
			
			else if( systemMsg.LocationStr == _Lang.Str( 602 ) )
			{
				message = string.Format( _Lang.Str( 1501 ), systemMsg.Nick, Singleton<BaseData>.Instance.GetCharacter( systemMsg.ID ).Name, systemMsg.GradeStar );
			}

			return message;
		}
		
		public void AddNewGuildLabel( ChattingManager.Message msg )
		{
			// Guild rows are built at once, with no resource wait and no collider sizing, unlike
			// AddNewChatLabel.
			string text = ChattingManager.MakeChatString( msg );

			if( string.IsNullOrEmpty( text ) )
				return;

			GameObject chat = Util.InstantiatePrefab("Prefab/Chat");
			chat.transform.parent = _prefabRoot.FindChild("GuildList");
			// Each new row starts at y 0 and older rows move down by its height plus 5; a 40-high
			// label moves every older row down by 45.
			chat.transform.localPosition = new Vector3( 65f, 0f, 0f );
			chat.transform.localScale = Vector3.one;
			
			UILabel chatLabel = chat.transform.FindChild("label").GetComponent<UILabel>();
			UIDragScrollView dpc = chat.AddComponent<UIDragScrollView>();
            dpc.scrollView = _prefabRoot.FindChild("GuildList").GetComponent<UIScrollView>();

			Chat c = chat.GetComponent< Chat >();
			c.UserNick = msg.Nick;

			chatLabel.text = text;

			float nGap = (float)chatLabel.printedSize.y + 5f;
			for(int i=0; i < _guildChatList.Count; i++)
			{
				_guildChatList[i].transform.localPosition -= new Vector3(0f, nGap, 0f);
			}

			_guildChatList.Add( chat );
			
			// 최대 메세지수 넘어가면 지워버리기
			if(_guildChatList.Count >= MAX_CHATTINGLOG)
			{
				// Checked after the add, so the list holds at most 99 rows; the oldest GameObject
				// is destroyed as well as dropped from the list.
				Destroy(_guildChatList[0].gameObject);
				_guildChatList.RemoveAt(0);
			}

            dpc.scrollView.ResetPosition();

			// Adding any guild row clears the stored new-guild-message flag.
			SelfInfo.Instance.UserInfo.NewGuildChatting = false;
		}
		
		public void AddNewChatLabel( ChattingManager.Message msg )
		{
			string text = ChattingManager.MakeChatString( msg );

			if( string.IsNullOrEmpty( text ) )
				return;

			GameObject chat = Util.InstantiatePrefab("Prefab/Chat");
			chat.transform.parent = _ChatListTrans;
			chat.transform.localPosition = new Vector3( 65f, 0f, 0f );
			chat.transform.localScale = Vector3.one;
			
			UILabel chatLabel = chat.transform.FindChild("label").GetComponent<UILabel>();	
			BoxCollider bc = chat.GetComponent< BoxCollider >();
			UIDragScrollView dpc = chat.AddComponent<UIDragScrollView>();
			dpc.scrollView = _ChatListTrans.GetComponent<UIScrollView>();

			// Everything that needs the label's printed size runs inside this callback, so the row
			// object sits empty at y 0 until the callback fires and is only then filled, measured
			// and stacked.
			chatLabel.DoActionAfterFillResource( () =>
            { 

			    if ( msg.Type == ChattingManager.Message.MSG_TYPE.SYSTEM )
			    {
				    ChattingManager.SystemMsg systemMsg = msg as ChattingManager.SystemMsg;

				    // System rows keep the ID, location type and nick on the Chat component; chat
				    // and guild rows keep only the nick; other message types set nothing.
				    Chat c = chat.GetComponent< Chat >();
				    c.ID = systemMsg.ID;
				    c.LocationType = systemMsg.LocationType;
				    c.UserNick = systemMsg.Nick;
			    }

			    else if( msg.Type == ChattingManager.Message.MSG_TYPE.CHAT || msg.Type == ChattingManager.Message.MSG_TYPE.GUILD )
			    {
				    Chat c = chat.GetComponent<Chat>();
				    c.UserNick = msg.Nick;
			    }

			    chatLabel.text = text;

			    // The collider spans the label's width and printed height, and its center y scales
			    // with the printed height over the font size: a printed height of 60 with font
			    // size 30 doubles it.
			    bc.size = new Vector3( chatLabel.Size.x, chatLabel.printedSize.y );
			    bc.center = new Vector3( bc.center.x, bc.center.y * (chatLabel.printedSize.y / chatLabel.fontSize), bc.center.z ); 

			    float nGap = (float)chatLabel.printedSize.y + 5f;
			    for(int i=0; i < _chatList.Count; i++)
			    {
				    _chatList[i].transform.localPosition -= new Vector3(0f, nGap, 0f);
			    }

			    _chatList.Add( chat );

			    // 최대 메세지수 넘어가면 지워버리기
			    if(_chatList.Count >= MAX_CHATTINGLOG)
			    {
				    Destroy(_chatList[0].gameObject);
				    _chatList.RemoveAt(0);
			    }

			    dpc.scrollView.ResetPosition();
            } );
		}
		
		void SetChannelButtonList()
		{
			for( int i = _currChannelButtonPage * 10, count = (_currChannelButtonPage + 1) * 10; i < count; i++ )
			{
				// Buttons are reused by i % 10; slots past ServerCnt are hidden, so ServerCnt 25
				// on page 2 shows channels 021 to 025 and hides the other five.
				Transform child = _buttonList.GetChild( i % 10 );

				if( i >= MonoSingleton<ChattingManager>.Instance.ServerCnt )
				{
					child.gameObject.SetActive( false );
				}
				else
				{
					child.gameObject.SetActive( true );
					
					// The name holds the 1-based channel in three digits; index 12 becomes 013,
					// which OnChannelClick turns back into 12.
					child.name = ( i + 1 ).ToString("000");
					child.FindChild("Label").GetComponent< UILabel >().text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName( i );
					child.FindChild("Background").GetComponent< UISprite >().spriteName = ( i == (int)MonoSingleton<ChattingManager>.Instance.CurrentChannel ) ? "btn_sub_02" : "btn_sub_01" ;
				}

			}
			
			Transform prevPage = _channelButtons.FindChild( "Prev" );
			
			if( _currChannelButtonPage > 0 )
			{
				prevPage.gameObject.SetActive( true );
				// Labels the previous range: page 2 shows 011-020.
				prevPage.FindChild("Label").GetComponent< UILabel >().text = Util.StringFormat(((_currChannelButtonPage - 1) * 10 + 1).ToString("000"), "-", (_currChannelButtonPage * 10).ToString("000") );
			}
			else
			{
				prevPage.gameObject.SetActive( false );
			}
			
			Transform nextPage = _channelButtons.FindChild( "Next" );
			
			// Next appears only while channels exist beyond this page: with ServerCnt 25 on page
			// 1, 20 < 25, so it shows 021-025, with the upper end clamped to ServerCnt.
			if( ( _currChannelButtonPage + 1 ) * 10 < MonoSingleton<ChattingManager>.Instance.ServerCnt )
			{
				nextPage.gameObject.SetActive( true );
				nextPage.FindChild("Label").GetComponent< UILabel >().text = Util.StringFormat(((_currChannelButtonPage + 1) * 10 + 1).ToString("000"), "-", ( (_currChannelButtonPage + 2) * 10 <= MonoSingleton<ChattingManager>.Instance.ServerCnt ? (_currChannelButtonPage + 2) * 10 : MonoSingleton<ChattingManager>.Instance.ServerCnt).ToString("000"));
			}
			else
			{
				nextPage.gameObject.SetActive( false );
			}

			// Reposition runs after the active toggles so that hidden buttons leave no gaps.
			_buttonList.GetComponent< UIGrid >().Reposition();

			Transform bg = _channelButtons.FindChild( "BG" );
			
			// BG is hidden while the bounds are measured so its current size does not feed into
			// the new one; it is then sized to the bounds plus 10 on each axis.
			bg.gameObject.SetActive( false );
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( _channelButtons );
			bg.gameObject.SetActive( true );


			bg.GetComponent< UISprite >().Size = new Vector2( bounds.size.x + 10f, bounds.size.y + 10f );
		}
		
		void OnPrevClick()
		{
			if( _currChannelButtonPage > 0 )
			{
				_currChannelButtonPage--;
				
				SetChannelButtonList();
			}
		}
		
		void OnNextClick()
		{
			// Uses the same test that decides whether SetChannelButtonList shows the Next button.
			if( ( _currChannelButtonPage + 1 ) * 10 < MonoSingleton<ChattingManager>.Instance.ServerCnt ) 
			{
				_currChannelButtonPage++;
				
				SetChannelButtonList();
			}
		}


		
		void OnChannelClick( GameObject obj )
		{
			_channelButtons.gameObject.SetActive( false );
			
			// Converts a name such as 013 back into the zero-based index 12.
			SetChannel( System.Convert.ToInt32( obj.name ) - 1 );
		}
	}

}
