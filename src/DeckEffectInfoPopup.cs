/*
 * Shows one deck: the leader's picture, stars and leader skill, the team force, up to six member
 * cards with their force, and the team effects. SetDeckDataOpenPopup picks the deck and then runs
 * its fill steps in a fixed order. DeckEffectInit reads the slot flags that DeckCharInfo fills,
 * and TeamSetEffectInfo places the items that DeckEffectInit creates. A toggle button switches
 * infoState between the team-effect view and the force view. Close destroys the created effect
 * items before the popup closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DeckEffectInfoPopup : PopupBase 
    {
        public GameObject CloseButton;
        public GameObject InfoStateChangeButton;

        public UITexture LeaderCharphoto;
        public UISprite LeaderStar;
        public UILabel TeamForce;
        public UILabel LeaderEffectInfo;

        public List<GameObject> DeckCharObj;
        public List<GameObject> DeckCharForceObj;
        public GameObject DeckCharBackObj;
        Transform _teamEffectParent;
        public List<GameObject> DeckEffectObj;

        /// <summary>
        /// A copy of the list stored in MyTeamEffectInfoList, so viewing leaves the stored list as it
        /// is. An entry of -1 marks an empty effect slot.
        /// </summary>
        private List<int> TeamEffectKey;

        private int MAX_ADD_TEAMEFFECT = 3;
        private enum InfoState
        {
            TeamEffect,
            Force,
        };

        private ulong LeaderCharCSN;
        private SelfInfo.Character LeaderChar;
        private BaseData.Character BaseLeaderChar;

        private SelfInfo.DeckName _deckType;
        private int _deckIdx;
        private SelfInfo.CharDeck DeckChar;
        /// <summary>
        /// One flag per deck slot, true where the slot holds a character. DeckCharInfo fills it and
        /// the other steps index it from 0 to 5.
        /// </summary>
        private List<bool> IndexLiveCheck = new List<bool>(); 

        private InfoState infoState;
        protected override void OnInitialize()
        {
       
            _teamEffectParent = this.transform.FindChild("TeamEffectItemParent");
        }

        void Start()
        {
            // Handlers are wired once in Start and reused on every later open.
            UIEventListener.Get(CloseButton).onClick = delegate(GameObject click)
            {
                Close();
            };

            UIEventListener.Get(InfoStateChangeButton).onClick = delegate(GameObject click)
            {
                // Flips between the two views; UpdateInfoState then shows the matching objects.
                if (infoState == InfoState.TeamEffect)
                {
                    infoState = InfoState.Force;
                }
                else
                {
                    infoState = InfoState.TeamEffect;
                }
                UpdateInfoState();
            };
        }

        /// <summary>
        /// Entry point: opens the popup and rebuilds all content for the deck at deckIdx of
        /// deckType.
        /// </summary>
        public void SetDeckDataOpenPopup(SelfInfo.DeckName deckType, int deckIdx)
        {
            this.OpenDefaultPopup();

            _deckType = deckType;
            _deckIdx = deckIdx;
            DeckChar = SelfInfo.Instance.HeroDeckInfoList[_deckType].CharDeckList[_deckIdx];

            // DeckCharInfo appends six new flags, so without this clear a second open would keep
            // reading the previous deck's flags at indices 0-5.
            IndexLiveCheck.Clear();
            LeaderCharInfo();
            TeamInfo();
            DeckCharInfo();
            DeckEffectInit();
            TeamSetEffectInfo();
        }

        private void Close()
        {
            // Mirrors DeckEffectInit: only slots whose key is not -1 got an item named
            // "TeamEffectUIItem_" + index, so only those are looked up and destroyed.
            for (int i = 0; i < TeamEffectKey.Count; i++)
            {
                if (TeamEffectKey[i] == -1)
                    continue;
                GameObject tmpObj = _teamEffectParent.transform.FindChild("TeamEffectUIItem_" + i).gameObject;
                Destroy(tmpObj);
            }

            this.ClosePopup();
        }

        private void DeckEffectInit()
        {
            infoState = InfoState.TeamEffect;
            DeckEffectObj = new List<GameObject>();
            TeamEffectKey = new List<int>(SelfInfo.Instance.UserInfo.MyTeamEffectInfoList[_deckType][_deckIdx]);

            // One item is created per key that is not -1, named and listed by its key index (a -1
            // slot lists none). It stays hidden until TeamSetEffectInfo places it.
            for (int i = 0; i < TeamEffectKey.Count; i++)
            {
                if (TeamEffectKey[i] == -1)
                {
                    // A null placeholder keeps DeckEffectObj aligned with TeamEffectKey, so index
                    // k means the same slot in both lists.
                    DeckEffectObj.Add(null);
                    continue;
                }

                GameObject insObject = ResourceLoader.CreatePrefab("Prefab/TeamEffectUIItem", _teamEffectParent);
                insObject.name = "TeamEffectUIItem_" + i;
                insObject.SetActive(false);
                DeckEffectObj.Add(insObject);
            }

            // Opens in the team-effect view: live member cards and their backing are hidden and
            // the effect parent is shown.
            for (int i = 0; i < 6; i++)
            {
                if (IndexLiveCheck[i])
                {
                    DeckCharObj[i].SetActive(false);
                }
            }

            DeckCharBackObj.SetActive(false);
            _teamEffectParent.gameObject.SetActive(true);
        }
        private void TeamInfo()
        {
            TeamForce.text = Util.GetUserStatPoint(DeckChar).ToString();
        }
        private void LeaderCharInfo()
        {
            LeaderCharCSN = SelfInfo.Instance.UserInfo.FaceCSN;
            LeaderChar = SelfInfo.Instance.CharInven[LeaderCharCSN];
            BaseLeaderChar = Singleton<BaseData>.Instance.GetCharacter(LeaderChar.ID);
            LeaderCharphoto.mainTexture = Util.GetCharacterTexture(BaseLeaderChar.ImageName);

            int star = BaseData.GetGradeStarCount(BaseLeaderChar.Grade);

            // The LPLUS grade uses the blue star sprite; every other grade uses the plain one.
            if (BaseLeaderChar.Grade == BaseData.Character.EGRADE.LPLUS)
                LeaderStar.spriteName = "starblue";
            else
                LeaderStar.spriteName = "star";


            // Fill is the star count times 0.1, so 5 stars fill half the sprite and 10 fill all of
            // it.
            LeaderStar.transform.GetComponent<UISprite>().fillAmount = star * 0.1f;

            // Only the first leader skill listed for the leader is shown.
            BaseData.LeaderSkill leaderSkill = Singleton<BaseData>.Instance.GetLeaderSkill(BaseLeaderChar.LeaderSkill[0]);
            LeaderEffectInfo.text = leaderSkill.ToFullStringDesc();
        }

        private void DeckCharInfo()
        {
            for (int i = 0; i < 6; i++)
            {
                // A CSN of 0 marks an empty slot.
                if (DeckChar.CharInvenCSNs[i] == 0)
                {
                    IndexLiveCheck.Add(false);
                }
                else
                {
                    IndexLiveCheck.Add(true);
                }
            }

            for (int i  = 0; i < 6; i++)
            {
                if (IndexLiveCheck[i])
                {
                    DeckCharObj[i].SetActive(true);
                    
                    SelfInfo.Character selfCharacter = DeckChar.GetCharacter(i);
                    BaseData.Character baseChar = Singleton<BaseData>.Instance.GetCharacter(selfCharacter.ID);

                    DeckCharObj[i].transform.FindChild("CharCardItem/Main/Class").GetComponent<UISprite>().spriteName = "class_" + baseChar.Class.ToString().ToLower();
                    DeckCharObj[i].transform.FindChild("CharCardItem/Main/Grade/CardFrame").GetComponent<UISprite>().spriteName = "card_" + baseChar.GradeStar.ToString().ToLower();
                    DeckCharObj[i].transform.FindChild("CharCardItem/Main/Property").GetComponent<UISprite>().spriteName = baseChar.Element.ToString().ToLower();
                    DeckCharObj[i].transform.FindChild("CharCardItem/Main/Thumbnail").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(baseChar.ImageName);
                    // Each member's force comes from the deck, the character and its slot index.
                    // TeamInfo sets the team total from the deck alone.
                    DeckCharForceObj[i].transform.FindChild("ForceValue").GetComponent<UILabel>().text = Util.GetUserStatPoint(DeckChar, selfCharacter, i).ToString();

                }
                else
                {
                    DeckCharObj[i].SetActive(false);
                }

                // By this point all six flags exist, because the first loop has run. infoState
                // still holds its value from the last view, and DeckEffectInit later resets the
                // view to team effects.
                UpdateInfoState();

            }


        }
        private void UpdateInfoState()
        {
            // The backing and effect parent are set once per live slot, always to the same value.
            // If no slot is live, neither of them changes.
            for (int i = 0; i < 6; i++)
            {
                if (IndexLiveCheck[i])
                {
                    if (infoState == InfoState.Force)
                    {
                        DeckCharObj[i].SetActive(true);
                        DeckCharBackObj.SetActive(true);
                        _teamEffectParent.gameObject.SetActive(false);
                    }
                    else if (infoState == InfoState.TeamEffect)
                    {
                        DeckCharObj[i].SetActive(false);
                        DeckCharBackObj.SetActive(false);
                        _teamEffectParent.gameObject.SetActive(true);
                    }
                }
            }
        }


        /// <summary>
        /// Keys available for this deck that also appear in the team effect table are written into
        /// TeamEffectKey at their own index, where that slot holds a key and so an item. Each shown
        /// item is then moved to the x and y of its "bg" + k anchor, keeping its own z.
        /// </summary>
        private void TeamSetEffectInfo()
        {
            int[] idList = DeckChar.GetDeckIDArray();
            List<int> tmpSetEffectKeyList = Singleton<BaseData>.Instance.GetAvailableTeamEffectKeyList(idList, DeckChar.CharInvenCSNs, false);
           
            // For each table key, every position i where the available list holds that key writes
            // the key into TeamEffectKey[i]. This happens only when i is inside TeamEffectKey and
            // that slot is not -1, so no slot gains or loses an item. Example: available [7, 9]
            // and keys [3, -1] give slot 0 the value 7 if 7 is in the table, while slot 1 stays
            // -1.
            foreach (var indexData in Singleton<BaseData>.Instance.GetTeamEffectDic())
            {
                for (int i = 0; i < tmpSetEffectKeyList.Count; i++)
                {
                    if (tmpSetEffectKeyList[i] == indexData.Key && i < TeamEffectKey.Count && TeamEffectKey[i] != -1)
                    {
                        TeamEffectKey[i] = indexData.Key;
                    }
                }
            }

            for (int k = 0; k < TeamEffectKey.Count; k++)
            {
                if (TeamEffectKey[k] == -1)
                    continue;

                // Anchors named "bg" + k must exist under the effect parent for every slot that
                // has an item.
                GameObject scrollBarItem = _teamEffectParent.transform.FindChild("bg" + k).gameObject;
                DeckEffectObj[k].transform.localPosition = new Vector3(scrollBarItem.transform.localPosition.x, scrollBarItem.transform.localPosition.y, DeckEffectObj[k].transform.localPosition.z);
                DeckEffectObj[k].GetComponent<TeamEffectUIItem>().Initialize(TeamEffectKey[k], true, idList);
                DeckEffectObj[k].SetActive(true);
            }
        }
    }
}
