/*
 * Builds the game's popups and effects from prefabs and keeps one optional chat box. Most popup
 * methods follow one path: instantiate a prefab under the GameObject found as UIParentTrans,
 * attach or fetch its popup component and initialize it, register it with PopupManager.OpenPopup,
 * and return it. Notices and the friend effect are instead created through CreatePrefabOnUI and
 * destroyed on a timer. Init_UI reads an eSCENE_UI_FLAG mask and creates or destroys
 * ChattingBoxObj, whose close button only hides it.
 */
using UnityEngine;

namespace MELNERIO
{
    public class UIManager : MonoSingleton<UIManager>
    {
        /// <summary>
        /// Each value is a single bit (NONE is 1, CHATTING is 2), so values can be combined in the
        /// mask passed to Init_UI. NONE is a set bit, not zero.
        /// </summary>
        public enum eSCENE_UI_FLAG
        {
            NONE		= 1 << 0,	//!< NONE
            CHATTING	= 1 << 1,	//!< 채팅창
        };
        
        /// <summary>
        /// Caches the scene lookup; UIParentTrans fills it on first use.
        /// </summary>
        private GameObject _uiParentTrans;
        public GameObject UIParentTrans
        {
            get
            {
                // Unity's overloaded null check is also true once the cached object has been
                // destroyed, so the lookup by name runs again. It returns null if no object with
                // that name exists.
                if (_uiParentTrans == null)
                {
                    _uiParentTrans = GameObject.Find("UIParentTrans");
                }
                return _uiParentTrans;
            }
        }
        
        //		공지사항
        public GameObject OpenNewsImpartion(string msg = null)
        {
            // The notice is created whether or not a message is given and is destroyed after 3
            // seconds. A null or empty msg leaves the prefab's own label text in place.
            GameObject impartation = Util.CreatePrefabOnUI("Prefab/Impartation", true);
            
            if (msg != null && msg.Length > 0)
            {
                // Sizing runs as a coroutine on this manager because it has to wait for the
                // label's font.
                StartCoroutine(SetSizeOfImpartation(impartation, msg));
            }
            
            Destroy(impartation, 3f);
            return impartation;
        }
        
        /// <summary>
        /// Sets the text, then waits one frame at a time until the label has a trueTypeFont before
        /// reading its width. The background sprite then gets the label width plus one font size;
        /// for example, width 200 and fontSize 24 give 224.
        /// </summary>
        System.Collections.IEnumerator SetSizeOfImpartation(GameObject impartation, string msg)
        {
            UILabel label = impartation.GetComponentInChildren<UILabel>();
            
            label.text = msg;
            while (label.trueTypeFont == null)
                yield return null;
            
            int width = label.width + label.fontSize;
            
            impartation.transform.FindChild("Impartation").GetComponent<UISprite>().width = width;
            
            yield return null;
        }
        
