/*
 * Builds skill objects for a character from the skill table. CreateSkill picks an active-skill
 * subclass from a row's action type, CreatePassiveSkill picks a passive subclass from its function
 * type, and CreateNormalSkill builds the basic attack with no table row. Each creator sets
 * TypeValue (the normal attack leaves it to its subclass) and then calls Initialize with the row,
 * owner, slot index and ID, so the returned object is ready for CanUseSkill and
 * StartSkillSequence. Unknown types and missing rows return null, and callers must handle that.
 * IsActiveSkill reads the same table to tell passive rows from all others.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWNewSkillFactory
    {
        //Normal skills
        public static DGWNewSkill CreateNormalSkill(DGWNewSkill.ActionType type, DGWCharacter owner)
        {
            DGWNewSkill newSkill = null;

            switch (type)
            {
                case DGWNewSkill.ActionType.NormalAttack:
                    newSkill = new DGWNewSkill_NormalAttack();
                    newSkill.Initialize(null,owner,0,0);
                    break;
            }
            return newSkill;
        }

        public static bool IsActiveSkill(int skillID)
        {
            BaseData.skill_table skillData = Singleton<BaseData>.Instance.GetSkill_table(skillID);
            // A missing row or ActionType counts as active. Only the exact string "Passive" makes a
            // skill passive.
            if(skillData != null && !string.IsNullOrEmpty(skillData.ActionType) && skillData.ActionType == "Passive")
            {
                return false;
            }
            return true;
        }

        public static DGWNewSkill CreatePassiveSkill(int skillID, DGWCharacter owner, int idx)
        {
            BaseData.skill_table skillData = Singleton<BaseData>.Instance.GetSkill_table(skillID);
            // A missing row logs an error and returns null. The message reads
            // owner.BaseDataCharacter, so owner must not be null on this path.
            if (skillData == null)
            {
				Debug.LogError("cannot find skill id=" + skillID + " Owner=" + owner.BaseDataCharacter.Name);
                return null;
            }

            DGWNewSkill newSkill =null;
            
            // Passive skills are chosen by the row's function type from GetFuncType, whereas
            // CreateSkill switches on GetActionType.
            DGWNewSkill.ActionType funcType = skillData.GetFuncType();
            switch (funcType)
            {
                case DGWNewSkill.ActionType.NormalBuff:
                    newSkill = new DGWNewSkill_NormalBuff();
                    break;
                case DGWNewSkill.ActionType.PoisonSkin:
                    newSkill = new DGWNewSkill_PoisonSkin();
                    break;
                case DGWNewSkill.ActionType.ReadySkill:
                    newSkill = new DGWNewSkill_ReadySkill();
                    break;
				case DGWNewSkill.ActionType.NormalAttackDebuff:
					newSkill = new DGWNewSkill_NormalAttackDebuff();
				    break;
            }
            // A function type with no case above falls through to here and returns null without
            // any log entry.
            if (newSkill == null)
                return null;
            // TypeValue is set before Initialize runs, so it is already in place while the skill
            // initializes.
            newSkill.TypeValue = funcType;
            newSkill.Initialize(skillData, owner, idx, skillID);
            return newSkill;
        }

        public static DGWNewSkill CreateSkill(int skillID, DGWCharacter owner, int idx)
        {
            BaseData.skill_table skillData = Singleton<BaseData>.Instance.GetSkill_table(skillID);
            if (skillData == null)
            {
                // Unlike CreatePassiveSkill, a missing row here is logged at normal level rather
                // than as an error. Owner must still be non-null for the message.
                Debug.Log("cannot find skill id = " + skillID + " Owner = " + owner.BaseDataCharacter.Name);
                return null;
            }
            
            DGWNewSkill newSkill = null;

            // Each case pairs one subclass with its matching TypeValue. A new active skill type
            // needs its own case here, or the default returns null before Initialize is reached.
            switch (skillData.GetActionType())
            {
                case DGWNewSkill.ActionType.Active:
                    newSkill = new DGWNewSkill_ActiveSkill();
                    newSkill.TypeValue = DGWNewSkill.ActionType.Active;
                    break;
                case DGWNewSkill.ActionType.SummonScarecrow:
                    newSkill = new DGWNewSkill_SummonScarecrow();
                    newSkill.TypeValue = DGWNewSkill.ActionType.SummonScarecrow;
                    break;
                case DGWNewSkill.ActionType.SwitchPosition:
                    newSkill = new DGWNewSkill_SwitchPosition();
                    newSkill.TypeValue = DGWNewSkill.ActionType.SwitchPosition;
                    break;
                case DGWNewSkill.ActionType.Resurrection:
                    newSkill = new DGWNewSkill_Resurrection();
                    newSkill.TypeValue = DGWNewSkill.ActionType.Resurrection;
                    break;
                case DGWNewSkill.ActionType.RemoveBadEffect:
                    newSkill = new DGWNewSkill_RemoveBadEffect();
                    newSkill.TypeValue = DGWNewSkill.ActionType.RemoveBadEffect;
                    break;
                case DGWNewSkill.ActionType.FireAttack:
                    newSkill = new DGWNewSkill_FireAttack();
                    newSkill.TypeValue = DGWNewSkill.ActionType.FireAttack;
                    break;
                case DGWNewSkill.ActionType.RemoveGoodEffect:
                    newSkill = new DGWNewSkill_RemoveGoodEffect();
                    newSkill.TypeValue = DGWNewSkill.ActionType.RemoveGoodEffect;
                    break;
                case DGWNewSkill.ActionType.DeathMark:
                    newSkill = new DGWNewSkill_DeathMark();
                    newSkill.TypeValue = DGWNewSkill.ActionType.DeathMark;
                    break;
                case DGWNewSkill.ActionType.NewActive:
                    newSkill = new DGWNewSkill_NewActive();
                    newSkill.TypeValue = DGWNewSkill.ActionType.NewActive;
                    break;
                default:
                    return null;
            }
            newSkill.Initialize(skillData, owner, idx, skillID);
            return newSkill;
        }
    }
}
