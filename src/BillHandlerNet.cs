/*
 * Sends billing requests through Unity's WWW and hands each finished reply to the caller's
 * callback. BillingHTTPHandler exposes one shared BillingHTTPHandler_Clone through NetSingleton.
 * On initialize, the clone clears its request state, turns off the encoding and archive flags and
 * reads its server address from the config. WaitForRequest waits for the download and lifts the
 * event blocker. It then either parses the JSON body and passes it to ProcessResponse, or shows a
 * reconnect popup.
 */
using System.Collections;
using JsonFx.Json;
using Protocol = SFS.Protocol;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    /// <summary>
    /// The private constructor leaves NetSingleton as the only way to reach the handler instance.
    /// </summary>
    public class BillingHTTPHandler : NetSingleton<BillingHTTPHandler_Clone>
    {
        private BillingHTTPHandler() { }
    }
    
    public sealed class BillingHTTPHandler_Clone : HTTPHandlerBase
    {
        public BillingHTTPHandler_Clone()
        {
        }
        protected override void OnInitialize()
        {
            ResetReqInfo();
            isEnableEncoding = false;
            isArchive = false;
            OnInitServerUrl();
        }
        
        protected override void OnInitServerUrl()
        {
            serverDomain = RGConfigHandler.Instance.BillingServerURL;
        }
        
        /// <summary>
        /// Connection failures exit before ResetReqInfo, so the request info is still set when the
        /// Yes/No popup's OnRetrySendRequest runs. Every other outcome resets it at the end.
        /// </summary>
        protected override IEnumerator WaitForRequest(WWW www, CallbackOnComplete callbackOnComplete, bool isRetry, params object[] param)
        {
            yield return www;
            Debug.Log("Finished Request = " + callbackOnComplete.Method.Name);
            EventBlocker.Instance.SetEventBlocker(false, true);
            Debug.Log("www.error = " + www.error);
            
            if (string.IsNullOrEmpty(www.error))
            {
                string streamText = www.text;
                
                string rawJson = streamText;
                HTTPResponse res = new HTTPResponse(JsonReader.Deserialize(rawJson));
                // The Err code is only logged; a reply carrying an error code still goes on to
                // ProcessResponse.
                YDSPJOAError.CODE errorCode = (YDSPJOAError.CODE)res.DecodeInt("Err");
                Debug.LogWarning("BillingHttp errorCode : " + errorCode);
                
                Debug.Log("<color=#9999FF>[WWW OK]</color> " + rawJson);
                ProcessResponse(res, callbackOnComplete, param);
            }
            else
            {
                Debug.Log("[WWW Unhandled Error] " + www.error);
                
                if (www.error == "couldn't connect to host" || www.error.Contains("ENETUNREACH") || www.error.Contains("UnknownHostException"))
                {
                    MessagePopup.ReConnectPopupYesNo(gameObject, "OnRetrySendRequest", "OnReturnToStartup", string.Empty);
                    yield break;
                }
                else
                {
                    MessagePopup.ReConnectPopupOK(YDSPJOAError.Msg(YDSPJOAError.CODE.UNHANDLED), gameObject, "OnReturnToStartup");
                }
            }
            
            ResetReqInfo();
        }
        
        protected override void ProcessResponse(HTTPResponse res, CallbackOnComplete callbackOnComplete, params object[] param)
        {
            Dictionary<string, HTTPResponse> resp = res.DecodeDic();
            // The Res entry is first sent to SelfInfo's GameObject under the callback's method
            // name, and then the callback is invoked directly. A reply without a Res key throws
            // KeyNotFoundException from the dictionary indexer.
            SelfInfo.Instance.gameObject.SendMessage(callbackOnComplete.Method.Name, resp["Res"], SendMessageOptions.DontRequireReceiver);
            
            callbackOnComplete(resp["Res"], param);
        }
    }
}
