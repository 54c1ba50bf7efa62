/*
 * Wraps a GuildPopup component on its prefab and turns its buttons into guild actions: banishing a
 * member, handing over leadership, granting or removing helper status, posting a greeting and
 * editing the guild intro. Each member action first checks local guild state, then asks for
 * confirmation with MessagePopup.YesNo, giving this object and the name of a method here. That
 * method sends an HTTP request. The response handler updates SelfInfo where needed, sends a
 * message to the GuildPopup's ParentObj and closes the popup. Initialize must follow OnInitialize,
 * since the member actions read _guildPopup's Usn.
 */
using System;
using UnityEngine;

namespace MELNERIO
{
    public class RenewalGuildPopup : PopupBase
    {
        /// <summary>
        /// Root of the prefab created in OnInitialize. Every button and input is found under it.
        /// </summary>
        private Transform _prefabRoot;
        private GuildPopup _guildPopup;
        
        public RenewalGuildPopup() : base()
		{
		}

		protected override void OnInitialize()
		{
			_prefabRoot = ResourceLoader.CreatePrefab("RenewalPrefab/RenewalGuildPopup", transform).transform;
			
			EventDelegate.Add(_prefabRoot.FindChild("BtnClose").GetComponent<UIButton>().onClick, ClosePopup);

			
			// Comes from the prefab root. It supplies the target member's Usn and the ParentObj
			// notified after each response.
			_guildPopup = _prefabRoot.GetComponent<GuildPopup>();
			EventDelegate.Add(_prefabRoot.FindChild("MemberInfo/BtnBanish").GetComponent<UIButton>().onClick, OnBanishClick);
			EventDelegate.Add(_prefabRoot.FindChild("MemberInfo/BtnGiveBoss").GetComponent<UIButton>().onClick, OnGiveBossClick);
			EventDelegate.Add(_prefabRoot.FindChild("MemberInfo/BtnHelper").GetComponent<UIButton>().onClick, OnHelperClick);
			
			EventDelegate.Add(_prefabRoot.FindChild("WriteGreeting/BtnEnter").GetComponent<UIButton>().onClick, OnEnterClick);			
			EventDelegate.Add(_prefabRoot.FindChild("ModifyIntro/BtnModify").GetComponent<UIButton>().onClick, OnModifyClick);
		}

        public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
		}

        public override void ClosePopup()
        {
            base.ClosePopup();
        }
		
		/// <summary>
		/// Passes straight through to the GuildPopup. By default usn is 0 and other is false.
		/// </summary>
		public void Initialize(GuildPopup.INIT_TYPE type, GameObject parentObj, ulong usn = 0, bool other = false)
		{
			_guildPopup.Initialize(type, parentObj, usn, other);
		}

