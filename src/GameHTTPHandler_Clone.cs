/*
 * Sends game-server requests, stamps each one with a sequence number and interprets the replies.
 * WaitForRequest polls the WWW each frame with a timeout, then decodes the body (optional gzip,
 * AES, JSON) and branches on "Err". Success stores any session cookie and runs ProcessResponse. A
 * relogin error replays the request after a fresh "pjcharget", and a not-ready result is retried
 * until ResendTimer has counted past the wait limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BestHTTP.Decompression.Zlib;
using MELNERIO.HTTP;

namespace MELNERIO
{
	public sealed class GameHTTPHandler_Clone : HTTPHandlerBase
	{
		/// <summary>
		/// Seconds before a first attempt gives up; also the cap on how long not-ready replies keep
		/// being retried.
		/// </summary>
		const float MAX_WAIT_TIME = 20f;
		const float MAX_WAIT_TIME_RETRY = 5f;
		const float MAX_WAITING_TEXT_APPEAR_TIME = 3f;
		public static GameHTTPHandler_Clone instance { get { return NetSingleton<GameHTTPHandler_Clone>.instance; } } // the short form 20 callers use

		/// <summary>
		/// Next number to stamp on an outgoing request; zeroed by OnInitialize and by the
		/// login-type requests in IncrementSeqNum.
		/// </summary>
		private ulong seqNum = 0;

		private HTTPRequest resendReq = null;
		private HTTPHandlerBase.CallbackOnComplete resendCB = null;
		private object[] resendParam = null;

		private float _resendTime;
		private bool _isResend;
		private bool _resendRoutine;
		
		protected override void OnInitialize()
		{
			ResetReqInfo();
			seqNum = 0;

			OnInitServerUrl();
		}

		protected override void OnInitServerUrl()
		{
			serverDomain = Singleton<RGConfigHandler>.Instance.GameServerURL;
		}

		/// <summary>
		/// Adds 0.5 to _resendTime before each half-second wait, so the count runs slightly ahead
		/// of real time. The loop ends once ResetResendTimer clears _resendRoutine, and the final
		/// reset zeroes the count again.
		/// </summary>
		IEnumerator ResendTimer()
		{
			float waitTime = 0.5f;
			_resendRoutine = true;
			while(_resendRoutine)
			{
				_resendTime += waitTime;
				yield return new WaitForSeconds(waitTime);
			}
			ResetResendTimer();
		}
		void ResetResendTimer()
		{
			_resendRoutine = false;
			_isResend = false;
			_resendTime = 0f;
		}

		/// <summary>
		/// Leaves seqNum untouched whenever a current request is held. Otherwise, with seqNum at 7,
		/// a "pjcharget" is stamped 0 and leaves 1, while any other type is stamped 7 and leaves 8.
		/// </summary>
		protected override void IncrementSeqNum(HTTPRequest req)
		{
			if (currReq != null)
				return;

			// 연결이 끊긴 후 첫 pjcharget에서는 SeqNum을 증가하지 않음
			// 연결 끊어진 지점에서 보낸 패킷이 가장 구버전
			if (req.Type == "debugLogin" ||				// Debug Version Login
				req.Type == "pjcharget" ||				// 캐릭터 정보 가져오기
				req.Type == "pjcharadd" ||				// 캐릭터 생성하기
				req.Type == "pjchargetbynick")			// 이어하기
			{
				seqNum = 0;
			}

			req.EncodeUInt64 ("SeqNum", seqNum++);
		}

		private void OnRetrySendRequest()
		{
			isWaitingForResponse = false;
			SendRequest(currReq, currCB, currParam);
		}
		private void OnResendRequest()
		{
			isWaitingForResponse = false;
			SendRequest(resendReq, resendCB, resendParam);
		}

		protected override IEnumerator WaitForRequest(WWW www, CallbackOnComplete callbackOnComplete, bool isRetry, params object[] param)
		{
			// The limits shrink on a retry: 5 s to time out and 0.1 s before the blocker shows,
			// against 20 s and 3 s otherwise.
			float waitTime = isRetry ? MAX_WAIT_TIME_RETRY : MAX_WAIT_TIME;
			float waitingTextAppearingTime = isRetry ? 0.1f : MAX_WAITING_TEXT_APPEAR_TIME;
			bool didShowWaitingBangBangE = false;

			while(! www.isDone)
			{
				waitTime -= Time.deltaTime;
				
				if (waitingTextAppearingTime <= 0f && !didShowWaitingBangBangE)
				{
					didShowWaitingBangBangE = true;
					MonoSingleton<EventBlocker>.Instance.SetEventBlocker (true, true);
				}
				else
				{
					waitingTextAppearingTime -= Time.deltaTime;
				}
				// On timeout the blocker is lifted and the coroutine ends without reading the
				// reply; only a "login" request is denied a retry and has its request info reset.
				if (waitTime <= 0f)
				{
					MonoSingleton<EventBlocker>.Instance.SetEventBlocker (false, true);
					//in Login, RetyConnect -> no.
					//	-> ReturnToStartup or Exit..
					if(currReq.Type != "login")
					{
						MessagePopup.ReConnectPopupYesNo(gameObject, "OnRetrySendRequest", "OnReturnToStartup", "");
					}
					else
					{
						MessagePopup.ReConnectPopupOK(WELRILIOMsg.CANNOT_CONNECT_TO_SERVER2, gameObject, "OnReturnToStartup");
						ResetReqInfo();
					}
					
					yield break;
				}
				yield return null;
			}
			yield return www;
			
			Debug.Log("Finished Request!=" + callbackOnComplete.Method.Name);
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker (false, true);
			// Succeded
			if(string.IsNullOrEmpty(www.error) == true)
			{
				string streamText = www.text;
				if (www.responseHeaders.ContainsValue("gzip"))
				{
					MemoryStream comp = new MemoryStream(www.bytes);
					GZipStream stream = new GZipStream(comp, CompressionMode.Decompress);
					streamText = StreamToString(stream);
				}
				string rawJson = AES.AESDecrypt128(streamText);
				
				HTTPResponse res = new HTTPResponse(JsonFx.Json.JsonReader.Deserialize(rawJson));
				MELNERIOError.CODE errorCode = (MELNERIOError.CODE)res.DecodeInt("Err");
				
				// 정상 응답 수신
				if (errorCode == MELNERIOError.CODE.SUCCESS)
				{
					Debug.Log("<color=#9999FF>[WWW OK]</color> " + rawJson);

					// A run of not-ready replies ends here, so its timer stops and starts over.
					ResetResendTimer();
					// A SET-COOKIE header replaces sessionID before ProcessResponse runs, so
					// callbacks issued from there see the new session; apart from that, both
					// branches do the same.
					if(! www.responseHeaders.ContainsKey("SET-COOKIE"))
					{
						ResetReqInfo();
						ProcessResponse(res, callbackOnComplete, param);
					}
					else
					{
						sessionID = (string)www.responseHeaders["SET-COOKIE"];
						ResetReqInfo();
						ProcessResponse(res, callbackOnComplete, param);
					}
				}
				// 서버로부터 에러 메세지를 받은 경우
				else
				{
					Debug.Log("[WWW WELRILIO Error] Code: " + errorCode);
					
					// WELRILIO 로부터 처리 불가능한 에러발생 => 재접속시도 또는 타이틀로
					if(errorCode == MELNERIOError.CODE.UNHANDLED ||
					   errorCode == MELNERIOError.CODE.USER_BANNED ||		// 차단된 사용자입니다.
					   errorCode == MELNERIOError.CODE.TIMEOUT)
					{
						MessagePopup.ReConnectPopupOK (MELNERIOError.Msg(errorCode), gameObject, "OnReturnToStartup");
						ResetReqInfo();
						yield break;
					}
					else if(errorCode == MELNERIOError.CODE.RELOGIN_ERROR)
					{
						Debug.LogWarning("[ErrorCode] => " + errorCode);
						ReLogin();
						yield break;
					}
					else if(errorCode == MELNERIOError.CODE.RESULT_NOT_READY_YET)
					{
						Debug.LogWarning("[ErrorCode] => " + errorCode + "  /  [ResendTime] => " + _resendTime);
						// The timer starts only on the first not-ready reply. Under 20 counted
						// seconds the same currReq is sent again at once; past that the count is
						// cleared and the player is asked whether to retry.
						if(! _resendRoutine) StartCoroutine(ResendTimer());

						if (_resendTime < MAX_WAIT_TIME)
						{
							OnRetrySendRequest();
						}
						else
						{
							ResetResendTimer();
							MessagePopup.ReConnectPopupYesNo(gameObject, "OnRetrySendRequest", "OnReturnToStartup", MELNERIOError.Msg(errorCode));
						}
						yield break;
					}
					MessagePopup.OK(MELNERIOError.Msg(errorCode), _Lang.Str(55), null, "OnOKClicked");
				}
			}
			// www에서 에러가 발생한 경우
			else
			{
				Debug.LogWarning("[WWW Unhandled Error] " + www.error);
				
				// Only these three connection failures offer a retry; the early return skips the
				// final ResetReqInfo, leaving currReq for OnRetrySendRequest.
				if(www.error == "couldn't connect to host" || www.error.Contains("ENETUNREACH") || www.error.Contains("UnknownHostException"))
				{
					MessagePopup.ReConnectPopupYesNo (gameObject, "OnRetrySendRequest", "OnReturnToStartup", "");
					yield break;
				}
				else
				{
					MessagePopup.ReConnectPopupOK (MELNERIOError.Msg(MELNERIOError.CODE.UNHANDLED), gameObject, "OnReturnToStartup");
				}
			}
			
			ResetReqInfo ();
		}

		protected override void ProcessResponse(HTTPResponse res, CallbackOnComplete callbackOnComplete, params object[] param)
		{
			var resDic = res.DecodeDic();

			// Without "AdminType", the "Res" value goes to the SelfInfo GameObject method that
			// shares the callback's name and then to the callback. With it, the callback is never
			// called and a popup is shown instead, or nothing for an unrecognised type.
			if(! resDic.ContainsKey("AdminType"))
			{
				SelfInfo.Instance.gameObject.SendMessage(callbackOnComplete.Method.Name, resDic["Res"], SendMessageOptions.DontRequireReceiver);
				callbackOnComplete(resDic["Res"], param);
			}
			else
			{
				string adminType = resDic["AdminType"].DecodeStr();

				switch(adminType)
				{
				case "Forceout":
					string url = resDic["URL"].DecodeStr();
					// An empty "URL" just returns to startup; otherwise the button sends the
					// player to that address through OnForceout.
					if(string.IsNullOrEmpty(url))
					{
						MessagePopup.OK(resDic["Content"].DecodeStr(), _Lang.Str(55), gameObject, "OnReturnToStartup");
					}
					else
					{
						MessagePopup.OK(resDic["Content"].DecodeStr(), _Lang.Str(1760), gameObject, "OnForceout", url);
					}
					break;
				case "Maintenance":
					MessagePopup.OK(_Lang.Str(resDic["Msg"].DecodeInt()), _Lang.Str(55), gameObject, "OnReturnToStartup");
					break;
				case "Restart":
					MessagePopup.OK(resDic["Msg"].DecodeStr(), _Lang.Str(55), gameObject, "OnReturnToStartup");
					break;
				case "Contents":
					MessagePopup.OK(WELRILIOMsg.ADMIN_CONTENTS, "확인", null, "OnOKClicked");
					break;
				}
			}

			// ServerTime is refreshed on every reply that carries it, admin replies included;
			// DateTime.Parse reads a string without an offset as local time before converting to
			// UTC.
			if(resDic.ContainsKey("ServerTime"))
			{
				ServerTime.Initialize (System.DateTime.Parse(resDic["ServerTime"].DecodeStr()).ToUniversalTime());
			}
		}

		private void OnForceout(string url)
		{
			Application.OpenURL(url);
			Application.Quit();
		}

		/// <summary>
		/// Saves the failing request and clears the current request info. It then sends "pjcharget"
		/// with the login ticket, and ReLoginRes replays the saved request through OnResendRequest.
		/// </summary>
		private void ReLogin()
		{
			//Save resend Req
			resendReq = currReq;
			resendCB = currCB;
			resendParam = currParam;
			
			ResetReqInfo();
			
			HTTPRequest req = new HTTPRequest("pjcharget");
			
			req.EncodeStr("LoginTicket", MonoSingleton<LoginHTTPBridge>.Instance.GetLoginTicket());
			
			SendRequest(req, ReLoginRes);
		}
		
		private void ReLoginRes(HTTPResponse res, params object[] param)
		{
			OnResendRequest();
		}

		
	}
}
