/*
 * Hooks the sibling UIButton's click in Awake to open the image help view, initialised with this
 * component's DataKey.
 */
using UnityEngine;

namespace MELNERIO
{
    public class ImageHelpButton : MonoBehaviour
    {
        public string DataKey;
        private void Awake()
        {
            EventDelegate.Add(this.GetComponent<UIButton>().onClick, OnImageClick);
        }
        private void OnImageClick()
        {
            var imageHelpView = ContentsViewBase.GetView<ImageHelpView>(ViewNo.kImageHelpView);
            imageHelpView.OpenView();
            imageHelpView.Initialize(DataKey);
        }
    }
}
