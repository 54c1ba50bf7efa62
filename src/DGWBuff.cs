/*
 * Holds one buff applied to a character and counts down its duration by time, count or turn, as
 * its BuffData says; DGWBuffSystem calls Initialize, then polls the countdown methods and drops
 * the buff when they report it spent.
 */
using UnityEngine;

namespace MELNERIO
{
	public class DGWBuff
	{
		public DGWCharacter MyCharacter;
		public BuffData Data;
		public int Idx;

		public virtual void Initialize (DGWCharacter myChr, BuffData buffData)
		{
			Data = buffData;
			MyCharacter = myChr;
			LastingValue = Data.lastingCondition.value;
			if(Data.lastingCondition.type == BuffData.LastingCondition.Type.TIME){
				remainingTime = LastingValue;
			}
		}

		protected float remainingTime;

		public float LastingValue;

		//<시간 지속형 버프> 지속시간을 줄인 뒤, 남은 지속 시간
		public bool UpdateTime (float deltaTime)
		{
			if(Data.lastingCondition.type == BuffData.LastingCondition.Type.TIME){

				// Returns false only when the time is already zero on entry: 0.5 left and a delta
				// of 1 clamps to 0 but returns true, and the next call returns false.
				if(this.remainingTime > 0){
					this.remainingTime = Mathf.Max(0f, this.remainingTime - deltaTime);
					return true;
				}
				else return false;
			}
			else return true;
		}
		
		/// <summary>
		/// 버프가 좋은 버프인지 여부
		/// </summary>
		public bool IsPositiveEffect
		{
			get{
				if(Data.gob == BuffData.GoodOrBad.GOOD){
					return true;
				}
				else {
					return false;
				}
			}
		}

		public bool DecreaseCountLasting(){
			
			if(Data.lastingCondition.type == BuffData.LastingCondition.Type.COUNT){
				if (--LastingValue <= 0) return true;
				else return false;
			}
			else return false;
		}

		public bool DecreaseTurnLasting(){
			
			if(Data.lastingCondition.type == BuffData.LastingCondition.Type.TURN){
				if (--LastingValue <= 0) return true;
				else return false;
			}
			else return false;
		}


	}
	
	
}
