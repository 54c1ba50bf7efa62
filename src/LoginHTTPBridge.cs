/*
 * Runs the login flow through an in-game web view: it opens a login server page for the chosen
 * sign-in type, reads the strings the page sends back, and turns a login ticket into a "pjcharget"
 * game request. While the page is open, input is blocked, a 40-second timer offers reconnect or
 * quit, and Update forwards mapped keys to the web view. The reply either shows a ban popup and
 * quits, starts the opening battle for an account without a character, or loads the game scene and
 * starts the chat. Logging out or finishing a guest connect sets a flag that Update turns into a
 * game restart on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using JsonFx.Json;
using UnityEngine;

namespace MELNERIO
{
    public class LoginHTTPBridge : MonoSingleton<LoginHTTPBridge>
    {
        /// <summary>
        /// Counts login timeouts; after RETRY_LIMIT of them the popup offers only quitting. The
        /// count is kept across calls to SendOAuthRequest.
        /// </summary>
        private int _retryCount;

        /// <summary>
        /// Close button shown above the web view while it is visible; it is created in Awake and
        /// hidden again by CloseWebView.
        /// </summary>
        private UIButton _webCloseButton;
        /// <summary>
        /// Found by the MainCamera tag on first use in GetClickedObject and cached after that.
        /// </summary>
        private Camera _loginMainCamera;
        /// <summary>
        /// Set from web view callbacks; Update restarts the game on the next frame and clears the
        /// flag.
        /// </summary>
        private bool isRestarted;
        /// <summary>
        /// Ticket from the last successful page result; a "GoogleEnd" result keeps the ticket that
        /// "GoogleLoginSuccess:" stored earlier.
        /// </summary>
        private string _loginTicket;
        private WebViewObject webViewObj;

        public enum OAUTH_TYPE
        {
            NONE = 0,
            GUEST,
            FACEBOOK,
            PARANOIDJOY,
            GOOGLE
        }

        /// <summary>
        /// Seconds before TimeOut runs, unless a page load or a finished login cancels it first.
        /// </summary>
        private const float TIME_OUT = 40.0f;
        private const int RETRY_LIMIT = 5;

        /// <summary>
        /// Maps Unity key codes to the Android key codes that Update sends to the web view; it is
        /// rebuilt on each Awake.
        /// </summary>
        private static Dictionary<KeyCode, int> androidKeyCodeMapper;

        /// <summary>
        /// One shared random generator for the guest key made in GetUdid.
        /// </summary>
        static RNGCryptoServiceProvider _rngCsp = new RNGCryptoServiceProvider ();

        private void Awake()
        {
            isRestarted = false;
            _loginTicket = string.Empty;
            IsWebViewVisible = false;

            // The web view object survives scene loads, so a login or logout started in one scene
            // can finish in the next.
            webViewObj = new GameObject("webViewObj").AddComponent<WebViewObject>();
            DontDestroyOnLoad(webViewObj.gameObject);

            if (_webCloseButton == null)
            {
                GameObject uiRoot = GameObject.Find("UI Root (2D)");

                // The close button is parented under the "UI Root (2D)" object and wired to
                // CloseWebView, so a click hides the page and ends event blocking.
                _webCloseButton = ResourceLoader.CreatePrefab("UIPrefab/WebCloseButton", uiRoot.transform).GetComponent<UIButton>();
                Vector3 newPos = new Vector3(614.4f, 345.6f, 0.0f);
                _webCloseButton.transform.localPosition = newPos;
                EventDelegate.Add(_webCloseButton.onClick, CloseWebView);
            }

            _webCloseButton.gameObject.SetActive(false);
            
            androidKeyCodeMapper = new Dictionary<KeyCode, int>() {
                {KeyCode.RightShift, (int)AndroidKeyCode.SHIFT_RIGHT}, // Name "right shift", KeyCode 303
                {KeyCode.LeftShift, (int)AndroidKeyCode.SHIFT_LEFT}, // Name "left shift", KeyCode 304
                {KeyCode.Backspace, (int)AndroidKeyCode.DEL}, // Name "backspace", Ascii 8
                {KeyCode.Tab, (int)AndroidKeyCode.TAB}, // Name "tab", Ascii 9
                {KeyCode.Clear, (int)AndroidKeyCode.CLEAR}, // Name "clear", Ascii 12
                {KeyCode.Return, (int)AndroidKeyCode.ENTER}, // Name "return", Ascii 13
                {KeyCode.Pause, (int)AndroidKeyCode.MEDIA_PAUSE}, // Name "pause", Ascii 19
                {KeyCode.Escape, (int)AndroidKeyCode.ESCAPE}, // Name "escape", Ascii 27
                {KeyCode.Space, (int)AndroidKeyCode.SPACE}, // Name "space", Ascii 32
                {KeyCode.Hash, (int)AndroidKeyCode.POUND}, // Name "#", Ascii 35
                {KeyCode.Quote, (int)AndroidKeyCode.APOSTROPHE}, // Name "'", Ascii 39
                {KeyCode.Asterisk, (int)AndroidKeyCode.STAR}, // Name "*", Ascii 42
                {KeyCode.Plus, (int)AndroidKeyCode.PLUS}, // Name "+", Ascii 43
                {KeyCode.Comma, (int)AndroidKeyCode.COMMA}, // Name ",", Ascii 44
                {KeyCode.Minus, (int)AndroidKeyCode.MINUS}, // Name "-", Ascii 45
                {KeyCode.Period, (int)AndroidKeyCode.PERIOD}, // Name ".", Ascii 46
                {KeyCode.Slash, (int)AndroidKeyCode.SLASH}, // Name "/", Ascii 47
                {KeyCode.Alpha0, (int)AndroidKeyCode.NUM_0}, // Name "0", Ascii 48
                {KeyCode.Alpha1, (int)AndroidKeyCode.NUM_1}, // Name "1", Ascii 49
                {KeyCode.Alpha2, (int)AndroidKeyCode.NUM_2}, // Name "2", Ascii 50
                {KeyCode.Alpha3, (int)AndroidKeyCode.NUM_3}, // Name "3", Ascii 51
                {KeyCode.Alpha4, (int)AndroidKeyCode.NUM_4}, // Name "4", Ascii 52
                {KeyCode.Alpha5, (int)AndroidKeyCode.NUM_5}, // Name "5", Ascii 53
                {KeyCode.Alpha6, (int)AndroidKeyCode.NUM_6}, // Name "6", Ascii 54
                {KeyCode.Alpha7, (int)AndroidKeyCode.NUM_7}, // Name "7", Ascii 55
                {KeyCode.Alpha8, (int)AndroidKeyCode.NUM_8}, // Name "8", Ascii 56
                {KeyCode.Alpha9, (int)AndroidKeyCode.NUM_9}, // Name "9", Ascii 57
                {KeyCode.Semicolon, (int)AndroidKeyCode.SEMICOLON}, // Name ";", Ascii 59
                {KeyCode.Equals, (int)AndroidKeyCode.EQUALS}, // Name "=", Ascii 61
                {KeyCode.At, (int)AndroidKeyCode.AT}, // Name "@", Ascii 64
                {KeyCode.LeftBracket, (int)AndroidKeyCode.LEFT_BRACKET}, // Name "[", Ascii 91
                {KeyCode.Backslash, (int)AndroidKeyCode.BACKSLASH}, // Name "\", Ascii 92
                {KeyCode.RightBracket, (int)AndroidKeyCode.RIGHT_BRACKET}, // Name "]", Ascii 93
                {KeyCode.BackQuote, (int)AndroidKeyCode.GRAVE}, // Name "`", Ascii 96
                {KeyCode.A, (int)AndroidKeyCode.A}, // Name "a", Ascii 97
                {KeyCode.B, (int)AndroidKeyCode.B}, // Name "b", Ascii 98
                {KeyCode.C, (int)AndroidKeyCode.C}, // Name "c", Ascii 99
                {KeyCode.D, (int)AndroidKeyCode.D}, // Name "d", Ascii 100
                {KeyCode.E, (int)AndroidKeyCode.E}, // Name "e", Ascii 101
                {KeyCode.F, (int)AndroidKeyCode.F}, // Name "f", Ascii 102
                {KeyCode.G, (int)AndroidKeyCode.G}, // Name "g", Ascii 103
                {KeyCode.H, (int)AndroidKeyCode.H}, // Name "h", Ascii 104
                {KeyCode.I, (int)AndroidKeyCode.I}, // Name "i", Ascii 105
                {KeyCode.J, (int)AndroidKeyCode.J}, // Name "j", Ascii 106
                {KeyCode.K, (int)AndroidKeyCode.K}, // Name "k", Ascii 107
                {KeyCode.L, (int)AndroidKeyCode.L}, // Name "l", Ascii 108
                {KeyCode.M, (int)AndroidKeyCode.M}, // Name "m", Ascii 109
                {KeyCode.N, (int)AndroidKeyCode.N}, // Name "n", Ascii 110
                {KeyCode.O, (int)AndroidKeyCode.O}, // Name "o", Ascii 111
                {KeyCode.P, (int)AndroidKeyCode.P}, // Name "p", Ascii 112
                {KeyCode.Q, (int)AndroidKeyCode.Q}, // Name "q", Ascii 113
                {KeyCode.R, (int)AndroidKeyCode.R}, // Name "r", Ascii 114
                {KeyCode.S, (int)AndroidKeyCode.S}, // Name "s", Ascii 115
                {KeyCode.T, (int)AndroidKeyCode.T}, // Name "t", Ascii 116
                {KeyCode.U, (int)AndroidKeyCode.U}, // Name "u", Ascii 117
                {KeyCode.V, (int)AndroidKeyCode.V}, // Name "v", Ascii 118
                {KeyCode.W, (int)AndroidKeyCode.W}, // Name "w", Ascii 119
                {KeyCode.X, (int)AndroidKeyCode.X}, // Name "x", Ascii 120
                {KeyCode.Y, (int)AndroidKeyCode.Y}, // Name "y", Ascii 121
                {KeyCode.Z, (int)AndroidKeyCode.Z} // Name "z", Ascii 122
            };
        }

        private void Update()
        {
            // The restart runs here rather than inside the web view callbacks, so it happens on
            // the main loop one frame after the callback set the flag.
            if (isRestarted == true)
            {
                Util.RestartGame();
                isRestarted = false;
            }

            // Every mapped key that went down this frame is forwarded, so several keys pressed in
            // one frame all reach the web view.
            foreach (KeyValuePair<KeyCode, int> item in androidKeyCodeMapper)
            {
                if (Input.GetKeyDown(item.Key) == true)
                {
                    webViewObj.OnKeyDown(item.Value);
                }
            }

            // In scenes whose name contains "Login", a left mouse release over a collider whose
            // tag contains "WebViewCloseTag" closes the web view, in addition to the UI button.
            if(Application.loadedLevelName.Contains("Login") == true)
            {
                if(Input.GetMouseButtonUp(0) == true)
                {
                    GameObject go = GetClickedObject();

                    if( go != null )
                    {
                        if(go.tag.Contains("WebViewCloseTag") == true)
                        {
                            CloseWebView();
                        }
                    }
                }
            }
        }

        GameObject GetClickedObject()
        {
            RaycastHit hit;
            GameObject target = null;

            if(null == _loginMainCamera)
            {
                _loginMainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            }

            // Returns null when the ray from the cursor hits no collider.
            Ray ray = _loginMainCamera.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray.origin, ray.direction * 10, out hit))
            {
                target = hit.collider.gameObject;
            }

            return target;
        }

        public string GetLoginTicket()
        {
            string loginTicket = _loginTicket;
            // Only a Google login gets the "GooglePassport:" marker in front of the ticket; the
            // other types send the stored ticket as it is.
            if (GetOAuthTypeUsedClient() == OAUTH_TYPE.GOOGLE)
            {
                loginTicket = Util.StringFormat("GooglePassport:", loginTicket);
            }
            return loginTicket;
        }

        public bool IsWebViewVisible { get; private set; }

        private OAUTH_TYPE _OAuthType;
        private bool _isConnectingGuest;

        public OAUTH_TYPE GetOAuthTypeUsedClient()
        {
            return _OAuthType;
        }

        public OAUTH_TYPE GetOAuthTypeUsedServer()
        {
            OAUTH_TYPE oauth = OAUTH_TYPE.NONE;

            // PARANOIDJOY logins use the guest endpoints, so a PARANOIDJOY login opens
            // "auth/guest"; every other type maps to itself.
            switch (_OAuthType)
            {
                case OAUTH_TYPE.PARANOIDJOY:
                    oauth = OAUTH_TYPE.GUEST;
                    break;

                default:
                    oauth = _OAuthType;
                    break;
            }

            return oauth;
        }

        private void ReConnect()
        {
            // Replays the last SendOAuthRequest with its stored type, guest flag and callback; the
            // popups name this method as their retry handler.
            SendOAuthRequest(_OAuthType, _isConnectingGuest, _loginCallBack);
        }

        private void ApplicationQuit()
        {
            Process.GetCurrentProcess().Kill();
        }

        private string GetUdid()
        {
            // The stored guest key must be exactly 16 characters; a missing or wrong-length value
            // is replaced.
            string otpForGuest = DGWPlayerPrefs.GetString("OTPForGuest", string.Empty);
            
            if(
               string.IsNullOrEmpty(otpForGuest) == true
               || otpForGuest.Length != 16
               )
            {
                byte[] bytes = new byte[12];
                // Base64 of 12 bytes is always 16 characters (12 / 3 * 4), so this loop finishes
                // after one pass.
                while (otpForGuest.Length != 16)
                {
                    _rngCsp.GetBytes(bytes);
                    otpForGuest = System.Convert.ToBase64String(bytes, 0, 12);
                }
                
                DGWPlayerPrefs.SetString("OTPForGuest", otpForGuest);
            }
           
            // The device identifier is encrypted with the per-install key and URL-escaped, so it
            // can go straight into a "udid=" query value.
            string encodedData = AES.AESEncrypt128(SystemInfo.deviceUniqueIdentifier, otpForGuest);
            return WWW.EscapeURL(encodedData);
        }

        private void TimeOut()
        {
            // With RETRY_LIMIT 5, timeouts one to five offer reconnect or quit, and the sixth
            // shows only an OK popup that quits.
            ++_retryCount;
            if (_retryCount > RETRY_LIMIT)
            {
                MessagePopup.OK(_Lang.Str(1944), _Lang.Str(55), gameObject, "ApplicationQuit");
            }
            else
            {
                MessagePopup.YesNo(_Lang.Str(1943), _Lang.Str(55), _Lang.Str(54), gameObject, "ReConnect", null, gameObject, "ApplicationQuit");
            }
        }

        public System.Action _loginCallBack;
        public void SendLoginCallback(System.Action callback)
        {
            // SendOAuthRequest overwrites this field with its own callback argument, so a callback
            // set here is lost unless it is passed to that call again.
            _loginCallBack = callback;
        }

        public void SendOAuthRequest(OAUTH_TYPE type, bool isConnectingGuest = false, System.Action callback = null)
        {
            // The state is stored before the reachability check, so ReConnect from the offline
            // popup replays this exact request.
            this._OAuthType = type;
            _isConnectingGuest = isConnectingGuest;
            _loginCallBack = callback;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MessagePopup.YesNo(_Lang.Str(1942), _Lang.Str(55), _Lang.Str(54), gameObject, "ReConnect", null, gameObject, "ApplicationQuit");
                return;
            }

            // Input stays blocked until CloseWebView runs; the 40-second TimeOut starts now and is
            // cancelled once a page loads.
            EventBlocker eventBlocker = MonoSingleton<EventBlocker>.Instance;
            eventBlocker.SetEventBlocker(true, true);
            Invoke("TimeOut", TIME_OUT);

            // The first callback receives the result strings the page sends, the second runs with
            // a URL and shows the page, and the third hides it.
            webViewObj.Init(
                (result) =>
                {
                    CloseWebView();

                    if (result.StartsWith("Error:"))
                    {
                        // Substring(7) drops "Error:" and one more character, so "Error:
                        // NEED_GOOGLE_AUTH" gives "NEED_GOOGLE_AUTH".
                        string key = result.Substring(7);

                        // These nested calls use the default arguments, so they replace the stored
                        // guest flag with false and the login callback with null.
                        if (key == "NEED_FACEBOOK_AUTH")
                        {
                            // There was no FB Passport connected
                            SendOAuthRequest(OAUTH_TYPE.FACEBOOK);
                        }
                        else if(key == "NEED_GOOGLE_AUTH")
                        {
                            // There was no Google Passport connected
                            SendOAuthRequest(OAUTH_TYPE.GOOGLE);
                        }
                        else
                        {
                            // An error name that matches a MELNERIOError code is shown as its
                            // message; an unknown name is shown as it is.
                            foreach (MELNERIOError.CODE errorCode in Enum.GetValues(typeof(MELNERIOError.CODE)))
                            {
                                if (errorCode.ToString() == key) { key = MELNERIOError.Msg(errorCode); break; }
                            }

    						MessagePopup.OK(key, "확인", null, "OnOKClicked");
                        }
                    }
                    else if (result.StartsWith("GoogleLoginSuccess:"))
                    {
                        // The passport is the text between the first and second colon, so
                        // "GoogleLoginSuccess: abc" gives "abc".
                        string[] tempArr = result.Split(':');

                        string googlePassport = tempArr[1].Trim();

                        _loginTicket = googlePassport;
                        // For a Google login this builds
                        // "auth/google/endoauth?key=<passport>&udid=<escaped id>", which the web
                        // view then loads on the login server.
                        string relativeUrl = Util.StringFormat("auth/", GetOAuthTypeUsedServer().ToString().ToLower(), "/endoauth");

                        relativeUrl = Util.StringFormat(relativeUrl, "?key=", googlePassport, "&udid=", GetUdid());
                        webViewObj.LoadURL(Singleton<RGConfigHandler>.Instance.LoginServerURL + relativeUrl);
                    }
                    else
                    {
                        // Any result other than "GoogleEnd" becomes the ticket. "GoogleEnd" keeps
                        // the passport stored by the success branch, and with no ticket stored the
                        // callback stops.
                        if (String.Compare(result, "GoogleEnd") != 0)
                        {
                            _loginTicket = result;
                        }

                        if (string.IsNullOrEmpty(_loginTicket))
                        {
                            return;
                        }

                        // The lowercase type name is saved as "SNSLogin"; OnLogoutFromWebView
                        // deletes it.
                        DGWPlayerPrefs.SetString("SNSLogin", type.ToString().ToLower());

                        if (!isConnectingGuest)
                        {
                            // When the config's IsReviewVersion flag is set, a Tapjoy event tagged
                            // with the device id is sent before the character request.
                            if (Singleton<RGConfigHandler>.Instance.IsReviewVersion)
                            {
                                string deviceId = SystemInfo.deviceUniqueIdentifier.ToString();
                                TapjoyUnity.Tapjoy.TrackEvent("ReviewVersionTest", "SendPJGetChar-" + deviceId, 0L);
                            }

                            // The timer is cancelled only after the request is sent, and
                            // SendRequest blocks events again until its response handling runs.
                            SendPJCharGet();

                            CancelInvoke("TimeOut");
                        }
                        else
                        {
                            // Reconnect
                            isRestarted = true;
                        }
                    }
                },
                (url) =>
                {
                    if (Singleton<RGConfigHandler>.Instance.IsReviewVersion)
                    {
                        string deviceId = SystemInfo.deviceUniqueIdentifier.ToString();
                        TapjoyUnity.Tapjoy.TrackEvent("ReviewVersionTest", "OpenWeb-" + deviceId, 0L);
                    }

                    // A page has loaded, so the connection timeout no longer applies; the page and
                    // its close button become visible.
                    CancelInvoke("TimeOut");

                    webViewObj.SetVisibility(true);
                    IsWebViewVisible = true;
                    _webCloseButton.gameObject.SetActive(true);
                },
                (url) =>
                {
                    webViewObj.SetVisibility(false);
                    IsWebViewVisible = false;
                    _webCloseButton.gameObject.SetActive(false);
                },
                false
            );

            // The first page is "auth/<server type>?udid=<escaped id>", for example
            // "auth/guest?udid=..." for a PARANOIDJOY login.
            string relativeStr = Util.StringFormat("auth/", GetOAuthTypeUsedServer().ToString().ToLower());
            relativeStr = Util.StringFormat(relativeStr, "?udid=", GetUdid());

            if (Singleton<RGConfigHandler>.Instance.IsReviewVersion)
            {
                string deviceId = SystemInfo.deviceUniqueIdentifier.ToString();
                TapjoyUnity.Tapjoy.TrackEvent("ReviewVersionTest", "TryLoadURL-" + deviceId, 0L);
            }

            webViewObj.LoadURL(Singleton<RGConfigHandler>.Instance.LoginServerURL + relativeStr);
            // Each margin is a tenth of the screen, so a 1920x1080 screen gets 192, 108, 192, 108
            // and the page fills the middle 80%.
            webViewObj.SetMargins((int)(Screen.width * 0.1f), (int)(Screen.height * 0.1f), (int)(Screen.width * 0.1f), (int)(Screen.height * 0.1f));
        }

        private void SendPJCharGet()
        {
            // Hides the touch keyboard's input field before the game request goes out.
            TouchScreenKeyboard.hideInput = true;
            HTTPRequest req = new HTTPRequest("pjcharget");
            req.EncodeStr("LoginTicket", GetLoginTicket());
    		req.EncodeStr("PushIDRegi", MonoSingleton<ServerPushManager>.Instance.GetRegistID());

            // Sent through the game HTTP handler; OnPJCharGet handles the reply, and SendPJCharAdd
            // shares that handler.
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, new HTTPHandlerBase.CallbackOnComplete(OnPJCharGet));
        }
        
        /// <summary>
        /// Makes the signed-in account's player with the nick (a player without a character yet);
        /// the answer is pjcharget's, and the game goes on as after it.
        /// </summary>
        public void SendPJCharAdd(string nick)
        {
            HTTPRequest req = new HTTPRequest("pjcharadd");
            req.EncodeStr("LoginTicket", GetLoginTicket());
            req.EncodeStr("Nick", nick);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, new HTTPHandlerBase.CallbackOnComplete(OnPJCharGet));
        }
        
        private void OnLogoutFromWebView(string result)
        {
            // Both the result callback and the page-load callback of the logout page lead here, so
            // whichever fires first completes the logout.
            CloseWebView();

            DGWPlayerPrefs.DeleteKey("SNSLogin");

            // After the restart the client falls back to a guest login, because the saved
            // "SNSLogin" choice is gone.
            _OAuthType = OAUTH_TYPE.GUEST;
            isRestarted = true;
        }

        public void SendLogoutRequest()
        {
            EventBlocker eventBlocker = MonoSingleton<EventBlocker>.Instance;
            eventBlocker.SetEventBlocker(true, true);

            // The third callback does nothing, and the page is never made visible, so logout runs
            // without showing the web view.
            webViewObj.Init(new Action<string>(OnLogoutFromWebView),
                                    new Action<string>(OnLogoutFromWebView),
                                    new Action<string>(delegate(string arg) { }),
                                    false);

            // The logout address is the login server URL followed by "logout".
            string logoutUrl = Util.StringFormat(Singleton<RGConfigHandler>.Instance.LoginServerURL, "logout");
            webViewObj.LoadURL(logoutUrl);
        }
        
        private void OnPJCharGet(HTTPResponse res, params object[] param)
        {
            // A reply that carries BlockInfo ends the login: a popup shows the ban and quitting is
            // the only choice.
            if (!res.IsEmpty("BlockInfo"))
            {
                // 정지처리 
                Dictionary<string, HTTPResponse> blockInfo = res.DecodeDic("BlockInfo");
                SelfInfo.User.BANNED_TYPE bannedType = (SelfInfo.User.BANNED_TYPE)blockInfo["BlockType"].DecodeInt();
                // Both times are converted to UTC before formatting, as the year, a two-digit
                // month and a two-digit day joined by ". ".
                DateTime startTime = DateTime.Parse(blockInfo["StartTime"].DecodeStr()).ToUniversalTime();
                DateTime endTime = DateTime.Parse(blockInfo["EndTime"].DecodeStr()).ToUniversalTime();
                string startDate = Util.StringFormat(startTime.Year.ToString(), ". ", startTime.Month.ToString("00"), ". ", startTime.Day.ToString("00"));
                string endDate = Util.StringFormat(endTime.Year.ToString(), ". ", endTime.Month.ToString("00"), ". ", endTime.Day.ToString("00"));
                string blockReason = blockInfo["BlockReason"].DecodeStr();
                string message = string.Empty;
                
                // PERIOD bans show the start and end dates, FOREVER bans show a fixed text, and
                // any other type shows an empty message.
                switch (bannedType)
                {
                    case SelfInfo.User.BANNED_TYPE.PERIOD:
                        message = string.Format(_Lang.Str(1990), startDate, endDate);
                        break;

                    case SelfInfo.User.BANNED_TYPE.FOREVER:
                        message = _Lang.Str(1991);
                        break;
                }
                 
                MessagePopup.OK(message, _Lang.Str(55), gameObject, "ApplicationQuit");

                return;
            }
            
            long memberNo = res.DecodeInt64(0, "MemberNo"); // skip Res
            // MemberNo -1 means the account has no character yet: the opening's battle plays, then
            // the name-entry screen opens instead of loading the game.
            if (memberNo == -1)
            {
                // The login callback runs in both branches before the scene changes.
                if (_loginCallBack != null)
                {
                    _loginCallBack();
                }
                SceneChanger.ChangeScene(SceneList.Battle, ViewNo.kNone);
                return;
            }
            if (_loginCallBack != null)
            {
                _loginCallBack();
            }
            
            TapjoyHelper.Instance.SendEvent(TapjoyHelper.CATEGORY.STARTUP, TapjoyHelper.EVENT_NAME.PJ_CHAR_GET);
            // A scene loaded this way finishes on the next frame, so the lines below still run in
            // the login scene.
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
     		SelfInfo.Instance.CopyLoginResponseData(res);
            // The chat servers come third; the chat stays connected across the scenes.
            ChattingManager chat = MonoSingleton<ChattingManager>.Instance;
            // The chat object is marked to survive the scene load started above, so the connection
            // started here carries into the game scene.
            DontDestroyOnLoad(chat.gameObject);
            chat.InitData(res, 2);
            chat.ConnectAutomatically();
        }
        
        public void CloseWebView()
        {
            // Visibility, event blocking and the close button are reset together, but the TimeOut
            // timer is left running.
            if (webViewObj != null)
            {
                webViewObj.SetVisibility(false);
                EventBlocker eventBlocker = MonoSingleton<EventBlocker>.Instance;
                eventBlocker.SetEventBlocker(false, true);
                IsWebViewVisible = false;
                _webCloseButton.gameObject.SetActive(false);
            }
        }
    }
}
