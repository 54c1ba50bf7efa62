using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Reveals its children one after another (a summon's cards): StartDirection hides them all,
	/// then shows the first count of them in order, interval seconds apart.
	/// </summary>
	public class DirectionActivateInSequence : MonoBehaviour
	{
		public float interval = 0.2f;

		public void StartDirection(int count)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
			StopAllCoroutines();
			StartCoroutine(ActivateInSequence(Mathf.Min(count, transform.childCount)));
		}

		private IEnumerator ActivateInSequence(int count)
		{
			for (int i = 0; i < count; i++)
			{
				yield return new WaitForSeconds(interval);
				transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
}
