/*
 * Keeps one Socket.IO chat connection to one of the servers listed in an HTTP response, turns its
 * events into Message objects and queues them for the chat popup and the one-line chat box.
 * InitData must run first, because ConnectToServer indexes serverAddrs and the "joinGuild" emit
 * uses the cached nick and GSN. ConnectAutomatically and ConnectManually go through
 * ConnectToServer, and SocketMessage dispatches on the event name. An "ok" event confirms
 * ServerIdx, replays history and sends any pending message. A "full" event in auto mode moves on
 * to the next server. AddChat fills two lists and BoxMsg under thisLock, and the UI drains them by
 * polling UpdateChatPopup and UpdateChatBox.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using LitJson;
using HSMiniJSON;
using ServiceCommon;

namespace MELNERIO
{
	public class ChattingManager : MonoSingleton<ChattingManager>
	{
		public	const int		CHAT_LINE_SPACING				= 5;
		
		/// <summary>
		/// Cap on chatLogs: AddChat removes the oldest entries before appending, so chatLogs never
		/// holds more than 100 messages after an add.
		/// </summary>
		private const int MAX_MESSSAGE = 100;
		
#region Server

		/// <summary>
		/// Null whenever no socket exists. ConnectToServer refuses to build a second manager while
		/// this is set, so CloseChatSocket must null it before any reconnect.
		/// </summary>
		private BestHTTP.SocketIO.SocketManager Manager;

        /// <summary>
        /// The values 0, 1 and 2 are what CurrentChannel holds; they pick the outgoing event name
        /// in SendChatMsg and the incoming event shown in SocketMessage.
        /// </summary>
        private enum ServerChannel
        {
            All,
            Korean,
            English,
        }

        /// <summary>
        /// Filters incoming "chat", "korean" and "english" events. Any value outside 0–2 sends on
        /// "chat" and shows none of those three events.
        /// </summary>
        public int CurrentChannel = 0;

        /// <summary>
        /// Countdown in seconds that Update lowers each frame while it is positive, so it can end
        /// slightly below zero.
        /// </summary>
        public static float BlockTime    = 0f;
        /// <summary>
        /// While true, ConnectToServer returns without connecting.
        /// </summary>
        private bool isApplicationPause  = false;
        private bool isAutoConn;
        /// <summary>
        /// Set only by Clear and never reset, so after Clear no connect or automatic reconnect
        /// happens again.
        /// </summary>
        private bool isDelete            = false;

        private string nick;

        private bool hasGuild     = false;
        private ulong GSN         = 0;

        /// <summary>
        /// -1 until the server answers "ok". It is copied from tryServerIdx at that point and reset
        /// by CloseChatSocket. Notices show it 1-based, for example index 1 is shown as 2.
        /// </summary>
        public int ServerIdx;
        /// <summary>
        /// Index of the latest attempt. CloseChatSocket leaves it alone, so ConnectAutomatically
        /// can resume there, and "full" in auto mode increments it.
        /// </summary>
        private int tryServerIdx;

        /// <summary>
        /// Formatted text of the latest message for the chat box; it is written and read only under
        /// thisLock.
        /// </summary>
        public string BoxMsg { get; private set; }

        /// <summary>
        /// Guards messages, chatLogs and BoxMsg. The two flags below are written outside it.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Set by AddChat and cleared by UpdateChatPopup once it has drained messages.
        /// </summary>
        private bool isNewMessageForPopup = false;
        /// <summary>
        /// Set by AddChat and cleared by UpdateChatBox after display. AddChat also clears it for
        /// channel notices and for system messages carrying the player's own nick.
        /// </summary>
        private bool isNewMessageForBox   = false;

        private ChattingBox chattingBox;

        /// <summary>
        /// Messages not yet delivered to the popup; StartChatPopup and UpdateChatPopup clear it,
        /// and it has no size cap.
        /// </summary>
        private List<Message> messages;
        /// <summary>
        /// Rolling history of up to MAX_MESSSAGE entries that StartChatPopup replays in full.
        /// </summary>
        private List<Message> chatLogs;

        private List<ServerAddr> serverAddrs;
        /// <summary>
        /// Fixed at 3 whatever serverAddrs holds; ConnectAutomatically and the "full" handler bound
        /// server indexes by it.
        /// </summary>
        public int ServerCnt { get { return 3; } }

        private static Dictionary<string, int> afk;

        private string _lastChatMsg = string.Empty;

        /// <summary>
        /// Maps 0, 1 and 2 to localized names; any other value returns an empty string.
        /// </summary>
        public string GetServerChannelName(int serverChannel)
        {
            string retVal = string.Empty;

            switch( (ServerChannel)serverChannel )
            {
            case ServerChannel.All:
                retVal = _Lang.Str(2473);
                break;
            case ServerChannel.Korean:
                retVal = _Lang.Str(2474);
                break;
            case ServerChannel.English:
                retVal = _Lang.Str(2475);
                break;
            }

            return retVal;
        }
	
		/// <summary>
		/// Clear sets isDelete before closing, so the disconnect callback will not start a new
		/// connection during shutdown.
		/// </summary>
		void OnApplicationQuit()
		{
			// Close Network!
            Clear();
		}
		
		/// <summary>
		/// Starts with no confirmed or attempted server and with auto mode on.
		/// </summary>
		void Awake()
		{
            messages = new List<Message>();
            chatLogs = new List<Message>();
			
			isNewMessageForPopup = false;
            isNewMessageForBox = false;

			ServerIdx     = -1;
            tryServerIdx  = -1;
			
			isAutoConn    = true;
		}

		private void ConnectToServer(int serverIdx)
		{
			if(true == isApplicationPause || true == isDelete)
				return;

			if(null != Manager)
				return;

            // Recorded before opening so the "ok", "full" and error handlers know which server
            // this attempt targets.
            tryServerIdx = serverIdx;
			string connectUrl = string.Format("http://{0}:{1}/socket.io/", serverAddrs[serverIdx].Host, serverAddrs[serverIdx].Port);
			Debug.Log(connectUrl);
			
			SocketOptions options = new SocketOptions();
			// With AutoConnect off, the connection starts only at Open below, after all four
			// handlers are registered.
			options.AutoConnect = false;
			Manager = new SocketManager(new Uri(connectUrl), options);
			
			Manager.Socket.On("connect", new SocketIOCallback(SocketOpened));
			Manager.Socket.On("event", new SocketIOCallback(SocketMessage));
			Manager.Socket.On("error", new SocketIOCallback(SockedError));
			Manager.Socket.On("disconnect", new SocketIOCallback(SocketConnectionClosed));

			Manager.Open();
		}

        /// <summary>
        /// Runs from the disconnect callback. ConnectAutomatically also switches the manager back
        /// to auto mode, even after a manual choice.
        /// </summary>
        private void ReconnectToServer()
        {
            CloseChatSocket();
            ConnectAutomatically();
        }

		/// <summary>
		/// Leaves guild chat first, while the socket may still be open, because DisconnectGuildChat
		/// emits only on an open socket. tryServerIdx is kept so a later reconnect resumes at the
		/// same server.
		/// </summary>
		private void CloseChatSocket()
		{
            DisconnectGuildChat();

			if(null != Manager)
			{
				Manager.Socket.Disconnect();
			    Manager.Close();
			}

			Manager = null;
			
			ServerIdx = -1;
			
			Debug.Log("ChattingManager : Close Socket");
		}

		/// <summary>
		/// Has the SocketIOCallback signature so it can be used as an event handler; it ignores its
		/// arguments.
		/// </summary>
		private void CloseChatSocket(Socket socket, Packet packet, params object[] args)
		{
            CloseChatSocket();
		}

		public void ConnectAutomatically()
		{
			isAutoConn = true;

            // Resumes at the last server tried, which CloseChatSocket leaves untouched, or at
            // server 0 when none has been tried yet or every server was full.
            ConnectToServer(tryServerIdx != -1 && tryServerIdx < ServerCnt ? tryServerIdx : 0);
		}
		
		/// <summary>
		/// Turns auto mode off, so "full" posts a notice instead of trying the next server. It
		/// closes the current socket first because ConnectToServer does nothing while a manager
		/// exists.
		/// </summary>
		public void ConnectManually(int serverIdx)
		{
			isAutoConn = false;
			
			CloseChatSocket();
			
			ConnectToServer(serverIdx);
		}

        /// <summary>
        /// Does not reconnect. It only changes the event name used for outgoing chat and which
        /// incoming events are shown, then posts a channel notice.
        /// </summary>
        public void ChangeChannel(int channel)
        {
            CurrentChannel = channel;
            AddChat(new ChannelMsg(_Lang.Str(2480)));
        }

#endregion

#region Init

        /// <summary>
        /// Replaces the server list with the entries decoded from the array at resIdx, then caches
        /// the player's nick and guild number used by later emits.
        /// </summary>
        public void InitData(HTTPResponse res, int resIdx)
        {
            serverAddrs = new List<ServerAddr>();
            HTTPResponse[] res_serverAddrs = res.DecodeArr(new object[] {resIdx});
            for(int i = 0; i < res_serverAddrs.Length; i++)
            {
                serverAddrs.Add(res_serverAddrs[i].Decode<ServerAddr>());
            }

            this.nick = SelfInfo.Instance.UserInfo.Nick;
			
            SetGuild();
        }
        
        private void OnGuildChatResponse(HTTPResponse res, params object[] param)
        {
        }

        /// <summary>
        /// Needs an open socket manager even though the text goes out as a "guild/chat" HTTP
        /// request; the response handler ignores the result.
        /// </summary>
        public void SendGuildChatMsg(string msg)
        {
            if(Manager == null || Manager.State != SocketManager.States.Open)
                return;

            HTTPRequest req = new HTTPRequest("guild/chat");

            req.EncodeStr("Message", msg);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, new HTTPHandlerBase.CallbackOnComplete(OnGuildChatResponse));
        }

        /// <summary>
        /// With no manager, or a manager that is not open, only the latest text is kept in
        /// _lastChatMsg and is emitted after the next "ok". A second call overwrites the first.
        /// </summary>
        public void SendChatMsg(string msg)
        {
            if(Manager == null)
            {
                _lastChatMsg = msg;
                return;
            }

            if(Manager.State != SocketManager.States.Open)
            {
                _lastChatMsg = msg;
                return;
            }

            // Cheat commands start with '/', and they are handled locally only when devMode is not
            // 5 and CheatCodeManager is enabled. They are split on spaces, processed, and never
            // sent to the server.
            if( Singleton<RGConfigHandler>.Instance.configData.devMode != 5 &&
                Singleton<CheatCodeManager>.Instance.IsEnabled() &&
                msg[0] == '/' )
            {
                string[] text = msg.Split(' ');

                if( 0 >= text.Length )
                {
                    AddChat(new ChatMsg("CheatCode", CheatCodeManager.INVALID_FORMAT_MSG));
                    return;
                }

                string result = Singleton<CheatCodeManager>.Instance.Process(text);
                // An empty result posts nothing; any other result appears as a CHAT message from
                // "CheatCode".
                if( 0 < result.Length )
                {
                    AddChat(new ChatMsg("CheatCode", result));
                }

                return;
            }

            if( Manager != null && Manager.Socket.IsOpen )
			{
                // The default "chat" covers the All channel and any unmapped channel value.
                string url = "chat";

                switch( (ServerChannel)CurrentChannel )
                {
                    case ServerChannel.English:
                        {
                            url = "english";
                            break;
                        }
					case ServerChannel.Korean:
                        {
                            url = "korean";
                            break;
                        }
                }

				// The payload is the JSON of a ChatMsg carrying the cached nick, so the player's
				// own line shows only if the server echoes it back.
				Manager.Socket.Emit(url, JsonMapper.ToJson(new ChatMsg(nick, msg)));
			}
		}
		
		private void SocketOpened(Socket socket, Packet packet, params object[] args)
		{
			Debug.Log("Socket opened!!");
		}

        /// <summary>
        /// Checks only that the string starts with '{' and ends with '}'. For example, "{}" passes
        /// and "{" fails the length check.
        /// </summary>
        private bool isJson(string buf)
        {
            if( string.IsNullOrEmpty(buf) || buf.Length < 2 || '{' != buf[0] || '}' != buf[buf.Length-1] )
                return false;

            return true;
        }
		
		private void SocketMessage(Socket socket, Packet packet, params object[] args)
		{
            // The packet payload is decoded as a JSON array whose second element holds the event's
            // data.
            ArrayList jsonList = new ArrayList(Json.Deserialize(packet.Payload) as IList);
			
            // If the data's ToString already looks like a JSON object it is used as is; otherwise
            // MiniJSON serializes it back to text so LitJson can map it below.
            string content = isJson(jsonList[1].ToString()) ? jsonList[1].ToString() : Json.Serialize(jsonList[1]);

            Debug.Log(string.Format("[ClientIOSocket.SocketMessage] {0}: {1}", packet.EventName, jsonList[1].ToString()));
            
			switch(packet.EventName)
			{
			case "guild":
                AddChat(JsonMapper.ToObject<GuildMsg>(content));
				break;
			case "chat":
                {
                    // Messages for a channel other than the current one are dropped, not stored,
                    // so switching channels shows no earlier lines from the new channel.
                    if( 0 == CurrentChannel )
                    {
                        AddChat(JsonMapper.ToObject<ChatMsg>(content));
                    }
                    
                    break;
                }
            case "korean":
                {
                    if( 1 == CurrentChannel )
                    {
                        AddChat(JsonMapper.ToObject<ChatMsg>(content));
                    }
                    
                    break;
                }
            case "english":
                {
                    if( 2 == CurrentChannel )
                    {
                        AddChat(JsonMapper.ToObject<ChatMsg>(content));
                    }

                    break;
                }
			case "system":
                AddChat(JsonMapper.ToObject<SystemMsg>(content));
				break;
			case "admin":
                {
                    AdminMsg adminMsg = JsonMapper.ToObject<AdminMsg>(content);
                    // The sender's nick is always replaced with the localized admin label.
                    adminMsg.Nick = _Lang.Str(205);
					AddChat( adminMsg );
                }
                break;

            //=== 서버 정해진 오류
			case "ok":
			    // Joins guild chat with the cached GSN, and only now confirms the attempted server
			    // as ServerIdx.
			    ConnectGuildChat();
                ServerIdx = tryServerIdx;
				AddChat(new ChannelMsg(_Lang.Str(2056)));
				// Each history entry's data is itself ChatMsg JSON. Replaying it through AddChat
				// puts it into chatLogs, where it counts toward the cap.
				ChattingHistory[] history = JsonMapper.ToObject<ChattingHistory[]>(content);
				
				foreach(var h in history)
				{
					AddChat(JsonMapper.ToObject<ChatMsg> (h.data));
				}

                if( false == string.IsNullOrEmpty(_lastChatMsg) )
                {
                    if(Manager != null)
			        {
                        // The pending text always goes out on the "chat" event, whatever
                        // CurrentChannel is.
                        Manager.Socket.Emit("chat", JsonMapper.ToJson(new ChatMsg(nick, _lastChatMsg)));
			        }

                    _lastChatMsg = string.Empty;
                }

				break;
			case "full":
                // The socket is closed first so that ConnectToServer, which refuses while a
                // manager exists, can open the next one.
                CloseChatSocket();

				if(true == isAutoConn)
				{
					// 다음 서버 접속!!
					tryServerIdx++;

					// Example: a full server 2 makes the index 3, which equals ServerCnt, so no
					// connection is made. A later ConnectAutomatically then falls back to server
					// 0.
					if(tryServerIdx >= ServerCnt)
						return;

					ConnectToServer(tryServerIdx);
				}
				else
				{
					// In manual mode nothing is retried; the notice shows the rejected server
					// 1-based.
					AddChat(new ChannelMsg(string.Format(_Lang.Str(1520), (tryServerIdx+1)) ));
				}
				break;
			case "disconnect":
				//================ 중복 접속
				if(false == isAutoConn)
				{
					// In manual mode the notice names the confirmed server, 1-based.
					AddChat(new ChannelMsg(string.Format(_Lang.Str(1461), (ServerIdx+1))));
				}

				CloseChatSocket();
				break;
			}
		}
		
		/// <summary>
		/// Library disconnect callback. Unless Clear has run, it closes and reconnects through
		/// ConnectAutomatically at tryServerIdx; while paused, ConnectToServer makes that attempt a
		/// no-op.
		/// </summary>
		private void SocketConnectionClosed(Socket socket, Packet packet, params object[] args)
		{
			Debug.Log("Socket connection closed!!");
			
			if(false == isAutoConn)
			{
				AddChat(new ChannelMsg(string.Format(_Lang.Str(1461), (ServerIdx+1))));
			}
			
			if(true == isDelete)
				return;

            ReconnectToServer();
		}

		/// <summary>
		/// Posts a notice only in manual mode, then closes without reconnecting.
		/// </summary>
		private void SockedError(Socket socket, Packet packet, params object[] args)
		{
			Debug.Log("Socket error!!");
			if(false == isAutoConn)
			{
				AddChat(new ChannelMsg(string.Format(_Lang.Str(1437), (tryServerIdx+1))));
			}

            CloseChatSocket();
		}

#endregion

#region AddChat

		/// <summary>
		/// Flags are raised first, then both lists grow under the lock. The while loop trims
		/// chatLogs to MAX_MESSSAGE - 1 entries so the append keeps it at the cap.
		/// </summary>
		public void AddChat(Message msg)
		{
			isNewMessageForPopup = true;
            isNewMessageForBox = true;
			
            lock(thisLock)
            {
                while(chatLogs.Count >= MAX_MESSSAGE)
                {
                    chatLogs.RemoveAt(0);
                }

                messages.Add(msg);
			    chatLogs.Add(msg);
            }

			// BoxMsg is overwritten even when the box flag is cleared below, so own system
			// messages and channel notices leave it empty.
			string boxMsg = string.Empty;

			if(msg.Type == Message.MSG_TYPE.CHAT)
            {
                var chat = msg as ChatMsg;
				// Chat text passes through CheckColorUse so colour tags inside the message cannot
				// change the colour of the text after them.
				boxMsg = string.Format("[FFFFFF][{0}] [FFDC8C]{1}", chat.Nick, CheckColorUse(chat.Msg));
			}
            else if(msg.Type == Message.MSG_TYPE.SYSTEM)
            {
                var system = msg as SystemMsg;
				
                if(msg.Nick == nick)
                {
                    isNewMessageForBox = false;
                }
                else
                {
                    boxMsg = SetStr(system);
                }
            }
			else if(msg.Type == Message.MSG_TYPE.ADMIN)
			{
				var admin = msg as AdminMsg;
				boxMsg = string.Format("[FFFFFF][{0}] [FFDC8C]{1}", admin.Nick, admin.Msg);
			}
			else if(msg.Type == Message.MSG_TYPE.CHANNEL)
			{
                isNewMessageForBox = false;
			}
            else if(msg.Type == Message.MSG_TYPE.GUILD)
            {
                // Raises the guild-chat flag on the player's info for every guild message,
                // including replayed ones.
                SelfInfo.Instance.UserInfo.NewGuildChatting = true;
                var guild = msg as GuildMsg;
                boxMsg = string.Format("[FFFFFF][{0}] [BB30FF]{1}", guild.Nick, CheckColorUse(guild.Msg, false));
            }
			
            lock(thisLock)
            {
			    BoxMsg = boxMsg;
            }
		}

        /// <summary>
        /// Builds the popup line. Unlike the box text in AddChat, it wraps nicks as NICK links,
        /// labels channel notices and colours admin lines differently. Unknown types such as NUM
        /// log an error and return an empty string.
        /// </summary>
        public static string MakeChatString(Message msg)
        {
            if(msg.Type == Message.MSG_TYPE.CHAT)
            {
                var chat = msg as ChatMsg;
                return string.Format("[FFFFFF][{0}] [FFDC8C]{1}", Util.GetURLStr(chat.Nick, Util.CHAT_LINK_TYPE.NICK), CheckColorUse(chat.Msg));
            }
            else if(msg.Type == Message.MSG_TYPE.CHANNEL)
            {
                var channel = msg as ChannelMsg;
                return string.Format("[FFFFFF][" + _Lang.Str(65) + "] [FFDC8C]{0}", channel.Msg);
            }
            else if(msg.Type == Message.MSG_TYPE.SYSTEM)
            {
                var system = msg as SystemMsg;
                return SetStr(system);
            }
            else if(msg.Type == Message.MSG_TYPE.ADMIN)
            {
                var admin = msg as AdminMsg;
                return string.Format("[FFFF00][{0}] [FFFFFF]{1}", admin.Nick, admin.Msg);
            }
            else if(msg.Type == Message.MSG_TYPE.GUILD)
            {
                var guild = msg as GuildMsg;
                return string.Format("[FFFFFF][{0}] [BB30FF]{1}", Util.GetURLStr(guild.Nick, Util.CHAT_LINK_TYPE.NICK), CheckColorUse(guild.Msg, false));
            }
            else
            {
                Debug.LogError("[PopupChatting.Update] Invalid message type: " + msg.Type.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// Cubic and ticket use are matched by LocationType; the rest are matched by comparing
        /// LocationStr with the same localized strings its getter returns. Reinforce types give an
        /// empty LocationStr, match no branch and return an empty string.
        /// </summary>
        public static string SetStr(SystemMsg systemMsg)
        {
            string boxMsg = string.Empty;

            if( SystemMsg.LOCATION_TYPE.CUBIC_USE == systemMsg.LocationType ||
                SystemMsg.LOCATION_TYPE.CHAR_TICKET_USE == systemMsg.LocationType )
            {
                boxMsg = string.Format( _Lang.Str(1639),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    systemMsg.LocationStr,
                    Util.GetColorToString(Util.GetGradeColor(Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, Util.CHAT_LINK_TYPE.HERO),
                    Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).GradeStar);

                return boxMsg;
            }

            else if(systemMsg.LocationStr == _Lang.Str(62))
            {
                // Equipment and character names are looked up in BaseData by ID, and GradeStar
                // gets a "+" suffix for the plus grades.
                boxMsg = string.Format( _Lang.Str(1636),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, Util.CHAT_LINK_TYPE.ITEM),
                    systemMsg.GradeStar + (systemMsg.IsPlus ? "+" : string.Empty));
            }
            else if(systemMsg.LocationStr == _Lang.Str(61))
            {
                boxMsg = string.Format( _Lang.Str(1641),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, Util.CHAT_LINK_TYPE.HERO),
                    systemMsg.GradeStar);
            }
            else if(systemMsg.LocationStr == _Lang.Str(63))
            {
                boxMsg = string.Format( _Lang.Str(1637),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, Util.CHAT_LINK_TYPE.ITEM),
                    systemMsg.GradeStar + (systemMsg.IsPlus ? "+" : string.Empty));
            }
            else if(systemMsg.LocationStr == _Lang.Str(39))
            {
                // DungeonName is filled as a side effect of reading LocationStr for BATTLE_REWARD,
                // which the condition above has just done.
                boxMsg = string.Format( _Lang.Str(1640),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    systemMsg.DungeonName,
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetEquipment(systemMsg.ID).GetName, Util.CHAT_LINK_TYPE.ITEM),
                    systemMsg.GradeStar + (systemMsg.IsPlus ? "+" : string.Empty));
            }
            else if(systemMsg.LocationStr == _Lang.Str(602))
            {
                boxMsg = string.Format( _Lang.Str(1642),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID).Name, Util.CHAT_LINK_TYPE.HERO),
                    systemMsg.GradeStar);
            }
            else if(systemMsg.LocationStr == _Lang.Str(64))
            {
                // The hero named is the awakened character's origin, and the colour and label both
                // depend on whether the awakening is ULTIMATE.
                BaseData.Character character = Singleton<BaseData>.Instance.GetCharacter(systemMsg.ID);
                bool isUlt = character.AwakenType == BaseData.Character.EAWAKEN_TYPE.ULTIMATE;

                boxMsg = string.Format( _Lang.Str(1638),
                    Util.GetURLStr(systemMsg.Nick, Util.CHAT_LINK_TYPE.NICK),
                    Util.GetColorToString(Util.GetGradeColor(systemMsg.GradeStar)),
                    Util.GetURLStr(Singleton<BaseData>.Instance.GetCharacter(character.OriginID).Name, Util.CHAT_LINK_TYPE.HERO),
                    systemMsg.GradeStar,
                    isUlt ? DGWConst.ULTIMATE_TEXT_COLOR : DGWConst.TRANSCENDENCE_TEXT_COLOR,
                    isUlt ? _Lang.Str(189) : _Lang.Str(190));
            }

            return boxMsg;
        }

        /// <summary>
        /// Replays all of chatLogs, also sending guild, channel and admin messages to the second
        /// callback. It clears messages so the next UpdateChatPopup does not repeat them; the flag
        /// stays set until that call drains an empty list.
        /// </summary>
        public void StartChatPopup(Action<Message> onAddNewChatLabel, Action<Message> onAddNewGuildLabel)
        {
            lock(thisLock)
            {
                for(int i = 0; i < chatLogs.Count; i++)
                {
                    onAddNewChatLabel(chatLogs[i]);
                    if(chatLogs[i].Type == Message.MSG_TYPE.GUILD || chatLogs[i].Type == Message.MSG_TYPE.CHANNEL || chatLogs[i].Type == Message.MSG_TYPE.ADMIN)
                        onAddNewGuildLabel(chatLogs[i]);
                }

                messages.Clear();
            }
        }

        /// <summary>
        /// Callbacks run inside the lock while messages is iterated. A message added from a
        /// callback on this thread would be cleared with the rest without reaching the popup.
        /// </summary>
        public void UpdateChatPopup(Action<Message> onAddNewChatLabel, Action<Message> onAddNewGuildLabel)
        {
            if(isNewMessageForPopup)
            {
                lock(thisLock)
                {
                    for(int i = 0; i < messages.Count; i++)
                    {
                        onAddNewChatLabel(messages[i]);
                        if(messages[i].Type == Message.MSG_TYPE.GUILD || messages[i].Type == Message.MSG_TYPE.CHANNEL || messages[i].Type == Message.MSG_TYPE.ADMIN)
                            onAddNewGuildLabel(messages[i]);
                    }

                    messages.Clear();
                }

                isNewMessageForPopup = false;
            }
        }

		/// <summary>
		/// Looks up the ChattingBox object only when there is new text, copies BoxMsg under the
		/// lock, then shows the label.
		/// </summary>
		public void UpdateChatBox(UILabel label)
		{
			if(isNewMessageForBox)
			{
                chattingBox = GameObject.Find("ChattingBox").GetComponent<ChattingBox>();
				
				lock(thisLock)
				{
					label.text = BoxMsg;
				}

                chattingBox.ShowLabel();

				isNewMessageForBox = false;
			}
		}

        /// <summary>
        /// Permanent: isDelete blocks every later connect, including resume after pause.
        /// </summary>
        public void Clear()
        {
            isDelete = true;

            CloseChatSocket();
        }

#endregion

#region Util

        public static int MAX_CHARS = 70;

        /// <summary>
        /// Runs only when the text contains both '[' and ']'. It splits on ']' and adds the colour
        /// tag after every ']' except the last piece. For example, "a[b]c" gives the pieces "a[b"
        /// and "c", joined as "a[b", "]", "[FFDC8C]", "c".
        /// </summary>
        private static string CheckColorUse(string text, bool isChat = true)
        {
            if (text.Contains("[") && text.Contains("]"))
            {
                string chatColor = isChat ? "[FFDC8C]" : "[BB30FF]";

                string[] checkStr = text.Split(']');
                string newStr = string.Empty;

                for (int i = 0; i < checkStr.Length; i++)
                {
                    if (i == checkStr.Length - 1)
                        newStr = Util.StringFormat(newStr, checkStr[i]);
                    else
                        newStr = Util.StringFormat(newStr, checkStr[i], "]", chatColor);
                }

                return newStr;
            }
            return text;
        }

#region Support

		/// <summary>
		/// Caches the guild number, or 0 without a guild. Call it again after the guild changes,
		/// because joinGuild and leaveGuild emit the cached value.
		/// </summary>
		public void SetGuild()
		{
			if( SelfInfo.Instance.GuildInfo.HasGuild )
			{
				hasGuild = SelfInfo.Instance.GuildInfo.HasGuild;
				GSN = SelfInfo.Instance.GuildInfo.Info.GSN;
			}
			else
			{
				hasGuild = false;
				GSN = 0;
			}
		}

		/// <summary>
		/// Emits even when GSN is 0, that is, when the player has no guild.
		/// </summary>
		public void ConnectGuildChat()
		{
			if(null != Manager)
            {
				Manager.Socket.Emit("joinGuild", GSN);
            }
		}

		/// <summary>
		/// Emits only while the socket is open.
		/// </summary>
		public void DisconnectGuildChat()
		{
			if( null != Manager && Manager.Socket.IsOpen )
            {
				Manager.Socket.Emit("leaveGuild", GSN);
            }
		}

#endregion

#endregion

#region Update

		private void Update()
		{
			if( BlockTime > 0 )
				BlockTime -= Time.deltaTime;
		}

#endregion
	
#region Appalication State

		/// <summary>
		/// The flag is set before acting, so on resume it is already false when
		/// ConnectAutomatically reaches ConnectToServer's pause check.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			isApplicationPause = paused;
			
			if(paused)
			{
				// Close Network!
				CloseChatSocket();
			}
			else
			{
				// Connect Network!
				ConnectAutomatically();
			}
		}

#endregion 
	
#region	Network Data Structure

		/// <summary>
		/// Type has a private setter, so only the constructors set it, and the parameterless one
		/// leaves it at CHAT, the first enum member.
		/// </summary>
		public class Message
		{
			public enum MSG_TYPE
			{
				CHAT,
				SYSTEM,
				ADMIN,
				CHANNEL,
                GUILD,
				NUM,
			}

            public	Message() { }
            public	Message(MSG_TYPE type) { Type = type; }
            public	Message(MSG_TYPE type, string nick) { Type = type; Nick = nick; }

			public MSG_TYPE	Type	{ get; private set; }
			public string	Nick	{ get; set; }
		}
        
        public class ChatMsg : Message
        {
			public ChatMsg()	{ }
            public ChatMsg(string nick, string msg) : base(MSG_TYPE.CHAT, nick)
            {
                Msg = msg;
            }

            public string Msg { get; private set; }
        }
        
        public class ChannelMsg : Message
        {
			public ChannelMsg()	{ }
            /// <summary>
            /// The message text is also passed to the base constructor as the nick.
            /// </summary>
            public ChannelMsg(string msg) : base(MSG_TYPE.CHANNEL, msg)
            {
                Msg = msg;
            }

            public string Msg { get; private set; }
        }

        /// <summary>
        /// Built with Type SYSTEM. GradeStar and IsPlus are derived from Grade and are not stored.
        /// </summary>
        public class SystemMsg : Message
        {
            public string DungeonName;

            public SystemMsg() : base(MSG_TYPE.SYSTEM) { }

            public ulong USN             { get; private set; }

            public OBJECT_TYPE ObjectType { get; private set; }
            public LOCATION_TYPE LocationType { get; private set; }

            public BaseData.Character.EGRADE Grade { get; private set; }

            public int ID { get; private set; }
            public int GradeStar
            {
                get
                {
                    return BaseData.GetGradeStarCount(Grade);
                }

            }

            public bool IsPlus
            {
                get
                {
                    return Grade == BaseData.Character.EGRADE.LPLUS || Grade == BaseData.Character.EGRADE.SSPLUS;
                }
            }

            public string DungeonKey { get; private set; }

			/// <summary>
			/// Computed on every read. The BATTLE_REWARD case also rewrites DungeonName according
			/// to the act type, leaving it unchanged when no act check matches. The CUBIC_USE case
			/// uses Grade as the cubic energy index.
			/// </summary>
			public string LocationStr	
			{ 
				get
				{
					switch(LocationType)
					{
					case LOCATION_TYPE.CUBIC_USE:
						return Singleton<BaseData>.Instance.GetCubicEnergy((int)Grade).GetName;
						
					case LOCATION_TYPE.CHAR_TICKET_USE:
						return _Lang.Str(621);
	
					case LOCATION_TYPE.CHAR_EVOLVE:
						return _Lang.Str(61);
						
					case LOCATION_TYPE.CHAR_REINFORCE:
						return string.Empty;
						
					case LOCATION_TYPE.EQUIP_CREATE:
						return _Lang.Str(62);

                    case LOCATION_TYPE.BATTLE_REWARD:
                        {
                            BaseData.PvEDungeon.Key key = Singleton<BaseData>.Instance.GetPvEDungeonKey(DungeonKey);

                            if( BaseData.Act.IsHades(key.ActID) )
                            {
                                DungeonName = Util.StringFormat(
                                    _Lang.Str(333),
                                    " ",
                                    Singleton<BaseData>.Instance.GetHadesDungeon(key).GetDesc
                                    );
                            }
                            else if( BaseData.Act.IsDaily(key.ActID) )
                            {
                                DungeonName = Util.StringFormat(
                                    Singleton<BaseData>.Instance.GetDailyDungeon(key).GetDesc,
                                    " ",
                                    _Lang.Str(39)
                                    );
                            }
                            else if( BaseData.Act.IsEquip(key.ActID) )
                            {
                                DungeonName = Util.StringFormat(
                                    _Lang.Str(6002),
                                    ", ",
                                    Singleton<BaseData>.Instance.GetEquipDungeon(key).DungeonName
                                    );
                            }
                            else if( BaseData.Act.IsAdventure(key.ActID) )
                            {
                                DungeonName = Util.StringFormat(
                                    key.DifficultyName,
                                    " ",
                                    Singleton<BaseData>.Instance.GetActName(key.ActID),
                                    " ",
                                    Singleton<BaseData>.Instance.GetPvEDungeon(key).GetName
                                    );
                            }

                            return _Lang.Str(39);
                        }

					case LOCATION_TYPE.EQUIP_SHOP:
						return _Lang.Str(63);
						
					case LOCATION_TYPE.EQUIP_REINFORCE:
						return string.Empty;
						
					case LOCATION_TYPE.CHARPIECE_USE:
						return _Lang.Str(602);
					
					case LOCATION_TYPE.CHAR_AWAKEN:
						return _Lang.Str(64);

					default:
						return string.Empty;
					}
				}
			}

            /// <summary>
            /// Consecutive values from 0; SetStr depends on each one mapping to its LocationStr
            /// case.
            /// </summary>
            public enum LOCATION_TYPE
            {
                CUBIC_USE         = 0,
                CHAR_TICKET_USE,
                CHAR_EVOLVE,
                CHAR_REINFORCE,
                EQUIP_CREATE,
                BATTLE_REWARD,
                EQUIP_SHOP,
                EQUIP_REINFORCE,
                CHARPIECE_USE,
                CHAR_AWAKEN,
                NUM
            }

            public enum OBJECT_TYPE
            {
                CHAR,
                EQUIP,
                NUM
            }
        }
	
		public class AdminMsg : Message
		{
			public AdminMsg() : base(MSG_TYPE.ADMIN) { }
			/// <summary>
			/// Uses the same localized admin nick that SocketMessage forces on incoming admin
			/// messages.
			/// </summary>
			public AdminMsg(string msg) : base(MSG_TYPE.ADMIN, _Lang.Str(205))
			{
				Msg = msg;
			}

            public string Msg { get; private set; }
		}
        
        public class GuildMsg : Message
        {
			public GuildMsg() : base(MSG_TYPE.GUILD) { }
            public GuildMsg(string nick, string msg) : base(MSG_TYPE.GUILD, nick)
            {
                Msg = msg;
            }

            public string Msg { get; private set; }
        }

		/// <summary>
		/// Filled by Decode in InitData; ConnectToServer builds the connect address from Host and
		/// Port.
		/// </summary>
		public class ServerAddr
        {
			public	ServerAddr() { }
            public string Host { get; private set; }
            public int Port { get; private set; }
        }

#endregion
	}
}
