/*
 * Shows a chat user's nickname and resolves it to a user number, usn, either from the
 * searched-user cache or through a usersearchbynick request. The visit and friend-request buttons
 * act only once usn is above 0, so they do nothing while the search is pending or after it found
 * nobody. A friend request goes through a yes/no popup that calls OnSendRequest by name.
 * OnSendRequest closes this popup, sends the request and records the user as awaiting acceptance.
 */
using MELNERIO;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class ChatUserInfoPopup : MonoBehaviour
    {
        /// <summary>
        /// Zero until a user is resolved, and set back to zero when the search finds nobody.
        /// </summary>
        ulong usn;
        string userNick;

        [SerializeField] UILabel nickLabel;
        
        public void Initialize(string nick)
        {
            this.userNick = nick;
            nickLabel.text = nick;

            SearchUser();
        }
        
        void OnCloseClick()
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
        }
        
        void OnVisitClick()
        {
            // Visiting is refused with a message while the battle scene is current.
            if(SceneChanger.curScene == SceneList.Battle)
            {
                MessagePopup.OK(_Lang.Str(1805), "확인");

                return;
            }

            if (usn > 0)
            {
                OnCloseClick();
                // Closes this popup and the chat popup before visiting.
                PopupBase.GetPopup(PopupUINo.kChattingPopup).ClosePopup();
                SelfInfo.Instance.FriendListInfo.Visit(usn);
            }
        }
        
        void OnRequestClick()
        {
            if (usn > 0)
            {
                
                // The already-friend and already-pending checks go by nickname; either one shows a
                // message and stops.
                if(SelfInfo.Instance.FriendListInfo.findMyFriendByNick(userNick) == true)
                {
                    MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.FRIEND_ALREADY), "확인", null, "OnOKClicked", null);
                    return;
                }
                else if (SelfInfo.Instance.FriendListInfo.findWaitAcceptByNick(userNick) == true)
                {
                    MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.FRIEND_ALREADY_ACCEPT_WAITING), "확인", null, "OnOKClicked", null);
                    return;
                }

                // The yes/no popup calls OnSendRequest on this GameObject by name, passing usn as
                // its argument.
                MessagePopup.YesNo(string.Format(DGWMsg.ASK_FRIEND, userNick), _Lang.Str(342), _Lang.Str(200), this.gameObject, "OnSendRequest", usn);
            }
        }
                
        public void SearchUser()
        {
            // A cached result skips the request and sets usn at once.
            if (SelfInfo.Instance.FriendListInfo.GetSearchedUser().ContainsKey(userNick))
            {
                usn = SelfInfo.Instance.FriendListInfo.GetSearchedUser()[userNick].Key;

                return;
            }
            
            HTTPRequest request = new HTTPRequest("usersearchbynick");

            request.EncodeStr("UserNick", userNick);
            
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnUserSearchResponse);
        }
        
        void OnUserSearchResponse(HTTPResponse res, params object[] param)
        {
            HTTPResponse[] list = res.DecodeArr();
            
            if (list.Length > 0)
            {
                // Only the first match is used. It is cached under the nickname, so later lookups
                // of the same nick skip the request.
                this.usn = list[0].DecodeUInt64("USN");

                OtherUserInfo.Base usrInfo = new OtherUserInfo.Base(this.userNick, list[0].DecodeInt("Lv"), list[0].DecodeInt("FaceCharID"));
                SelfInfo.Instance.FriendListInfo.SetSearchedUser(this.userNick, new KeyValuePair<ulong, OtherUserInfo.Base>(this.usn, usrInfo));
            }
            else
            {
                this.usn = 0;
                MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.FRIEND_NOT_FOUND), "확인", null, "OnOKClicked", null);
            }
        }
        
        void OnSendRequest(ulong usn)
        {
            // At 30 or more pending requests a message is shown and nothing is sent.
            if(SelfInfo.Instance.FriendListInfo.GetWaitAcceptCount() >= 30)
            {
                MessagePopup.OK(_Lang.Str(1853), "확인");

                return;
            }

            OnCloseClick();

            //  친구요청
            HTTPRequest request = new HTTPRequest("friendrequest");
            
            request.EncodeUInt64("FriendUSN", usn);
            
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnFriendRequestResponse, usn);
        }
        
        void OnFriendRequestResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.RequestFriend(res);

            OtherUserInfo.WaitAccept usrInfo = new OtherUserInfo.WaitAccept(res.DecodeStr(1, "Nick"), res.DecodeInt(1, "Lv"), res.DecodeInt(1, "FaceCharID"), res.DecodeStr(1, "LoginTime"), res.DecodeInt64(1,"MemberNo"), 0);
            // Dictionary.Add throws if this usn is already a key.
            SelfInfo.Instance.FriendListInfo.WaitAcceptUserDic.Add(this.usn, usrInfo);
        }
        
    }
}
