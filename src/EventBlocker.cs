using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Stops the player's input while something runs (a screen's animation, a server request): a
	/// full-screen collider on top of the UI, on while either the screen's block or the network's
	/// block is set, so one does not lift the other.
	/// </summary>
	public class EventBlocker : MonoSingleton<EventBlocker>
	{
		private bool _isBlock;
		private bool _isNetworkBlock;
		private BoxCollider _collider;

		void Awake()
		{
			GameObject uiParent = GameObject.Find("UIParentTrans");
			if (uiParent != null)
			{
				transform.SetParent(uiParent.transform, false);
			}
			_collider = gameObject.AddComponent<BoxCollider>();
			_collider.size = new Vector3(Screen.width, Screen.height, 1f);
			_collider.enabled = false;
		}

		public void SetEventBlocker(bool isBlock, bool isNetwork = false)
		{
			if (isNetwork)
			{
				_isNetworkBlock = isBlock;
			}
			else
			{
				_isBlock = isBlock;
			}
			_collider.enabled = _isBlock || _isNetworkBlock;
		}
	}
}
