/*
 * Drives the equipment-dungeon screen, where the player picks a part tab (weapon, armor or helmet)
 * and one of ten rounds, then enters battle. OnInitialize links the UI parts, chooses the starting
 * part and dungeon key, and builds every round button once. OpenView and the tab and round
 * handlers all update the shared _dungeonKey and _currentPart, then redraw through ChangePartRound
 * or RoundClick. Those two methods move the character marker, set the stage text and refill the
 * reward list, which fills each visible cell through the SetRewardItem callback. During the
 * tutorial, each speech's end delegate clicks the next tab, so the steps chain from weapon to
 * armor to helmet.
 */
using UnityEngine;
using System.Collections.Generic;


namespace MELNERIO
{
    public class EquipDungeonView : ContentsViewBase
    {
        /// <summary>
        /// Values start at 1 and are passed to GetPart to fetch the matching child object.
        /// </summary>
        private enum Parts
        {
            WeafonTabButton = 1,
            ArmorTabButton,
            HelmetTabButton,

            WeafonTabCheck,
            ArmorTabCheck,
            HelmetTabCheck,

            BattleEnterButton,
            StageDesc,

            RewardListTrans,
            RoundPointTrans,
            CharPoint,
        }

        /// <summary>
        /// Used as integer keys into the dictionary that UI.GetUIChildList returns for one reward
        /// cell.
        /// </summary>
        private enum RewardItemParts
        {
            Button = 1,
            RewardIcon,
            RewardGrade,
            RewardGradeBG,
        }

        /// <summary>
        /// Used as integer keys into the dictionary that UI.GetUIChildList returns for one round
        /// point.
        /// </summary>
        private enum RoundItemParts
        {
            RoundButton = 1,
            Name,
            Lock,
        }

        /// <summary>
        /// The dungeon the screen currently shows and would enter. ChangePartRound reads its
        /// DungeonID as the PointList child index, so the index must exist there.
        /// </summary>
        private BaseData.PvEDungeon.Key _dungeonKey = new BaseData.PvEDungeon.Key(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);

        /// <summary>
        /// Must be WEAPON, ARMOR or HELMET before ChangePartRound runs, because only those three
        /// keys are in _partRoundList and its indexer throws on any other key.
        /// </summary>
        private Item.EPART _currentPart = Item.EPART.NONE;
        
        private UIButton _weafonTabBtn;
        private UIButton _armorTabBtn;
        private UIButton _helmetTabBtn;

        private GameObject _weafonTabCheck;
        private GameObject _armorTabCheck;
        private GameObject _helmetTabCheck;

        private UIButton _battleEnterBtn;
        private UILabel _stageDesc;

        private UIDynamicDragPanel _rewardDynamicList;
        private UIGrid _rewardListGrid;

        private GameObject _roundPointListTrans;

        private Transform _charPoint;
        private UITexture _charImage;
        
        private GameObject _easyRoundTrans;
        private GameObject _normalRoundTrans;
        private GameObject _hardRoundTrans;
                
        /// <summary>
        /// Maps each part to its tab check mark, so ChangePartRound can show only the selected
        /// part's mark.
        /// </summary>
        private Dictionary<Item.EPART, GameObject> _partRoundCheckMarkList;
        /// <summary>
        /// Maps each part to its round-point group, whose PointList children hold the round buttons
        /// and marker positions.
        /// </summary>
        private Dictionary<Item.EPART, GameObject> _partRoundList;

