/*
 * Keeps one persistent component that links the Vungle ad SDK to the game server. VungleInit
 * starts the SDK and subscribes the event handlers, which keep _isVunglePlayReady up to date. A
 * caller sets PPVShopID and then calls VungleAdvertisePaly. When a view finishes completely,
 * VungleEndPPVRequest sends endPPV with that shop id and closes the advertising popup. The server
 * reply updates PPVCount, refreshes the mail indicator and shows a message; app pause and resume
 * are passed on to the SDK.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class VungleHelper : MonoBehaviour
    {
        private static VungleHelper instance = null;

        /// <summary>
        /// If Awake has not yet filled the static field, the first access searches the scene for
        /// the component and keeps it across scene loads.
        /// </summary>
        static public VungleHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(VungleHelper)) as VungleHelper;
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        // 광고 준비 여부
        public bool IsVunglePlayReady { get { return _isVunglePlayReady; } }

        readonly string VUNGLE_AOS_APPID = "YOUR_VUNGLE_ANDROID_APP_ID";
        readonly string VUNGLE_IOS_APPID = "YOUR_VUNGLE_IOS_APP_ID";
        int _ppvCount = 0;

        public int PPVCount
        {
            get { return _ppvCount; }
        }

        int _ppvShopID = 0;

        // 벙글 재생후 호출할 ID
        public int PPVShopID
        {
            get { return _ppvShopID; }
            set { _ppvShopID = value; }
        }

        //--------------------------------------------------------
        // 씬 변경에도 사라지지 않도록 처리 
        private void Awake()
        {
            // Only the first instance claims the static slot; later copies stay alive but Instance
            // never returns them.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        }

        private void OnDestroy()
        {
            // Clearing the slot makes the next Instance access search the scene again.
            instance = null;
        }
        //--------------------------------------------------------

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Debug.Log("[Vungle] Game Pause!");
                Vungle.onPause();
            }
            else
            {
                Debug.Log("[Vungle] Game Resume!");
                Vungle.onResume();
            }
        }

        //--------------------------------------------------------
        // 이벤트 핸들러
        void onAdStartedEvent()
        {
            Debug.Log("[Vungle] onAdStartedEvent");
            // A started ad consumes readiness, so the flag stays false until adPlayableEvent
            // reports true again.
            _isVunglePlayReady = false;
        }

        void onAdFinishedEvent(AdFinishedEventArgs arg)
        {
            Debug.Log(string.Format("[Vungle] onAdFinishedEvent. watched: {0}, ViewTime: {1}, Totalength: {2}, isCompletedView: {3}", arg.TimeWatched, arg.TimeWatched, arg.TotalDuration, arg.IsCompletedView));

            // Only a completed view asks the server for the reward; a view cut short sends
            // nothing.
            if (arg.IsCompletedView)
            {
                VungleEndPPVRequest();
            }
        }

        void adPlayableEvent(bool playable)
        {
            Debug.Log("[Vungle] adPlayableEvent: " + playable);
            _isVunglePlayReady = playable;
        }
        //--------------------------------------------------------

        //--------------------------------------------------------
        // 벙글 초기화
        bool _isVunglePlayReady = false;

        // [Vungle] 초기화
        public void VungleInit()
        {
            Debug.Log("[Vungle] Init try again!");

            Vungle.init(VUNGLE_AOS_APPID, VUNGLE_IOS_APPID, string.Empty);

            Vungle.onAdStartedEvent += onAdStartedEvent;
            Vungle.onAdFinishedEvent += onAdFinishedEvent;
            Vungle.adPlayableEvent += adPlayableEvent;
        }
        //--------------------------------------------------------

        //--------------------------------------------------------
        // 벙글 관련
        // [Vungle] 벙글 광고 준비 상태 확인
        public bool VungleAdvertiseReady()
        {
            Debug.Log("[Vungle] isAdvertAvailable : " + Vungle.isAdvertAvailable());
            return Vungle.isAdvertAvailable();
        }

        // [Vungle] 벙글 광고 플레이
        public void VungleAdvertisePaly()
        {
            Dictionary<string, object> options = new Dictionary<string, object>();
            // These options are handed to the SDK as a single dictionary for this play call.
            options["incentivized"] = true;
            options["orientation"] = VungleAdOrientation.AutoRotate;
            Vungle.playAdWithOptions(options);
        }
        //---------------------------------------------------------

        // [Vungle] 벙글 광고 호출 후 처리
        public void VungleEndPPVRequest()
        {
            HTTPRequest req = new HTTPRequest("endPPV");
            // The same member number is sent under both the USN and MemberNo keys.
            req.EncodeInt64("USN", SelfInfo.Instance.UserInfo.MemberNo);
            req.EncodeInt64("MemberNo", SelfInfo.Instance.UserInfo.MemberNo);
            req.EncodeStr("Nick", SelfInfo.Instance.GetUserNick());
            req.EncodeInt("ProviderType", (int)S2CProto.PPVProviderType.PPVProviderType_Vungle);
            // Sends whatever PPVShopID holds when the ad ends, which is 0 if no caller set it.
            req.EncodeInt("PpvShopId", _ppvShopID);
            Debug.Log("[Vungle] : endPPVreq : " + req);

            // The reply arrives later in VungleEndPPVResponse; the popup below closes straight
            // after sending, without waiting for it.
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, VungleEndPPVResponse);

            PopupBase popup= PopupBase.GetPopup(PopupUINo.kAdvertisingPopup);
            popup.ClosePopup();
        }

        public void VungleEndPPVResponse(HTTPResponse res, params object[] param)
        {
            Debug.Log("[Vungle] : EndPPV : " + res);

            HTTPResponse[] list = res.DecodeArr();

            // Reads the count from the first element of the decoded array, so the reply must
            // contain at least one entry.
            _ppvCount = list[0].DecodeInt("PPVCount");
            Debug.Log("PPVCount : " + _ppvCount);

            FixedUI.Instance.SetNewMail();

            // A count of 25 or more shows string 2052 and anything lower shows 1989, so 24 takes
            // the else branch; both messages use string 55 and the OnOKClicked callback.
            if(_ppvCount >= 25)
            {
                string str = _Lang.Str(2052);
                MessagePopup.OK(str, _Lang.Str(55), null, "OnOKClicked");
            }
            else
            {
                string str = _Lang.Str(1989);
                MessagePopup.OK(str, _Lang.Str(55), null, "OnOKClicked");
            }
        }
    }
}
