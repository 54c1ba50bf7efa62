/*
 * Revives fallen allies. CanUseSkill scans the owner's deck for dead characters and, depending on
 * the skill's target type, stores one random corpse or all of them in preCollectedTargets.
 * StartSkillSequence revives each of them with a level-scaled HP share and publishes one
 * Invalid-type affect per revived ally.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWNewSkill_Resurrection : DGWNewSkill
    {
        public DGWNewSkill_Resurrection()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData,DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override bool CanUseSkill()
        {
            if (!CanUseSkillBaseCheck())
            {
                return false;
            }

            // This list holds deck slot indices, not characters, so targets are looked up again
            // from the deck below. Empty slots are skipped.
            List<int> deadList = new List<int>();

            // 죽은애들 뽑기.....................
            for (int i = 0; i < Owner.CurrentTeam.Deck.Length; i ++ )
            {
                if (Owner.CurrentTeam.Deck[i] == null)
                    continue;
                if (!Owner.CurrentTeam.Deck[i].IsDead)
                    continue;
                deadList.Add(i);
            }

            // 대상 뽑기 .....................
            List<DGWCharacter> targetList = new List<DGWCharacter>();
            if (deadList.Count > 0)
            {
                switch (this.BaseSkill.TargetInfoType)
                {
                    case DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ALLIES_1:
                        // Unity's integer Random.Range excludes the upper bound, so the pick falls
                        // in 0 to Count-1.
                        int index = Random.Range(0, deadList.Count);
                        DGWCharacter target = Owner.CurrentTeam.Deck[deadList[index]];
                        targetList.Add(target);
                        break;
                    case DGWNewSkillTargetSelector.TARGET_TYPE.ALLIES_ALL:
                        for (int i = 0; i < deadList.Count; i++)
                        {
                            DGWCharacter target2 = Owner.CurrentTeam.Deck[deadList[i]];
                            targetList.Add(target2);
                        }
                        break;
                }
            }

            // Target types other than RANDOM_ALLIES_1 and ALLIES_ALL leave the list empty, as does
            // a team with no dead members. In both cases the skill reports itself unusable.
            if (targetList.Count <= 0)
            {
                return false;
            }
            // Only the target list is stored; no resistance roll is made for revives.
            this.preCollectedTargets = targetList;
            return true;
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;
            Debug.Log("SkillSequence=" + this.BaseSkill.GetSkillName + " Precollect=" + this.preCollectedTargets.Count);
            List<BaseData.skill_effect_table> skillStatusInfo = new List<BaseData.skill_effect_table>();
            skillStatusInfo = GetSkillStatusInfo(this.BaseSkill);
            // Only the first effect row is used: a base of 0.3 plus 0.1 per level at level 2 gives
            // 0.5, which is passed to Ressurection.
            float hp_Percentage = (float)System.Convert.ToDouble(skillStatusInfo[0].BasicRateValue + (skillStatusInfo[0].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            
            for (int i = 0; i < this.preCollectedTargets.Count;i++ )
            {
                DGWCharacter target = this.preCollectedTargets[i];
                target.Ressurection(hp_Percentage);
                DGWAffectData buffAffect = new DGWAffectData(Owner, this.preCollectedTargets[i], DGWAffectData.Type.Invalid);
                skillAffectData.AddAffect(buffAffect);
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }
    }
}