        protected override void OnInitialize()
        {
            _weafonTabBtn = GetPart<UIButton>(Parts.WeafonTabButton);
            EventDelegate.Add (_weafonTabBtn.onClick, WeaponTabClick);
            _armorTabBtn = GetPart<UIButton>(Parts.ArmorTabButton);
            EventDelegate.Add (_armorTabBtn.onClick, ArmorTabClick);
            _helmetTabBtn = GetPart<UIButton>(Parts.HelmetTabButton);
            EventDelegate.Add (_helmetTabBtn.onClick, HelmetTabClick);

            _weafonTabCheck = GetPart<GameObject>(Parts.WeafonTabCheck);
            _armorTabCheck = GetPart<GameObject>(Parts.ArmorTabCheck);
            _helmetTabCheck = GetPart<GameObject>(Parts.HelmetTabCheck);

            _battleEnterBtn = GetPart<UIButton>(Parts.BattleEnterButton);
            EventDelegate.Add (_battleEnterBtn.onClick, BattleEnterClick);
            _stageDesc = GetPart<UILabel>(Parts.StageDesc);
            _rewardDynamicList = GetPart<UIDynamicDragPanel>(Parts.RewardListTrans);
            // The drag panel calls this back for each reward cell it displays, passing the object
            // array stored by SetReward.
            _rewardDynamicList.SetFunc((idx, param) => { SetRewardItem(idx, param); });
            _rewardListGrid = _rewardDynamicList.transform.FindChild("Grid").GetComponent<UIGrid>();

            _roundPointListTrans = GetPart<GameObject>(Parts.RoundPointTrans);
            _partRoundList = new Dictionary<Item.EPART, GameObject>();
            // Children 0, 1 and 2 of the round container are assumed to be the weapon, armor and
            // helmet groups, in that order.
            Dictionary<int, GameObject> child = UI.GetUIChildList<GameObject>(_roundPointListTrans);
            
            _partRoundList.Add(Item.EPART.WEAPON, child[0]);
            _partRoundList.Add(Item.EPART.ARMOR, child[1]);
            _partRoundList.Add(Item.EPART.HELMET, child[2]);            
            
            _charPoint = GetPart<Transform>(Parts.CharPoint);
            _charImage = _charPoint.FindChild("Image").GetComponent<UITexture>();

            _partRoundCheckMarkList = new Dictionary<Item.EPART, GameObject>();
            _partRoundCheckMarkList.Add(Item.EPART.WEAPON, _weafonTabCheck);
            _partRoundCheckMarkList.Add(Item.EPART.ARMOR, _armorTabCheck);
            _partRoundCheckMarkList.Add(Item.EPART.HELMET, _helmetTabCheck);

            // The last part the player focused decides which tab opens first.
            _currentPart = SelfInfo.Instance.GetLastFocusEquipPartRound();

            // A saved previously played key takes priority over the next key for the current part.
            if (DGWPlayerPrefs.FlammableDic.ContainsKey("PreviousPlayedEquipDungeon"))
            {
                _dungeonKey = new BaseData.PvEDungeon.Key(DGWPlayerPrefs.FlammableDic["PreviousPlayedEquipDungeon"]);
            }
            else
            {
                _dungeonKey = SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.EquipDungeonNextKey(_currentPart);
            }

            // Runs only here, so each round button gets its click handler once.
            SetDungeonRound();

        }

