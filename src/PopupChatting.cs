/*
 * Drives the chat popup: a normal chat list, a guild chat list, a text input and a paged channel
 * picker. Awake looks up the UI parts, restores unsent text and hands AddNewChatLabel and
 * AddNewGuildLabel to ChattingManager, and Update passes the same pair on every frame so incoming
 * messages become list rows. OnEnterClick takes the typed text and runs it through a block timer,
 * a flood counter and a banned-word check. It then sends it through ChattingManager or, on the
 * guild tab, as an HTTP request. The flood counter lives in static fields, so its state carries
 * over when the popup is closed and reopened.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
	public class PopupChatting : UnityEngine.MonoBehaviour
	{
        /// <summary>
        /// In this class the flag is only ever cleared, in OnDestroy.
        /// </summary>
        public static bool Activate = false;

        /// <summary>
        /// Parent of the normal chat rows; it must carry a UIScrollView, because AddNewChatLabel
        /// and OnNormalChatClick fetch one from it.
        /// </summary>
        public Transform ChatListTrans;

		/// <summary>
		/// Rows in insertion order, oldest first, so index 0 is the row removed when the cap is
		/// reached.
		/// </summary>
		private List<GameObject> chatList;
        private List<GameObject> guildChatList;

        private List<string> chattingLog;

        /// <summary>
        /// Cap for both row lists: the oldest row is destroyed once the count reaches 100 after an
        /// add, so at most 99 rows remain.
        /// </summary>
        private const int MAX_CHATTINGLOG = 100;
		private const int MAX_LINEWIDTH = 1140;

        /// <summary>
        /// Static so unsent input outlives the popup: OnDestroy stores the input value here and
        /// Awake puts it back.
        /// </summary>
        public static string inputStr = string.Empty;

        private string sendText = string.Empty;

        BaseData.Equipment baseEquip;
		BaseData.Character baseChar;
		private UILabel myChatting;
		private UIInput inputBox;
        private bool isNormalChat = true;
        private Transform labelClipTrans;

        /// <summary>
        /// True while the input label is pivoted bottom-right, or after a send to force Update to
        /// reset the pivot and position.
        /// </summary>
        private bool pivotCheck = false;
        /// <summary>
        /// Local position put back whenever the input label returns to the bottom-left pivot.
        /// </summary>
        private Vector3 initLabelPos;

        /// <summary>
        /// Flood-control state is static and shared by every popup instance: messages counted in
        /// the current window, seconds since the last counted message, whether a window is open,
        /// and the index of the next block length.
        /// </summary>
        private static List<string> tempChattArray = new List<string>();
        private static float tickChecker = 0f;
        private static bool isRepeatChatt = false;
        private static int blockTimeCounter = 0;
        /// <summary>
        /// Block lengths in seconds, escalating: the first block lasts 10, the second 30, and every
        /// later one 60, because the index is clamped to the last entry.
        /// </summary>
        private static float[] CHATT_BLOCK_TIME = { 10f, 30f, 60f };
        private const float CHECK_INTERVAL = 5f;
        /// <summary>
        /// The fifth message counted inside one window sets a block instead of being sent.
        /// </summary>
        private const int MAX_CHATT_REPEAT_ALLOW = 5;

        private UILabel channelLabel;

        private Vector4 originListPanelPos;

        private Transform channelButtons;
        private Transform buttonList;
        /// <summary>
        /// Zero-based page of the channel picker; page p shows channels 10p+1 to 10p+10.
        /// </summary>
        private int currChannelButtonPage;

		//채팅은 100개까지만 저장

		// Use this for initialization
		void Awake()
		{
            channelLabel = transform.FindChild("Channel").GetComponent<UILabel>();
            // A ServerIdx of -1 means there is no numbered channel, so a fixed text is shown
            // instead of the 1-based index.
            if (MonoSingleton<ChattingManager>.Instance.ServerIdx != -1)
            {
                channelLabel.text = Util.StringFormat(_Lang.Str(106), (MonoSingleton<ChattingManager>.Instance.ServerIdx + 1).ToString());
            }
            else
            {
                channelLabel.text = _Lang.Str(229);
            }
            initLabelPos = new Vector3(216f, -216f, -1f);

            myChatting = transform.FindChild("ChatBox/LabelClip/ChattLabel").GetComponent<UILabel>();
			inputBox = transform.FindChild("ChatBox/bg").GetComponent<UIInput>();
			inputBox.characterLimit = ChattingManager.MAX_CHARS;

            labelClipTrans = transform.FindChild("ChatBox/LabelClip");

			chatList = new List<GameObject>();
            guildChatList = new List<GameObject>();

            // Registers the row callbacks; Update passes the same two methods to UpdateChatPopup
            // each frame.
            MonoSingleton<ChattingManager>.Instance.StartChatPopup(AddNewChatLabel, AddNewGuildLabel);

            // The guild tab button is only visible when the player belongs to a guild.
            transform.FindChild("BtnGuild").gameObject.SetActive(SelfInfo.Instance.GuildInfo.HasGuild);

            originListPanelPos = transform.FindChild("List").GetComponent<UIPanel>().baseClipRegion;

            inputBox.value = inputStr;

            channelButtons = transform.FindChild("ChannelButtons");
            buttonList = channelButtons.FindChild("ButtonList");

            transform.FindChild("BtnChannelChange/Label").GetComponent<UILabel>().text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName(MonoSingleton<ChattingManager>.Instance.CurrentChannel);
		}

        private void OnDestroy()
        {
            inputStr = inputBox.value;
            Activate = false;
        }

        private void SetChannel(int index)
        {
            // Choosing the channel already in use posts a notice into the chat instead of
            // switching.
            if (index == MonoSingleton<ChattingManager>.Instance.CurrentChannel)
            {
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChannelMsg(Util.StringFormat("[FFDC8C]", _Lang.Str(903))));
                return;
            }

            // The button label is updated before ChangeChannel is asked to switch.
            transform.FindChild("BtnChannelChange/Label").GetComponent<UILabel>().text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName(index);

            MonoSingleton<ChattingManager>.Instance.ChangeChannel(index);
        }

        // 채널 변경 버튼 합수
        private void OnChangeClick()
        {
            // The picker stays closed while there is no channel index, for example the -1 state
            // handled in Awake.
            if (MonoSingleton<ChattingManager>.Instance.ServerIdx < 0)
            {
                return;
            }

            if (NGUITools.GetActive(channelButtons.gameObject))
            {
                NGUITools.SetActive(channelButtons.gameObject, false);
            }
            else
            {
                channelButtons.gameObject.SetActive(true);
                inputBox.isSelected = false;

                // Opens on the page that holds the current server; ServerIdx 23 gives page 2,
                // channels 21 to 30.
                currChannelButtonPage = MonoSingleton<ChattingManager>.Instance.ServerIdx / 10;
                SetChannelButtonList();
            }
        }

        // 채널 인덱스값 채널 UILabel에 쓰기
        private void SetChannelNum()
        {
            // Called from Update every frame, so the channel text follows ServerIdx changes while
            // the popup is open.
            if (MonoSingleton<ChattingManager>.Instance.ServerIdx != -1)
            {
                channelLabel.text = Util.StringFormat(_Lang.Str(106), (MonoSingleton<ChattingManager>.Instance.ServerIdx + 1).ToString());
            }
            else
            {
                channelLabel.text = _Lang.Str(229);
            }
        }

        // 채팅 log 스택이 overflow 될 경우 제일 위 텍스트 제거
        public void CheckEmptyLog()
		{
			// Removes just one entry, so it keeps the log at the cap only if it is called before
			// each add.
			if(chattingLog.Count >= MAX_CHATTINGLOG)
            	chattingLog.RemoveAt(0);
		}

		public void OnCloseClick()
		{
			MonoSingleton<PopupManager>.Instance.ClosePopup();
		}
        private void OnSubmit()
        {
            inputBox.isSelected = true;
        }

        private void OnGuildChatResponse(HTTPResponse res, params object[] param)
        {
        }

		public void OnEnterClick()
        {
            // Sending closes an open channel picker.
            if (channelButtons.gameObject.activeInHierarchy)
            {
                channelButtons.gameObject.SetActive(false);
            }

            // Setting this makes the next Update see the now-empty label below 770 wide and reset
            // it to bottom-left at initLabelPos.
            pivotCheck = true;

            // Text is taken from the displayed label, and all three fields are cleared before any
            // check, so even a blocked or filtered message leaves the input empty.
            sendText = myChatting.text;

            inputBox.value = string.Empty;
            inputBox.label.text = string.Empty;
            myChatting.text = string.Empty;

            if(string.IsNullOrEmpty(sendText))
            {
                return;
            }

            //채팅 입력하고 블럭된 상황 필터
            sendText = sendText.Replace('\n', ' ');
            // Newlines have just been turned into spaces; while a block is running the message is
            // dropped and the remaining time is shown as a whole number.
            if (ChattingManager.BlockTime > 0)
            {
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChannelMsg(string.Format(_Lang.Str(1566), Convert.ToInt32(ChattingManager.BlockTime))));
                return;
            }

            // Every non-empty message is counted, whatever it says. Because each counted send
            // resets tickChecker, the window runs from the latest message: sends at 0, 4, 8, 12
            // and 16 seconds all fall in one window, and the fifth sets a block.
            tempChattArray.Add(sendText);
            if (tempChattArray.Count >= MAX_CHATT_REPEAT_ALLOW)
            {
                isRepeatChatt = false;
                // Clamp before indexing: counter 0 gives 10s, 1 gives 30s, 2 gives 60s, and from
                // then on it is clamped back to 2, so 60 repeats.
                if (blockTimeCounter + 1 >= CHATT_BLOCK_TIME.Length)
                {
                    blockTimeCounter = CHATT_BLOCK_TIME.Length - 1;
                }
                ChattingManager.BlockTime = CHATT_BLOCK_TIME[blockTimeCounter++];
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChannelMsg(string.Format(_Lang.Str(1566), Convert.ToInt32(ChattingManager.BlockTime))));
                // The message that set the block is not sent, and counting starts over once the
                // block ends.
                tempChattArray.Clear();
                return;
            }
            else
            {
                isRepeatChatt = true;
                tickChecker = 0f;
            }

            // A message with a banned word is not sent; its replacement text is only added to the
            // local chat under the player's own nick.
            if (Singleton<BaseData>.Instance.BannedWordFilter(sendText, BaseData.BannedWord.FilterType.CHAT))
            {
                sendText = DGWMsg.BANNEDWORD_CHAT;
                MonoSingleton<ChattingManager>.Instance.AddChat(new ChattingManager.ChatMsg(SelfInfo.Instance.UserInfo.Nick, sendText));
            }
            else
            {
                // isNormalChat, set by the tab buttons, chooses the route: the chat manager for
                // normal chat, or a "guild/chat" HTTP request with a Message field for guild chat.
                if (isNormalChat)
                {
                    MonoSingleton<ChattingManager>.Instance.SendChatMsg(sendText);
                }
                else
                {
                    HTTPRequest req = new HTTPRequest("guild/chat");
                    req.EncodeStr("Message", sendText);
                    NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnGuildChatResponse);
                }
            }

            
		}

        private void OnNormalChatClick()
        {
            // Ignored when already on the normal tab; otherwise swaps the checkmarks and visible
            // list and rewinds the scroll view.
            if (isNormalChat)
                return;

            transform.FindChild("BtnNormal/Checkmark").gameObject.SetActive(true);
            transform.FindChild("BtnGuild/Checkmark").gameObject.SetActive(false);

            ChatListTrans.gameObject.SetActive(true);
            transform.FindChild("GuildList").gameObject.SetActive(false);
            ChatListTrans.GetComponent<UIScrollView>().ResetPosition();

            isNormalChat = true;
        }

        private void OnGuildChatClick()
        {
            // Mirror of OnNormalChatClick for the guild tab; it also switches OnEnterClick to the
            // guild HTTP route.
            if (!isNormalChat)
                return;
            transform.FindChild("BtnNormal/Checkmark").gameObject.SetActive(false);
            transform.FindChild("BtnGuild/Checkmark").gameObject.SetActive(true);

            ChatListTrans.gameObject.SetActive(false);
            transform.FindChild("GuildList").gameObject.SetActive(true);
            transform.FindChild("GuildList").GetComponent<UIScrollView>().ResetPosition();

            isNormalChat = false;
        }

        private void Update()
        {
            #region 채팅입력시 라벨 텍스쳐 위치보정
            // Ends the flood window after CHECK_INTERVAL seconds with no new message. The time is
            // added after the check, so expiry is seen on the first frame where the total has
            // reached 5.
            if (isRepeatChatt)
            {
                if (tickChecker >= CHECK_INTERVAL)
                {
                    tickChecker = 0f;
                    tempChattArray.Clear();
                    isRepeatChatt = false;
                }
                tickChecker += Time.deltaTime;
            }

            // 채팅 입력시 입력창 라벨의 Pivot을 Bottom-Left(기본값)로 설정했다가,
            // 라벨 입력 중 라벨의 길이가 기준 폭을 넘어가는 순간 Pivot을 Bottom-Right로 변경
            // 라벨의 길이가 기준 폭 안으로 들어오면 Pivot을 다시 Bottom-Left로 변경

            SetChannelNum();
            // pivotCheck holds the current state, so the pivot changes only when 770 is crossed.
            // The position is restored only on the way back to bottom-left; switching to
            // bottom-right leaves it as is.
            if (pivotCheck)
            {
                if (myChatting.printedSize.x < 770f)
                {
                    myChatting.pivot = UIWidget.Pivot.BottomLeft;
                    myChatting.transform.localPosition = initLabelPos;

                    pivotCheck = false;
                }
            }
            else
            {
                if (myChatting.printedSize.x >= 770f)
                {
                    myChatting.pivot = UIWidget.Pivot.BottomRight;

                    pivotCheck = true;
                }
            }
            #endregion

            if (Input.GetKeyDown(KeyCode.Return))
            {
                // Return also sends; the input is deselected before the message is processed.
                inputBox.isSelected = false;
                OnEnterClick();
            }

            // Each frame the manager may hand pending messages to the two row builders.
            MonoSingleton<ChattingManager>.Instance.UpdateChatPopup(AddNewChatLabel, AddNewGuildLabel);
        }

        /// <summary>
        /// Builds the opening part of a system message. CUBIC_USE and CHAR_TICKET_USE are matched
        /// by type before the string tests; the rest are matched by comparing LocationStr with
        /// localized strings, and the first match wins. A message matching no case gives an empty
        /// string.
        /// </summary>
        private string MakeSentenceToItemFront(ChattingManager.SystemMsg systemMsg)
        {
            string sentence = string.Empty;

            if (systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CUBIC_USE || systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CHAR_TICKET_USE)
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1280), " "), systemMsg.Nick, systemMsg.LocationStr);
            }
            else if (systemMsg.LocationStr == _Lang.Str(62))
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1210), " "), systemMsg.Nick);
            }
            else if (systemMsg.LocationStr == _Lang.Str(61))
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1316), " "), systemMsg.Nick);
            }
            else if (systemMsg.LocationStr == _Lang.Str(63))
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1247), " "), systemMsg.Nick);
            }
            else if (systemMsg.LocationStr == _Lang.Str(39))
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1281), " "), systemMsg.Nick, systemMsg.DungeonName);
            }
            else if (systemMsg.LocationStr == _Lang.Str(602))
            {
                sentence = string.Format(Util.StringFormat(_Lang.Str(1349), " "), systemMsg.Nick);
            }

            return sentence;
        }

        /// <summary>
        /// Same case order as MakeSentenceToItemFront, but builds the full sentence with a name
        /// looked up by ID. The character table is used for the cubic/ticket cases and strings 61
        /// and 602, the equipment table for 62, 63 and 39. Only the cubic/ticket case takes the
        /// grade from the character data instead of the message.
        /// </summary>
        private string MakeSentenceToItemBehind(ChattingManager.SystemMsg systemMsg)
        {
            string sentence = string.Empty;

            if (systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CUBIC_USE || systemMsg.LocationType == ChattingManager.SystemMsg.LOCATION_TYPE.CHAR_TICKET_USE)
            {
                sentence = string.Format(_Lang.Str(1475),
                    systemMsg.Nick, systemMsg.LocationStr, Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).GradeStar);
            }
            else if (systemMsg.LocationStr == _Lang.Str(62))
            {
                sentence = string.Format(_Lang.Str(1459),
                    systemMsg.Nick, Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, systemMsg.GradeStar);
            }
            else if (systemMsg.LocationStr == _Lang.Str(61))
            {
                sentence = string.Format(_Lang.Str(1488),
                    systemMsg.Nick, Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, systemMsg.GradeStar);
            }
            else if (systemMsg.LocationStr == _Lang.Str(63))
            {
                sentence = string.Format(_Lang.Str(1464),
                    systemMsg.Nick, Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, systemMsg.GradeStar);
            }
            else if (systemMsg.LocationStr == _Lang.Str(39))
            {
                sentence = string.Format(_Lang.Str(1476),
                    systemMsg.Nick, systemMsg.DungeonName, Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, systemMsg.GradeStar);
            }
            else if (systemMsg.LocationStr == _Lang.Str(602))
            {
                sentence = string.Format(_Lang.Str(1501), systemMsg.Nick, Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, systemMsg.GradeStar);
            }

            return sentence;
        }

        /// <summary>
        /// Adds a guild row. Text that formats to empty adds nothing. Unlike the normal list, the
        /// label is set and laid out at once, with no collider resizing.
        /// </summary>
        public void AddNewGuildLabel(ChattingManager.Message msg)
        {
            string text = ChattingManager.MakeChatString(msg);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            GameObject newObj = Util.InstantiatePrefab("Prefab/Chat");

            newObj.transform.parent = transform.FindChild("GuildList");
            // New rows sit at y = 0 and older rows are pushed down, so the newest row is on top.
            newObj.transform.localPosition = new Vector3(65f, 0f, 0f);
            newObj.transform.localScale = Vector3.one;

            UILabel chatLabel = newObj.transform.FindChild("label").GetComponent<UILabel>();
            UIDragScrollView dpc = newObj.AddComponent<UIDragScrollView>();
            dpc.scrollView = transform.FindChild("GuildList").GetComponent<UIScrollView>();

            Chat temChat = newObj.GetComponent<Chat>();
			temChat.UserNick = msg.Nick;

            chatLabel.text = text;

            // Shift amount is the printed height plus a 5 gap; a label 20 high moves every older
            // row down by 25.
            float tempYsize = (chatLabel.printedSize.y + 5);

            for(int i=0;i<guildChatList.Count;++i)
            {
                guildChatList[i].transform.localPosition -= new Vector3(0, tempYsize, 0);
            }

            guildChatList.Add(newObj);

            if (guildChatList.Count >= MAX_CHATTINGLOG)
            {
                Destroy(guildChatList[0].gameObject);
                guildChatList.RemoveAt(0);
            }

            dpc.scrollView.ResetPosition();
        }

        /// <summary>
        /// Adds a normal chat row. Everything after creating the object is deferred into the
        /// callback given to DoActionAfterFillResource, so nothing is added to chatList until that
        /// callback runs.
        /// </summary>
        public void AddNewChatLabel(ChattingManager.Message msg)
        {
            string text = ChattingManager.MakeChatString(msg);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            GameObject newObj = Util.InstantiatePrefab("Prefab/Chat");

            newObj.transform.parent = ChatListTrans;
            newObj.transform.localPosition = new Vector3(65f, 0f, 0f);
            newObj.transform.localScale = Vector3.one;

            UILabel chatLabel = newObj.transform.FindChild("label").GetComponent<UILabel>();
            BoxCollider bc = newObj.GetComponent<BoxCollider>();
            UIDragScrollView dpc = newObj.AddComponent<UIDragScrollView>();
            dpc.scrollView = ChatListTrans.GetComponent<UIScrollView>();

            chatLabel.DoActionAfterFillResource(() => 
            {
                // System rows keep the message ID and LocationType on the Chat component; chat and
                // guild rows keep only the nick; other types set nothing there.
                if (msg.Type == ChattingManager.Message.MSG_TYPE.SYSTEM)
                {
                    ChattingManager.SystemMsg systemMsg = msg as ChattingManager.SystemMsg;
                    Chat tempChat = newObj.GetComponent<Chat>();
                    tempChat.ID = systemMsg.ID;
                    tempChat.LocationType = systemMsg.LocationType;
                    tempChat.UserNick = systemMsg.Nick;
                }
                else if (msg.Type == ChattingManager.Message.MSG_TYPE.CHAT || msg.Type == ChattingManager.Message.MSG_TYPE.GUILD)
                {
                    Chat tempChat = newObj.GetComponent<Chat>();
                    tempChat.UserNick = msg.Nick;
                }
                
                chatLabel.text = text;

                // The collider matches the label width and printed height; its center y is scaled
                // by printed height over font size, so a label printed 40 high at size 20 doubles
                // the offset.
                bc.size = new Vector3(chatLabel.Size.x, chatLabel.printedSize.y);
                bc.center = new Vector3(bc.center.x, bc.center.y * (chatLabel.printedSize.y / chatLabel.fontSize), bc.center.z);


                float tempYsize = (chatLabel.printedSize.y + 5);

                for (int i = 0; i < chatList.Count; ++i)
                {
                    chatList[i].transform.localPosition -= new Vector3(0, tempYsize, 0);
                }

                chatList.Add(newObj);

                if(chatList.Count >= MAX_CHATTINGLOG)
                {
                    Destroy(chatList[0].gameObject);
                    chatList.RemoveAt(0);
                }

                dpc.scrollView.ResetPosition();
            });
        }


        //채널 버튼 리스트 설정
        private void SetChannelButtonList()
        {
            // Page p visits i from 10p to 10p+9 and reuses child slot i % 10. With ServerCnt 23 on
            // page 2, i 20 to 22 are shown and 23 to 29 hidden.
            for (int i = currChannelButtonPage * 10, j = (currChannelButtonPage + 1) * 10; i < j; ++i)
            {
                Transform tempTrans = buttonList.GetChild(i % 10);
                if (i >= MonoSingleton<ChattingManager>.Instance.ServerCnt)
                {
                    tempTrans.gameObject.SetActive(false);
                    continue;
                }

                tempTrans.gameObject.SetActive(true);
                // The name is the 1-based channel as three digits (i = 4 gives "005");
                // OnChannelClick turns it back into the index, so these names must stay numeric.
                tempTrans.name = (i + 1).ToString("000");
                tempTrans.FindChild("Label").GetComponent<UILabel>().text = MonoSingleton<ChattingManager>.Instance.GetServerChannelName(i);
                // The button for the channel in use gets the other background sprite.
                tempTrans.FindChild("Background").GetComponent<UISprite>().spriteName = (i == MonoSingleton<ChattingManager>.Instance.CurrentChannel) ? "btn_sub_02" : "btn_sub_01";
            }

            Transform tempPrev = channelButtons.FindChild("Prev");
            if (currChannelButtonPage > 0)
            {
                tempPrev.gameObject.SetActive(true);
                // Shows the range of the previous page; from page 2 the label reads "011-020".
                tempPrev.FindChild("Label").GetComponent<UILabel>().text = Util.StringFormat(((currChannelButtonPage - 1) * 10 + 1).ToString("000"), "-", (currChannelButtonPage * 10).ToString("000"));
            }
            else
            {
                tempPrev.gameObject.SetActive(false);
            }

            Transform tempNext = channelButtons.FindChild("Next");
            // Next appears only if channels remain past this page; its range end is clamped to
            // ServerCnt, so page 1 with 23 channels reads "021-023".
            if ((currChannelButtonPage + 1) * 10 < MonoSingleton<ChattingManager>.Instance.ServerCnt)
            {
                tempNext.gameObject.SetActive(true);
                tempNext.FindChild("Label").GetComponent<UILabel>().text = Util.StringFormat(((currChannelButtonPage + 1) * 10 + 1).ToString("000"), "-", (((currChannelButtonPage + 2) * 10 <= MonoSingleton<ChattingManager>.Instance.ServerCnt) ? (currChannelButtonPage + 2) * 10 : MonoSingleton<ChattingManager>.Instance.ServerCnt).ToString("000"));
            }
            else
            {
                tempNext.gameObject.SetActive(false);
            }

            buttonList.GetComponent<UIGrid>().Reposition();

            Transform tempBGTrans = channelButtons.FindChild("BG");
            // BG is hidden while bounds are measured so its old size is left out, then it is sized
            // to the buttons plus 10 on each axis.
            tempBGTrans.gameObject.SetActive(false);
            Bounds tempBound = NGUIMath.CalculateRelativeWidgetBounds(channelButtons);
            tempBGTrans.gameObject.SetActive(true);

            tempBGTrans.GetComponent<UISprite>().Size = new Vector2(tempBound.size.x + 10f, tempBound.size.y + 10f);
        }

        // 이전 페이지 채널 버튼 함수
        private void OnPrevClick()
        {
            if (currChannelButtonPage > 0)
            {
                currChannelButtonPage--;
                SetChannelButtonList();
            }
        }

        // 다음 페이지 채널 버튼 함수
        private void OnNextClick()
        {
            // Same test that decides whether the Next button is shown.
            if ((currChannelButtonPage + 1) * 10 < MonoSingleton<ChattingManager>.Instance.ServerCnt)
            {
                currChannelButtonPage++;
                SetChannelButtonList();
            }
        }

        // 채널 버튼 함수
        private void OnChannelClick(GameObject obj)
        {
            channelButtons.gameObject.SetActive(false);
            // Converts the "005"-style button name back to the zero-based channel index 4.
            SetChannel(Convert.ToInt32(obj.name) - 1);
        }
	}
}
