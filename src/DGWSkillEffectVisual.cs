/*
 * Plays the on-screen side of battle skills in a Unity scene. Two static factories pick a visual
 * subclass from a skill's action type and bind it to its owning character and skill. Coroutines
 * then play the casting, action, hit and heal sequences. Most sequences walk lists of effect
 * packs, waiting each pack's start delay before they spawn a prefab from the in-game effect path,
 * play its sound, place it at a character pivot or at the GameCamera, set effect depth and
 * schedule its destruction after its alive time. Hit handling first filters out evade, resist and
 * guard outcomes, then plays the hit effects and runs the camera shake, HP update and death or hit
 * audio in a separate coroutine whose timing depends on a start-time argument.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
    /// <summary>
    /// Base class for skill visuals. Subclasses override Initialize, Update, OnActionStart and
    /// SkillEffectDirection, and share the effect-loading and sequence coroutines defined below.
    /// </summary>
    public class DGWSkillEffectVisual
    {
        /// <summary>
        /// Character that buff effects attach to. AttachBuffToChar and RemoveBuffFromChar both
        /// dereference it, so it must be assigned before either helper runs.
        /// </summary>
        protected DGWVisualChar buffOwner;
        public DGWVisualChar skilltarget = null;
        public DGWVisualChar Owner;
        public DGWNewSkill Base;
        /// <summary>
        /// Set by the factories and not by Initialize. Several action types share one subclass:
        /// Active, RemoveGoodEffect and NewActive all create the ActiveSkill visual. This field is
        /// what still tells them apart.
        /// </summary>
        public DGWNewSkill.ActionType TypeValue;

        /// <summary>
        /// Cached waits reused across yields, so those yields allocate no new instance. The three
        /// durations are 0.1 s, 1.5 s, and 15 frames converted to seconds by Util.FrameToTime.
        /// </summary>
        readonly WaitForSeconds waitForSeconds_1= new WaitForSeconds(0.1f);
        readonly WaitForSeconds waitForSeconds_45   = new WaitForSeconds(1.5f);
        readonly WaitForSeconds waitForSeconds_15      = new WaitForSeconds(Util.FrameToTime(15));

        public DGWSkillEffectVisual()
        {

        }

        /// <summary>
        /// Subclasses that override this should still store Owner and Base, because the factories
        /// call Initialize only after construction and rely on it to bind the visual.
        /// </summary>
        public virtual void Initialize(DGWVisualChar OwnerChar, DGWNewSkill SkillObj)
        {
            Owner = OwnerChar;
            Base = SkillObj;
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Spawns the named effect, gives it effect depth, places it at buffOwner's position and
        /// makes it follow the owner's transform. It also registers the effect with the owner. The
        /// returned object is the handle that RemoveBuffFromChar later needs.
        /// </summary>
        protected GameObject AttachBuffToChar(string effectName)
        {
            GameObject buffEffect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + effectName);
            DGWInGameDepth.SetDepth(buffEffect, DGWInGameDepth.DEPTH.EFFECT);
            Util.SetXY(buffEffect, buffOwner.Pos.x, buffOwner.Pos.y);
            TransformFollower.StartFollowing(buffOwner.transform, buffEffect.transform, false);
            buffOwner.AddCharEffect(buffEffect);
            return buffEffect;
        }

        /// <summary>
        /// Unregisters the effect from the owner before destroying it, so the owner's effect list
        /// does not keep a reference to an object that is being destroyed.
        /// </summary>
        protected void RemoveBuffFromChar(GameObject buffEffect)
        {
            buffOwner.DisposeCharEffect(buffEffect);
            GameObject.Destroy(buffEffect);
        }

        /// <summary>
        /// Maps a skill's action type to a visual subclass and records that type on it. For
        /// example, RemoveGoodEffect creates DGWSkillEffectVisual_ActiveSkill with TypeValue
        /// RemoveGoodEffect. The result is bound through Initialize before it is returned.
        /// </summary>
        public static DGWSkillEffectVisual CreateSkillVisual(DGWVisualChar Owner, DGWNewSkill skillObj)
        {
            DGWSkillEffectVisual visual = null;
            switch(skillObj.TypeValue)
            {
                case DGWNewSkill.ActionType.Active:
                    visual = new DGWSkillEffectVisual_ActiveSkill();
                    visual.TypeValue = DGWNewSkill.ActionType.Active;
                    break;
                case DGWNewSkill.ActionType.SummonScarecrow:
                    visual = new DGWSkillEffectVisual_SummonScarecrow();
                    visual.TypeValue = DGWNewSkill.ActionType.SummonScarecrow;
                    break;
                case DGWNewSkill.ActionType.SwitchPosition:
                    visual = new DGWSkillEffectVisual_SwitchPosition();
                    visual.TypeValue = DGWNewSkill.ActionType.SwitchPosition;
                    break;
                case DGWNewSkill.ActionType.Resurrection:
                    visual = new DGWSkillEffectVisual_Resurrection();
                    visual.TypeValue = DGWNewSkill.ActionType.Resurrection;
                    break;
                case DGWNewSkill.ActionType.RemoveBadEffect:
                    visual = new DGWSkillEffectVisual_RemoveBadEffect();
                    visual.TypeValue = DGWNewSkill.ActionType.RemoveBadEffect;
                    break;
                case DGWNewSkill.ActionType.FireAttack:
                    visual = new DGWSkillEffectVisual_FireAttack();
                    visual.TypeValue = DGWNewSkill.ActionType.FireAttack;
                    break;
                case DGWNewSkill.ActionType.RemoveGoodEffect:
                    visual = new DGWSkillEffectVisual_ActiveSkill();
                    visual.TypeValue = DGWNewSkill.ActionType.RemoveGoodEffect;
                    break;
                case DGWNewSkill.ActionType.DeathMark:
                    visual = new DGWSkillEffectVisual_DeathMark();
                    visual.TypeValue = DGWNewSkill.ActionType.DeathMark;
                    break;
                case DGWNewSkill.ActionType.NewActive:
                    visual = new DGWSkillEffectVisual_ActiveSkill();
                    visual.TypeValue = DGWNewSkill.ActionType.NewActive;
                    break;
            }
            // Initialize is virtual, so the subclass picked above decides how binding is done.
            visual.Initialize(Owner, skillObj);
            return visual;
        }

        /// <summary>
        /// Shows a skill-info popup at the shooter's position, holding the skill icon and name. The
        /// popup is destroyed after 10 s, but the coroutine returns after 2 s, so the popup stays
        /// on screen 8 s longer than the caller waits.
        /// </summary>
        public virtual IEnumerator SkillEffectDirection(DGWAffectVisualizer.Tool tool)
        {
            DGWNewSkill tempSkillData = tool.GetData().skillObj;

            GameObject skillInfoObject = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "SkillInfo");
            skillInfoObject.transform.localPosition = tool.GetShooterVisual().Pos;
            // Side 1 is treated here as the enemy side. LoadEffect and LoadBombEffect also flip
            // effects for a Side 1 user, while LoadHittingEffect flips for a Side 0 target.
            bool isShooterEnemy = tool.GetShooter().Side == 1 ? true : false;

            UIViewObject skillInfoUIViewObject = skillInfoObject.GetComponent<UIViewObject>();
            GameObject skillIcon = skillInfoUIViewObject.GetViewItem("SkillIcon");
            skillIcon.GetComponent<UITexture>().mainTexture = Util.GetSkillIconTexture(tempSkillData.BaseSkill.ImageName);
            GameObject labelObject = skillInfoUIViewObject.GetViewItem("Label");
            labelObject.GetComponent<UILabel>().text = tempSkillData.BaseSkill.GetSkillName;
            // Mirrors the icon and label horizontally for an enemy shooter. For example, an icon
            // at local x 40 moves to x -40, so the layout reads from the other side.
            if(isShooterEnemy)
            {
                Vector3 tempPosition = skillIcon.transform.localPosition;
                tempPosition.x *= -1.0f;
                skillIcon.transform.localPosition = tempPosition;
                tempPosition = labelObject.transform.localPosition;
                tempPosition.x *= -1.0f;
                labelObject.transform.localPosition = tempPosition;
            }

            GameObject.Destroy(skillInfoObject, 10.0f);
            yield return new WaitForSeconds(2.0f);
        }


        #region PassiveSkill

        /// <summary>
        /// Every action type gets the NormalBuff visual, so this factory never returns null. The
        /// switch only chooses TypeValue: NormalBuff, PoisonSkin and ReadySkill keep their own
        /// type, and any other type is recorded as NormalBuff.
        /// </summary>
        public static DGWSkillEffectVisual CreatePassiveSkillVisual(DGWVisualChar Owner, DGWNewSkill skillObj) 
        {
            DGWSkillEffectVisual visual = null;

            switch (skillObj.TypeValue)
            {
                // default PassiveSkill
                case DGWNewSkill.ActionType.NormalBuff:
                    visual = new DGWSkillEffectVisual_NormalBuff();
                    visual.TypeValue = DGWNewSkill.ActionType.NormalBuff;
                    break;
                case DGWNewSkill.ActionType.PoisonSkin:
                    visual = new DGWSkillEffectVisual_NormalBuff();
                    visual.TypeValue = DGWNewSkill.ActionType.PoisonSkin;
                    break;
                case DGWNewSkill.ActionType.ReadySkill:
                    visual = new DGWSkillEffectVisual_NormalBuff();
                    visual.TypeValue = DGWNewSkill.ActionType.ReadySkill;
                    break;
                default: 
                    visual = new DGWSkillEffectVisual_NormalBuff();
                    visual.TypeValue = DGWNewSkill.ActionType.NormalBuff;
                    break;
            }

            visual.Initialize(Owner, skillObj);
            return visual;
        }

        #endregion

        #region Effect Scene
       

        /// <summary>
        /// Empty hook that subclasses can override to act when their action begins.
        /// </summary>
        public virtual void OnActionStart()
        {

        }       
        

        /// <summary>
        /// Plays the fixed "SkillStart" prefab at the hero's center pivot, with a fixed sound. The
        /// sound plays even when the prefab cannot be created. The 1.5 s lifetime matches the 1.5 s
        /// wait in the default CastingScene.
        /// </summary>
        void NormalLoadEffect(DGWVisualChar usehero)
        {
            GameObject useEffect = null;
            Vector3 effectpos = Vector3.zero;
            effectpos = usehero.GetPivotPos(DGWVisualChar.Pivot.CENTER_POS); 
                
            useEffect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "SkillStart");
            Util.PlayAudio(Util.EFFECT_AUDIO_POS, "skill_attack1", 1.0f);
           

            if( useEffect != null )
            {
                useEffect.transform.localPosition = effectpos;
                DGWInGameDepth.SetDepth(useEffect, DGWInGameDepth.DEPTH.EFFECT);
                GameObject.Destroy(useEffect, 1.5f);
            }
        }

        /// <summary>
        /// Spawns one effect and plays its sound. When local is true the effect is placed at the
        /// hero's center pivot; otherwise it is placed at the GameCamera's local position, which
        /// centers it on the view. Rotation has an order of precedence: islookAt applies rot;
        /// otherwise a prefab carrying EffectCameraFlip is turned 180 degrees about Y for a Side 1
        /// hero; otherwise the prefab keeps its own rotation.
        /// </summary>
        public void LoadEffect(DGWVisualChar usehero , string effectname , string soundname , bool local , float livetime , Quaternion rot , bool bundle = true , bool islookAt = false )
        {
            GameObject useEffect = null;
            Vector3 effectpos = Vector3.zero;

            // The camera is looked up by name on every call, even when local is true and its
            // position is not used.
            GameObject GameCamera = GameObject.Find("GameCamera"); 
            

            if ( local == true )
            {
                effectpos = usehero.GetPivotPos(DGWVisualChar.Pivot.CENTER_POS); 
            }
            else
            {
                effectpos = GameCamera.transform.localPosition;
            }
            
            
            // An empty name creates no prefab and logs a warning. The sound below is handled
            // independently, so a pack can be sound-only.
            if (!string.IsNullOrEmpty(effectname))
            {
                {
                    string effectPrefabName = null;
                    effectPrefabName = Util.INGAME_EFFECT_POS;
    			
                    useEffect = Util.CreatePrefabOnGameWorld(effectPrefabName + effectname);
                }
            }
            else
            {
                Debug.LogWarning("=======Empty EffectName!!!=======");
            }

            if (!string.IsNullOrEmpty(soundname))
            {
                Util.PlayAudio(Util.EFFECT_AUDIO_POS, soundname, 1.0f);
            }
            else
            {
                Debug.LogWarning("======Empty SoundName======");
            }

            // Also logs when a name was given but prefab creation returned null. For an empty name
            // this is a second warning.
            if ( useEffect == null )
            {
                Debug.LogWarning("=======EffectObj Null=======" + effectname);
            }

            if( useEffect != null )
            {
                if (islookAt == true)
                {
                    useEffect.transform.localRotation = rot;
                }                
                else if ( ( useEffect.transform.GetComponent<EffectCameraFlip>() != null ) && usehero.orig.Side == 1 )
                {
                    useEffect.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                
                useEffect.transform.localPosition = effectpos;
                DGWInGameDepth.SetDepth(useEffect, DGWInGameDepth.DEPTH.EFFECT);
                GameObject.Destroy(useEffect, livetime);
            }
        }

        /// <summary>
        /// Spawns an effect at a fixed offset from the GameCamera that depends on the user's side.
        /// With the camera at (0, 0), a Side 0 user gets (290, 20) and any other side gets (-290,
        /// -20). z stays 0 because effectpos starts at zero. An empty effect name spawns nothing
        /// and gives no effect warning.
        /// </summary>
        public void LoadBombEffect(DGWVisualChar usehero , string effectname , string soundname , bool local , float livetime, bool bundle = true )
        {
            GameObject useEffect = null;
            Vector3 effectpos = Vector3.zero;

            
            if (!string.IsNullOrEmpty(effectname))
            {
                {
                    string effectPrefabName = null;
                    effectPrefabName = Util.INGAME_EFFECT_POS;
    			
                    useEffect = Util.CreatePrefabOnGameWorld(effectPrefabName + effectname);
                }
            }  
            
            if (!string.IsNullOrEmpty(soundname))
            {
                Util.PlayAudio(Util.EFFECT_AUDIO_POS, soundname, 1.0f);
            }
            else
            {
                Debug.LogWarning("======Empty SoundName======");
            }

            if( useEffect != null )
            {
                GameObject GameCamera = GameObject.Find("GameCamera"); 
                
                if (usehero.orig.Side == 0)
                {
                    effectpos.x = GameCamera.transform.localPosition.x + 290.0f;
                    effectpos.y = GameCamera.transform.localPosition.y + 20.0f;
                }
                else
                {
                    effectpos.x = GameCamera.transform.localPosition.x - 290.0f;
                    effectpos.y = GameCamera.transform.localPosition.y - 20.0f;
                    // This flip sits inside the branch for sides other than 0, and it still
                    // requires Side 1. A user on any other side gets the offset but keeps the
                    // prefab's own rotation.
                    if ((useEffect.transform.GetComponent<EffectCameraFlip>() != null) && usehero.orig.Side == 1)
                    {
                        useEffect.transform.localRotation = Quaternion.Euler(0, 180, 0);
                    }
                }
                
                
                useEffect.transform.localPosition = effectpos;
                DGWInGameDepth.SetDepth(useEffect, DGWInGameDepth.DEPTH.EFFECT);
                GameObject.Destroy(useEffect, livetime);
            }
        }

        /// <summary>
        /// Counterpart of LoadEffect, placing the effect on the character being hit. Because the
        /// hit character faces the opposite way from the attacker, an EffectCameraFlip prefab is
        /// turned for a Side 0 target rather than a Side 1 user. Unlike LoadEffect, an empty effect
        /// name creates nothing and logs no effect warning; only a missing sound is logged.
        /// </summary>
        public void LoadHittingEffect(DGWVisualChar hittinghero , string effectname , string soundname , bool local , float livetime , bool bundle = true )
        {
            GameObject useEffect = null;
            Vector3 effectpos = Vector3.zero;


            if ( local == true )
            {
                effectpos = hittinghero.GetPivotPos(DGWVisualChar.Pivot.CENTER_POS);
            }
            else
            {
                GameObject GameCamera = GameObject.Find("GameCamera"); 
                effectpos = GameCamera.transform.localPosition;
            }
            
            if (!string.IsNullOrEmpty(effectname))
            {
                {
                    string effectPrefabName = null;
                    effectPrefabName = Util.INGAME_EFFECT_POS;
    			
                    useEffect = Util.CreatePrefabOnGameWorld(effectPrefabName + effectname);
                }
            }

            if (!string.IsNullOrEmpty(soundname))
            {
                Util.PlayAudio(Util.EFFECT_AUDIO_POS, soundname, 1.0f);
            }
            else
            {
                Debug.LogWarning("======Empty SoundName======");
            }

            if( useEffect != null )
            {
                if ((useEffect.transform.GetComponent<EffectCameraFlip>() != null) && hittinghero.orig.Side == 0)
                {
                    useEffect.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                
                useEffect.transform.localPosition = effectpos;
                DGWInGameDepth.SetDepth(useEffect, DGWInGameDepth.DEPTH.EFFECT);
                GameObject.Destroy(useEffect, livetime);
            }
        }

        //CastingObject
        public IEnumerator CastingScene(DGWVisualChar usehero, List<DGWSkillEffectController.EffectPack> castingEffectPack)  
        {
            // Stays identity here, and islookAt is passed as false below, so casting effects keep
            // the prefab's rotation or use the side flip.
            Quaternion Rot = Quaternion.identity;
            // Delays add up because each wait follows the previous pack. For example, delays of
            // 0.2 and 0.3 play the second pack at 0.5 s.
            for(int i = 0; i < castingEffectPack.Count; ++i)
            {
                yield return new WaitForSeconds(castingEffectPack[i]._startDelayTime);
                LoadEffect(usehero, castingEffectPack[i]._effectName, castingEffectPack[i]._soundName, castingEffectPack[i].isLocal, castingEffectPack[i]._aliveTime, Rot, true, false);
            }
        }
        

        /// <summary>
        /// Default casting with no packs: plays the standard start effect, then holds for the full
        /// 1.5 s that effect lives.
        /// </summary>
        public IEnumerator CastingScene(DGWVisualChar usehero)  
        {
            NormalLoadEffect(usehero);
            yield return waitForSeconds_45;
        }

        /// <summary>
        /// Plays action packs one after another, with cumulative start delays. Each pack either
        /// plays once on the user or once on every affected character.
        /// </summary>
        public IEnumerator ActionEffectScene(DGWVisualChar usehero, List<DGWSkillEffectController.EffectPack> actionEffectPack, DGWAffectVisualizer.Tool tooldata)
        {
            Quaternion Rot = Quaternion.identity;
            
            for(int i = 0; i < actionEffectPack.Count; ++i)
            {
                yield return new WaitForSeconds(actionEffectPack[i]._startDelayTime);
                // Aims the effect from the shooter's firing pivot to the target's hit pivot, with
                // z flattened so the rotation stays in the screen plane. The prefab's +X axis is
                // taken as its forward direction. For example, shooter (0, 0) and target (100,
                // 100) give a 45 degree turn about Z. Rot carries over to later packs, but
                // LoadEffect applies it only when that pack's isLookAt is true, and in that case
                // it is recomputed first.
                if(actionEffectPack[i].isLookAt)
                {
                    Vector3 SourcePos = tooldata.GetShooterVisual().GetPivotPos(DGWVisualChar.Pivot.FIRING_POS);
                    SourcePos.z = 0.0f;
                    Vector3 DescPos = tooldata.GetTargetVisual().GetPivotPos(DGWVisualChar.Pivot.HIT_POS);
                    DescPos.z = 0.0f;
                    Vector3 DirVector = DescPos - SourcePos;
                    Vector3 defaultPos = new Vector3(1.0f, 0.0f, 0.0f);
                    Rot = Quaternion.FromToRotation(defaultPos, DirVector);
                }

                // Each key of the affect data is a character id, resolved to its visual, and one
                // effect is spawned per target. The sound is played once per target as well, so
                // three targets play it three times.
                if(actionEffectPack[i].isTargetPos)
                {
                    Dictionary<int, List<DGWAffectData>> affectData = tooldata.GetData().GetAffectDataByChr();
                    IDictionaryEnumerator iter = affectData.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        DGWVisualChar targetHero = DGWGameRule_Visual.Instance.GetVisualChar((int)iter.Key);
                        LoadEffect(targetHero, actionEffectPack[i]._effectName, actionEffectPack[i]._soundName, actionEffectPack[i].isLocal, actionEffectPack[i]._aliveTime, Rot, actionEffectPack[i].isLookAt, false );
                    }
                }
                else
                {
                    LoadEffect(usehero, actionEffectPack[i]._effectName, actionEffectPack[i]._soundName, actionEffectPack[i].isLocal, actionEffectPack[i]._aliveTime, Rot, actionEffectPack[i].isLookAt, false );
                }
            }
        }

        /// <summary>
        /// Only creates the projectile prefab. Its position, rotation, depth and lifetime are left
        /// for the caller to set.
        /// </summary>
        public GameObject launchVechicleObject(DGWSkillEffectController.EffectPack actionEffectPack)
        {
            GameObject actionEffectObj = null;
            actionEffectObj = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + actionEffectPack._effectName);
            return actionEffectObj;
        }


        #region ActiveSkill Actions

        /// <summary>
        /// Moves the caster toward the enemy, then plays the action effects. The row each target
        /// type moves to is: the target's own Idx for a random row, 0 for the front row, and 3 for
        /// the back row, all enemies and the random 2-to-10 types. Any other type moves straight to
        /// the target. BaseSkill is read in the first test, so callers must pass a non-null row
        /// despite the default.
        /// </summary>
        public IEnumerator HeroSwingActionScene(DGWAffectVisualizer.Tool tooldata, List<DGWSkillEffectController.EffectPack> actionEffectPack, BaseData.skill_table BaseSkill = null)
        {
            DGWVisualChar casterInfo = tooldata.GetShooterVisual();
            DGWVisualChar hiterInfo = tooldata.GetTargetVisual();   

            if (BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.ENEMY_RANDOM_ROW)
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoSwingEnemy(casterInfo, hiterInfo.orig.Idx));
            }
            else if (BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.ENEMY_FRONT_ROW)
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoSwingEnemy(casterInfo, 0));
            }
            else if (BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.ENEMY_BACK_ROW)
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoSwingEnemy(casterInfo, 3));
            }
            else if (BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.ENEMY_ALL)
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoSwingEnemy(casterInfo, 3));
            }
            else if (BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_2 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_3 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_4 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_5 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_6 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_7 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_8 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_9 ||
                     BaseSkill.TargetInfoType == DGWNewSkillTargetSelector.TARGET_TYPE.RANDOM_ENEMY_10 )
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoSwingEnemy(casterInfo, 3));
            } 
            else
            {
                Util.RunCoroutine(DGWAffectVisualizer.GotoEnemy(casterInfo, hiterInfo));
            }

            
            // The movement coroutine above is started but not awaited. After this 0.1 s wait the
            // action effects begin while the caster is still moving.
            yield return waitForSeconds_1;

            // An empty pack list just yields one frame. Otherwise the sequence waits on the
            // action-effect coroutine started through Util.RunCoroutine.
            if( actionEffectPack.Count > 0 )
            {
                yield return Util.RunCoroutine(ActionEffectScene(casterInfo, actionEffectPack, tooldata));
            }
            else
            {
                yield return null;
            }


        }

        /// <summary>
        /// Fires one projectile built from the first pack only, so the list must hold at least one
        /// entry. The projectile starts at the caster's center or at the camera and sits at z -30.
        /// It is rotated so its local up axis points at the target. It then waits the pack's start
        /// delay, plays the caster's arrow motion and tweens toward the target.
        /// </summary>
        public IEnumerator HeroLaunchVehicleActionScene(DGWAffectVisualizer.Tool tooldata, List<DGWSkillEffectController.EffectPack> actionEffectPack)
        {
            Vector3 posOfScreen = Vector3.zero;
            GameObject actionEffectObj = null;
            actionEffectObj = launchVechicleObject(actionEffectPack[0]);

            DGWVisualChar casterInfo = tooldata.GetShooterVisual();
            DGWVisualChar hiterInfo = tooldata.GetTargetVisual();

            if (actionEffectPack[0].isLocal == true)
            {
                posOfScreen = casterInfo.GetPivotPos(DGWVisualChar.Pivot.CENTER_POS);
            }
            else
            {
                GameObject GameCamera = GameObject.Find("GameCamera"); 
                posOfScreen = GameCamera.transform.localPosition;
            }

            posOfScreen.z = -30.0f;
            actionEffectObj.transform.localPosition = posOfScreen;
            
            Vector3 SourcePos = casterInfo.GetPivotPos(DGWVisualChar.Pivot.FIRING_POS);
            // Source and target share z -30, so the direction has no z component and the rotation
            // stays about Z. For example, source (0, 0) and target (200, 0) turn up onto +X, which
            // is -90 degrees about Z.
            SourcePos.z = posOfScreen.z;
            Vector3 DescPos = hiterInfo.GetPivotPos(DGWVisualChar.Pivot.HIT_POS);
            DescPos.z = posOfScreen.z;
            Vector3 DirVector = DescPos - SourcePos;
            Quaternion Rot = Quaternion.FromToRotation(Vector3.up, DirVector);
            actionEffectObj.transform.localRotation = Rot;

            yield return new WaitForSeconds(actionEffectPack[0]._startDelayTime);

            casterInfo.PlayMotion("RangedAttackArrow");
            // reachPos keeps the hit pivot's own z, so the flight also moves from z -30 to the
            // pivot's depth.
            Vector3 reachPos = hiterInfo.GetPivotPos(DGWVisualChar.Pivot.HIT_POS);
            
            // Starts a 1 s linear local move to the target and returns at once, without waiting
            // for the flight to end. The projectile is destroyed when the flight ends.
            iTween.MoveTo(actionEffectObj, iTween.Hash("position", reachPos, "time", 1.0f, "ignoretimescale", false, "islocal", true, "easetype", iTween.EaseType.linear));      
            GameObject.Destroy(actionEffectObj, 1.0f);
        }

        /// <summary>
        /// Plays bomb packs one after another with cumulative start delays. Each pack is placed by
        /// LoadBombEffect's camera offset for the user's side.
        /// </summary>
        public IEnumerator HeroBobmActionScene(DGWVisualChar usehero, List<DGWSkillEffectController.EffectPack> actionEffectPack)
        {  
            for (int i = 0; i < actionEffectPack.Count; ++i)
            {
                yield return new WaitForSeconds(actionEffectPack[i]._startDelayTime);
                LoadBombEffect(usehero, actionEffectPack[i]._effectName, actionEffectPack[i]._soundName, actionEffectPack[i].isLocal, actionEffectPack[i]._aliveTime, true);
            }
        }
        
        #endregion

        //OtherAction
        public IEnumerator HeroOtherActionScene(DGWAffectVisualizer.Tool tool, DGWVisualChar userhero)                    
        {
            // Waits 0.1 s, then starts the shooter's default attack. It uses the ranged version
            // when the attack action name contains "Bow" or "Magic"; the match is case-sensitive,
            // so "bow" falls to melee. The attack is not awaited, and the trailing 15-frame wait
            // is the only time this sequence holds.
            yield return waitForSeconds_1;

            string actionName = tool.GetShooter().BaseDataCharacter.AttackAction;
            bool isFarAtk = actionName.Contains("Bow") || actionName.Contains("Magic");
            if (isFarAtk == false)
            {
                Util.RunCoroutine(DGWAffectVisualizer.DefaultAttack(tool, true));
            }
            else
            {
                Util.RunCoroutine(DGWAffectVisualizer.DefaultFarAttack(tool, true));
            }
            
            yield return waitForSeconds_15;
        }

        #endregion
        
        #region Hit && AddSeqence
        
        /// <summary>
        /// Applies the damage outcome to one hit: an optional delay, the HP update, the sacrifice
        /// effect, one frame of waiting, then camera shake and sound, and finally death or hit
        /// audio. For a sacrifice, targetVisual is the tanker that HitAddSequence resolved.
        /// </summary>
        IEnumerator CameraAndDamageEffect(DGWAffectData affectData, DGWVisualChar targetVisual,  float startTime, int damageTotalCount, int damageIndex)
        {
            // A start time of zero or less skips the wait, so the HP update happens on the same
            // frame the coroutine starts.
            if( startTime > 0.0f )
            {
                yield return new WaitForSeconds(startTime);
            }
            
            // Any value above -1 updates HP, including 0, so a zero-damage hit still refreshes the
            // bar.
            if( affectData.DamageValue > -1 )
            {
                DGWAffectVisualizer.TargetHeroHpUpdate(affectData, targetVisual, damageTotalCount, damageIndex);
            }
            // The sacrifice effect is placed at the tanker's hit pivot and scaled by that
            // character's size, and it lives for 2 s.
            if(affectData.IsSacrifice == true)
            {
                GameObject effectObject = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "2014_BeAttack");
                if(effectObject != null)
                {
                    Vector3 posOfAffectingChar = targetVisual.GetPivotPos(DGWVisualChar.Pivot.HIT_POS);
                    Util.SetXY(effectObject, posOfAffectingChar.x, posOfAffectingChar.y);
                    DGWInGameDepth.SetDepth(effectObject, DGWInGameDepth.DEPTH.EFFECT);
                    Util.SetScale(effectObject, targetVisual.orig.CharacterSize);
                    GameObject.Destroy(effectObject, 2.0f);
                }
            }

            #region shake& sound
            yield return null;
            

            // A resisted hit only plays the defence sound, with no shake. A critical hit gets the
            // stronger shake and the critical sound. Any other hit gets the normal shake.
            if (affectData.IsSkillResistant == true)
            {
                Util.PlayAudio("Audio_Global", "DefenceSound", 1.0f);
            }
            else if (affectData.IsCritical == true)
            {
                PanelBattle.Instance.SkillCriticalHitShakeCam();
                Util.PlayAudio("Audio_Global", "critical", 1.0f);
            }
            else
            {
                PanelBattle.Instance.SkillNormalHitShakeCam();
            }
            #endregion

            // Death plays only on the final hit of a multi-hit sequence. For example, with 3 hits
            // at indices 0, 1 and 2, only index 2 triggers DeathAction; earlier lethal hits play
            // hit audio instead.
            if (affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead && damageTotalCount == damageIndex + 1)
            {
                DGWAffectVisualizer.DeathAction(affectData, false);
            }
            else
            {
                DGWAffectVisualizer.PlayCharHitAudio(targetVisual.orig);
            }            
            yield return null;
        }

        /// <summary>
        /// Plays one hit on the resolved character: the tanker when the hit was sacrificed,
        /// otherwise the victim. Evade, resist and guard outcomes end early with a label and sound.
        /// Other hits play their hit-effect packs and the camera and damage step.
        /// </summary>
        public IEnumerator HitAddSequence(DGWVisualChar targethero, Dictionary< int, List<DGWSkillEffectController.EffectPack> > hitEffectPackDic, DGWAffectData affectData, int dmgCountTotal, int dmgIndex, float cameraAndDamageEffectStartTime = 0.0f)
        {
            
            DGWVisualChar targetVisual = null;
            if (affectData.IsSacrifice == true)
            {
                targetVisual = DGWGameRule_Visual.Instance.GetVisualChar(affectData.tanker);
            }
            else
            {
                targetVisual = DGWGameRule_Visual.Instance.GetVisualChar(affectData.Victim);
            }


            // A fully avoided hit on a character whose HP is already 0 or less still plays the
            // death on the final hit, instead of showing the label.
            if( affectData.IsPerfectEvade || affectData.IsSkillResistant || affectData.IsPerfectGuard )
            {
                if( targetVisual.orig.CurrentHP <= 0 && dmgCountTotal == dmgIndex + 1)
                {
                    DGWAffectVisualizer.DeathAction(affectData, false);
                    yield break;
                }
            }

            //명중포함 회피 저항은 Exit가 가까움
            if (affectData.IsPerfectEvade == true)
            {
                DGWAffectVisualizer.ShowDamageLabel(targetVisual, 0, DGWAffectVisualizer.LabelType.Evasion, false);
                Util.PlayAudio("Audio_Global", "fleeSound", 1.0f);
                yield break;
            }

            if (affectData.IsSkillResistant == true)
            {
                DGWAffectVisualizer.ShowDamageLabel(targetVisual, 0, DGWAffectVisualizer.LabelType.Resist, false);
                Util.PlayAudio("Audio_Global", "DefenceSound", 1.0f);
                yield break;
            }
            
            if (affectData.IsPerfectGuard == true)
            {
                DGWAffectVisualizer.ShowDamageLabel(targetVisual, 0, DGWAffectVisualizer.LabelType.PerfectGuard, false);
                Util.PlayAudio("Audio_Global", "DefenceSound", 1.0f);
                yield break;
            }



            {
                // A positive start time runs the camera and damage step in parallel, timed from
                // now, so it can land while hit effects are still playing. For example, 0.3 shakes
                // at 0.3 s even if the packs take 1 s. Zero or less runs it only after all packs
                // finish, and this sequence waits for it.
                bool isCameraAndDamageControl = cameraAndDamageEffectStartTime > 0.0f ? true : false;

                if( isCameraAndDamageControl )
                {
                    Util.RunCoroutine(CameraAndDamageEffect(affectData, targetVisual, cameraAndDamageEffectStartTime, dmgCountTotal, dmgIndex));
                }


                if(hitEffectPackDic != null && hitEffectPackDic.Count > 0)
                {

                    // Dictionary keys are not used. Lists are played in the dictionary's
                    // enumeration order, and the packs inside each list are sequential with
                    // cumulative delays, so total time is the sum of all delays across all lists.
                    IDictionaryEnumerator iter = hitEffectPackDic.GetEnumerator();
                    
                    while(iter.MoveNext())
                    {
                        List<DGWSkillEffectController.EffectPack> effPackList = (List<DGWSkillEffectController.EffectPack>)iter.Value;
                        if(effPackList.Count > 0)
                        {
                            for(int i = 0; i < effPackList.Count; ++i)
                            {
                                yield return new WaitForSeconds(effPackList[i]._startDelayTime);
                                LoadHittingEffect(targetVisual, effPackList[i]._effectName, effPackList[i]._soundName, effPackList[i].isLocal, effPackList[i]._aliveTime, true);
                            }
                        }
                    }
                }

                if( !isCameraAndDamageControl )
                {
                    yield return Util.RunCoroutine(CameraAndDamageEffect(affectData, targetVisual, cameraAndDamageEffectStartTime, dmgCountTotal, dmgIndex));
                }
            }
        }

        /// <summary>
        /// Sets the HP bar straight to the post-heal values and shows the heal label before any
        /// effect plays. It then plays the effect packs the same way HitAddSequence does, with no
        /// camera shake or death handling, and ends with one frame of waiting.
        /// </summary>
        public IEnumerator HealSequence(DGWVisualChar targethero, Dictionary< int, List<DGWSkillEffectController.EffectPack> > hitEffectPackDic, DGWAffectData affectData)
        {
            
            targethero.SetHPVisualValue(affectData.VictimMaxHPValueByDamage, affectData.VictimCurrentHPValueByDamage);
            DGWAffectVisualizer.LabelType labType;
            labType = DGWAffectVisualizer.LabelType.Heal;
            DGWAffectVisualizer.ShowDamageLabel(targethero, affectData.HealValue, labType, false);
            
            if(hitEffectPackDic != null && hitEffectPackDic.Count > 0)
            {
                IDictionaryEnumerator iter = hitEffectPackDic.GetEnumerator();
                
                while(iter.MoveNext())
                {
                    List<DGWSkillEffectController.EffectPack> effPackList = (List<DGWSkillEffectController.EffectPack>)iter.Value;
                    if(effPackList.Count > 0)
                    {
                        for(int i = 0; i < effPackList.Count; ++i)
                        {
                            yield return new WaitForSeconds(effPackList[i]._startDelayTime);	
                            LoadHittingEffect(targethero, effPackList[i]._effectName, effPackList[i]._soundName, effPackList[i].isLocal, effPackList[i]._aliveTime, true);
                        }
                    }
                }
            }
            yield return null;
        }
        #endregion
    }
}