        /// <summary>
        /// Sets the character image from the player's face character, then redraws the current
        /// part. On first entry it also starts the tutorial, which clicks the weapon tab when its
        /// speech ends.
        /// </summary>
        public override void OpenView()
        {
            base.OpenView();

            MonoSingleton<FixedUI>.Instance.ChangeAPMode(true, 500);

            int faceId = SelfInfo.Instance.GetFaceCharacter().ID;
            string imageName = Singleton<BaseData>.Instance.GetCharacter(faceId).ImageName;
            _charImage.mainTexture = Util.GetCharacterTexture(imageName);
            
            // Redraws with the part and key chosen in OnInitialize or by the last tab click.
            ChangePartRound(_currentPart);

            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsClearTutorial(TutorialProcessInfo.TutorialFlag.kEquipDungeonComplete))
            {
                EventDelegate tutorialPlayDelegate
                    = new EventDelegate(() =>
                                        {
                    WeaponTabClick();
                }                       );
                MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kEquipDungeonWepone,
                                                                          tutorialPlayDelegate);
            }
        }

        /// <summary>
        /// Turns AP mode off before the base close, undoing the change made in OpenView.
        /// </summary>
        public override void CloseView()
        {
            MonoSingleton<FixedUI>.Instance.ChangeAPMode(false);
            base.CloseView();
        }

        /// <summary>
        /// Saves the current key as last focus only if that dungeon is open, then loads the weapon
        /// tab's last focused key before redrawing. The armor and helmet handlers follow the same
        /// steps with their own values.
        /// </summary>
        void WeaponTabClick()
        {        
            if (SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsOpen(_dungeonKey))
            {
                SelfInfo.Instance.SetLastFocusEquipDungeon(_dungeonKey);
            }

            // The key must be replaced before ChangePartRound, which places the marker from
            // _dungeonKey.DungeonID.
            _dungeonKey = SelfInfo.Instance.GetLastFocusEquipDungeon(500);
				
            SelfInfo.Instance.SetLastFocusEquipPartRound(Item.EPART.WEAPON);
            ChangePartRound(Item.EPART.WEAPON);

            // If the armor tutorial step is not yet done, its speech ends by clicking the armor
            // tab, which moves the tutorial forward.
            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kEquipDungeonComplete, TutorialProcessInfo.SpeechFlag.kEquipDungeonArmor))
            {
                EventDelegate tutorialPlayDelegate
                    = new EventDelegate(() =>
                                        {
                    ArmorTabClick();
                }                       );
                MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kEquipDungeonArmor,
                                                                          tutorialPlayDelegate);
            }               
        }
			
        /// <summary>
        /// Same steps as WeaponTabClick for the armor tab. An unfinished tutorial moves on to the
        /// helmet step.
        /// </summary>
        void ArmorTabClick()
        {       													         
            if (SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsOpen(_dungeonKey))
            {
                SelfInfo.Instance.SetLastFocusEquipDungeon(_dungeonKey);
            }

            _dungeonKey = SelfInfo.Instance.GetLastFocusEquipDungeon(501);
				
            SelfInfo.Instance.SetLastFocusEquipPartRound(Item.EPART.ARMOR);
            ChangePartRound(Item.EPART.ARMOR);

            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kEquipDungeonComplete, TutorialProcessInfo.SpeechFlag.kEquipDungeonHelmet))
            {
                EventDelegate tutorialPlayDelegate
                    = new EventDelegate(() =>
                                        {
                    HelmetTabClick();
                }                     );
                MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kEquipDungeonHelmet,
                                                                          tutorialPlayDelegate);
            }            
        }
			
        /// <summary>
        /// Same steps as WeaponTabClick for the helmet tab. Its tutorial branch plays the ticket
        /// speech, then the completion speech, then presses the back button.
        /// </summary>
        void HelmetTabClick()
        {
            if (SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsOpen(_dungeonKey))
            {
                SelfInfo.Instance.SetLastFocusEquipDungeon(_dungeonKey);
            }

            _dungeonKey = SelfInfo.Instance.GetLastFocusEquipDungeon(502);
				
            SelfInfo.Instance.SetLastFocusEquipPartRound(Item.EPART.HELMET);
            ChangePartRound(Item.EPART.HELMET);

            if (!MonoSingleton<TutorialProcessInfo>.Instance.IsTutorialComplete(TutorialProcessInfo.TutorialFlag.kEquipDungeonComplete, TutorialProcessInfo.SpeechFlag.kEquipDungeonComplete))
            {
                EventDelegate tutorialPlayDelegate
                    = new EventDelegate(() =>
                                        {
                    // Nested so that the completion speech starts only after the ticket speech
                    // ends.
                    EventDelegate tutorialEndDelegate
                        = new EventDelegate(() => MonoSingleton<BackButton>.Instance.RunBackButton());
                    MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kEquipDungeonComplete,
                                                                              tutorialEndDelegate);
                }                     );
                MonoSingleton<TutorialProcessInfo>.Instance.StartTutorial(TutorialProcessInfo.SpeechFlag.kEquipDungeonTicket,
                                                                          tutorialPlayDelegate);
            }                
        }    
        
		/// <summary>
		/// Shows only the selected part's check mark and round group, then moves the marker, sets
		/// the stage text and rebuilds the rewards for the current key.
		/// </summary>
		private void ChangePartRound(Item.EPART partRound)
        {
            _currentPart = partRound;
			
            var iter1 = _partRoundCheckMarkList.GetEnumerator();
            while (iter1.MoveNext())
            {
                // Sets each entry active only if it belongs to the current part, so exactly one of
                // the three stays visible.
                iter1.Current.Value.SetActive(iter1.Current.Key == _currentPart);
            }
			
            var iter2 = _partRoundList.GetEnumerator();
            while (iter2.MoveNext())
            {
                iter2.Current.Value.SetActive(iter2.Current.Key == _currentPart);
            }

            // 캐릭터 위치 설정.
            _charPoint.localPosition = _partRoundList[_currentPart].transform.FindChild("PointList").GetChild(_dungeonKey.DungeonID).localPosition;
            // The stage text comes from the dungeon data looked up by the full key, including act
            // and difficulty.
            _stageDesc.text = Singleton<BaseData>.Instance.GetEquipDungeon(_dungeonKey).GetStageDesc;

            SetReward();
        }

        /// <summary>
        /// Called through the string-named EventDelegate built in SetDungeonRound, with the round
        /// index as its argument. It keeps the act and difficulty and swaps only the round, so the
        /// tab and check marks stay as they are.
        /// </summary>
        void RoundClick(int round)
        {
            // For example, round 3 on a key with act A and difficulty D becomes key (A, 3, D).
            _dungeonKey = new BaseData.PvEDungeon.Key(_dungeonKey.ActID, round, _dungeonKey.Difficulty);

            // 캐릭터 위치 설정.
            _charPoint.localPosition = _partRoundList[_currentPart].transform.FindChild("PointList").GetChild(_dungeonKey.DungeonID).localPosition;
            _stageDesc.text = Singleton<BaseData>.Instance.GetEquipDungeon(_dungeonKey).GetStageDesc;

            SetReward();        
        }

        /// <summary>
        /// Refills the reward panel from the current key's data. Clearing first stops rewards from
        /// the previous dungeon from staying in the list.
        /// </summary>
        void SetReward()
        {
            BaseData.EquipDungeon data = Singleton<BaseData>.Instance.GetEquipDungeon(_dungeonKey);

            _rewardDynamicList.ClearValue();

            // One entry per RewardViewType element, paired by index with RewardViewValue, so that
            // array must be at least as long.
            for (int i = 0; i < data.RewardViewType.Length; i++)
            {
                _rewardDynamicList.SetValue(i, new object[] { data.RewardViewType[i], data.RewardViewValue[i] });
            }

            // Rebuilds the panel from the first position, and Reposition then lays out the grid
            // children.
            _rewardDynamicList.Initialize(0f);
            _rewardListGrid.Reposition();
        }

        /// <summary>
        /// Fills the grid child at idx. Types other than the four handled ones keep a null image,
        /// an empty name, grade C and zero stars.
        /// </summary>
        void SetRewardItem(int idx, object[] param)
        {
            // param[0] is cast to int before the enum, so the stored value must be a boxed int.
            Item.ETYPE type = (Item.ETYPE)(int)param[0];
            int id = (int)param[1];
            Texture image = null;
            string name = string.Empty;
            BaseData.Character.EGRADE grade = BaseData.Character.EGRADE.C;
            int gradeStar = 0;

            switch (type)
            {
                case Item.ETYPE.EQUIPMENT:
                    BaseData.Equipment data_E = Singleton<BaseData>.Instance.GetEquipment(id);
                    image = Util.GetEquipmentTexture(data_E.ImageName);
                    name = data_E.GetName;
                    grade = data_E.Grade;
                    gradeStar = data_E.GradeStar;
                    break;
                case Item.ETYPE.EQUIP_RECIPE:
                case Item.ETYPE.ENCHANT_STONE:
                case Item.ETYPE.ENCHANT_SCROLL:
                    BaseData.BaseItem data_B = Singleton<BaseData>.Instance.GetItem(type, id); 
                    image = Util.GetMaterialTexture(Util.StringFormat(Item.ItemImagePrefixes[(int)type], id.ToString()));
                    name = data_B.GetName;
                    grade = data_B.Grade;
                    gradeStar = data_B.GradeStar;
                    break;
            }

            // The panel's idx is used directly as the grid child index.
            Dictionary<int, GameObject> child = UI.GetUIChildList<GameObject>(_rewardListGrid.transform.GetChild(idx).gameObject);
            child[(int)RewardItemParts.Button].GetComponent<Tooltip>().InitParam();
            child[(int)RewardItemParts.Button].GetComponent<Tooltip>().SetParam(name);
            child[(int)RewardItemParts.RewardIcon].GetComponent<UITexture>().mainTexture = image;
            UISprite sprite_grauge = child[(int)RewardItemParts.RewardGrade].GetComponent<UISprite>();
            UI.SetGradeStarSpriteTempFunc(sprite_grauge, new Vector3(0, sprite_grauge.transform.localPosition.y, 0), grade, 8, true, true, false, BaseData.Character.EAWAKEN_TYPE.NORMAL);
            // The background is built from "light_" and the star count, and counts below 2 use
            // "2": 0 or 1 stars give the "2" form, while 4 stars give the "4" form.
            child[(int)RewardItemParts.RewardGradeBG].GetComponent<UISprite>().spriteName = Util.StringFormat("light_", gradeStar < 2 ? "2": gradeStar.ToString());
        }


        /// <summary>
        /// Builds ten round points, indexes 0 to 9, for each of the three part groups. Each uses an
        /// EASY key whose act id is 500 plus the part's enum value.
        /// </summary>
        void SetDungeonRound()
        {
            var iter = _partRoundList.GetEnumerator();
            while (iter.MoveNext())
            {
                // Reads PointList children 0 to 9, so every group needs at least ten of them.
                for (int partIndex = 0; partIndex <= 9; partIndex++)
                {
                    Dictionary<int, GameObject> child = UI.GetUIChildList<GameObject>(iter.Current.Value.transform.FindChild("PointList").GetChild(partIndex).gameObject);
                    BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(500 + (int)iter.Current.Key, partIndex, BaseData.PvEDungeon.EDIFFICULTY.EASY);
                                        
                    BaseData.EquipDungeon data = Singleton<BaseData>.Instance.GetEquipDungeon(key);

                    UIButton button = child[(int)RoundItemParts.RoundButton].GetComponent<UIButton>();
                    // The handler is bound by the method name "RoundClick", so renaming that
                    // method breaks round clicks without a compile error.
                    EventDelegate del = new EventDelegate(this, "RoundClick");
                    // Stores this round's index as RoundClick's argument. Each button gets its own
                    // delegate, so each one passes its own index.
                    del.parameters[0] = new EventDelegate.Parameter(partIndex);
                    EventDelegate.Add(button.onClick, del);

                    bool isOpen = SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsOpen(key);
                    bool isClear = SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsClear(key);

                    button.UpdateButtonColor(isOpen);
                    // Shows the round number counted from 1, so index 0 is labelled "1" and index
                    // 9 is labelled "10".
                    child[(int)RoundItemParts.Name].GetComponent<UILabel>().text = (partIndex + 1).ToString();
                    child[(int)RoundItemParts.Lock].SetActive(!isOpen);
                }       
            }
        }

        /// <summary>
        /// Enters battle only if the selected dungeon is open. Otherwise it shows a message and
        /// leaves the selection unchanged.
        /// </summary>
        void BattleEnterClick()
        {
            if (SelfInfo.Instance.ChallengeInfo.EquipDungeonInfo.IsOpen(_dungeonKey) == false)
            {
                MessagePopup.OK(_Lang.Str(6009), "확인");
                return;
            }

            // Stores the key on SelfInfo before opening the battle-ready view.
            SelfInfo.Instance.SelDungeonKey = _dungeonKey;
            GetView(MELNERIO.ViewNo.kBattleReadyView).OpenView();
        }
    }
}
