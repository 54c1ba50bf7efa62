/* SUMMARY
 * CharEnemySlot 6개를 컨테이너로 가지고 있는 스크립트.
 * 파일명은 EnemyList이나, 아군 캐릭터를 6개 가지고 있는 패널의 첫 요소임. (아군 캐릭터 = 파티원)
 */
using UnityEngine;
using static MELNERIO.BaseData;

namespace MELNERIO
{
	public class CharEnemyListItem : MonoBehaviour
	{
		// 라운드의 ID (Key)
		private int roundID;
		/// <summary>
		/// Local x and y for the six cards. Indices 0–2 fill the row at y -94 from right to left,
		/// and indices 3–5 fill the row at y 94.
		/// </summary>
		private static int[,] slotPosArr = new int[,] { {154, -94}, {0, -94}, {-154, -94}, {154, 94}, {0, 94}, {-154, 94} };

		public CharEnemySlot[] CharEnemySlotArr;

		public void Initialize(int roundID)
		{
			this.roundID = roundID;

			CharEnemySlotArr = new CharEnemySlot[6];

			// The slot index also selects the round's character, so card order follows
			// currRound.Character.
			for (int i = 0; i < 6; i++)
			{
				var charCard = Util.InstantiatePrefab("Prefab/CharCardItem");	// 캐릭터카드 6개 생성
				charCard.AddComponent<CharEnemySlot>();
				charCard.transform.parent = transform;
				charCard.transform.localScale = Vector3.one;
				charCard.transform.localPosition = new Vector3(slotPosArr[i, 0], slotPosArr[i, 1]);
				charCard.GetComponent<CharEnemySlot>().Initialize(i, roundID);
				CharEnemySlotArr[i] = charCard.GetComponent<CharEnemySlot>();
			}
		}
	}
}