		private void OnBanishClick()
		{
			// Banishing is refused when the member is a helper and the guild has one helper or
			// fewer, so the last helper cannot be removed this way.
			if (SelfInfo.Instance.GuildInfo.GetMember(_guildPopup.Usn).Status == Guild.EMEMBER_STATUS.HELPER &&
	            SelfInfo.Instance.GuildInfo.HelperCount <= 1)
	        {
	            MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NEED_ONE_HELPER));
	            return;
	        }

	        // The last argument matches the private DeportOK method and is passed with gameObject,
	        // so the string and the method must be renamed together.
	        MessagePopup.YesNo(string.Format(DGWMsg.ASK_DEPORT_FROM_GUILD, SelfInfo.Instance.GuildInfo.GetMember(_guildPopup.Usn).Nick),
	                           _Lang.Str(_Lang.eCOM.NO),
	                           _Lang.Str(_Lang.eCOM.YES),
	                           gameObject,
	                           "DeportOK");
		}
		
		private void DeportOK()
		{
			HTTPRequest request = new HTTPRequest("guild/deportFromGuild");
            request.EncodeUInt64("MemberUSN", _guildPopup.Usn);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnDeportFromGuildResponse);
		}

		private void OnDeportFromGuildResponse(HTTPResponse res, params object[] param)
        {
            // Sends DeportMember with the Usn. DontRequireReceiver means no error if the parent
            // has no such handler.
            _guildPopup.ParentObj.SendMessage("DeportMember", _guildPopup.Usn, SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }


		
        private void OnGiveBossClick()
        {
			// Same confirmation pattern as banishing; "TransferOK" must match the method of that
			// name.
			MessagePopup.YesNo(string.Format(DGWMsg.ASK_TRANSFER_LEADER_OF_GUILD, SelfInfo.Instance.GuildInfo.GetMember(_guildPopup.Usn).Nick),
	                           _Lang.Str(_Lang.eCOM.NO),
	                           _Lang.Str(_Lang.eCOM.YES),
	                           gameObject,
	                           "TransferOK");
        }
		
		private void TransferOK()
		{
			HTTPRequest request = new HTTPRequest("guild/transferLeaderOfGuild");
            request.EncodeUInt64("MemberUSN", _guildPopup.Usn);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnTransferLeaderOfGuildResponse);
		}

		private void OnTransferLeaderOfGuildResponse(HTTPResponse res, params object[] param)
        {
            // Transfer is sent with no argument.
            _guildPopup.ParentObj.SendMessage("Transfer", SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }
		

        private void OnHelperClick()
        {
            // A NORMAL member is to be promoted. Any other status takes the demotion path.
            bool HelperSign = SelfInfo.Instance.GuildInfo.GetMember(_guildPopup.Usn).Status == Guild.EMEMBER_STATUS.NORMAL;
            
	        if (HelperSign)
	        {
	            // Promotion is refused once there are 5 or more helpers.
	            if (SelfInfo.Instance.GuildInfo.HelperCount >= 5)
	            {
	                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.GUILD_HELPER_FULL));
	                return;
	            }
	        }
	        else
	        {
	            // Demotion is refused while there is one helper or fewer.
	            if (SelfInfo.Instance.GuildInfo.HelperCount <= 1)
	            {
	                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NEED_ONE_HELPER));
	                return;
	            }
	        }

	        // Both the prompt and the confirm method name depend on HelperSign.
	        MessagePopup.YesNo(string.Format(HelperSign ? DGWMsg.ASK_SET_HELPER_OF_GUILD : DGWMsg.ASK_UNSET_HELPER_OF_GUILD,
	                                         SelfInfo.Instance.GuildInfo.GetMember(_guildPopup.Usn).Nick),
	                           _Lang.Str(_Lang.eCOM.NO),
	                           _Lang.Str(_Lang.eCOM.YES),
	                           gameObject,
	                           HelperSign ? "SetHelper" : "UnsetHelper");
        }
		
		private void SetHelper()
        {
            HTTPRequest request = new HTTPRequest("guild/setHelper");
            request.EncodeUInt64("MemberUSN", _guildPopup.Usn);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnSetHelperResponse);
        }

		private void OnSetHelperResponse(HTTPResponse res, params object[] param)
        {
            // Uses the USN returned by the server, not the local Usn, both for the local update
            // and for the message to the parent.
            SelfInfo.Instance.GuildInfo.ChangeHelper(res.DecodeUInt64("USN"), true);

            _guildPopup.ParentObj.SendMessage("SetHelper", res.DecodeUInt64("USN"), SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }
		
		private void UnsetHelper()
        {
            HTTPRequest request = new HTTPRequest("guild/unsetHelper");
            request.EncodeUInt64("MemberUSN", _guildPopup.Usn);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnUnsetHelperResponse);
        }

		private void OnUnsetHelperResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.GuildInfo.ChangeHelper(res.DecodeUInt64("USN"), false);

            _guildPopup.ParentObj.SendMessage("UnsetHelper", res.DecodeUInt64("USN"), SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }
		
        private void OnEnterClick()
        {
            string text = _prefabRoot.FindChild("WriteGreeting").FindChild("Input").FindChild("InputLabel").GetComponent<UILabel>().text;
	        // The greeting length is checked with Util.IsOutside against 1 and 41. If it fails, an
	        // error shows and no request is sent.
	        if (Util.IsOutside(text.Length, 1, 41))
	        {
	            MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.INVALID_GUILD_GREETING_LENGTH));
	            return;
	        }

	        HTTPRequest request = new HTTPRequest("guild/greeting");
            request.EncodeStr("Greeting", text);

            // The text and a flag (whether the last attendance fell on today's server date) follow
            // the callback. OnGreetingResponse reads param[0] as the greeting.
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnGreetingResponse,
                text,
                SelfInfo.Instance.GuildInfo.MyMemberInfo.AttendanceTime.Date == ServerTime.Now.Date);
        }

        private void OnGreetingResponse(HTTPResponse res, params object[] param)
        {
            // The server's GreetingTime string is parsed and stored in UTC as the new attendance
            // time.
            SelfInfo.Instance.GuildInfo.MyMemberInfo.AttendanceTime = DateTime.Parse(res.DecodeStr("GreetingTime")).ToUniversalTime();
            SelfInfo.Instance.GuildInfo.MyMemberInfo.Greeting = param[0] as string;

            // The whole param array, text and flag, is forwarded to the parent.
            _guildPopup.ParentObj.SendMessage("EndGreeting", param, SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }
		
		private void OnModifyClick()
        {
            string text = _prefabRoot.FindChild("ModifyIntro").FindChild("Input").FindChild("InputLabel").GetComponent<UILabel>().text;
            // Intros over 50 characters are rejected; an empty intro passes this check.
            if (text.Length > 50)
            {
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.INVALID_GUILD_INTRO_LENGTH));
                return;
            }

            HTTPRequest request = new HTTPRequest("guild/modifyIntro");
            request.EncodeStr("Intro", text);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request,
                OnModifyGuildIntroResponse,
                text);
        }

		private void OnModifyGuildIntroResponse(HTTPResponse res, params object[] param)
        {
            // The intro is stored locally only after the server responds, using the text passed
            // along with the request.
            SelfInfo.Instance.GuildInfo.Info.Intro = param[0] as string;
            _guildPopup.ParentObj.SendMessage("ModifiedIntro", SendMessageOptions.DontRequireReceiver);
            ClosePopup();
        }
    }
}
