using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Keeps what it sits on (an effect's renderer) drawn just in front of a widget, whatever depth
	/// that widget is drawn at.
	/// </summary>
	public class UISortBehavior : MonoBehaviour
	{
		/// <summary>
		/// The widget to be drawn in front of.
		/// </summary>
		public UIWidget widgetInFrontOfMe;
	}
}
