/*
 * Fans a row of menu items out of an icon on click. Awake gathers children keyed by index, hides
 * them and shrinks the background to zero. Each click flips the open state, tweens items to
 * staggered x positions or back to 0, scales the background and spins the icon once. Items are
 * hidden on close only after the last tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class GooglePlayGameButtonDirection : MonoBehaviour
    {
        private enum Parts
        {
            /// <summary>
            /// MenuItemCount is not a child key; it is the number of items, which are keyed 0 to 2.
            /// Background and GoogleIcon are actual child keys.
            /// </summary>
            MenuItemCount = 3,
            Background = 50,
            GoogleIcon = 51
        }
        private const float MenuItemStartX = -70f;
        private const float MenuItemGap = 80f;
        private Dictionary<int, GameObject> _menuItemDictionary;
        private GameObject _googleIcon;
        private GameObject _backGround;
        private bool _isMenuOpen = false;

        private void Awake()
        {
            _menuItemDictionary = UI.GetUIChildList<GameObject>(this.gameObject);

            _googleIcon = _menuItemDictionary[(int)Parts.GoogleIcon];
            _backGround = _menuItemDictionary[(int)Parts.Background];


            ActiveMenuItem(false);
            _backGround.transform.localScale = Vector3.zero;
        }

        private void OnClick()
        {
            _isMenuOpen = !_isMenuOpen;

            BeginMenuItemDirection();
        }

        private void BeginMenuItemDirection()
        {
            // Items must be active before they move outward. On close, deactivation waits for
            // TweenEnd so that the slide back stays visible.
            if (_isMenuOpen) ActiveMenuItem(true);

            Vector3 v3 = Vector3.zero; 
            for (var i = 0; i < (int)Parts.MenuItemCount; ++i)
            {
                v3.x = 0f; 
                // Example: i = 0, 1, 2 give x = -70, -150, -230.
                if (_isMenuOpen) v3.x = MenuItemStartX - (MenuItemGap * i);
                
                // Durations are 0.05, 0.10 and 0.15 seconds, so the last item finishes last; that
                // is why only its tween gets the finish callback.
                var tweenMove = TweenPosition.Begin(_menuItemDictionary[i], 0.05f + (0.05f * i), v3);
                if (i == (int)Parts.MenuItemCount - 1)
                    tweenMove.SetOnFinished(TweenEnd);
            }

            var scale = Vector3.zero;

            if (_isMenuOpen)
                scale = Vector3.one;
            
            TweenScale.Begin(_backGround, .15f, scale);

            // Resets the rotation so each click spins a full 360 degrees from the same starting
            // angle.
            _googleIcon.transform.localRotation = Quaternion.identity;

            var r = Vector3.zero;
            r.z = 360;

            iTween.RotateAdd(_googleIcon, r, 0.2f);
        }

        private void TweenEnd()
        {
            ActiveMenuItem(_isMenuOpen);
        }

        private void ActiveMenuItem(bool isActive)
        {
            GameObject go = null;
            // Toggles every child in the dictionary, including the background and icon, which are
            // then forced back on.
            IDictionaryEnumerator enumerator = _menuItemDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                go = enumerator.Value as GameObject;
                go.SetActive(isActive);
            }

            _googleIcon.SetActive(true);
            _backGround.SetActive(true);
        }
    }
}
