/*
 * Enumerates the visual effects a buff can show, as consecutive integers from Default at 0 upward.
 * Invalid at -1 sits outside that range as a sentinel, and Max implicitly gets 57, one past the
 * last real entry, so it equals the count of real values.
 */
using UnityEngine;

namespace MELNERIO
{
    public enum BuffVisual
    {
        /// <summary>
        /// Being negative, it can never collide with an index in 0 to Max-1.
        /// </summary>
        Invalid = -1 ,

        Default = 0 ,

        Invisible = 1,

        StoneCurse = 2,

        Confusion = 3,

        Frozen = 4,

        Poison = 5,

        BloodSucking = 6 ,

        Silence = 7 ,
        /// <summary>
        /// These suffixed names are separate values with their own numbers, not aliases of Silence.
        /// </summary>
        Silence_2040_2150 = 8 ,
        Silence_2140 = 9 ,

        Targetted = 10 ,

        Burning = 11 ,

        TurnIntoChicken = 12 ,

        FalseInfo = 13 ,

        IncreaseAttack = 14,

        IncreaseDefence = 15 ,

        BlockFarRangeAttack_3060 = 16 ,

        ShieldIncrease_3070_3080 = 17 ,

        ReflectAttack_3090 = 18,

        Duck_4020 = 19 ,

        Invincible_4080 = 20 ,

        IgnoreBadEffect_4120 = 21 ,

        DefenceUp_4160 = 22 ,

        IgnoreMezer_4170 = 23 ,

        ReflectSpell_4100 = 24 ,

        TurnIntoMonster = 25,

        Critical_Up_1100_3020 = 26 ,

        Attack_Up_2100 = 27 ,

        Concentration_Up = 28 ,

        Cure_Up = 29 ,

        Evade_Up = 30 ,

        Speed_Up = 31,

        Stun_1090 = 32 ,

        SandwormMid_Tanker_Skill_0 = 33,
        SandwormMid_Tanker_Skill_1 = 34 ,

        SandwormMid_Skill_0_Loop = 35,

        SandwormLoop90007 = 36 ,
        SandwormLoop90008 = 37 ,
        SandwormLoop90009 = 38 ,

        SpiderWeb_4300 = 39,

        DeathSign = 40,
        Skill_1350 = 41,
        Skill_2014 = 42,
        Skill_1520 = 43,
        Skill_1510 = 44,
        Pumpkin = 45,

        E96012_Loop = 46,
        E3040_Loop = 47,
        E3090_Loop = 48,
        E1080_Loop = 49,
        E2060_loop = 50,
        E1090_Loop = 51,
        E1050_Loop = 52,
        E4080_Loop = 53,
        E4100_Loop = 54,
        E1930_Loop = 55,
        E1081_Loop = 56,

        /// <summary>
        /// New entries must go above Max, or Max stops equalling the number of real values.
        /// </summary>
        Max
    }
}
