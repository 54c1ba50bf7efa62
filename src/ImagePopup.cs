/*
 * A generic popup that shows caller-supplied sprites, textures and labels and runs optional yes
 * and no actions. OnInitialize collects the widgets under three container parts and wires the yes
 * button and the inherited cancel button. OpenPopup hides every widget and clears both actions, so
 * callers set content and actions after opening. Each Set method shows widgets in order, one per
 * supplied value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public class ImagePopup : PopupBase
	{
		private enum Parts
		{
			kSprites = 1
			, kTextures
			, kLabels
			, kBtnYes = 97
		}

		private List<UISprite> _sprites;
		private List<UITexture> _textures;
		private List<UILabel> _labels;

		private UIButton _buttonYes;
		private UIButton _buttonNo;
		
		private Action _yesClickAction;
		private Action _noClickAction;

		protected override void OnInitialize()
		{
			GameObject go = null;
			go = parts[(int)Parts.kSprites];
			// Slot i in the Set methods refers to the order in which the dictionary yields its
			// values.
			_sprites = new List<UISprite>(UI.GetUIChildList<UISprite>(go).Values);
			go = parts[(int)Parts.kTextures];
			_textures = new List<UITexture>(UI.GetUIChildList<UITexture>(go).Values);
			go = parts[(int)Parts.kLabels];
			_labels = new List<UILabel>(UI.GetUIChildList<UILabel>(go).Values);

			_buttonYes = parts[(int)Parts.kBtnYes].GetComponent<UIButton>();

			if (_buttonYes != null)
			{
				EventDelegate.Add(_buttonYes.onClick, this.YesClick);
				// The action is added before the close, so the yes action runs first and the popup
				// then closes.
				EventDelegate.Add(_buttonYes.onClick, this.ClosePopup);
			}

			// Reuses the base class's cancel button and adds NoClick to its click handlers.
			_buttonNo = _cancelButton;

			if (_buttonNo != null)
			{
				EventDelegate.Add(_buttonNo.onClick, this.NoClick);
			}
		}

		public override void OpenPopup(bool isIndependent)
		{
			base.OpenPopup(isIndependent);
			
			// Reset runs after base.OpenPopup, so content or actions set before opening are
			// cleared.
			Reset();
		}

		private void Reset()
		{
			for (int i = 0; i < _sprites.Count; ++i)
			{
				_sprites[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < _textures.Count; ++i)
			{
				_textures[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < _labels.Count; ++i)
			{
				_labels[i].gameObject.SetActive(false);
			}
			SetYesClickAction(null);
			SetNoClickAction(null);
		}

		public void SetSprites(List<string> spriteNames)
		{
			// Names beyond the widget count are ignored, and fewer names leave later widgets
			// hidden. With 3 widgets and 2 names, the third stays hidden.
			for (int i = 0; i < _sprites.Count; ++i)
			{
				if (spriteNames.Count <= i)
				{
					break;
				}
				_sprites[i].spriteName = spriteNames[i];
				_sprites[i].gameObject.SetActive(true);
			}
		}

		public void SetSprite(string spriteName)
		{
			// With no sprite widgets nothing happens, and the texture and label single setters do
			// the same.
			if (_sprites.Count <= 0)
			{
				return;
			}
			_sprites[0].spriteName = spriteName;
			_sprites[0].gameObject.SetActive(true);
		}

		public void SetTextures(List<Texture> textures)
		{
			for (int i = 0; i < _textures.Count; ++i)
			{
				if (textures.Count <= i)
				{
					break;
				}
				_textures[i].mainTexture = textures[i];
				_textures[i].gameObject.SetActive(true);
			}
		}

		public void SetTexture(Texture texture)
		{
			if (_textures.Count <= 0)
			{
				return;
			}
			_textures[0].mainTexture = texture;
			_textures[0].gameObject.SetActive(true);
		}

		public void SetLabels(List<string> labelTexts)
		{
			for (int i = 0; i < _labels.Count; ++i)
			{
				if (labelTexts.Count <= i)
				{
					break;
				}
				_labels[i].text = labelTexts[i];
				_labels[i].gameObject.SetActive(true);
			}
		}

		public void SetLabel(string labelText)
		{
			if (_labels.Count <= 0)
			{
				return;
			}
			_labels[0].text = labelText;
			_labels[0].gameObject.SetActive(true);
		}

		public void SetYesClickAction(Action action)
		{
			_yesClickAction = action;
		}

		public void SetNoClickAction(Action action)
		{
			_noClickAction = action;
		}

		private void YesClick()
		{
			if(_yesClickAction != null)
			{
				_yesClickAction();
			}
		}

		private void NoClick()
		{
			if(_noClickAction != null)
			{
				_noClickAction();
			}
		}

	}
}//endo of namepsace MELNERIO
