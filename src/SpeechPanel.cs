using System;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The speech box of the stories and the tutorials (UIPrefab/SpeechPanel, made in the scene on
	/// first use): one line at a time with its speaker's name and picture (left or right, its size,
	/// flipped), the next line on the next button; after the last it goes and the speech's end runs.
	/// </summary>
	public class SpeechPanel : MonoBehaviour
	{
		public enum Type
		{
			Normal,
		}

		private enum Parts
		{
			Portrait = 1,
			Name,
			Speech,
			Next,
		}

		private const float PORTRAIT_X = 400f;

		private static SpeechPanel _instance;

		private string[] _speeches;
		private string[] _textures;
		private string[] _names;
		private bool[] _isLeft;
		private float[] _sizes;
		private bool[] _flips;
		private Action _onEnd;
		private int _line;

		public static SpeechPanel Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Util.CreatePrefabOnUI("UIPrefab/SpeechPanel", false).GetComponent<SpeechPanel>();
					EventDelegate.Add(_instance.Part(Parts.Next).GetComponent<UIButton>().onClick, _instance.NextLine);
				}
				return _instance;
			}
		}

		public void SetSpeech(Type type, string[] speeches, Action onEnd, string[] textures, string[] names, bool[] isLeft, float[] sizes, bool[] flips)
		{
			_speeches = speeches;
			_onEnd = onEnd;
			_textures = textures;
			_names = names;
			_isLeft = isLeft;
			_sizes = sizes;
			_flips = flips;
			_line = 0;
			gameObject.SetActive(true);
			ShowLine();
		}

		private void ShowLine()
		{
			if (_line >= _speeches.Length)
			{
				gameObject.SetActive(false);
				_onEnd();
				return;
			}
			Part(Parts.Name).GetComponent<UILabel>().text = _names[_line];
			Part(Parts.Speech).GetComponent<UILabel>().text = _speeches[_line];
			Transform portrait = Part(Parts.Portrait).transform;
			portrait.GetComponent<UITexture>().mainTexture = Resources.Load<Texture>("Texture/Speech/" + _textures[_line]);
			portrait.localPosition = new Vector3(_isLeft[_line] ? -PORTRAIT_X : PORTRAIT_X, 0f, 0f);
			portrait.localScale = new Vector3(_flips[_line] ? -_sizes[_line] : _sizes[_line], _sizes[_line], 1f);
		}

		private void NextLine()
		{
			_line++;
			ShowLine();
		}

		private GameObject Part(Parts part)
		{
			return UI.GetUIChildList<GameObject>(gameObject)[(int)part];
		}
	}
}
