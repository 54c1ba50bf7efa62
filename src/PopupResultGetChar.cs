/*
 * Shows the character won from a cubic summon and lets the player summon again from the same
 * popup. Awake checks whether a DGWPanelBattleResult is in the scene, and that flag decides
 * whether later counts and requests use the player's cubic stock or the battle panel's CubicDic.
 * Awake also starts a tutorial coroutine while the soul bead step is not cleared. One Initialize
 * overload fills in a single character's card, labels, icons, stars and texture; the other passes
 * a list of CSNs to a child list popup. Continue and diamond purchases send requests whose
 * responses close this popup and open a new result popup, while closing sends a reset request
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
    public class PopupResultGetChar : MonoBehaviour
    {
        /// <summary>
        /// Shop item that OnContinueBuyClick prices in diamonds; it is also sent as the request's
        /// extra parameter.
        /// </summary>
        private const int DISCOUNT_CUBIC_ID = 88800076;
        private CubicUseListItem cubicUseListItem;
        /// <summary>
        /// Cubic that produced this result. Zero means no cubic: the continue button is hidden and
        /// no quantity label is bound.
        /// </summary>
        private int cubicID;
        /// <summary>
        /// Continue button label showing the remaining cubic count. It is bound only when cubicID
        /// is nonzero, so UpdateCubicCount must run only in that case.
        /// </summary>
        private UILabel quantity;
        private Transform btnConinueTrans;
        /// <summary>
        /// Set in Awake when a battle result panel exists. Each branch below uses it to choose
        /// between SelfInfo.CubicEnergy and the panel's CubicDic.
        /// </summary>
        private bool isBattleScene;
        private Vector3 initPropertyPos;

        private DGWPanelBattleResult panelbattleResult;// battlecubic 용.
        private bool isPieceSummon;

        /// <summary>
        /// True only when the soul bead tutorial was not cleared at Awake. OnBuyCharReset reads it
        /// once, then clears it.
        /// </summary>
        private bool _isFirstSummon;

        void Awake()
        {
            // Unblocks input on open. The tutorial coroutine blocks it again only for its own
            // wait.
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);
            panelbattleResult = FindObjectOfType(typeof(DGWPanelBattleResult)) as DGWPanelBattleResult;
            if (panelbattleResult != null)
            {
                isBattleScene = true;
            }

            initPropertyPos = transform.FindChild("Get").FindChild("Img").FindChild("Img_Char_Property").localPosition;

            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kSoulBeadComplete))
            {
                _isFirstSummon = true;
                StartCoroutine(ProccessTutorial());
            }
        }

        /// <summary>
        /// Only a nonempty imageName replaces the card and effect sprites. Both sprites load the
        /// same atlas by that name and use the same name as their sprite, so the prefab's art stays
        /// when imageName is empty.
        /// </summary>
        public void Initialize(ulong newCharCSN, int ID, string imageName = "", bool isContinueBtnExist = true, bool isContinueSummon = false, bool isPieceSummon = false)
        {
            if (!string.IsNullOrEmpty(imageName))
            {
                Transform cardeffectTransform = transform.FindChild("Get/Effects/Card/Card");
                UISprite CardSprite = cardeffectTransform.FindChild("Card").GetComponent<UISprite>();
                UISprite EffectSprite = cardeffectTransform.FindChild("Effects").GetComponent<UISprite>();

                CardSprite.ResSource = UIWidget.GetResourceFrom.Invalid;
                CardSprite.atlas = (UIAtlas)DGWABLoader.Instance.GetResource(DGWConst.ATLAS_MAIN_PATH, imageName, typeof(UIAtlas));
                CardSprite.spriteName = imageName;
                EffectSprite.ResSource = UIWidget.GetResourceFrom.Invalid;
                EffectSprite.atlas = (UIAtlas)DGWABLoader.Instance.GetResource(DGWConst.ATLAS_MAIN_PATH, imageName, typeof(UIAtlas));
                EffectSprite.spriteName = imageName;
            }
            // Indexes CharInven directly, so newCharCSN must already be in the inventory. The base
            // data is then looked up by the owned character's ID.
            SelfInfo.Character newSelfInfoChar = SelfInfo.Instance.CharInven[newCharCSN];
            BaseData.Character newCharBase = Singleton<BaseData>.Instance.GetCharacter(newSelfInfoChar.ID);

            cubicID = ID;

            // With a cubic, the cubic image uses the energy's ImageName plus "_02". Without one,
            // the continue button is hidden. The diamond button is also hidden unless this is a
            // piece summon.
            if (cubicID != 0)
            {
                transform.FindChild("Get").FindChild("Img").FindChild("Img_Cubic").FindChild("Img_Cubic").FindChild("Cubic").GetComponent<UISprite>().spriteName
                    = Singleton<BaseData>.Instance.GetCubicEnergy(cubicID).ImageName + "_02";
            }
            else
            {
                if (isContinueBtnExist)
                {
                    transform.FindChild("Get").FindChild("Btn").FindChild("BtnContinue").gameObject.SetActive(false);
                }
                if (!isPieceSummon)
                {
                    transform.FindChild("Get").FindChild("Btn").FindChild("BtnDiamond").gameObject.SetActive(false);
                    // A continued summon hides the diamond button now and shows it again 2.7
                    // seconds later through the Util.Delaying coroutine.
                    if (isContinueSummon)
                    {
                        StartCoroutine(Util.Delaying(2.7f, () =>
                        {
                            transform.FindChild("Get").FindChild("Btn").FindChild("BtnDiamond").gameObject.SetActive(true);
                        }));
                    }
                }
            }
            transform.FindChild("Get").FindChild("Info").FindChild("Img_Char_Info").FindChild("Info_Class").FindChild("Job").GetComponent<UISprite>().spriteName
                = "class_" + newCharBase.Class.ToString().ToLower();
            transform.FindChild("Get").FindChild("Info").FindChild("Img_Char_Info").FindChild("Info_Tendency").FindChild("Tendency").GetComponent<UISprite>().spriteName
                = "genii_" + newSelfInfoChar.GeniiID;
            transform.FindChild("Get").FindChild("Label").FindChild("Class_Label").FindChild("Label_0").GetComponent<UILabel>().text
                = BaseData.Character.GetClassName(newCharBase.Class);
            transform.FindChild("Get").FindChild("Label").FindChild("Name_Label").FindChild("Label_0").GetComponent<UILabel>().text
                = newCharBase.Name;
            transform.FindChild("Get").FindChild("Label").FindChild("Name_Label").FindChild("Label_0").GetComponent<UILabel>().color
                = Util.GetGradeColor(newCharBase.GradeStar, false);
            transform.FindChild("Get").FindChild("Img").FindChild("Img_Char_Property").FindChild("Char_Property").FindChild("Property").GetComponent<UISprite>().spriteName
                = newCharBase.Element.ToString().ToLower();

            // Rounds the name length up to an even number, then halves it and scales it. For
            // example, a 5-letter name gives 6, and 6/2*30-27 = 63.
            int pushYDiff_Int = ((newCharBase.Name.Length % 2 == 0) ? newCharBase.Name.Length : (newCharBase.Name.Length + 1));
            float pushYDiff = ((float)pushYDiff_Int / 2) * 30f - 27f;

            btnConinueTrans = transform.FindChild("Get").FindChild("Btn").FindChild("BtnContinue");
            // The quantity label exists only for cubic summons, which matches the later
            // UpdateCubicCount guard.
            if (cubicID != 0)
            {
                quantity = btnConinueTrans.FindChild("Label").GetComponent<UILabel>();
            }

            Texture charTexture = Util.GetCharacterTexture(newCharBase.ImageName);
            // The chained assignment gives the character and its effect layer the same texture.
            transform.FindChild("Get").FindChild("Img").FindChild("Img_Char").FindChild("Img_Char_Center").FindChild("Char_Center").FindChild("Char").GetComponent<UITexture>().mainTexture
                = transform.FindChild("Get").FindChild("Img").FindChild("Img_Char").FindChild("Img_Char_Center").FindChild("Char_Center_Effects").FindChild("Char").GetComponent<UITexture>().mainTexture
                    = charTexture;

            // Only FAR and NEAR change the attack icon. Any other type keeps the prefab's sprite.
            if (newCharBase.AttackType2 == BaseData.Character.EATTACK_TYPE2.FAR)
            {
                transform.FindChild("Get/Info/Img_Char_Info/Info_AttackType/AttackType").GetComponent<UISprite>().spriteName
                    = "Bow";
            }
            else if (newCharBase.AttackType2 == BaseData.Character.EATTACK_TYPE2.NEAR)
            {
                transform.FindChild("Get/Info/Img_Char_Info/Info_AttackType/AttackType").GetComponent<UISprite>().spriteName
                    = "Sword_M";
            }

            Transform charStarTrans = transform.FindChild("Get").FindChild("Img").FindChild("Img_Char_Star").FindChild("Char_Star");
            Util.SetGradeStarSprite(charStarTrans.FindChild("Star_1"), new Vector3(0, 0, 0),
                    newCharBase.Grade, 18, false, true, false, newCharBase.AwakenType);

            // Must stay inside this check, because quantity is bound only when cubicID is nonzero.
            if (cubicID != 0)
            {
                UpdateCubicCount();
            }
            // Marks this CSN as the newest character. The shop purchase response does the same.
            SelfInfo.Instance.SetNewCharCSN(newCharCSN);
            Util.PlayAudio("Audio_Global", "CubicSummingSnd", 1f);
            this.isPieceSummon = isPieceSummon;
        }

        /// <summary>
        /// Multi-character variant. It shows the cubic image, hides the element icon and leaves
        /// listing the CSNs to the child PopupResultGetCharList with an empty image name.
        /// </summary>
        public void Initialize(List<ulong> newCharCSNs, int ID)
        {
            cubicID = ID;

            Transform infoTrans = transform.FindChild("Get");
            Transform resultTrans = infoTrans.FindChild("Img");
            resultTrans.FindChild("Img_Cubic").FindChild("Img_Cubic").FindChild("Cubic").GetComponent<UISprite>().spriteName
                = Singleton<BaseData>.Instance.GetCubicEnergy(cubicID).ImageName + "_02";
            NGUITools.SetActive(resultTrans.FindChild("Img_Char_Property").gameObject, false);

            transform.FindChild("PopupResultGetCharList").GetComponent<PopupResultGetCharList>().Initialize(newCharCSNs, string.Empty);
            Util.PlayAudio("Audio_Global", "CubicSummingSnd", 1f);
        }

        /// <summary>
        /// Blocks all input for 2.5 seconds, then unblocks it and starts the summon-result speech.
        /// OnCloseClick is passed as the callback, so finishing the speech sends the reset request.
        /// </summary>
        private IEnumerator ProccessTutorial()
        {
            Debug.LogWarning("Start Tutorial");
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true);
            yield return new WaitForSeconds(2.5f);
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);

            Debug.LogWarning("End Tutorial");
            EventDelegate ev = new EventDelegate(OnCloseClick);
            MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kSummonResult, ev);
        }

        /// <summary>
        /// In a battle scene this only shows a message. Elsewhere it closes the popup and opens the
        /// hero management view.
        /// </summary>
        void OnBattleManagementClick()
        {
            if (SceneChanger.curScene == SceneList.Battle)
            {
                MessagePopup.OK(_Lang.Str(1805), "확인", null, "OnOKClicked");
            }
            else
            {
                MonoSingleton<PopupManager>.Instance.ClosePopup();
                ContentsViewBase.GetView(ViewNo.kHeroManageView).OpenView();
            }
        }


        /// <summary>
        /// Outside battle, the current cubic must have stock and the hero inventory must have room
        /// before cubicuse is sent. In battle, the first CubicDic entry with a positive count is
        /// spent instead.
        /// </summary>
        private void OnContinueClick(GameObject go)
        {
            if (!isBattleScene)
            {
                if (!isCubicExist(cubicID))
                {
                    MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_CUBIC_ENERGY), "확인", null, "OnOKClicked");
                    return;
                }

                // The inventory counts as full once the owned count reaches HeroInventoryCount, so
                // 50 of 50 stops the request.
                if (SelfInfo.Instance.CharInven.Count >= SelfInfo.Instance.UserInfo.HeroInventoryCount)
                {
                    MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.CHAR_INVENTORY_FULL), "확인", null, "OnOKClicked");
                    return;
                }

                HTTPRequest req = new HTTPRequest("cubicuse");
                req.EncodeInt("CubicID", cubicID);
                NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCubicUseResponse);
            }
            else
            {
                if (panelbattleResult.CubicDic.Count <= 0)
                {
                    MessagePopup.OK(DGWMsg.EMPTY_DUNGEON_CUBIC, "확인", null, "OnOKClicked");
                    return;
                }

                if (SelfInfo.Instance.CharInven.Count >= SelfInfo.Instance.UserInfo.HeroInventoryCount)
                {
                    MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.CHAR_INVENTORY_FULL), "확인", null, "OnOKClicked");
                    return;
                }

                // Dictionary enumeration order decides which cubic is spent when several remain.
                // Its ID replaces cubicID and also rides along as the request parameter, so the
                // response knows which count to lower.
                foreach (KeyValuePair<int, int> cubicData in panelbattleResult.CubicDic)
                {
                    if (cubicData.Value > 0)
                    {
                        HTTPRequest req = new HTTPRequest("cubicuse");
                        req.EncodeInt("CubicID", cubicData.Key);
                        cubicID = cubicData.Key;
                        NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCubicUseResponse, cubicID);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the usage to SelfInfo and closes this popup. It then opens a new result for the
        /// last CSN in CharCSNList, which is taken as the character just summoned.
        /// </summary>
        private void OnCubicUseResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.UsingCubic(res);
            MonoSingleton<PopupManager>.Instance.ClosePopup();

            if (!isBattleScene) // not battle scene
            {
                MonoSingleton<UIManager>.Instance.OpenResultGetChar(SelfInfo.Instance.CharCSNList[SelfInfo.Instance.CharCSNList.Count - 1], cubicID, true);

                // Outside battle, every CubicUseListItem under the open cubic list's grid
                // refreshes its count, and then the main bar refreshes.
                CubicUseList cubicUseList = FindObjectOfType(typeof(CubicUseList)) as CubicUseList;
                for (int i = 0; i < cubicUseList.GridTrans.childCount; i++)
                {
                    cubicUseList.GridTrans.GetChild(i).GetComponent<CubicUseListItem>().UpdateCubicCount();
                }
                Util.UpdateMainBar(Util.MainBar.EFFECT_NONE);
            }
            else // battle scene
            {
                // param[0] is the cubic ID sent in OnContinueClick. Its count drops by one and the
                // key is removed at zero, so CubicDic.Count reaches zero once the battle cubics
                // run out. For example, a count of 1 becomes 0 and the entry is removed.
                if (panelbattleResult.CubicDic[((int)param[0])] > 0)
                {
                    panelbattleResult.CubicDic[((int)param[0])]--;
                }
                if (panelbattleResult.CubicDic[((int)param[0])] == 0)
                {
                    panelbattleResult.CubicDic.Remove(((int)param[0]));
                }
                MonoSingleton<UIManager>.Instance.OpenResultGetChar(SelfInfo.Instance.CharCSNList[SelfInfo.Instance.CharCSNList.Count - 1], cubicID, true);
            }
        }

        /// <summary>
        /// Only sends buyCharReset. The popup closes in the response.
        /// </summary>
        private void OnCloseClick()
        {
            Debug.Log("OnClose");
            HTTPRequest req = new HTTPRequest("buyCharReset");
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnBuyCharReset);
        }

        /// <summary>
        /// Closes the popup. After the first summon it also closes all open views and opens the
        /// main contents view once, because _isFirstSummon is cleared right away.
        /// </summary>
        private void OnBuyCharReset(HTTPResponse res, params object[] param)
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
            if(_isFirstSummon)
            {
                _isFirstSummon = false;
                MonoSingleton<BackButton>.Instance.CloseAllOpenView();
                ContentsViewBase.GetView(ViewNo.kContentsMainView).OpenView();
            }
        }

        /// <summary>
        /// Outside battle, shows the stock of cubicID only. In battle, shows the total over all
        /// CubicDic entries, so counts of 2 and 3 show 5 followed by the unit string.
        /// </summary>
        void UpdateCubicCount()
        {
            if (!isBattleScene) // not battle scene
            {
                foreach (KeyValuePair<int, int> cubicData in SelfInfo.Instance.CubicEnergy)
                {
                    if (cubicData.Key == cubicID)
                    {
                        quantity.text = cubicData.Value.ToString() + _Lang.Str(7);
                    }
                }
            }
            else // battle scene
            {
                int cubicCount = 0;
                foreach (KeyValuePair<int, int> cubicData in panelbattleResult.CubicDic)
                {
                    cubicCount += cubicData.Value;
                }
                quantity.text = cubicCount.ToString() + _Lang.Str(7);
            }
        }

        /// <summary>
        /// The parameter shadows the field, and callers pass the field. It returns true only for an
        /// entry with this key and a nonzero count. In battle it returns false, and OnContinueClick
        /// calls it only outside battle.
        /// </summary>
        bool isCubicExist(int cubicID = 0)
        {
            if (!isBattleScene) // not battle scene
            {
                foreach (KeyValuePair<int, int> cubicData in SelfInfo.Instance.CubicEnergy)
                {
                    if (cubicData.Key == cubicID && cubicData.Value != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            else // battle scene
            {
                return false;
            }
        }

        /// <summary>
        /// Compares diamonds with DISCOUNT_CUBIC_ID's shop price. If diamonds are short, a message
        /// popup appears, shifted 600 along z. Otherwise shopitembuy is sent as a repeat purchase
        /// with an empty order ID and shop type 0.
        /// </summary>
        void OnContinueBuyClick()
        {
            if (SelfInfo.Instance.UserInfo.Diamond < Singleton<ShopData>.Instance.GetShopItem(DISCOUNT_CUBIC_ID).Price)
            {
                GameObject goNotEnoughDia = MessagePopup.OK(_Lang.Str(852), "확인", null, "OnOKClicked");
                Vector3 posNotEnoughDia = goNotEnoughDia.transform.localPosition;
                goNotEnoughDia.transform.localPosition = new Vector3(posNotEnoughDia.x, posNotEnoughDia.y, posNotEnoughDia.z + 600);
                return;
            }

            HTTPRequest req = new HTTPRequest("shopitembuy");
            req.EncodeInt("ShopID", DISCOUNT_CUBIC_ID);
            req.EncodeStr("OrderID", string.Empty);
            req.EncodeBool("repeatPurchase", true);
            req.EncodeInt("ShopType", 0);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnShopItemBuyResponse, DISCOUNT_CUBIC_ID);
        }
        /// <summary>
        /// Applies the purchase and refreshes the main bar. It then reads the new character's CSN
        /// from the response and opens the shop-style result popup for it.
        /// </summary>
        private void OnShopItemBuyResponse(HTTPResponse res, object[] param)
        {
            MonoSingleton<PopupManager>.Instance.ClosePopup();
            SelfInfo.Instance.UpdateForBuyItem(res);
            Util.UpdateMainBar(Util.MainBar.EFFECT_NONE);
            ulong newCharCSN = 0;
            newCharCSN = res.DecodeUInt64(2, 0, 0, 0, "CSN");
            SelfInfo.Instance.SetNewCharCSN(newCharCSN);
            MonoSingleton<UIManager>.Instance.OpenResultGetCharShop(newCharCSN, ShopData.SALE_TYPE.DIAMOND, string.Empty, false, true);
        }
    }
}
