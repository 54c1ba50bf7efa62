/*
 * Fills empty or dead deck slots on the owner's team with scarecrow characters that carry
 * CantSkill and CantNormalAtk factors. CanUseSkill only checks that at least one such slot exists.
 * StartSkillSequence collects every such slot, then places a scarecrow either in each of them
 * (ALLIES_ALL) or in one random slot (RANDOM_ALLIES_1), depending on the skill's target type. It
 * records a PositionScarecrow affect for each placement and publishes the record.
 * SummonScarecrowForDeck repeats the same placement but returns the affects instead of publishing
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWNewSkill_SummonScarecrow : DGWNewSkill
    {
        private DGWCharacter beforeChar;

        public DGWNewSkill_SummonScarecrow() : base()
        {
            
        }
        public override void Initialize(BaseData.skill_table skillData ,DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        /// <summary>
        /// This check does not set preCollectedTargets; the slots are scanned again when the skill
        /// starts.
        /// </summary>
        public override bool CanUseSkill()
        {
            if (!CanUseSkillBaseCheck())
            {
                return false;
            }

            // deckNum stays -1 unless a null or dead slot is found. The loop stops at the first
            // such slot because only its existence matters here.
            int deckNum = -1;
            for (int i = 0; i < Owner.CurrentTeam.Deck.Length; i++)
            {
                if (Owner.CurrentTeam.Deck[i] == null)
                {
                    deckNum = i;
                    break;
                }
                else if (Owner.CurrentTeam.Deck[i].IsDead)
                {
                    deckNum = i;
                    break;
                }
            }

            // When this check passes and the deck is unchanged in between, the same scan in
            // StartSkillSequence finds at least one slot, which keeps the random pick in range.
            if (deckNum == -1)
            {
                return false;
            }
            return true;
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;
            // Null slots and slots whose occupant is dead both count as candidates for placement.
            List<int> indexList = new List<int>();
            // 종합 index 뽑는다
            for (int i = 0; i < Owner.CurrentTeam.Deck.Length; i++)
            {
                if (Owner.CurrentTeam.Deck[i] == null)
                {
                    indexList.Add(i);
                }
                else if (Owner.CurrentTeam.Deck[i].IsDead)
                {
                    indexList.Add(i);
                }
            }
            
            // Any other target type places nothing, but the empty record is still published and
            // the buffs still tick.
            switch (this.BaseSkill.TargetInfoType)
            {
                case DGWNewSkillTargetSelector.TARGET_TYPE.ALLIES_ALL:
                    for (int i = 0; i < indexList.Count; i ++ )
                    {
                        DGWCharacter character = null;

                        // Adding i to the first argument gives each scarecrow in one cast a
                        // different value. The other arguments are the same for every scarecrow.
                        SelfInfo.Character charData = new SelfInfo.Character(666666 + i, 1, 0, 100, 0, 0, -1, null);
                        character = new DGWCharacter();
                        character.Initialize(charData, false, 0);

                        // A single buff carries both the CantSkill and CantNormalAtk factors. No
                        // lasting condition or value is set on it here.
                        BuffData buffFactor = new BuffData();

                        BuffData.Factor skillResistant = new BuffData.Factor();
                        BuffData.Factor normalResistant = new BuffData.Factor();

                        skillResistant.type = BuffData.Factor.Type.CantSkill;
                        buffFactor.factors.Add(skillResistant);

                        normalResistant.type = BuffData.Factor.Type.CantNormalAtk;
                        buffFactor.factors.Add(normalResistant);
                        character.BuffSystem.Add(buffFactor);

                        Owner.CurrentTeam.AddCharacterToTeam(character, indexList[i]); // 덱같은경우에는 여기서 직접 넣어줌!
                        // Placement happens before the affect is recorded, and goingPosition
                        // repeats the same slot index for listeners.
                        DGWAffectData affectData = new DGWAffectData();
                        affectData.Shooter = Owner;
                        affectData.Victim = character;
                        affectData.Action = DGWAffectData.Type.PositionScarecrow;
                        affectData.goingPosition = indexList[i];
                        skillAffectData.AddAffect(affectData);
                    }
                    break;
                case DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ALLIES_1:
                    // The integer Random.Range returns 0 to Count-1. An empty indexList would make
                    // indexList[indexChoice] throw, so this branch needs at least one free slot.
                    int indexChoice = Random.Range(0, indexList.Count);
                    DGWCharacter targetChar = null;

                    // Unlike the ALLIES_ALL branch, the first argument gets no offset, because
                    // only one scarecrow is made.
                    SelfInfo.Character charData1 = new SelfInfo.Character(666666, 1, 0, 100, 0, 0, -1, null);
                    targetChar = new DGWCharacter();
                    targetChar.Initialize(charData1, false, 0);

                    BuffData buffFactor1 = new BuffData();

                    BuffData.Factor skillResistant1 = new BuffData.Factor();
                    BuffData.Factor normalResistant1 = new BuffData.Factor();

                    skillResistant1.type = BuffData.Factor.Type.CantSkill;
                    buffFactor1.factors.Add(skillResistant1);

                    normalResistant1.type = BuffData.Factor.Type.CantNormalAtk;
                    buffFactor1.factors.Add(normalResistant1);
                    targetChar.BuffSystem.Add(buffFactor1);

                    Owner.CurrentTeam.AddCharacterToTeam(targetChar, indexList[indexChoice]); // 덱같은경우에는 여기서 직접 넣어줌!
                    DGWAffectData affectData1 = new DGWAffectData();
                    affectData1.Shooter = Owner;
                    affectData1.Victim = targetChar;
                    affectData1.Action = DGWAffectData.Type.PositionScarecrow;
                    affectData1.goingPosition = indexList[indexChoice];
                    skillAffectData.AddAffect(affectData1);
                    break;
            }
            // The record is published only after every placement, so listeners receive it after
            // the deck has been changed.
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }

        /// <summary>
        /// Uses the same slot scan and placement as StartSkillSequence, but the affects go into a
        /// returned list. Nothing is published, no Skill-type record is built and the owner's buff
        /// durations are not ticked. The deck is still modified through AddCharacterToTeam.
        /// </summary>
        private List<DGWAffectData> SummonScarecrowForDeck()
        {
            List<DGWAffectData> affectDatas = new List<DGWAffectData>();

            List<int> indexList = new List<int>();
            // 종합 index 뽑는다
            for (int i = 0; i < Owner.CurrentTeam.Deck.Length; i++)
            {
                if (Owner.CurrentTeam.Deck[i] == null)
                {
                    indexList.Add(i);
                }
                else if (Owner.CurrentTeam.Deck[i].IsDead)
                {
                    indexList.Add(i);
                }
            }

            // Other target types return an empty list.
            switch (this.BaseSkill.TargetInfoType)
            {
                case DGWNewSkillTargetSelector.TARGET_TYPE.ALLIES_ALL:
                    for (int i = 0; i < indexList.Count; i ++ )
                    {
                        DGWCharacter character = null;

                        SelfInfo.Character charData = new SelfInfo.Character(666666 + i, 1, 0, 100, 0, 0, -1, null);
                        character = new DGWCharacter();
                        character.Initialize(charData, false, 0);

                        BuffData buffFactor = new BuffData();

                        BuffData.Factor skillResistant = new BuffData.Factor();
                        BuffData.Factor normalResistant = new BuffData.Factor();

                        skillResistant.type = BuffData.Factor.Type.CantSkill;
                        buffFactor.factors.Add(skillResistant);

                        normalResistant.type = BuffData.Factor.Type.CantNormalAtk;
                        buffFactor.factors.Add(normalResistant);
                        character.BuffSystem.Add(buffFactor);

                        Owner.CurrentTeam.AddCharacterToTeam(character, indexList[i]); // 덱같은경우에는 여기서 직접 넣어줌!
                        DGWAffectData affectData = new DGWAffectData();
                        affectData.Shooter = Owner;
                        affectData.Victim = character;
                        affectData.Action = DGWAffectData.Type.PositionScarecrow;
                        affectData.goingPosition = indexList[i];
                        affectDatas.Add(affectData);
                    }
                    break;
                case DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ALLIES_1:
                    // As in StartSkillSequence, an empty slot list makes this index out of range,
                    // so at least one null or dead slot is required.
                    int indexChoice = Random.Range(0, indexList.Count);
                    DGWCharacter targetChar = null;

                    SelfInfo.Character charData1 = new SelfInfo.Character(666666, 1, 0, 100, 0, 0, -1, null);
                    targetChar = new DGWCharacter();
                    targetChar.Initialize(charData1, false, 0);

                    BuffData buffFactor1 = new BuffData();

                    BuffData.Factor skillResistant1 = new BuffData.Factor();
                    BuffData.Factor normalResistant1 = new BuffData.Factor();

                    skillResistant1.type = BuffData.Factor.Type.CantSkill;
                    buffFactor1.factors.Add(skillResistant1);

                    normalResistant1.type = BuffData.Factor.Type.CantNormalAtk;
                    buffFactor1.factors.Add(normalResistant1);
                    targetChar.BuffSystem.Add(buffFactor1);

                    Owner.CurrentTeam.AddCharacterToTeam(targetChar, indexList[indexChoice]); // 덱같은경우에는 여기서 직접 넣어줌!
                    DGWAffectData affectData1 = new DGWAffectData();
                    affectData1.Shooter = Owner;
                    affectData1.Victim = targetChar;
                    affectData1.Action = DGWAffectData.Type.PositionScarecrow;
                    affectData1.goingPosition = indexList[indexChoice];
                    affectDatas.Add(affectData1);
                    break;
            }
            
            return affectDatas;
        }
    }
}
