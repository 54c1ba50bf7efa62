/*
 * Shows the result of a character summon: a two-second effect plays, then either one large
 * character card or a set of cards is shown. A six-card layout is used for exactly six IDs, and a
 * general multi layout for any other count above one; both are revealed by a
 * DirectionActivateInSequence component. OnInitialize builds the prefab and wires the three
 * buttons. OpenDirectionPopup stores the layout in _currentDirectionType, fills the cards through
 * SetHeroData, sets up the buttons and starts StartDirection, which calls EndFirstDirection to
 * reveal everything. The repeat button buys the shop item in _refearID again, and its response
 * reopens the popup through OpenDirectionPopup, so purchases chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO
{
    /// <summary>
    /// Character get direction popup.
    /// </summary>
    public class CharacterGetDirectionPopup : PopupBase
    {
        /// <summary>
        /// Values are used as int keys into _buttonsParts, and SetButtonActive indexes the same
        /// entries by the literals 0, 1 and 2, so this order has to match.
        /// </summary>
        private enum ButtonParts
        {
            kBackButton,
            kHeroManageButton,
            kRefeatButton,
        }

        /// <summary>
        /// Keys into _parentParts; OpenPopup hides every entry and EndFirstDirection shows them
        /// again.
        /// </summary>
        private enum ParentParts
        {
            kBackGround,
            kButtons,
            kDirections,
        }

        /// <summary>
        /// Keys into the child dictionary of one card root, read by SetHeroData. The single card
        /// uses every part except kFrameColor. Multi cards use only image, name, grade, main class,
        /// property and frame.
        /// </summary>
        private enum DirectionParts
        {
            kCharacterImage,
            kName,
            kGrade,
            kMainClass,
            kMainClassLabel,
            kSubClass,
            kAttackType,
            kCharacterProperty,
            kDescLabel,
            kFrameColor,
            kSubClassLabel,
        }

        /// <summary>
        /// Keys into _directionType and the values stored in _currentDirectionType; after
        /// OpenDirectionPopup only the root for the chosen type is active.
        /// </summary>
        private enum DirectionTypes
        {
            kSingle,
            kMulti,
            kSix,
        }

        private const int ONE_SUMMON = 1;
        /// <summary>
        /// Only an ID list of exactly this length selects kSix; any other count above one selects
        /// kMulti.
        /// </summary>
        private const int SIX_SUMMON = 6;
        

        private UnityEngine.GameObject _prefabRoot;
        /// <summary>
        /// Sequence player found three levels under the multi or six layout root. It is only set
        /// for results with more than one card and is started by EndFirstDirection.
        /// </summary>
        private DirectionActivateInSequence _multiDirection;

        private Dictionary<int, UnityEngine.GameObject> _parentParts;
        private Dictionary<int, UnityEngine.GameObject> _buttonsParts;
        private Dictionary<int, UnityEngine.GameObject> _directionType;
        /// <summary>
        /// Overwritten by every SetHeroData call, so it only holds the parts of the card filled
        /// last.
        /// </summary>
        private Dictionary<int, UnityEngine.GameObject> _directionParts;

        private Dictionary<int, UnityEngine.GameObject> _multiDirectionChilds;

        /// <summary>
        /// SetHeroData reads this to choose textures and fields, so it must be set before cards are
        /// filled. ClosePopup hides the root it names. Before any open it is 0, which is kSingle.
        /// </summary>
        private int _currentDirectionType;
        /// <summary>
        /// Passed to the sequence player as the number of cards to reveal.
        /// </summary>
        private int _characterIDCount;
        /// <summary>
        /// Shop ID for the repeat-buy button; -1 means the result cannot be repeated and the button
        /// stays hidden.
        /// </summary>
        private int _refearID = -1;
        private UnityEngine.GameObject _directionPrefab;

        /// <summary>
        /// Raises the initialize event.
        /// </summary>
        protected override void OnInitialize()
        {
            #region setPrefab
            _prefabRoot = ResourceLoader.CreatePrefab("RenewalPrefab/CharacterGetDirectionPopup", transform);
          
            // Summon effect is kept inactive until StartDirection shows it for two seconds. It is
            // parented under the popup root.
            _directionPrefab = Util.InstantiatePrefab("BundleResources/0_ART_FX_ui_Fx/UIfx_Summon_Gacha");
            _directionPrefab.SetActive(false);
            _directionPrefab.transform.parent = _prefabRoot.transform;
            #endregion

            #region setComponents
            _parentParts = UI.GetUIChildList<GameObject>(_prefabRoot);
            _buttonsParts = UI.GetUIChildList<GameObject>(_parentParts[(int)ParentParts.kButtons]);

            // The back button does not close directly: it sends a reset request, and ClosePopup
            // runs in the response.
            EventDelegate.Add(_buttonsParts[(int)ButtonParts.kBackButton].GetComponentInChildren<UIButton>().onClick, RequestBuyCharReset);
            EventDelegate.Add(_buttonsParts[(int)ButtonParts.kHeroManageButton].GetComponentInChildren<UIButton>().onClick, HeroManageButton);
            EventDelegate.Add(_buttonsParts[(int)ButtonParts.kRefeatButton].GetComponentInChildren<UIButton>().onClick, ContinueBuyClick);

            _refearID = -1;

            //방향모드
            _directionType = UI.GetUIChildList<GameObject>(_parentParts[(int)ParentParts.kDirections]);
            #endregion
        }

        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);

            // Every parent part starts hidden so only the summon effect shows; EndFirstDirection
            // turns them back on after the effect.
            SetParentPartActivte(false);
        }

        public override void ClosePopup()
        {
            // Hides the layout root chosen by the last OpenDirectionPopup before the base close
            // runs.
            _directionType[_currentDirectionType].SetActive(false);

            base.ClosePopup();
        }

        #region request&response
        /// <summary>
        /// Requests the buy char reset.
        /// </summary>
        private void RequestBuyCharReset()
        {
            // The request carries no parameters, and the popup stays open until the server
            // answers.
            HTTPRequest request = new HTTPRequest("buyCharReset");

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, ResponseBuyCharReset);
        }

        /// <summary>
        /// Responses the buy char reset.
        /// </summary>
        /// <param name="res">Res.</param>
        /// <param name="param">Parameter.</param>
        private void ResponseBuyCharReset(HTTPResponse res, params object[] param)
        {
            // Closes whatever the response contains.
            ClosePopup();
        }
        #endregion

        private void SetParentPartActivte(bool isActive)
        {
            GameObject value = null;

            // The dictionary enumerator is used through the non-generic IDictionaryEnumerator, so
            // Value comes back as object and is cast to GameObject.
            IDictionaryEnumerator enumarator = _parentParts.GetEnumerator();
            while(enumarator.MoveNext())
            {
                value = enumarator.Value as GameObject;
                value.SetActive(isActive);
            }
        }

        private void SetButtonActive(int repeatID)
        {
            // Back and hero-manage buttons are always shown; only the repeat button depends on
            // repeatID.
            _buttonsParts[0].SetActive(true);
            _buttonsParts[1].SetActive(true);
            _refearID = repeatID;
            //반복구매 금액이 -1인경우 즉 구해진 가챠가 아닌경우 가격을 보여줄 수 없으며 반복구매버튼을 사용하지 못함
            bool isCanUse = _refearID != -1;
            _buttonsParts[2].SetActive(isCanUse);

            if(isCanUse == true)
            {
                ShopData.ShopItemData shopItem = Singleton<ShopData>.Instance.GetShopItem(_refearID);
                // The price text is on the repeat button's second child and is taken from the
                // Price of the shop item with the stored ID.
                _buttonsParts[2].transform.GetChild(1).GetComponent<UILabel>().text = shopItem.Price.ToString();
            }
        }

        /// <summary>
        /// Opens the direction popup.
        /// </summary>
        /// <param name="charactersID">Characters I.</param>
        public void OpenDirectionPopup(List<int> idList, int repeatID, List<int> geniiList = null)
        {
            // An empty list leaves the popup closed and its state untouched.
            if(idList.Count <= 0)
                return;
            
            OpenPopup(false);

            _characterIDCount = idList.Count;

            //리스트가 0이나 1이 아닌 6이상인경우 멀티모드로 처리
            if(_characterIDCount > 1)
            {
                Dictionary<int, UnityEngine.GameObject> multiDirectionParts = new Dictionary<int, UnityEngine.GameObject>();

                //연출되는 리스트가 6개인경우 에는 6개 모드로 처리
                if(_characterIDCount == SIX_SUMMON)
                {
                    _currentDirectionType = (int)DirectionTypes.kSix;

                    multiDirectionParts = UI.GetUIChildList<GameObject>(_directionType[(int)DirectionTypes.kSix]);
                }
                else//그외에는 모두 멀티모드로 처리
                {
                    _currentDirectionType = (int)DirectionTypes.kMulti;

                    multiDirectionParts = UI.GetUIChildList<GameObject>(_directionType[(int)DirectionTypes.kMulti]);
                }

                // Descends one more level. The first child of the layout root holds, in its own
                // first child, the sequence player; that object's children are the card slots.
                multiDirectionParts = UI.GetUIChildList<GameObject>(multiDirectionParts[0]);

                //멀티일경우 스토리보드로 연출됨으로 스토리보드를 받아옴
                _multiDirection = multiDirectionParts[0].GetComponent<DirectionActivateInSequence>();

                _multiDirectionChilds = UI.GetUIChildList<GameObject>(multiDirectionParts[0]);

                // Fills as many cards as the smaller of slot count and ID count. With 10 slots and
                // 4 IDs, slots 0 to 3 get data, the rest are not written, and the sequence player
                // is later told 4.
                for (int i = 0; i < _multiDirectionChilds.Count; i++) 
                {
                    if(i < idList.Count)
                        SetHeroData(idList[i], _multiDirectionChilds[i]);
                    else
                        break;
                }
            }
            else//그외에는 단일연출로 처리
            {
                _currentDirectionType = (int)DirectionTypes.kSingle;

                // -1 means no genii; only the first genii entry is used, matching the single card.
                int charGenii = -1;

                if(geniiList != null && geniiList.Count > 0)
                    charGenii = geniiList[0];

                // For the single layout the type root itself is the card root, unlike the multi
                // layouts where cards sit three levels down.
                SetHeroData(idList[0], _directionType[_currentDirectionType], charGenii);
            }

            //반복구매 정보 셋팅
            SetButtonActive(repeatID);
            //연출 타입셋팅
            for (int i = 0; i < _directionType.Count; i++) 
            {
                _directionType[i].SetActive(i == _currentDirectionType);
            }

            // The effect and the tutorial coroutines run side by side: the tutorial speech starts
            // after 0.5 seconds while the effect lasts 2.
            StartCoroutine(StartDirection());

            if(MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kSoulBeadComplete) == false)
            {
                StartCoroutine(ProccessTutorial());
            }
        }

        /// <summary>
        /// Starts the direction first.
        /// </summary>
        /// <returns>The direction.</returns>
        private IEnumerator StartDirection()
        {
            _directionPrefab.SetActive(true);
            // WaitForSeconds uses scaled game time, so the effect length follows Time.timeScale.
            yield return new WaitForSeconds(2);
            _directionPrefab.SetActive(false);

            EndFirstDirection();

            yield return null;
        }

        /// <summary>
        /// Proccesses the tutorial.
        /// </summary>
        /// <returns>The tutorial.</returns>
        private IEnumerator ProccessTutorial()
        {
            Debug.LogWarning("Start Tutorial");
            // Input is blocked for half a second before the tutorial speech starts. Its callback,
            // TutorialProcess, later leaves this popup for the main view.
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true);
            yield return new WaitForSeconds(0.5f);
            MonoSingleton<EventBlocker>.Instance.SetEventBlocker(false);
            Debug.LogWarning("End Tutorial");

            EventDelegate ev = new EventDelegate(TutorialProcess);
            MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kSummonResult, ev);
        }

        private void TutorialProcess()
        {
            // Closes this popup first, then every open view, and then opens the main contents
            // view.
            ClosePopup();
            MonoSingleton<BackButton>.Instance.CloseAllOpenView();
            ContentsViewBase.GetView(ViewNo.kContentsMainView).OpenView();
        }

        /// <summary>
        /// Sets the hero data.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="root">Root.</param>
        private void SetHeroData(int id, GameObject root, int genii = -1)
        {
            _directionParts = UI.GetUIChildList<GameObject>(root);

            BaseData.Character charData = Singleton<BaseData>.Instance.GetCharacter(id);

            Texture texture = null;

            // Star size is 18 on the single large card and 14 on the smaller multi cards.
            int fontSize = 14;

            if(_currentDirectionType == (int)DirectionTypes.kSingle)
                fontSize = 18;

            if(_currentDirectionType == (int)DirectionTypes.kSingle)
            {
                // Single cards use the full character texture; multi cards use the thumbnail for
                // the same image name.
                texture = Util.GetCharacterTexture(charData.ImageName);
            }
            else
            {
                texture = Util.GetThumbnailTexture(charData.ImageName);
            }
            _directionParts[(int)DirectionParts.kCharacterImage].GetComponentInChildren<UITexture>(true).mainTexture = texture;
            _directionParts[(int)DirectionParts.kName].GetComponentInChildren<UILabel>(true).text = charData.Name;
            // The name color comes from GradeStar, while the stars below are drawn from Grade.
            _directionParts[(int)DirectionParts.kName].GetComponentInChildren<UILabel>(true).color = Util.GetGradeColor(charData.GradeStar);
            Vector3 starPos = _directionParts[(int)DirectionParts.kGrade].transform.localPosition;
            // Stars are placed at x = 0 while keeping the slot's current y and z.
            starPos.x = 0;

            Util.SetGradeStarSprite(_directionParts[(int)DirectionParts.kGrade].transform, starPos, charData.Grade, fontSize, false, true, false, BaseData.Character.EAWAKEN_TYPE.NORMAL);
            // Class and element sprite names come from the enum names in lower case; the class one
            // is passed with the class_ prefix to Util.StringFormat.
            _directionParts[(int)DirectionParts.kMainClass].GetComponentInChildren<UISprite>(true).spriteName = Util.StringFormat("class_", charData.Class.ToString().ToLower());
            _directionParts[(int)DirectionParts.kCharacterProperty].GetComponentInChildren<UISprite>(true).spriteName = charData.Element.ToString().ToLower();

            // Multi cards only get a frame sprite chosen by GradeStar. Class label, attack type,
            // sub class and description are written only on the single card.
            if(_currentDirectionType != (int)DirectionTypes.kSingle)
            {
                _directionParts[(int)DirectionParts.kFrameColor].GetComponent<UISprite>().spriteName = Util.StringFormat("card_", charData.GradeStar.ToString());
            }
            else
            {
                _directionParts[(int)DirectionParts.kMainClassLabel].GetComponentInChildren<UILabel>(true).text = BaseData.Character.GetClassName(charData.Class);
                _directionParts[(int)DirectionParts.kAttackType].GetComponentInChildren<UISprite>(true).spriteName = charData.GetAttackType2ImageName;

                // With genii -1 the sub class sprite and label are not written and keep what they
                // showed before.
                if(genii != -1)
                {
                    _directionParts[(int)DirectionParts.kSubClass].GetComponentInChildren<UISprite>(true).spriteName = Util.StringFormat("genii_", genii.ToString());
                    _directionParts[(int)DirectionParts.kSubClassLabel].GetComponentInChildren<UILabel>(true).text = Singleton<BaseData>.Instance.GetGenii(genii).GetName;
                }

                _directionParts[(int)DirectionParts.kDescLabel].GetComponent<UILabel>().text = charData.GetDesc1;
            }
        }

        /// <summary>
        /// Ends the first direction.
        /// </summary>
        private void EndFirstDirection()
        {
            SetParentPartActivte(true);

            if(_currentDirectionType != (int)DirectionTypes.kSingle)
            {
                // Only multi layouts have a sequence player; the single card is fully visible once
                // the parent parts are shown.
                _multiDirection.StartDirection(_characterIDCount);
            }
        }
        #region button input

        private void ContinueBuyClick()
        {
            // Diamonds are checked locally before sending. When they are short, a message is shown
            // and no request is sent.
            if(SelfInfo.Instance.UserInfo.Diamond < Singleton<ShopData>.Instance.GetShopItem(_refearID).Price)
            {
                MessagePopup.OK(_Lang.Str(852), "확인");

                return;
            }

            HTTPRequest request = new HTTPRequest("shopitembuy");
            request.EncodeInt("ShopID", _refearID);
            // The repeat purchase is sent with an empty OrderID, repeatPurchase set, and the soul
            // scroll shop type.
            request.EncodeStr("OrderID", string.Empty);
            request.EncodeBool("repeatPurchase", true);
            request.EncodeInt("ShopType", (int)ShopData.ShopItemData.TYPE.SHOP_SOUL_SCROLL);

            // The shop ID travels as param[0], which DiscountHeroBuyResponse uses to look up the
            // next RepeatID.
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, DiscountHeroBuyResponse, _refearID);
        }

        private void DiscountHeroBuyResponse(HTTPResponse res, object[] param)
        {
            // Applies the purchase to the local user data and refreshes the diamond display before
            // the new result is shown.
            SelfInfo.Instance.UpdateForBuyItem(res);
            Util.UpdateMainBar(MainBarData.eCURRENCY_KIND.USER_DIAMOND);

            List<int> charIdList = new List<int>();
            List<int> geniidList = new List<int>();

            // Only one character ID and one genii ID are read from the response, so the popup
            // reopens in single mode.
            charIdList.Add(res.DecodeInt(2, 0, 0, 0, "ID"));
            geniidList.Add(res.DecodeInt(2, 0, 0, 0, "GeniiID"));

            int shopID = (int)param[0];

            ShopData.ShopItemData shopItem = Singleton<ShopData>.Instance.GetShopItem(shopID);

            // Reopening with the item's RepeatID chains purchases; a RepeatID of -1 hides the
            // repeat button.
            OpenDirectionPopup(charIdList, shopItem.RepeatID, geniidList);
        }

        private void HeroManageButton()
        {
            ClosePopup();
            ContentsViewBase.GetView(ViewNo.kHeroManageView).OpenView();
        }
        #endregion
    }
}
