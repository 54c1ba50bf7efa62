/*
 * Holds a ranked player's USN and rank; a visit click asks the friend list to visit that USN.
 */
using UnityEngine;

namespace MELNERIO
{
	public class RankItem : MonoBehaviour
	{
		public ulong USN
		{
			get;
			private set;
		}

		public int Rank
		{
			get;
			private set;
		}

		private void Awake()
		{
		}

		public void OnVisitClick()
		{
			SelfInfo.Instance.FriendListInfo.Visit(USN);
		}
	}
}
