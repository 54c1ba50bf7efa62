using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Keeps an object where another one is (a buff's effect on its hero) until either is gone.
	/// </summary>
	public class TransformFollower : MonoBehaviour
	{
		private Transform _target;
		private bool _followRotation;

		/// <summary>
		/// follower moves with target from now on, keeping its own z; followRotation: it turns with
		/// it too.
		/// </summary>
		public static TransformFollower StartFollowing(Transform target, Transform follower, bool followRotation)
		{
			TransformFollower component = follower.GetComponent<TransformFollower>();
			if (component == null)
			{
				component = follower.gameObject.AddComponent<TransformFollower>();
			}
			component._target = target;
			component._followRotation = followRotation;
			component.LateUpdate();
			return component;
		}

		void LateUpdate()
		{
			if (_target == null)
			{
				return;
			}
			Vector3 pos = _target.localPosition;
			Util.SetXY(gameObject, pos.x, pos.y);
			if (_followRotation)
			{
				transform.localRotation = _target.localRotation;
			}
		}
	}
}
