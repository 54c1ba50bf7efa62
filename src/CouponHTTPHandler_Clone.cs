/*
 * Runs a coupon-server request to completion. The coroutine waits for the WWW call, inflates the
 * body when a gzip header value is present, decrypts it with AES, parses the JSON and reads its
 * "Err" code. A success code hands the "Res" entry to the caller's callback, while server error
 * codes and transport errors end in popups instead. Unlike the game handler there is no timeout
 * loop, no session cookie and no admin-message handling.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using BestHTTP.Decompression.Zlib;
using MELNERIO.HTTP;

namespace MELNERIO
{
	public sealed class CouponHTTPHandler_Clone : HTTPHandlerBase
	{
		public CouponHTTPHandler_Clone()
		{
		}
		protected override void OnInitialize()
		{
			ResetReqInfo();

			OnInitServerUrl();
		}

		protected override void OnInitServerUrl()
		{
			// The server address comes from the coupon setting in RGConfigHandler, not the
			// game-server one.
			serverDomain = Singleton<RGConfigHandler>.Instance.CouponServerURL;
		}

		protected override IEnumerator WaitForRequest(WWW www, CallbackOnComplete callbackOnComplete, bool isRetry, params object[] param)
		{
			yield return www;
			
			Debug.Log("Finished Request = " + callbackOnComplete.Method.Name);
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker (false, true);
			
			Debug.Log("www.error = " + www.error);
			if (string.IsNullOrEmpty(www.error) == true)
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
				MELNERIOCouponError.CODE errorCode = (MELNERIOCouponError.CODE)res.DecodeInt ("Err");

				Debug.LogWarning ("CouponHttp errorCode : " + errorCode);
				
				if (errorCode == MELNERIOCouponError.CODE.SUCCESS)
				{
					Debug.Log("<color=#9999FF>[WWW OK]</color> " + rawJson);
					
					ResetReqInfo();
					ProcessResponse(res, callbackOnComplete, param);
				}
				// 서버로부터 에러 메세지를 받은 경우
				else
				{
					Debug.Log("[WWW WELRILIO Error] Code: " + errorCode);
					
					// WELRILIO 로부터 처리 불가능한 에러발생 => 재접속시도 또는 타이틀로
					if (errorCode == MELNERIOCouponError.CODE.UNHANDLED)
					{
						MessagePopup.ReConnectPopupOK (MELNERIOCouponError.Msg(errorCode), gameObject, "OnReturnToStartup");
						ResetReqInfo();
						yield break;
					}
					else
					{
						MessagePopup.OK(MELNERIOCouponError.Msg(errorCode), _Lang.Str(55), null, "OnOKClicked");
					}
				}
			}
			// www에서 에러가 발생한 경우
			else
			{
				Debug.Log("[WWW Unhandled Error] " + www.error);
				
				// Only these three connection failures offer a retry; the early return skips the
				// final ResetReqInfo.
				if (www.error == "couldn't connect to host" || www.error.Contains("ENETUNREACH") || www.error.Contains("UnknownHostException"))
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
		
		private void ProcessResponse(HTTPResponse res, CallbackOnComplete callbackOnComplete, params object[] param)
		{
			var resDic = res.DecodeDic();

			// The reply reaches both the method on SelfInfo's GameObject that shares the
			// callback's name and the callback itself.
			SelfInfo.Instance.gameObject.SendMessage(callbackOnComplete.Method.Name, resDic["Res"], SendMessageOptions.DontRequireReceiver);
			callbackOnComplete(resDic["Res"], param);
		}
	}
}
