using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The lobby's chat box (the object "ChattingBox" that ChattingManager looks for): its label shows
	/// the newest chat line (ChattingManager.BoxMsg) once one comes, and a click opens the chat popup.
	/// </summary>
	public class ChattingBox : MonoBehaviour
	{
		private UILabel _label;

		void Awake()
		{
			_label = transform.FindChild("Label").GetComponent<UILabel>();
			_label.gameObject.SetActive(false);
		}

		void Update()
		{
			MonoSingleton<ChattingManager>.Instance.UpdateChatBox(_label);
		}

		public void ShowLabel()
		{
			_label.gameObject.SetActive(true);
		}

		void OnClick()
		{
			PopupBase.GetPopup(PopupUINo.kChattingPopup).OpenDefaultPopup();
		}
	}
}