        //		미션 결과 창.
        public GameObject OpenBattleResult(bool isWin)
        {
            GameObject popup = null;
            // A win and a defeat load different prefabs; both then go through PopupManager.
            if (isWin)
            {
                popup = Util.CreatePrefabOnUI("InGamePrefab/Global/DGWPanelBattleResult", true);
            }
            else
            {
                popup = Util.CreatePrefabOnUI("InGamePrefab/Global/DGWPanelBattleResultDefeat", true);
            }
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        //		덱이 업데이트 된 경우, 캐릭터 풀에 반영
        public void DeckUpdated()
        {
            // Raises the DeckUpdated flags on LobbyUserInfo and MyExpedition together; this method
            // never clears them.
            LobbyUserInfo.DeckUpdated = MyExpedition.DeckUpdated = true;
        }
        
        //		단일 캐릭터 획득 창
        public GameObject OpenResultGetChar(ulong CSN, int cubicID, bool popChange = false)
        {
            // PopupResultGetChar is added at runtime, so the prefab need not carry it. It is
            // initialized for one character with an empty image name.
            GameObject popup = Util.CreatePopup("Prefab/Character_Get", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.AddComponent<PopupResultGetChar>();
            popup.GetComponent<PopupResultGetChar>().Initialize(CSN, cubicID, string.Empty, true, false, false);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        //		다수 캐릭터 획득 창
        public GameObject OpenResultGetChars(System.Collections.Generic.List<ulong> CSNs, int cubicID, bool popChange = false)
        {
            // Follows the same path as the single-character popup, but with the many-character
            // prefab and the list overload of Initialize.
            GameObject popup = Util.CreatePopup("Prefab/Character_many_Get", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.AddComponent<PopupResultGetChar>();
            popup.GetComponent<PopupResultGetChar>().Initialize(CSNs, cubicID);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        //		상점 캐릭터 획득 창
        public GameObject OpenResultGetCharShop(ulong CSN, ShopData.SALE_TYPE type, string imageName = "", bool isGiftChar = false, bool popChange = false)
        {
            // Shop variant with no cubic ID. The fifth Initialize argument is the inverse of
            // isGiftChar, so a gift character passes false there.
            GameObject popup = Util.CreatePopup("Prefab/Character_Shop_Get_2_4_1", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.AddComponent<PopupResultGetChar>().Initialize(CSN, 0, imageName, false, !isGiftChar, false);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        public GameObject OpenResultGetCharPuramPackage(ulong CSN, ShopData.SALE_TYPE type, bool isGiftChar = false, bool popChange = false)
        {
            // Same setup as OpenResultGetCharShop, but with a mailbox prefab and an empty image
            // name.
            GameObject popup = Util.CreatePopup("Prefab/Character_Shop_Get_MailBox_Blue", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.AddComponent<PopupResultGetChar>().Initialize(CSN, 0, string.Empty, false, !isGiftChar, false);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        //		서버에서 받은 CharList 화면에 띄우는 창
        public GameObject OpenResultGetCharList(System.Collections.Generic.List<ulong> charCSNList, string imageName = "")
        {
            // Here the component is expected on the prefab's child named PopupResultGetCharList
            // rather than added. If that child is missing, FindChild returns null and the call
            // throws a NullReferenceException.
            GameObject popup = Util.CreatePopup("Prefab/Character_Shop_Get_1_3_10", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.transform.FindChild("PopupResultGetCharList").GetComponent<PopupResultGetCharList>().Initialize(charCSNList, imageName);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 상점에서 뽑은 용병에 대한 결과창
        /// </summary>
        public GameObject OpenResultGetCharMercenaryShop(int regionID, ulong CSN)
        {
            // A region ID of zero or less produces no popup and returns null.
            if (regionID <= 0)
            {
                return null;
            }
            
            // Integer division makes actIdx negative for any ID below 11000, which returns null.
            // For example, 10999 gives 999/1000 = 0, minus 1 = -1, so null is returned. 12500
            // gives 2500/1000 = 2, minus 1 = 1, so the popup opens.
            int actIdx = (regionID - 10000) / 1000 - 1;
            if (actIdx < 0)
            {
                return null;
            }
            
            GameObject popup = Util.CreatePopup("Prefab/Character_Shop_Get_2_4_1", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            // All three Initialize flags are false here, unlike in the other shop variants.
            popup.AddComponent<PopupResultGetChar>().Initialize(CSN, 0, string.Empty, false, false, false);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        /// <summary>
        /// 서버에서 받은 CharList 화면에 띄우는 창
        /// </summary>
        public GameObject OpenResultGetCharListElse(System.Collections.Generic.List<ulong> charCSNList, string imageName = "")
        {
            // Builds the same list popup as OpenResultGetCharList, through the same child lookup.
            GameObject popup = Util.CreatePopup("Prefab/Character_Shop_Get_1_3_10", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.transform.FindChild("PopupResultGetCharList").GetComponent<PopupResultGetCharList>().Initialize(charCSNList, imageName);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 조각 획득했을 때 캐릭터 정보창
        /// </summary>
        public GameObject OpenResultPieceOfHero(ulong CSN, int cubicID)
        {
            // Only this piece variant passes true as the last Initialize flag.
            GameObject popup = Util.CreatePopup("Prefab/Character_Piece_Get", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.AddComponent<PopupResultGetChar>().Initialize(CSN, cubicID, string.Empty, false, false, true);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        public GameObject ShopRandomItemBuyEffect(string msg, Item.ETYPE type, int ID)
        {
            GameObject popup = Util.CreatePopup("Prefab/Item_Get", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            // Unlike the character popups, PopupItemGet must already be on the prefab. The last
            // argument is true here, while ShopItemBuyWithoutEffect passes false and uses a
            // different prefab.
            popup.GetComponent<PopupItemGet>().Initialize(msg, type, ID, true);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        public GameObject ShopItemBuyWithoutEffect(string msg, Item.ETYPE type, int ID)
        {
            GameObject popup = Util.CreatePopup("Prefab/Item_Get_No_Effect", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            popup.GetComponent<PopupItemGet>().Initialize(msg, type, ID, false);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        public GameObject ShopPackageItemBuyEffect(bool isPremium, ulong charCSN, int gold, ulong equipISN = 0)
        {
            GameObject popup = Util.CreatePopup("Prefab/Item_Package_Get", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            // equipISN defaults to 0 when the caller omits it.
            popup.GetComponent<PopupItemGet>().InitializePackage(isPremium, charCSN, gold, equipISN);
            PopupManager.Instance.OpenPopup(popup);
            
            return popup;
        }
        
        /// <summary>
        /// 조각 뽑기에서 조각 3개 모아서 캐릭터가 될 때 패치데이터 부족 시 단축 정보 리스트
        /// </summary>
        public GameObject OpenPieceDropShortcut(BaseData.Character baseChar)
        {
            GameObject popup = Util.CreatePopup("Prefab/PopupShortCut", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            // PopupShortCut must already be on the prefab; it is initialized from the base
            // character data.
            popup.GetComponent<PopupShortCut>().Initialize(baseChar);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 설정 팝업
        /// </summary>
        public GameObject OpenSetupPopup()
        {
            // The prefab is opened as it is, with no component initialization.
            GameObject popup = Util.CreatePopup("RenewalPrefab/SettingPopup", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 이름이 없을 때
        /// </summary>
        public GameObject OpenGetUserName()
        {
            GameObject popup = Util.CreatePopup("Prefab/PopupGetUserName", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 친구 출전 효과
        /// </summary>
        public GameObject CallFriendDeck()
        {
            // The friend-help effect is loaded from the Util.INGAME_EFFECT_POS path prefix rather
            // than through CreatePopup. It is not registered with PopupManager and is destroyed
            // after 2 seconds.
            GameObject friendEffect = Util.CreatePrefabOnUI(Util.INGAME_EFFECT_POS + "FriendHelp", true);
            Destroy(friendEffect, 2f);
            return friendEffect;
        }
        
        /// <summary>
        /// 채팅 유저 정보 창
        /// </summary>
        public GameObject OpenChatUserInfo(string nick)
        {
            GameObject popup = Util.CreatePopup("Prefab/ChatUserInfoPopup", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            // The nickname is the only input the info popup receives.
            popup.GetComponent<ChatUserInfoPopup>().Initialize(nick);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 상점 경고 창
        /// </summary>
        public GameObject OpenShopMessagePopup()
        {
            GameObject popup = Util.CreatePopup("Prefab/ShopMessagePopup", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        /// <summary>
        /// 토벌 지속여부 창
        /// </summary>
        public GameObject OpenRaidContinueMessagePopup()
        {
            GameObject popup = Util.CreatePopup("Prefab/RaidContinueMessagePopup", UIManager.Instance.UIParentTrans.transform, Vector3.zero);
            PopupManager.Instance.OpenPopup(popup);
            return popup;
        }
        
        //-----------------------------------------------------------------------------------------
        #region UI Control (Manager)
        public bool BattleSceneChattingUI   = false;
        /// <summary>
        /// ChattingBoxObj holds at most one chat box, and UIChattingBox creates one only while the
        /// field is null. BattleSceneChattingUI decides whether a newly created box starts visible;
        /// closing the box resets it to false.
        /// </summary>
        public GameObject ChattingBoxObj = null;
        
        /// <summary>
        /// A mask that BaseBitMask reports as equal to NONE tears everything down. Any other mask
        /// keeps or creates the chat box when it contains CHATTING, and destroys the box otherwise.
        /// </summary>
        public void Init_UI(eSCENE_UI_FLAG mask)
        {
            if (BaseBitMask<eSCENE_UI_FLAG>.Equal(mask, eSCENE_UI_FLAG.NONE))
            {
                All_UI_Disable();
                return;
            }
            
            UIChattingBox(BaseBitMask<eSCENE_UI_FLAG>.Contains(mask, eSCENE_UI_FLAG.CHATTING));
        }
        
        /// <summary>
        /// Goes through UIChattingBox(false), so teardown follows the same path as a mask without
        /// CHATTING.
        /// </summary>
        void All_UI_Disable()
        {
            UIChattingBox(false);
        }
        
        void UIChattingBox(bool flag)
        {
            if (flag)
            {
                // An existing box is left untouched, so repeated calls neither stack copies nor
                // change its visibility.
                if (null == ChattingBoxObj)
                {
                    ChattingBoxObj = Util.CreatePrefabOnUI("Prefab/PopupChatting", true);
                    
                    // In battle the box is shown at once at (-640, 360) via Util.SetXY; elsewhere
                    // it is created hidden.
                    if (BattleSceneChattingUI)
                    {
                        ChattingBoxObj.SetActive(true);
                        Util.SetXY(ChattingBoxObj, -640f, 360f);
                    }
                    else
                    {
                        ChattingBoxObj.SetActive(false);
                    }
                    
                    // The close button's UIButtonMessage is removed and replaced with a click
                    // listener, so closing runs OnChatBtnClosed on this manager.
                    Destroy(ChattingBoxObj.transform.FindChild("BtnClose").GetComponent<UIButtonMessage>());
                    UIEventListener.Get(ChattingBoxObj.transform.FindChild("BtnClose").gameObject).onClick = OnChatBtnClosed;
                }
            }
            else
            {
                // The field is not cleared here. Destroy is deferred to the end of the frame, so a
                // later true call recreates the box only once Unity's null check reports the
                // destroyed object as null.
                Destroy(ChattingBoxObj);
            }
        }
        
        /// <summary>
        /// Closing hides the box instead of destroying it, so ChattingBoxObj stays set and can be
        /// shown again without recreating it. It also clears the battle flag.
        /// </summary>
        void OnChatBtnClosed(GameObject GO)
        {
            BattleSceneChattingUI = false;
            ChattingBoxObj.SetActive(false);
        }
        #endregion
    }
}
