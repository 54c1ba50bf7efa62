/*
 * Runs a two-team turn-based battle. PreSimulate decides what the next turn is, and
 * SimulateTurnBaseOnPreCalculus carries it out, either as a normal attack by a chosen caster or as
 * an active skill picked automatically from one team. InitializeSimulator must run first, because
 * it seeds the shared random generator and publishes this instance through the static singleton
 * that Range and the target selectors read. The class also gives the survival bit code,
 * passive-factor totals over all living characters, and delegates that forward skill and effect
 * results to listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
    public class DGWGameSimulation
    {
        /// <summary>
        /// Set by InitializeSimulator and cleared by OnDestroy. The static Range helpers
        /// dereference it, so calling them outside that window throws a NullReferenceException.
        /// </summary>
        public static DGWGameSimulation singleton;
        /// <summary>
        /// The single random source for the battle. Every roll in this code goes through Range and
        /// so draws from it, including target picks in DGWSkillTargetSelector.
        /// </summary>
        System.Random randomMachine;

        /// <summary>
        /// Index 1 is exposed as LeftTeam and index 0 as RightTeam. Most loops here assume both
        /// entries are non-null.
        /// </summary>
        public MELNERIOTeam[] ActiveTeam = new MELNERIOTeam[2];

        DGWSkillTargetSelector SkillTargetSelector;
        DGWNewSkillTargetSelector SkillTargetSelector_New;

        public OnEvent EventReceiver;
        protected BooleanDelegate EndingCondition;

        #region OUR DELEGATE
        public SkillAffectDataReceived AffectDataDelegate;
        public AffectDataReceived SingleAffectDataDelegate;
        #endregion

        #region SIMULATION INSTANCE
        public static DGWGameSimulation Instance
        {
            get
            {
                return singleton;
            }
        }

        /// <summary>
        /// Bit flags combined in SimulRes. A team's flag stays set while at least one of its
        /// characters is alive.
        /// </summary>
        public static uint LEFT_ALIVE = 0x01;
        public static uint RIGHT_ALIVE = 0x02;
        public static uint ERROR = 0x04;

        /// <summary>
        /// Starts from both bits (3) and removes one per wiped-out team. If only ActiveTeam[1] is
        /// all dead the result is 2, if only ActiveTeam[0] it is 1, and if both are it is 0.
        /// Subtraction works here because each bit is removed at most once.
        /// </summary>
        public uint SimulRes
        {
            get
            {
                uint ResultCode = LEFT_ALIVE | RIGHT_ALIVE;

                if (IsTeamAllDead(ActiveTeam[1]))
                    ResultCode -= (LEFT_ALIVE);
                if (IsTeamAllDead(ActiveTeam[0]))
                    ResultCode -= (RIGHT_ALIVE);

                return ResultCode;
            }
        }

        /// <summary>
        /// The upper bound is exclusive, as with System.Random.Next, so Range(0, 2) yields 0 or 1.
        /// It throws if max is below min.
        /// </summary>
        public static int Range(int min, int max)
        {
            int res = singleton.randomMachine.Next(min, max);
            return res;
        }

        /// <summary>
        /// Scales both bounds by 10000 and truncates them to int, so results have four decimal
        /// places and never reach max. For example, Range(0.5f, 1.5f) draws an int in [5000, 15000)
        /// and returns a value from 0.5 up to 1.4999. Bounds must stay within about ±214748 for the
        /// scaled values to fit in an int.
        /// </summary>
        public static float Range(float min, float max)
        {
            min *= 10000f;
            max *= 10000f;
            int realVal = singleton.randomMachine.Next((int)min, (int)max);
            return (realVal) / 10000f;
        }

        #endregion

        /// <summary>
        /// Resets the character unique-ID counter and seeds the generator from the server clock's
        /// ticks truncated to int. It then publishes this instance and builds the two selectors,
        /// each of which registers its own static instance.
        /// </summary>
        public virtual void InitializeSimulator()
        {
            DGWCharacter.uniqueIDCounter = 0;
            randomMachine = new System.Random((int)ServerTime.Now.Ticks);
            singleton = this;

            SkillTargetSelector = new DGWSkillTargetSelector(this);
            SkillTargetSelector_New = new DGWNewSkillTargetSelector(this);
        }

        /// <summary>
        /// Clears this static handle and both selectors' static handles. InitializeSimulator must
        /// run again before Range or the selectors are used.
        /// </summary>
        public void OnDestroy()
        {
            singleton = null;
            SkillTargetSelector.Destroy();
            SkillTargetSelector_New.Destroy();
        }

        #region PRE SIMULATE DATA
        /// <summary>
        /// Result of PreSimulate, consumed by SimulateTurnBaseOnPreCalculus. A Skill turn carries
        /// only SelectedSkill_New. A Normal turn carries Caster and the candidate VictimList, and
        /// when IsManual is set, the SelectedVictim already stored is used as is.
        /// </summary>
        public class PreSimulateData
        {
            public enum TurnType
            {
                Invaild     = 0,
                Normal      = 1,
                Skill       = 2,
            }

            public TurnType Type;

            public DGWCharacter Caster;
            public bool IsConfusion;
            public bool IsUnableToMove;

            public bool IsManual;
            public DGWCharacter SelectedVictim;

            public bool IsPositionChange;
            public int ChangedPositionIdx = -1;

            public DGWNewSkill SelectedSkill_New;

            public List<DGWCharacter> VictimList = new List<DGWCharacter>();            
        }
        #endregion

        #region BATTLE INFORMATION  
        public void PublishEvent(string eventValue)
        {
            if (EventReceiver != null)
                this.EventReceiver(eventValue);
        }

        /// <summary>
        /// True as soon as either team has no living character.
        /// </summary>
        bool ShouldGameEnd()
        {
            if (IsTeamAllDead(ActiveTeam[1]))
                return true;
            if (IsTeamAllDead(ActiveTeam[0]))
                return true;

            return false;
        }

        public MELNERIOTeam LeftTeam
        {
            get
            {
                return ActiveTeam[1];
            }
        }

        public MELNERIOTeam RightTeam
        {
            get
            {
                return ActiveTeam[0];
            }
        }
        #endregion

        #region OUR DELEGATE_CALLBACK
        public void PublishSkillAffectDataToDelegate(DGWSkillAffectData affectData)
        {
            if (AffectDataDelegate != null)
                AffectDataDelegate(affectData);
        }

        public void PublishSingleAffectDataToDelegate(DGWAffectData affectData)
        {
            if (SingleAffectDataDelegate != null)
                SingleAffectDataDelegate(affectData);
        }

        #endregion
        
        /// <summary>
        /// First resets the passive state of every passive skill on both decks, then decides the
        /// turn. An automatically chosen active skill takes precedence; otherwise a normal turn is
        /// built from the caster returned by DGWTargetSelector.GetCaster and the victims it allows.
        /// Requires both ActiveTeam entries to be set.
        /// </summary>
        public PreSimulateData PreSimulate()
        {
            for (int i = 0; i < 2; ++i)
            {
                MELNERIOTeam team = ActiveTeam[i];
                for (int j = 0; j < team.Deck.Length; j++)
                {
                    if (team.Deck[j] == null)
                        continue;

                    for (int k = 0; k < team.Deck[j].PassiveSkill.Length; k++)
                    {
                        DGWNewSkill skill = team.Deck[j].PassiveSkill[k];
                        skill.ResetPassiveActive();
                    }
                }
            }

            PreSimulateData outputData = new PreSimulateData();

            #region 4 FORCE USING SKILL
            int autoSkillTeam, autoSkillCharIdx, autoSkillSkillIdx;
            GetAutoSelectedSkill(out autoSkillTeam, out autoSkillCharIdx, out autoSkillSkillIdx);

            // A skill turn returns here without choosing a caster or victims.
            if (autoSkillTeam != -1 && autoSkillCharIdx != -1 && autoSkillSkillIdx != -1)
            {
                DGWNewSkill playerSkill = ActiveTeam[autoSkillTeam].Deck[autoSkillCharIdx].ActiveSkill[autoSkillSkillIdx];
                outputData.Type = PreSimulateData.TurnType.Skill;
                outputData.SelectedSkill_New = playerSkill;
                return outputData;
            }
            #endregion

            #region 4 NORMAL TURN
            outputData.Type = PreSimulateData.TurnType.Normal;

            int charTeam, charTeamIdx;
            DGWTargetSelector.GetCaster(this, out charTeam, out charTeamIdx);

            DGWCharacter casterChar = GetCharByIdx(charTeam, charTeamIdx);
            outputData.Caster = casterChar;

            // Receives the output object so it can fill VictimList in place for the chosen caster.
            DGWTargetSelector.GetAvailableVictims(this, casterChar, outputData);

            string victimStr = "C=" + casterChar.BaseDataCharacter.Name + "Idx=" + casterChar.Idx + " TargetAv=";
            for (int i = 0; i < outputData.VictimList.Count; i++)
            {
                victimStr += outputData.VictimList[i].Idx;
                victimStr += " ";
            }
            #endregion

            return outputData;
        }

        /// <summary>
        /// Turn types other than Normal and Skill, including Invaild, do nothing.
        /// </summary>
        public void SimulateTurnBaseOnPreCalculus(PreSimulateData someData)
        {
            PreSimulateData data = someData;
            switch (data.Type)
            {
                case PreSimulateData.TurnType.Normal:
                    {
                        NormalSimulationSequence(data);
                        break;
                    }
                case PreSimulateData.TurnType.Skill:
                    {
                        data.SelectedSkill_New.StartSkillSequence();
                        break;
                    }
            }
        }

        /// <summary>
        /// Order matters here. The AI pick is applied first for non-manual turns, then confusion
        /// overrides any pick with a uniformly random VictimList entry; with three candidates,
        /// Range(0, 3) yields index 0, 1 or 2. Confusion has no effect when VictimList is empty, so
        /// SelectedVictim stays whatever the AI or caller set, possibly null.
        /// </summary>
        void NormalSimulationSequence(PreSimulateData someData)
        {
             //AI Selection
            if (!someData.IsManual)
            {
                DGWCharacter victim = InGameAI.AI_SelectTargetFromListDamager(someData.Caster, someData.VictimList);
                someData.SelectedVictim = victim;
            }

            if (someData.VictimList.Count > 0)
            {
                if (someData.IsConfusion) //confusion
                {
                    int rnd = DGWGameSimulation.Range(0, someData.VictimList.Count);
                    DGWCharacter confVictim = someData.VictimList[rnd];
                    someData.SelectedVictim = (confVictim);
                }
            }

            DGWNewSkill normSkill = someData.Caster.NormalSkill;
            // Cleared so that entries from the skill's previous cast do not remain. The victim is
            // passed under "Enemy" and confusion as the char '1' or '0'.
            normSkill.etcInfo.Clear();
            normSkill.etcInfo.Add("Enemy", someData.SelectedVictim);
            normSkill.etcInfo.Add("Confusion", (someData.IsConfusion ? '1' : '0'));
            normSkill.StartSkillSequence();
        }

        #region FIRST SKILL AUTO SELECT
        /// <summary>
        /// Seeds the alternation flag with a coin flip and returns it. GetAutoSelectedSkill toggles
        /// the flag before reading it. So when this returns true, the first turn on which both
        /// teams want a skill goes to team 1; when it returns false, that turn goes to team 0.
        /// </summary>
        public bool InitializeFirstSkillAutoSelectTurn()
        {
            int rndTurn = DGWGameSimulation.Range(0, 2);
            if (rndTurn == 0)
            {
                isRightTeamTurn = true;
                return true;
            }
            else
            {
                isRightTeamTurn = false;
                return false;
            }
        }

        protected void ToggleAutoSelectSkillSide()
        {
            if (isRightTeamTurn)
                isRightTeamTurn = false;
            else
                isRightTeamTurn = true;
        }

        /// <summary>
        /// Read and flipped only by the auto-skill contest; PreSimulate does not reset it.
        /// </summary>
        protected bool isRightTeamTurn;

        /// <summary>
        /// No bounds or null check is made. The caller must pass team index 0 or 1 and a valid deck
        /// slot.
        /// </summary>
        public DGWCharacter GetCharByIdx(int teamIdx, int charIdx)
        {
            return ActiveTeam[teamIdx].Deck[charIdx];
        }

        /// <summary>
        /// Null slots are ignored, so a deck that is empty or holds only nulls counts as all dead.
        /// </summary>
        public bool IsTeamAllDead(MELNERIOTeam teamValue)
        {
            for (int i = 0; i < teamValue.Deck.Length; i++)
            {
                DGWCharacter crr_Char = teamValue.Deck[i];
                if (crr_Char != null)
                {
                    if (!crr_Char.IsDead)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides which team's auto skill plays this turn. When both teams offer one, the flag is
        /// toggled so they take turns; when only one does, it plays without touching the flag; when
        /// neither does, all outputs are -1, which PreSimulate reads as a normal turn. The
        /// character index is the owner's Idx, which PreSimulate uses as a Deck slot.
        /// </summary>
        protected void GetAutoSelectedSkill(out int teamSide, out int charIndex, out int skillIndex)
        {
            int rightIndex = -1, leftIndex = -1;

            DGWCharacter leftCharWithSui = GetTeamSkill(0, out leftIndex);
            DGWCharacter rightCharWithSui = GetTeamSkill(1, out rightIndex);

            if (rightCharWithSui != null && rightIndex != -1 && leftCharWithSui != null && leftIndex != -1)
            {
                ToggleAutoSelectSkillSide();

                if (isRightTeamTurn)
                {
                    teamSide = 0;
                    charIndex = leftCharWithSui.Idx;
                    skillIndex = leftIndex;
                }
                else
                {
                    teamSide = 1;
                    charIndex = rightCharWithSui.Idx;
                    skillIndex = rightIndex;
                }
                return;
            }

            if (rightCharWithSui != null && rightIndex != -1)
            {
                teamSide = 1;
                charIndex = rightCharWithSui.Idx;
                skillIndex = rightIndex;
                return;
            }

            if (leftCharWithSui != null && leftIndex != -1)
            {
                teamSide = 0;
                charIndex = leftCharWithSui.Idx;
                skillIndex = leftIndex;
                return;
            }
            teamSide = -1;
            charIndex = -1;
            skillIndex = -1;
        }

        /// <summary>
        /// Returns the character and ActiveSkill index of the skill this team should auto-cast, or
        /// null with -1. A usable preselected skill wins outright. Otherwise, one usable active
        /// skill of a living character is drawn with probability proportional to its tactics
        /// weight.
        /// </summary>
        DGWCharacter GetTeamSkill(int side, out int skillIdxOut)
        {
            int totPercUseSkill = 0;

            MELNERIOTeam team = ActiveTeam[side];

            int preselectedIdx;
            DGWCharacter preselectedSkillChar = team.GetPreselectedSkill(out preselectedIdx);
            if (preselectedSkillChar != null && preselectedIdx != -1)
            {
                DGWNewSkill preselectedSkill = preselectedSkillChar.ActiveSkill[preselectedIdx];
                if (preselectedSkill.CanUseSkill())
                {
                    skillIdxOut = preselectedIdx;
                    return preselectedSkillChar;
                }
            }

            // Only team 0 uses the tactics setting from SelfInfo; team 1 always weighs its skills
            // with NORMAL.
            BaseData.SkillTactics.ETYPE SkillTacticalType = (side == 0 ? SelfInfo.Instance.GetSkillTactics() : BaseData.SkillTactics.ETYPE.NORMAL);

            List<int> opSkillIds = new List<int>();
            List<DGWNewSkill> activeSkillArr = new List<DGWNewSkill>();
            for (int i = 0; i < team.Deck.Length; i++)
            {
                DGWCharacter crr_Char = team.Deck[i];
                if (crr_Char == null)
                    continue;

                if (crr_Char.IsDead)
                    continue;

                activeSkillArr.AddRange(crr_Char.ActiveSkill);
            }

            // opSkillIds records the positions of usable skills in activeSkillArr, and
            // totPercUseSkill sums their weights for the draw.
            for (int i = 0; i < activeSkillArr.Count; i++)
            {
                if (activeSkillArr[i] == null)
                    continue;

                if (!activeSkillArr[i].CanUseSkill())
                    continue;

                opSkillIds.Add(i);

                totPercUseSkill += Singleton<BaseData>.Instance.GetSkillTacticsPerc_New(SkillTacticalType, activeSkillArr[i].BaseSkill.TacticsAttr);
            }

            // Cumulative-weight draw. With usable weights 30 and 70, the total is 100 and rndRes
            // falls in [0, 100). A roll of 45 passes over the first skill (45 < 30 is false) and
            // selects the second (45 < 100). If the total is 0, Range returns 0 and no skill can
            // be selected.
            int rndRes = DGWGameSimulation.Range(0, totPercUseSkill);

            int dest = 0;
            for (int i = 0; i < opSkillIds.Count; i++)
            {
                int enemyArrIdx = opSkillIds[i];

                dest += Singleton<BaseData>.Instance.GetSkillTacticsPerc_New(SkillTacticalType, activeSkillArr[enemyArrIdx].BaseSkill.TacticsAttr);

                // For team 0 outside FullAuto mode, the running total is zeroed at each step.
                // Since rndRes is never negative, the comparison cannot succeed, so team 0 then
                // auto-casts only a preselected skill.
                if (side == 0)
                {
                    if (PanelBattle.initialBattleMode != PanelBattle.BattleMode.FullAuto)
                    {
                        dest = 0; //sui is disabled manual battle!!
                    }
                }

                if (rndRes < dest)
                {
                    preselectedSkillChar = activeSkillArr[enemyArrIdx].Owner;
                    // The skill's own Idx is returned as the index into its owner's ActiveSkill
                    // array.
                    skillIdxOut = activeSkillArr[enemyArrIdx].Idx;
                    return preselectedSkillChar;
                }
            }

            skillIdxOut = -1;
            return null;
        }
        #endregion

        /// <summary>
        /// Sums the factor each living character of both teams contributes for the given type.
        /// Returns 0 if either team is missing.
        /// </summary>
        public float GetPassiveFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo, DGWCharacter owner)
        {
            float result = 0;
            if (ActiveTeam[1] == null || ActiveTeam[0] == null)
                return 0;
            MELNERIOTeam team = null;

            team = ActiveTeam[1];
            for (int i = 0; i < team.Deck.Length; i++)
            {
                DGWCharacter Char = team.Deck[i];
                if (Char == null)
                    continue;

                if (Char.IsDead)
                    continue;

                result += Char.GetPassiveFactor(type, etcInfo, owner);
            }

            team = ActiveTeam[0];
            for (int i = 0; i < team.Deck.Length; i++)
            {
                DGWCharacter Char = team.Deck[i];
                if (Char == null)
                    continue;

                if (Char.IsDead)
                    continue;

                result += Char.GetPassiveFactor(type, etcInfo, owner);
            }
            return result;
        }
    }
}
