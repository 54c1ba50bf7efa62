using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle's speed: CurTimeScale is the game's time scale (1 normal, 2 double) while the
	/// battle scene is up.
	/// </summary>
	public class TimeScaleAnimator : MonoBehaviour
	{
		public static TimeScaleAnimator Instance { get; private set; }

		public float CurTimeScale
		{
			get { return Time.timeScale; }
			set { Time.timeScale = value; }
		}

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			Instance = null;
			Time.timeScale = 1f;
		}
	}
}
