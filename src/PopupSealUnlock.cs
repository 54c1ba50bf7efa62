/*
 * Asks the player to pay gold to unlock sealed character pieces, for one character or for a list
 * of them. Awake caches the child transforms, and each Initialize overload sets the type, the
 * shown parts and the gold cost. OnOKClick checks gold, then sends the single or all request by
 * Type. Each response adds the gold change, zeroes piece counts and closes the popup. It then
 * updates the matching rows of the drag panel given through SetDynamicPanel, so that panel must be
 * set before a response arrives.
 */
using UnityEngine;
using System.Collections.Generic;
namespace MELNERIO {
    public class PopupSealUnlock : MonoBehaviour 
    {
        public enum EUNLOCK_TYPE
        {
            SINGLE = 0,
            ALL,
        }
        Transform face;
        Transform price;
        Transform singleLabel;
        Transform allLabel;


        /// <summary>
        /// Gold cost taken from GetResetCharPieceDic by grade. It starts at zero, and the list
        /// overload adds to it.
        /// </summary>
        int sealUnlockCost = 0;
        /// <summary>
        /// In list mode this ends up holding the last character in the list.
        /// </summary>
        BaseData.Character baseChar;

        /// <summary>
        /// Only the Key of each pair is read, as a character ID.
        /// </summary>
        List<KeyValuePair<int, int>> unlockPossibleCharID;
        UIDynamicDragPanel dynamicDragPanel;

        public int SealUnlockCost
        {
            get { return sealUnlockCost; }
        }
        public BaseData.Character BaseChar
        {
            get { return baseChar; }
        }
        public UIDynamicDragPanel DynamicDragPanel
        {
            get { return dynamicDragPanel; }
        }

        public EUNLOCK_TYPE Type { get; set; }

        void Awake()
        {
            face = transform.FindChild("Face");
            price = transform.FindChild("Price");
            singleLabel = transform.FindChild("SingleLabel");
            allLabel = transform.FindChild("AllLabel");
        }

        public void SetDynamicPanel(UIDynamicDragPanel dragPanel)
        {
            dynamicDragPanel = dragPanel;
        }

        /// <summary>
        /// Adds each character's grade cost onto sealUnlockCost. For example, costs of 100 and 300
        /// show 400. Because it adds rather than assigns, only one call per popup gives a correct
        /// total.
        /// </summary>
        public void Initialize(List<KeyValuePair<int, int>> unlockPossibleCharDic, EUNLOCK_TYPE type)
        {
            unlockPossibleCharID = unlockPossibleCharDic;
            Type = type;

            NGUITools.SetActive(allLabel.gameObject, true);

            for (int i = 0; i < unlockPossibleCharID.Count; i++)
            {
                baseChar = Singleton<BaseData>.Instance.GetCharacter(unlockPossibleCharID[i].Key);
                sealUnlockCost += Singleton<BaseData>.Instance.GetResetCharPieceDic()[(int)baseChar.Grade].Cost;
            }
            price.FindChild("cost").GetComponent<UILabel>().text = sealUnlockCost.ToString();
        }

        /// <summary>
        /// Single mode assigns the cost rather than adding it. The card face shows the character's
        /// thumbnail, grade frame, class, element and stars.
        /// </summary>
        public void Initialize(int id, EUNLOCK_TYPE type)
        {
            Type = type;
            baseChar = Singleton<BaseData>.Instance.GetCharacter(id);

            NGUITools.SetActive(face.gameObject, true);
            NGUITools.SetActive(singleLabel.gameObject, true);

            face.FindChild("Character").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(baseChar.ImageName);
            face.FindChild("FrameColor").GetComponent<UISprite>().spriteName = "card_" + baseChar.GradeStar.ToString().ToLower();
            face.FindChild("Class").GetComponent<UISprite>().spriteName = "class_" + baseChar.Class.ToString().ToLower();
            face.FindChild("Gem").GetComponent<UISprite>().spriteName = baseChar.Element.ToString().ToLower();
            Transform grade = face.FindChild("Grade");
            // Stars are always drawn with the NORMAL awaken type.
            Util.SetGradeStarSprite(grade, new Vector3(0, -158, 0), baseChar.Grade, 16, false, true, false, BaseData.Character.EAWAKEN_TYPE.NORMAL);

            sealUnlockCost = Singleton<BaseData>.Instance.GetResetCharPieceDic()[(int)baseChar.Grade].Cost;
            price.FindChild("cost").GetComponent<UILabel>().text = sealUnlockCost.ToString();

        }

