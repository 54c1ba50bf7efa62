/*
 * Keeps the list of buffs on one owner character, adding them from BuffData and removing them when
 * their time or turns run out or when a cleanse asks for it. Init must set Owner before any Add,
 * since each new buff and each removal event carries it. Every removal goes through RemoveBuff or
 * RemoveBuffAt, which publish a BuffInActive event to DGWGameSimulation before dropping the buff
 * from BuffList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MELNERIO;


namespace MELNERIO
{
	public class DGWBuffSystem
	{
		public DGWCharacter Owner;

		public List<DGWBuff> BuffList = new List<DGWBuff> ();

		public DGWBuffSystem ()
		{
		}

		public void Init (DGWCharacter owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// 새로운 버프를 더한다.
		/// </summary>
		public List<DGWBuff> Add (BuffData[] buffData)
		{
			// Returns null rather than an empty list when nothing was added, either because the
			// array is empty or because every entry was refused.
			List<DGWBuff> buffLst = new List<DGWBuff> ();
			for (int i = 0; i < buffData.Length; i++) {
				DGWBuff buffObj = Add (buffData [i]);
				if (buffObj != null) {
					buffLst.Add (buffObj);
				}
			}
			if (buffLst.Count <= 0)
				return null;
			return buffLst;
		}

		/// <summary>
		/// Add the specified buffData.
		/// </summary>
		/// <param name="buffData">Buff data.</param>
		public DGWBuff Add (BuffData buffData)
		{
			// A bad buff is refused while any held buff carries the IgnoreBadAffect factor;
			// callers must handle the null.
			if (buffData.gob == BuffData.GoodOrBad.BAD && HasBuff(BuffData.Factor.Type.IgnoreBadAffect)) {
				return null;
			}

			DGWBuff buffObj = new DGWBuff ();
			buffObj.Initialize (Owner, buffData);
			
			// Idx is the list position at insertion time and is not renumbered when earlier buffs
			// are removed.
			buffObj.Idx = BuffList.Count;
			BuffList.Add (buffObj);
			
			return buffObj;
		}

		public void UpdateTime (float deltaTime)
		{
			// The index only advances when the buff stays, because RemoveBuffAt shifts the next
			// buff into slot i.
			for (int i = 0; i < BuffList.Count;) {
				DGWBuff buffObj = BuffList [i];
				if (buffObj.UpdateTime (deltaTime) == false) {
					this.RemoveBuffAt (i);
				} else {
					i++;
				}			
			}
		}

		public bool HasBuff (BuffData.Factor.Type type)
		{
			for (int i = 0; i < BuffList.Count; i++) {
				if (BuffList[i].Data.HasBuff (type))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Removes the buff.
		/// </summary>
		/// <param name="buffObj">Buff object.</param>
		public void RemoveBuff (DGWBuff buffObj)
		{
			DGWAffectData eventInfo = new DGWAffectData();
			eventInfo.Action = DGWAffectData.Type.BuffInActive;
			eventInfo.Shooter = this.Owner;
			eventInfo.BuffName = buffObj.Data.vbType.ToString();
			DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(eventInfo);

			this.BuffList.Remove(buffObj);
		}

		/// <summary>
		/// Removes the buff at.
		/// </summary>
		/// <param name="index">Index.</param>
		public void RemoveBuffAt(int index){
			DGWBuff buffObj = this.BuffList[index];
			DGWAffectData eventInfo = new DGWAffectData();
			eventInfo.Action = DGWAffectData.Type.BuffInActive;
			eventInfo.Shooter = this.Owner;
			eventInfo.BuffName = buffObj.Data.vbType.ToString();
			DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(eventInfo);

			this.BuffList.RemoveAt (index);
		}

		//턴제 버프들의 남은 시간을 줄이고 , 다 소진된 것들은 체크해서 제거합니다.
		public void DecreaseTurnLasting(){

			// Decrements first and removes afterwards, so removals cannot shift indexes during the
			// decrement pass; each spent buff is then found again by reference.
			List<DGWBuff> tobeRemovedList = new List<DGWBuff> ();

			for (int i = 0; i < BuffList.Count; i++) {
				if(BuffList[i].DecreaseTurnLasting()){
					tobeRemovedList.Add(BuffList[i]);
				}
			}

			for (int i = 0; i < tobeRemovedList.Count; i++) {

				for (int j = 0; j < BuffList.Count; j++) {

					if(BuffList[j] == tobeRemovedList[i]){
						RemoveBuffAt(j);
						break;
					}

				}
			}
		}

		/// <summary>
		/// Removes all buff.
		/// </summary>
		public void RemoveAllBuff(){
			// Walks backwards so each RemoveAt leaves the indexes still to visit unchanged.
			for (int i = BuffList.Count - 1; i >= 0; i--) {
				this.RemoveBuffAt (i);
			}
		}

		/// <summary>
		/// Removes all bad buff.
		/// </summary>
		public void RemoveAllBadBuff(){
			for (int i = BuffList.Count - 1; i >= 0; i--) {
				if(BuffList[i].IsPositiveEffect == false){
					this.RemoveBuffAt (i);
				}
			}
		}

		/// <summary>
		/// Removes all good buff.
		/// </summary>
		public void RemoveAllGoodBuff(){
			for (int i = BuffList.Count - 1; i >= 0; i--) {
				if(BuffList[i].IsPositiveEffect == true){
					this.RemoveBuffAt (i);
				}
			}
		}

		/// <summary>
		/// Removes the insanity debuff.
		/// </summary>
		public void RemoveInsanityDeBuff(){
			// Removes a bad buff when any of its factors is one of the listed control effects.
			for (int i = BuffList.Count - 1; i >= 0; i--) {
				if(BuffList[i].IsPositiveEffect == false){
					for(int j = 0; j < BuffList[i].Data.factors.Count; j++){

						if(BuffList[i].Data.factors[j].type == BuffData.Factor.Type.CannotMove ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.CanSeeInvisible ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.CantSkill ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.Confusion ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.MorphIntoAnimal ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.Stun ||
							BuffList[i].Data.factors[j].type == BuffData.Factor.Type.Frozen){

							this.RemoveBuffAt(i);
							// The break is needed because after the removal BuffList[i] refers to
							// a different buff or is out of range.
							break;
						}
					}
				}
			}		
		}
	}

}
