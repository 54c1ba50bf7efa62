/*
 * Fills a recycled team-effect list. UpdateData stores one row for each entry of the team-effect
 * table and marks the ones the given deck qualifies for. SetItem then sets up each visible row's
 * TeamEffectUIItem from the stored key and flag. Initialize must be called first, since it
 * supplies the deck, IDs and list the other methods use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class TeamEffectUI : MonoBehaviour {

		public UIGrid uiGrid;
		UIDynamicDragPanel dynamicList; 
		Transform listTrans;
		int[] charDeck;
		ulong[] charCSNs;
		bool isFriend;

		public void Initialize(int[] charDeck, ulong[] CSNs, UIDynamicDragPanel dynamicList, Transform listTrans, bool isFriend=false)
		{
			this.charDeck = charDeck;
			this.charCSNs = CSNs;
			this.isFriend = isFriend;

			this.listTrans = listTrans;
			this.dynamicList = dynamicList;
			this.dynamicList.SetFunc(SetItem);
		}

		public void UpdateData (){
			dynamicList.ClearValue ();
			List<int> tAvailableTeamEffect = BaseData.Instance.GetAvailableTeamEffectKeyList( charDeck, charCSNs, false );
			int i = 0;
			int unlockPercent = 0;
			foreach(KeyValuePair<int,BaseData.TeamEffect> k in BaseData.Instance.GetTeamEffectDic())
			{
				bool isEnable = false;
				unlockPercent = 0;
				for( int j = 0 ; j < tAvailableTeamEffect.Count ; j++ )
				{
					if(tAvailableTeamEffect[j] == k.Key)
					{
						isEnable = true;
						// Available effects get 1, all others 0.
						unlockPercent = 1;
					}
				}
				// Stores key, flag, unlock value, key/10000 and the remainder as at least three
				// digits; key 20015 gives 2 and "015".
				dynamicList.SetValue(i,k.Key,isEnable,unlockPercent,k.Key/10000,(k.Key%10000).ToString("000"));	
				i++;
			}
		}

		public void DynamicListInitialize(int index = 0){
			dynamicList.Initialize (index);
			dynamicList.Sort(index, -2, -3, 4);
		}

        /// <summary>
        /// 아이템 설정
        /// </summary>
        private void SetItem(int index, object[] param)
        {
			// Reads only the first two values stored by UpdateData, in the same order.
			listTrans.GetChild (index).GetComponent<TeamEffectUIItem> ().Initialize ((int)param [0], (bool)param [1], charDeck, isFriend);
		}
	}
}
