/*
 * Shows a confirmation popup that compares two characters from the player's inventory side by
 * side: the current face character on the left and the candidate on the right. Awake caches the
 * card transforms, and Initialize must run after it to fill both cards and store the callback.
 * Confirming sends a "facecharupdate" request carrying only the candidate's key. The response
 * handler then writes the FaceCSN returned by the server into the user info, swaps this popup for
 * a message popup, refreshes the lobby thumbnail and finally calls the stored callback.
 */
using UnityEngine;

namespace MELNERIO
{
    public class PopupChangeFaceChar : MonoBehaviour
    {
        ulong _faceCharCSN;
        /// <summary>
        /// This is the only key sent to the server; the face key stored locally comes from the
        /// response instead.
        /// </summary>
        ulong _newCharCSN;

        /// <summary>
        /// Set in Awake and read by Initialize, so Initialize fails with null references if called
        /// before Awake has run.
        /// </summary>
        Transform _mainTrans;
        Transform _leftCharTrans;
        Transform _rightCharTrans;
        SelfInfo.Character _faceChar;
        SelfInfo.Character _newChar;
        BaseData.Character _baseFaceChar;
        BaseData.Character _baseNewChar;

        /// <summary>
        /// Supplied to Initialize and invoked with the raw server response after the update has
        /// been applied locally; it may be null.
        /// </summary>
        ResponseDelegate _response;

        void Awake()
        {
            _mainTrans = transform.FindChild("Main");
            _leftCharTrans = _mainTrans.FindChild("Leader/CardLeft");
            _rightCharTrans = _mainTrans.FindChild("Leader/CardRight");
        }

        /// <summary>
        /// Both keys are looked up in CharInven, and the static data for each is found by ID. Both
        /// cards are filled the same way, and the callback is stored last.
        /// </summary>
        public void Initialize(ulong faceCharCSN, ulong newCharCSN, ResponseDelegate del)
        {
            _faceCharCSN = faceCharCSN;
            _newCharCSN = newCharCSN;

            _faceChar = SelfInfo.Instance.CharInven[faceCharCSN];
            _newChar = SelfInfo.Instance.CharInven[newCharCSN];
            _baseFaceChar = Singleton<BaseData>.Instance.GetCharacter(_faceChar.ID);
            _baseNewChar = Singleton<BaseData>.Instance.GetCharacter(_newChar.ID);

            _mainTrans.FindChild("Head/Label").GetComponent<UILabel>().text = _Lang.Str(714);
            _mainTrans.FindChild("BtnYes/Label").GetComponent<UILabel>().text = _Lang.Str(371);
            _mainTrans.FindChild("Reinforce").gameObject.SetActive(false);

            // Left Character
            _leftCharTrans.FindChild("Character").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(_baseFaceChar.ImageName);
            _leftCharTrans.FindChild("Class").GetComponent<UISprite>().spriteName = Util.StringFormat("class_", _baseFaceChar.Class.ToString().ToLower());
            _leftCharTrans.FindChild("FrameColor").GetComponent<UISprite>().spriteName = Util.StringFormat("card_", _baseFaceChar.GradeStar.ToString());
            _leftCharTrans.FindChild("Gem").GetComponent<UISprite>().spriteName = _baseFaceChar.Element.ToString().ToLower();
            _leftCharTrans.FindChild("Level/Text").GetComponent<UILabel>().text = _faceChar.Lv.ToString();
            // A reinforce level of 0 leaves the label empty; any other level is shown with a plus
            // prefix.
            _leftCharTrans.FindChild("ReinforceLv").GetComponent<UILabel>().text = _faceChar.ReinforceLv == 0 ? string.Empty : Util.StringFormat("+", _faceChar.ReinforceLv.ToString());

            // Only the first entry of the character's leader skill list is described on the card.
            BaseData.LeaderSkill leaderSkill = Singleton<BaseData>.Instance.GetLeaderSkill(_baseFaceChar.LeaderSkill[0]);
            _leftCharTrans.FindChild("Info/Effect").GetComponent<UILabel>().text = leaderSkill.ToFullStringDesc();
            // Both cards use the same offset and star size 16, so the two star rows line up.
            Util.SetGradeStarSprite(_leftCharTrans.FindChild("Grade"), new Vector3(66.0f, -158.0f, 0.0f), _baseFaceChar.Grade, 16, false, true, false, _baseFaceChar.AwakenType);

            // Right Character
            _rightCharTrans.FindChild("Character").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(_baseNewChar.ImageName);
            _rightCharTrans.FindChild("Class").GetComponent<UISprite>().spriteName = Util.StringFormat("class_", _baseNewChar.Class.ToString().ToLower());
            _rightCharTrans.FindChild("FrameColor").GetComponent<UISprite>().spriteName = Util.StringFormat("card_", _baseNewChar.GradeStar.ToString());
            _rightCharTrans.FindChild("Gem").GetComponent<UISprite>().spriteName = _baseNewChar.Element.ToString().ToLower();
            _rightCharTrans.FindChild("Level/Text").GetComponent<UILabel>().text = _newChar.Lv.ToString();
            _rightCharTrans.FindChild("ReinforceLv").GetComponent<UILabel>().text = _newChar.ReinforceLv == 0 ? string.Empty : Util.StringFormat("+" + _newChar.ReinforceLv.ToString());

            leaderSkill = Singleton<BaseData>.Instance.GetLeaderSkill(_baseNewChar.LeaderSkill[0]);
            _rightCharTrans.FindChild("Info/Effect").GetComponent<UILabel>().text = leaderSkill.ToFullStringDesc();
            Util.SetGradeStarSprite(_rightCharTrans.FindChild("Grade"), new Vector3(66.0f, -158.0f, 0.0f), _baseNewChar.Grade, 16, false, true, false, _baseNewChar.AwakenType);

            _response = del;
        }

        /// <summary>
        /// Closes without a request, so the face character stays unchanged.
        /// </summary>
        void OnCancelClick()
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
        }

        void OnOKClick()
        {
            // Nothing changes locally here; all state updates wait for OnFaceCharUpdateResponse.
            HTTPRequest request = new HTTPRequest("facecharupdate");
            request.EncodeUInt64("FaceCSN", _newCharCSN);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnFaceCharUpdateResponse);
        }


        private void OnFaceCharUpdateResponse(HTTPResponse res, params object[] param)
        {
            // Uses the value echoed by the server rather than _newCharCSN, so local state follows
            // what the server reports.
            SelfInfo.Instance.UserInfo.FaceCSN = res.DecodeUInt64("FaceCSN");


            PopupManager popMgr = MonoSingleton<PopupManager>.Instance;
            popMgr.ClosePopup();

            MessagePopup.OK(DGWMsg.FACECHAR_CHANGE, "확인", null, "OnOKClicked", null);
            // Runs after FaceCSN has been assigned above.
            LobbyUserInfo.Instance.UpdateThumbnail();

            // The callback is optional; with null, the popup still closes and the thumbnail still
            // refreshes.
            if (_response != null)
            {
                _response(res);
            }
        }

        void OnCloseClick()
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
        }
    }

}