        void MoveToShop(ShopData.CATEGORY category)
        {
            ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).OpenView();
            ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).ChangeTab(category);
        }

        /// <summary>
        /// Equal gold is enough. When gold is short, a YesNo popup offers the shop: yes calls
        /// MoveToShop with the GOLD category, and no calls OnCancelClick.
        /// </summary>
        void OnOKClick()
        {
            if (sealUnlockCost > SelfInfo.Instance.UserInfo.Gold)
            {
                string message = Util.StringFormat(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), "\n[2E7BFA]", DGWMsg.ASK_GO_SHOP);
                MessagePopup.YesNo(message, _Lang.Str(57), _Lang.Str(200), gameObject, "MoveToShop", ShopData.CATEGORY.GOLD, null, "OnCancelClick");
                return;
            }

            // SINGLE sends the character's key. Any other type resets all pieces with no argument.
            if (Type == EUNLOCK_TYPE.SINGLE)
            {
                HTTPRequest req = new HTTPRequest("resetCharPiece");
                req.EncodeInt("CharID", baseChar.Key);
                NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnResetCharPieceResponse);
            }
            else
            {
                HTTPRequest req = new HTTPRequest("resetAllCharPieces");
                NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnResetAllCharPiecesResponse);
            }
        }

        private void OnResetCharPieceResponse(HTTPResponse res, params object[] param)
        {
            // DeltaGold is added to local gold rather than replacing it, and the piece count for
            // the returned ID becomes zero.
            SelfInfo.Instance.UserInfo.Gold += res.DecodeInt(0, "DeltaGold");
            SelfInfo.Instance.NumberPieceOfHeroDic[res.DecodeInt(1, "ID")] = 0;
            SelfInfo.Instance.Achievements.UpdatePoint(res);
            SelfInfo.Instance.UpdateMissionPopup();
            Util.UpdateMainBar(Util.MainBar.EFFECT_NONE);
            MonoSingleton<PopupManager>.Instance.ClosePopup();
            MessagePopup.OK(_Lang.Str(1600), "확인", null, "OnOKClicked");

            // 하트부분 갱신중.
            int id = res.DecodeInt(1, "ID");
            // Finds the drag panel row whose first parameter equals the ID. Only rows with more
            // than five entries get slot 4 set to the base PieceNumber text and slot 5 set to true
            // before the panel refreshes.
            List<object> param2 = dynamicDragPanel.GetParam(finder => { return (int)finder[0] == id; });

            if (param2 != null && param2.Count > 5)
            {
                param2[4] = baseChar.PieceNumber.ToString();
                param2[5] = true;
            }

            dynamicDragPanel.Refresh(-2.0f);
        }
        private void OnResetAllCharPiecesResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.UserInfo.Gold += res.DecodeInt(0, "DeltaGold");
            // Slot 1 holds an array of character IDs, and each one's piece count is zeroed.
            HTTPResponse[] aryRes = res.DecodeArr(1);
            for (int i = 0; i < aryRes.Length; i++)
            {
                SelfInfo.Instance.NumberPieceOfHeroDic[aryRes[i].DecodeInt()] = 0;
            }
            SelfInfo.Instance.Achievements.UpdatePoint(res);
            SelfInfo.Instance.UpdateMissionPopup();
            Util.UpdateMainBar(Util.MainBar.EFFECT_NONE);
            MonoSingleton<PopupManager>.Instance.ClosePopup();
            MessagePopup.OK(_Lang.Str(1600), "확인", null, "OnOKClicked");


            // Second pass after the message popup: each returned ID's row is updated the same way
            // as in the single response, then the panel refreshes once.
            for (int i = 0; i < aryRes.Length; i++)
            {
                int charID = aryRes[i].DecodeInt();
                // 하트부분 갱신중.
                List<object> param2 = dynamicDragPanel.GetParam(finder => { return (int)finder[0] == charID; });

                if (param2 != null && param2.Count > 5)
                {
                    param2[4] = Singleton<BaseData>.Instance.GetCharacter(charID).PieceNumber.ToString();
                    param2[5] = true;
                }
            }
            dynamicDragPanel.Refresh(-2.0f);
        }

        /// <summary>
        /// Closes without sending any request.
        /// </summary>
        void OnCloseClick()
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
        }
    }
}
