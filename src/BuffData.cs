/*
 * Describes one buff or debuff and builds it from text data. CreatedBuffNuffBasedOnString splits a
 * string into keyed tokens using the ',' and '=' separators. It takes out the known keys: name,
 * description, icon, FC condition, FV factor list, LC duration, BAD flag, Chance and VB visual.
 * Whatever remains is kept in otherInfo, and the FC, FV and LC values are passed to
 * ParseFactorCondition, ParseFactorValue and ParseLastingCondition, which fill condition, factors
 * and lastingCondition. At combat time IsConditionSatisfied reads the parsed condition type and
 * calls one of the When* checks, each comparing the stored int with a character field, the zone
 * weather, a victim factor, the used skill or the critical flag. FactorApplyCondition.ParamToInt
 * links the text parameter to those int comparisons, so a parameter name must map to the same enum
 * that the matching check casts to.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
    /**
     * @brief 버프 데이터.
     */
    public class BuffData
    {
        /// <summary>
        /// GOOD is 0, so it is the gob of every new BuffData; the parser switches to BAD only when
        /// a BAD key is present.
        /// </summary>
        public enum GoodOrBad
        {
            GOOD = 0,
            BAD,
        }

        /**
         * @brief 버프 발생 조건.
         */
        public class FactorApplyCondition
        {
            /**
             * @brief 버프 발생 함수.
             */
            public enum Func 
            {
                NONE = -1,
                WhenCasterElementTypeIs,
                WhenTargetElementTypeIs,
                WhenCasterIsFrom,
                WhenTargetIsFrom,
                WhenCasterClassIs,
                WhenTargetClassIs,
                WhenCasterFightsFrom,
                WhenTargetFightsFrom,
                WhenCurrentWeatherIs,
                WhenVictimHasBuff,
                WhenCasterRowIs,
                WhenTargetRowIs,
                WhenUseSkill,
                WhenAttackIsCritical
            }

            /// <summary>
            /// Stays NONE until ParseFactorCondition parses a function name; IsConditionSatisfied
            /// treats NONE as satisfied.
            /// </summary>
            public FactorApplyCondition.Func type = FactorApplyCondition.Func.NONE;

            /// <summary>
            /// Single comparison value for every function except WhenUseSkill; it stays -1 when the
            /// condition text carries no parameter.
            /// </summary>
            public int value = -1;

			/// <summary>
			/// Skill IDs used only by WhenUseSkill, filled from an underscore-separated parameter
			/// such as 1001_1002, giving [1001, 1002].
			/// </summary>
			public List<int> intValues = new List<int>();


            /**
             * @brief param 에 해당하는  Factor.Type의 int값 반환.
             * @return Factor.Type.
             */
            public static int ParamToInt(string param)
            {
                // Class, attack-type, element, region, row and weather names are matched
                // case-sensitively, so "Fire" gives a weather effect while "FIRE" gives an
                // element. The returned int only has meaning against the enum that the calling
                // When* check casts to.
                switch (param)
                {
                    case "TANKER": return (int)GameData.ECLASS.TANKER;
                    case "DEALER": return (int)GameData.ECLASS.DEALER;
                    case "MEZER": return (int)GameData.ECLASS.MEZER;
                    case "HEALER": return (int)GameData.ECLASS.HEALER;

                    case "NEAR": return (int)GameData.EATKTYPE.NEAR;
                    case "FAR": return (int)GameData.EATKTYPE.FAR;

                    case "TREE": return (int)GameData.EELEMENT.TREE;
                    case "LIGHT": return (int)GameData.EELEMENT.LIGHT;
                    case "FIRE": return (int)GameData.EELEMENT.FIRE;
                    case "DARKNESS": return (int)GameData.EELEMENT.DARKNESS;
                    case "WATER": return (int)GameData.EELEMENT.WATER;

                    case "AKERON": return (int)GameData.EREGION.AKERON;
                    case "JURION": return (int)GameData.EREGION.JURION;
                    case "GANID": return (int)GameData.EREGION.GANID;
                    case "PROGSS": return (int)GameData.EREGION.PROGSS;
                    case "RAID_SANDWORM": return (int)GameData.EREGION.RAID_SANDWORM;

                    case "FRONT": return (int)GameData.EAROW.FRONT;
                    case "REAR": return (int)GameData.EAROW.REAR;

                    case "Spine": return (int)GameData.EBATTLE_EFFECT.Spine;
                    case "Fire": return (int)GameData.EBATTLE_EFFECT.Fire;
                    case "Rain": return (int)GameData.EBATTLE_EFFECT.Rain;
                    case "Lightning": return (int)GameData.EBATTLE_EFFECT.Lightning;
                    case "Ghost": return (int)GameData.EBATTLE_EFFECT.Ghost;
                    case "Wind": return (int)GameData.EBATTLE_EFFECT.Wind;
                    case "Fog": return (int)GameData.EBATTLE_EFFECT.Fog;
                }

                // Any other name is read as a Factor.Type member, which is what WhenVictimHasBuff
                // casts value back to; an unknown name makes Enum.Parse throw.
                return (int)Enum.Parse(typeof(Factor.Type), param);
            }

            /**
             * @brief 날씨 효과 
             * @param int
             * @return string
             */
            public static string WeatherIntToString(int intValue)
            {
                // Reverses the weather cases of ParamToInt so that WhenCurrentWeatherIs can pass a
                // name to the zone condition manager; any other value, including the -1 default,
                // yields an empty string.
                switch (intValue)
                {
                    case (int)GameData.EBATTLE_EFFECT.Spine: return GameData.EBATTLE_EFFECT.Spine.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Fire: return GameData.EBATTLE_EFFECT.Fire.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Rain: return GameData.EBATTLE_EFFECT.Rain.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Lightning: return GameData.EBATTLE_EFFECT.Lightning.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Ghost: return GameData.EBATTLE_EFFECT.Ghost.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Wind: return GameData.EBATTLE_EFFECT.Wind.ToString();
                    case (int)GameData.EBATTLE_EFFECT.Fog: return GameData.EBATTLE_EFFECT.Fog.ToString();
                    default: return string.Empty;
                }
            }

        }//FactorApplyCondition{...}

        /**
         * @brief 버프 요소.
         * 작용, 반동 효과 뿐만 아니라 데미지 변화, 치명타, 속도 등도 여기에.
         */
        public class Factor
        {
            /// <summary>
            /// Names in FV text must match these members exactly, since ParseFactorValue reads them
            /// with Enum.Parse.
            /// </summary>
            public enum Type
            {
                NONE = -1,
                HLSRC,                  // 대상보다 HL 비율이 높을 수록 데미지 증/감소
                HLDESC,                 // 대상보다 HL 비율이 낮을 수록 데미지 증/감소
                ATT,                    // +X% 만큼 (확률 X) 힘 +X% 부여
                DEF,                    // +X% 만큼 (확률 X) 체력 +X% 부여
                IgnoreATT,
                IgnoreDEF,              // 방어중
                FinalDMGFactorSrc,      // 악마 앙갚음 2%
                FinalDMGFactorDest,     // 불멸의 수호 1%
                CT,                     // +X% 만큼 (확률 X) 치명타율 +X% 부여
                CR,                     // +X% 만큼 (확률 X) 치명타 데미지 배율 +X% 부여
                ET,                     // +X% 만큼 (확률 X) 효과 명중률 +X% 부여
                ETFactor,               // +X% 만큼 (확률 X) 버프 효과 +X% 부여
                CA,                     // +X% 만큼 (확률 X) 치명타 효과 +X% 부여
                SPD,                    // +X 만큼 (확률 X) 스피드 +X 부여
                AH,
                DAI,                    // +X 만큼 (확률 X) 다음공격 데미지증가 +X 부여
                DDI,                    // +X 만큼 (확률 X) 피격시 데미지감소 +X 부여
                DT,
                ACC,                    // +X% 만큼 (확률 X) 최종 명중률 +X% 부여
                SKILL_ACCURACY,         // +X% 만큼 (확률 X) 액티브 스킬 명중 +X% 부여.
                SKILL_RESIST,           // +X% 만큼 (확률 X) 저항력 +X% 부여
                SKILL_RESIST_CONST,     // +X 만큼 (확률 X) 고정 저항력 +X 부여
                DAADD,                  // 일정 비율 추가 딜.
                DDADD,
                MHP,                    // X% 만큼 체력 전환, X%% 만큼 HP => MP
                REFDMG,                 // 받는 데미지 X 만큼 반사
                REFDMGPERC,             // 받는 데미지 X% 만큼 반사
                SCT,                    // +X% 만큼 (확률 X) 스킬 치명타율 +X% 부여
                IgnoreZoneFactor,       // 상성무시
                CharacterExpFactor,     // 경험치 배율
                AbsorbHPFromTarget,     // 피해량의 일정비율 체력 회복
                RecoverHPByAttack,      // 타격으로 입히는 데미지의 X% 체력 회복
                CantNormalAtk,          // 일반공격불가(CantDoNormalAttack)
                CantSkill,              // 액티브 스킬사용불가, -1 이면 스킬 사용, 0이면 스킬 사용 불가
                Sacrifice,              // 피해를 대신해줌 >> BuffSacrifice
                RefSkill,               // 스킬 데미지 반사
                Agro,                   // 어그로 증가
                Invisible,              // 투명(타겟형 스킬에 대한 면역) - Target 이 이것을 가진다면 타겟형 스킬에 대한 면역 생활
                PerfectGuard,           // 0.1 값을 가진다면 10% 확률로 피해 무시
                Confusion,              // 혼란(혼란의 경우 MCCharacterInfo._skillDelayInitialValue -80% 적용으로 대체 가능합니다.)
                TargetFocused,          // 타겟 지정. 적이 나를 타겟으로 지정하지 않아도 타겟으로 지정되게 함.
                ResistSomeBadAffect,    // 혼란, 공포, 침묵, 매혹
                IgnoreDOT,
                GivMyDmgToTanker,       // 내 피해를 대신 혼자 몫으로 받을 때

                ZeroSetEnchant,         // 0차 리미트 셋업
                FirstSetEnchant,        // 1차 리미트 셋업
                SecondSetEnchant,       // 2차 리미트 셋업
                ThirdSetEnchant,        // 3차 리미트 셋업
                FireBurn,               // 화상
                Poisonned,              // 맹독
                CannotMove,             // 이동불가
                BossAura,               // 뼛보 Only 핏빛의 성좌 / 피어난 불멸의 영혼 - 화염 숭배
                MorphIntoAnimal,        // 변신

                Stun,          //기절
                Frozen,        //동상
                DeathMark,     //일정 HP이하일 시 즉사
                IgnoreBadAffect,    //나쁜효과 무시
                Ignoreconfusion,    //혼란 무시    
                Ignoretransition,   //변신 무시
                IgnoreStun, //기절무시
                IgnoreSilence, //스킬불가무시
                IgnoreFreezing, //동상무시
                Ignoreimmune, //무적
                FireAttack, //화염 데미지
                Poison, //중독
                Bleed, //출혈
                Fire,   //화상
                NUM,

                CanSeeInvisible
            }

            /// <summary>
            /// The meaning of value depends on type; the Is*FactorType helpers below sort types
            /// into multiplier, adder, percent, integer and damage-over-time groups.
            /// </summary>
            public Type type;
            public float value;

            /// <summary>
            /// Only ATT and DEF count as multipliers; every other type returns false.
            /// </summary>
            public static bool IsMultiplierFactorType(Type type)
            {
                switch (type)
                {
                    // 진짜로 곱인 것들.
                    case Type.ATT: case Type.DEF:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Only SPD is classified as additive.
            /// </summary>
            public static bool IsAdderFactorType(Type type)
            {
                switch (type)
                {
                    // 진짜로 덧셈인 것들.
                    case Type.SPD:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// CT, CR, ET, CA and ACC are the types treated as percentages; all others return
            /// false.
            /// </summary>
            public static bool IsPercentFactorType(Type type)
            {
                switch (type)
                {
                    case Type.CT: case Type.CR: case Type.ET: case Type.CA: case Type.ACC:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// DAI and DDI are the only integer-valued types here.
            /// </summary>
            public static bool IsIntegerFactorType(Type type)
            {
                switch (type)
                {
                    case Type.DAI: case Type.DDI:
                        return true;
                }
                return false;
            }
            /// <summary>
            /// Only DT is classified as damage over time; FireBurn, Poison, Bleed and Fire are not
            /// included.
            /// </summary>
            public static bool IsDOTFactorType(Type type)
            {
                switch (type)
                {
                    case Type.DT:
                        return true;
                }
                return false;
            }
        }//Factor{...}

        /// <summary>
        /// Duration rule of the buff; every new BuffData gets one with type ROUND and value 4, even
        /// when no LC key is parsed.
        /// </summary>
        public class LastingCondition
        {
            public enum Type
            {
                COUNT = 0,  // 지정한 횟수만큼 적용 -> 버프 해당 배틀의 스킬이징 및 DOT의 횟수만큼 계승한다라는 말입니다.
                TURN,       // 업로 조직 버프 관련시 객체지정 횟수만큼 종류 상관없이 1회 차감되며 지정횟수 초과시 버프가 사라짐
                TIME,       // 지정한 시간동안 적용 
                ROUND,      // 배틀의 라운드 만큼 지속 => 제작 되어 있지만 사용처가 거의 없습니다.
            }

            /// <summary>
            /// The unit of value follows type: a use count, turns, time or battle rounds.
            /// </summary>
            public Type type = Type.ROUND;

            public float value = 4;
        }

        public string vbStart;
        public string vbLoop;
        public string name;
        public string desc;
        public string iconName;//아이콘 이름은 대소문자를 구분하며 파일명으로 쓰입니다.
        public FactorApplyCondition condition;
        public GoodOrBad gob;
        /// <summary>
        /// Holds every parsed key that CreatedBuffNuffBasedOnString did not consume; it is null on
        /// a BuffData built only with the constructor.
        /// </summary>
        public Dictionary<string, string> otherInfo;
        public int immediateValue = 0;

        /**
         * @brief 시각화id.
         */
        public BuffVisual vbType;

        public List<Factor> factors;
        public LastingCondition lastingCondition;
        /// <summary>
        /// Starts at 1 in the constructor and is replaced only by a Chance key.
        /// </summary>
        public float chanceValue;

        /// <summary>
        /// condition, name, desc, iconName and otherInfo stay null here; only the parser fills
        /// them.
        /// </summary>
        public BuffData()
        {
            vbType = BuffVisual.Invalid;
            factors = new List<Factor>();
            lastingCondition = new LastingCondition();
            chanceValue = 1f;
        }

        /// <summary>
        /// Reads otherInfo, so it needs a BuffData that went through CreatedBuffNuffBasedOnString;
        /// when the key is missing, value is null and the result is false.
        /// </summary>
        public bool IsOtherInfoExists(string infoName, out string value)
        {
            if (otherInfo.ContainsKey(infoName))
            {
                value = otherInfo[infoName];
                return true;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Merges another buff's factors by type. For each incoming factor, its value is added to
        /// every existing factor of the same type; only when none matches is a new Factor copied
        /// in. Example: this buff has ATT 0.1 and the other has ATT 0.2 and SPD 5, giving ATT 0.3
        /// plus a new SPD 5. The other buff's Factor objects are not shared, because new ones are
        /// created.
        /// </summary>
        public void AddFactors(BuffData OtherBuffData)
        {
            for (int index = 0; index < OtherBuffData.factors.Count; index++)
            {
                bool add = false;
                for (int i = 0; i < factors.Count; i++)
                {
                    if (OtherBuffData.factors[index].type == factors[i].type)
                    {
                        add = true;
                        factors[i].value += OtherBuffData.factors[index].value;
                    }
                }

                if (!add)
                {
                    Factor factor = new Factor();
                    factor.type = OtherBuffData.factors[index].type;
                    factor.value = OtherBuffData.factors[index].value;
                    factors.Add(factor);
                }
            }
        }

        /// <summary>
        /// Splits on '^' and parses each piece as a separate buff, so "A^B" yields two BuffData in
        /// that order; a null string yields null rather than an empty array.
        /// </summary>
        public static BuffData[] CreateMoreThanOneBuffNuffBasedOnString(string value)
        {
            if (value == null)
            {
                return null;
            }

            List<BuffData> buffDatas = new List<BuffData>();
            string[] allTokens = value.Split('^');
            for (int i = 0; i < allTokens.Length; i++)
            {
                buffDatas.Add(CreatedBuffNuffBasedOnString(allTokens[i]));
            }

            return buffDatas.ToArray();
        }

        public static BuffData CreatedBuffNuffBasedOnString(string value)
        {
            BuffData newBuffDatsObject = new BuffData();

            // Each recognised key is removed once used, so the dictionary left at the end becomes
            // otherInfo.
            Dictionary<string, string> allTokens 
                        = Util.MakeParamAsKeyAndValueForm(value, ',', '=');

            if (allTokens.ContainsKey("Name"))
            {
                newBuffDatsObject.name = allTokens["Name"];
                allTokens.Remove("Name");
            }

            if (allTokens.ContainsKey("Desc"))
            {
                newBuffDatsObject.desc = allTokens["Desc"];
                allTokens.Remove("Desc");
            }

            if (allTokens.ContainsKey("Icon"))
            {
                newBuffDatsObject.iconName = allTokens["Icon"];
                allTokens.Remove("Icon");
            }

            // FC, FV and LC use nested syntax handled by the Parse* helpers below; a parse failure
            // there throws out of this method.
            if (allTokens.ContainsKey("FC"))
            {
                ParseFactorCondition(newBuffDatsObject, allTokens["FC"]);
                allTokens.Remove("FC");
            }

            if (allTokens.ContainsKey("FV"))
            {
                ParseFactorValue(newBuffDatsObject, allTokens["FV"]);
                allTokens.Remove("FV");
            }

            if (allTokens.ContainsKey("LC"))
            {
                ParseLastingCondition(newBuffDatsObject, allTokens["LC"]);
                allTokens.Remove("LC");
            }

            // Only the presence of BAD matters; its value is ignored.
            if (allTokens.ContainsKey("BAD"))
            {
                newBuffDatsObject.gob = GoodOrBad.BAD;
                allTokens.Remove("BAD");
            }

            if (allTokens.ContainsKey("Chance"))
            {
                newBuffDatsObject.chanceValue = (float)Convert.ToDouble(allTokens["Chance"]);
                allTokens.Remove("Chance");
            }

            if (allTokens.ContainsKey("VB"))
            {
                // An unknown visual name makes Enum.Parse throw.
                newBuffDatsObject.vbType = (BuffVisual)Enum.Parse(typeof(BuffVisual), allTokens["VB"]);
                allTokens.Remove("VB");
            }

            // The same dictionary instance is kept, now holding only the keys not handled above.
            newBuffDatsObject.otherInfo = allTokens;

            return newBuffDatsObject;
        }

        /**
         * @brief 버프 발생 조건 파생.
         * buffInfo/STATUS 보고 파싱
         */
        public static void ParseFactorCondition(BuffData buffData, string dataValue)
        {
            // Always replaces buffData.condition. When the text yields no function name, the
            // condition stays NONE and is treated as satisfied.
            FactorApplyCondition factorCondition = new FactorApplyCondition();
            List<string> condtionFuncs = Util.GetFuncAndParamFromString(dataValue);

            if (condtionFuncs.Count > 0)
            {
                //first elem is ondition func name
                factorCondition.type = (FactorApplyCondition.Func)Enum.Parse(typeof(FactorApplyCondition.Func), condtionFuncs[0]);

                // The second element is the parameter; without one, value stays -1 and intValues
                // stays empty.
                if (condtionFuncs.Count > 1)
                {
                    switch (factorCondition.type)
                    {
                        case FactorApplyCondition.Func.WhenUseSkill:
			          				// Skill IDs are separated by '_'; a non-numeric ID makes
			          				// Convert.ToInt32 throw.
			          				string[] skillIDsString = condtionFuncs[1].Split('_');
												for(int i=0; i<skillIDsString.Length; i++)
												{
          	  							int skillID = Convert.ToInt32(skillIDsString[i]);
													factorCondition.intValues.Add(skillID);
												}

                        break;
                        default:
                            // Every other function stores a single int obtained from ParamToInt.
                            factorCondition.value = FactorApplyCondition.ParamToInt(condtionFuncs[1]);
                        break;
                    }
                }
            }

            buffData.condition = factorCondition;
        }

        /**
         * @brief 버프 발생 수치 파싱.
         * buffInfo/STATUS 보고 파싱
         */
        public static void ParseFactorValue(BuffData buffData, string dataValue)
        {
            // FV entries are separated by '&', and each one splits on ':' into a Factor.Type name
            // and a number.
            Dictionary<string, string> factorValue 
                        = Util.MakeParamAsKeyAndValueForm(dataValue, '&', ':');

            foreach (KeyValuePair<string, string> func in factorValue)
            {
                Factor factor = new Factor();

                // CCT entries are skipped and produce no factor.
                if (func.Key == "CCT")
                {
                    continue;
                }

                factor.type = (Factor.Type)Enum.Parse(typeof(Factor.Type), func.Key);

                // An entry with no value gives a factor value of 0.
                if(func.Value != null)
                {
                    factor.value = Convert.ToSingle(func.Value);
                }
                else
                {
                    factor.value = 0;
                }

                // Factors are appended, so parsing several FV strings into the same BuffData adds
                // to the existing entries.
                buffData.factors.Add(factor);
            }
        }


        /**
         * @brief 버프 지속 조건 파싱.
         * buffInfo/STATUS 보고 파싱
         */
        public static void ParseLastingCondition(BuffData buffData, string dataValue)
        {
            // Expects TYPE:value, for example TURN:3 gives type TURN and value 3; a string with no
            // ':' makes the lookup at index 1 throw.
            string[] condtionFuncs = dataValue.Split(':');

            LastingCondition lastingCondition = new LastingCondition();
            lastingCondition.type = (LastingCondition.Type)Enum.Parse(typeof(LastingCondition.Type), condtionFuncs[0]);
            lastingCondition.value = (float)Convert.ToDouble(condtionFuncs[1]);

            buffData.lastingCondition = lastingCondition;
        }


        /**
         *  @brief Data에 해당 type Buff 요소가 있는지 체크합니다.
         */
        public bool HasBuff(Factor.Type type)
        {
            // Linear scan that returns true at the first factor of the given type.
            foreach (Factor factor in factors)
            {
                if (factor.type == type)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// A buff with no parsed condition always applies, and one with a condition but no event
        /// info never does. NONE, WhenCasterRowIs and WhenTargetRowIs have no case and fall through
        /// to true.
        /// </summary>
        public bool IsConditionSatisfied(DGWEtcInfo etcInfo)
        {
            if (condition == null)
            {
                return true;
            }

            if (etcInfo == null)
            {
                return false;
            }

            // condition.value is read per function as a class, element, attack type, region,
            // weather effect or Factor.Type, matching the enum used in ParamToInt.
            switch (condition.type)
            {
                case FactorApplyCondition.Func.WhenCasterClassIs:
                    return WhenCasterClassIs(etcInfo.Shooter, etcInfo.Victim);
                case FactorApplyCondition.Func.WhenTargetClassIs:
                    return WhenTargetClassIs(etcInfo.Shooter, etcInfo.Victim);

                case FactorApplyCondition.Func.WhenCasterElementTypeIs:
                    return WhenCasterElementTypeIs(etcInfo.Shooter, etcInfo.Victim);
                case FactorApplyCondition.Func.WhenTargetElementTypeIs:
                    return WhenTargetElementTypeIs(etcInfo.Shooter, etcInfo.Victim);

                case FactorApplyCondition.Func.WhenCasterFightsFrom:
                    return WhenCasterFightsFrom(etcInfo.Shooter, etcInfo.Victim);
                case FactorApplyCondition.Func.WhenTargetFightsFrom:
                    return WhenTargetFightsFrom(etcInfo.Shooter, etcInfo.Victim);

                case FactorApplyCondition.Func.WhenCasterIsFrom:
                    return WhenCasterIsFrom(etcInfo.Shooter, etcInfo.Victim);
                case FactorApplyCondition.Func.WhenTargetIsFrom:
                    return WhenTargetIsFrom(etcInfo.Shooter, etcInfo.Victim);

                case FactorApplyCondition.Func.WhenCurrentWeatherIs:
                    return WhenCurrentWeatherIs(etcInfo.Shooter, etcInfo.Victim);
                case FactorApplyCondition.Func.WhenVictimHasBuff:
                    return WhenVictimHasBuff(etcInfo.Shooter, etcInfo.Victim);

                case FactorApplyCondition.Func.WhenUseSkill:
                    return WhenUseSkill(etcInfo.Shooter, etcInfo.Victim, etcInfo);

                case FactorApplyCondition.Func.WhenAttackIsCritical:
                    return WhenAttackIsCritical(etcInfo.Victim, etcInfo.Victim, etcInfo);
            }

            return true;
        }

        /// <summary>
        /// Each caster or target check returns false when the character it inspects is null.
        /// Otherwise it compares that character's base-data field, cast to int, with
        /// condition.value.
        /// </summary>
        public bool WhenCasterClassIs(DGWCharacter caster, DGWCharacter victim)
        {
            if (caster == null)
            {
                return false;
            }
            if ((int)caster.BaseDataCharacter.Class == condition.value)
            {
                return true;
            }
            return false;
        }

        public bool WhenTargetClassIs(DGWCharacter caster, DGWCharacter victim)
        {
            if (victim == null)
            {
                return false;
            }
            if ((int)victim.BaseDataCharacter.Class == condition.value)
            {
                return true;
            }
            return false;
        }

        //========================================
        public bool WhenCasterElementTypeIs(DGWCharacter caster, DGWCharacter victim)
        {
            if (caster == null)	{ return false; }
            if ((int)caster.BaseDataCharacter.Element == condition.value) { return true; }
            return false;
        }

        public bool WhenTargetElementTypeIs(DGWCharacter caster, DGWCharacter victim)
        {
            if (victim == null) { return false; }
            if ((int)victim.BaseDataCharacter.Element == condition.value) { return true; }
            return false;
        }

        //========================================
        public bool WhenCasterFightsFrom(DGWCharacter caster, DGWCharacter victim)
        {
            if (caster == null)
            {
                return false;
            }
            if ((int)caster.BaseDataCharacter.AttackType2 == condition.value)
            {
                return true;
            }
            return false;
        }
        public bool WhenTargetFightsFrom(DGWCharacter caster, DGWCharacter victim)
        {
            if (victim == null) { return false; }
            if ((int)victim.BaseDataCharacter.AttackType2 == condition.value) { return true; }
            return false;
        }

        //========================================
        public bool WhenCasterIsFrom(DGWCharacter caster, DGWCharacter victim)
        {
            if (caster == null) { return false; }
            if ((int)caster.BaseDataCharacter.Region == condition.value) { return true; }
            return false;
        }
        public bool WhenTargetIsFrom(DGWCharacter caster, DGWCharacter victim)
        {
            if (victim == null) { return false; }
            if ((int)victim.BaseDataCharacter.Region == condition.value) { return true; }
            return false;
        }
        //========================================

        public bool WhenCurrentWeatherIs(DGWCharacter caster, DGWCharacter victim)
        { 
					// Ignores both characters and asks the zone condition manager whether zone
					// data named after the weather exists; for example, a value equal to
					// (int)EBATTLE_EFFECT.Rain checks for "Rain".
					return DGWGameRule.Instance._zConditionManager.HasZoneData(FactorApplyCondition.WeatherIntToString(condition.value));
        }

        public bool WhenVictimHasBuff(DGWCharacter caster, DGWCharacter victim)
        {
            if (victim == null) { return false; }
            // condition.value holds the Factor.Type produced by the fallback in ParamToInt; the
            // second argument is passed as null.
            if (victim.HasFactor((Factor.Type)condition.value, null)) { return true; }
            return false;
        }

        public bool WhenUseSkill(DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo)
        {
            if (etcInfo == null) { return false; }
            // Matches only skill-use events, and only when the event's skill ID is in intValues.
            if(etcInfo.type != DGWEtcInfo.Type.UsingSkill) { return false; }
            if (condition.intValues.Contains(etcInfo.SkillID))
            {
                return true;
            }
            return false;
        }

        public bool WhenAttackIsCritical(DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo)
        {
            if (etcInfo == null) { return false; }
            // Only normal attacks can satisfy this; any other event type returns false, whatever
            // its critical flag.
            if (etcInfo.type != DGWEtcInfo.Type.NormalAttack) { return false; }
            return etcInfo.Critical;
        }
    }
}
