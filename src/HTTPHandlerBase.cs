using System;
using System.IO;
using UnityEngine;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using LitJson;

namespace MELNERIO
{
	/// <summary>
	/// Base for HTTP handlers that allows one request in flight at a time; subclasses supply the
	/// server URL, the response coroutine and sequence numbering.
	/// </summary>
	public abstract class HTTPHandlerBase : MonoBehaviour
	{
		/// <summary>
		/// Static, so every handler instance sends the same session cookie.
		/// </summary>
		protected static string sessionID = string.Empty;

		/// <summary>
		/// bool isWaitingForResponse refers to flag that is true when the request is sent and still waiting for response.
		/// </summary>
		protected bool isWaitingForResponse = false;
		
		protected HTTPRequest currReq;
		protected object[] currParam;

		protected string serverDomain;

		protected bool isEnableEncoding = true;

		protected bool isArchive = true;

		public delegate void CallbackOnComplete(HTTPResponse res, params object[] param);
		protected CallbackOnComplete currCB;

        #region HTTP CLIENT & SERVER DEFINATION

		protected abstract void OnInitialize();
		protected abstract void OnInitServerUrl();

		protected virtual void IncrementSeqNum(HTTPRequest rq) {}
		
		protected abstract IEnumerator WaitForRequest(WWW www, CallbackOnComplete callbackOnComplete, bool isRetry, params object[] param);

		// Initialize class state.
		private void Awake()
		{
			ResetReqInfo();
			OnInitialize();
		}

        #endregion 

		// 현재 요청이 서버로 보낸 요청인지
		public bool IsWaitingForResponse
		{
			get
			{
				return isWaitingForResponse;
			}
		}
		
		/// <summary>
		/// SendRequest 
		/// </summary>
		public WWW SendRequest(HTTPRequest req, CallbackOnComplete callbackOnComplete, params object[] param)
		{
			// A second request while one is pending is dropped with null, and its callback never
			// runs.
			if (true == isWaitingForResponse)
			{
				Debug.LogError("Already requesting for=" + currCB.Method.ToString() 
				               + " RequestCallback failed!="+ callbackOnComplete.Method.ToString());
				return null;
			}

			//Add GameVersion		
			req.EncodeStr("GameVersion", DeviceController.GetAppVersion());

			// Runs before the in-flight check below commits, so a rejected request is never
			// numbered.
			IncrementSeqNum(req);

			// 첫 부팅후 클라이언트가 보내는 첫 메시지를 check 하기 위함
			bool isRetry = ( null != currReq );

			// isRetry is read from currReq before it is overwritten, so it is false only for the
			// first send since the last ResetReqInfo.
			isWaitingForResponse = true;
			currReq = req;
			currCB = callbackOnComplete;
			currParam = param;

			Dictionary<String, String> headers = new Dictionary<String, String>();

			// 이니셜 메시지가 아니면 형식적으로 쿠키에 센드 아이디를 실어 보내야 함 
			headers.Add( "Cookie", sessionID );
			// The header says JSON even when the body is AES-encrypted text.
			headers.Add( "Content-type", "application/json" );
			headers.Add( "Platform", ((int)Util.GetDevicePlatform()).ToString() );
			
			if (isArchive)
			{
				headers.Add("accept-encoding", "gzip");
			}
			
			WWW sender = null;
			
			if (isEnableEncoding == true)
			{
				// Encode 
				string decodedData = JsonMapper.ToJson(req.Params);
				string encodedData = AES.AESEncrypt128(decodedData, null);
				
				sender = new WWW(serverDomain + req.Type, new UTF8Encoding().GetBytes(encodedData), headers);
			}
			else
			{
				sender = new WWW(serverDomain + req.Type, new UTF8Encoding().GetBytes(JsonFx.Json.JsonWriter.Serialize(req.Params)), headers);
			}
			
			// The coroutine gets the callback and params directly, so it does not depend on currCB
			// staying set.
			StartCoroutine(WaitForRequest(sender, callbackOnComplete, isRetry, param));

			Debug.Log("Sending Request!=" + callbackOnComplete.Method.Name);
			
			// Event Blocking Start
			EventBlocker eventBlocker = MonoSingleton<EventBlocker>.Instance;
			// Input stays blocked from here; something on the response path has to release it.
			eventBlocker.SetEventBlocker(true, true);

			return sender;
		}
		
		/// <summary>
		/// Clearing currReq here makes the next SendRequest count as a first send again.
		/// </summary>
		protected void ResetReqInfo()
		{
			isWaitingForResponse = false;
			currReq = null;
			currCB = null;
			currParam = null;
		}

		// Convert the Incoming Stream to JSON String
		protected string StreamToString(Stream stream)
		{
			StreamReader reader = new StreamReader(stream);
			return reader.ReadToEnd();
		}

		/// <summary>
		/// The callback receives only the "Res" node; a response without that key throws
		/// KeyNotFoundException before any receiver runs.
		/// </summary>
		protected virtual void ProcessResponse(HTTPResponse res, CallbackOnComplete callbackOnComplete, params object[] param)
		{
			Dictionary<String, HTTPResponse> resDic = res.DecodeDic();

			// SelfInfo gets the response first, through a method named like the callback, so its
			// state is updated before the UI callback runs.
			SelfInfo.Instance.gameObject.SendMessage( callbackOnComplete.Method.Name, resDic["Res"], SendMessageOptions.DontRequireReceiver );				
			// 서버 응답에 대한 액션은 delegate를 통해 UI 로직에 전달됨
			callbackOnComplete(resDic["Res"], param);
		}

		// Kill the application & restart again.
		protected void OnReturnToStartup()
		{
			Util.RestartGame();
		}
	}
}
