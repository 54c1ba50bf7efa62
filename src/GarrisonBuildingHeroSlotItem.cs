/*
 * Controls one hero slot of a garrison building: a background, a hero thumbnail, and lock,
 * unusable, error and open-level overlays that are shown or hidden as GameObjects. Initialize must
 * run first. It caches the child parts by HeroSlotPart key and hooks the caller's delegate to the
 * slot's button, and every other method indexes that cache.
 */
using UnityEngine;
using System.Collections.Generic;
using _Lang = DGW.DGWDataStorage;

namespace MELNERIO
{
	public class GarrisonBuildingHeroSlotItem : MonoBehaviour
	{
		/// <summary>
		/// Keys into the child dictionary; the comments name the component a part carries, and the
		/// unmarked parts are only switched active or inactive.
		/// </summary>
		private enum HeroSlotPart
		{
			kBackground = 0,			// UISprite
			kThumbnail = 1,				// UITexture
			kLock = 2,
			kUnusable = 3,
			kOpenLevel = 4,
			
			kError = 99,
		}
		
		//================================================================================================
		//
		// Global variables
		//
		//================================================================================================

		private Dictionary<int, GameObject> _heroSlotParts = null;
		private UISprite _background = null;
		private UITexture _heroThumbnail = null;
		private UILabel _openLevel = null;
		
		
		//================================================================================================
		//
		// Property method
		//
		//================================================================================================
		
		public UISprite Background {
			get { return _background; }
		}
		public UITexture HeroThumbnail {
			get { return _heroThumbnail; }
		}

		
		//================================================================================================
		//
		// Public methods
		//
		//================================================================================================
		
		public void Initialize(EventDelegate eventDelegate)
		{
			_heroSlotParts = UI.GetUIChildList<GameObject>(gameObject);
			_background = _heroSlotParts[(int)HeroSlotPart.kBackground].GetComponent<UISprite>();
			_heroThumbnail = _heroSlotParts[(int)HeroSlotPart.kThumbnail].GetComponent<UITexture>();
			_openLevel = _heroSlotParts[(int)HeroSlotPart.kOpenLevel].GetComponent<UILabel>();
			
			var button = gameObject.GetComponent<UIButton>();
			EventDelegate.Add(button.onClick, eventDelegate);
		}

		/// <summary>
		/// Hides the thumbnail and drops its texture reference, so an empty slot shows no hero.
		/// </summary>
		public void ResetHeroThumbnail()
		{
			_heroSlotParts[(int)HeroSlotPart.kThumbnail].SetActive(false);
			_heroThumbnail.mainTexture = null;
		}
		
		public void SetHeroThumbnail(string heroImageName)
		{
			_heroSlotParts[(int)HeroSlotPart.kThumbnail].SetActive(true);
			_heroThumbnail.mainTexture = Util.GetThumbnailTexture(heroImageName);
		}
		
		/// <summary>
		/// Unlocking also clears the open-level text, so SetLock(false) after SetOpenLevel(5)
		/// leaves the label empty.
		/// </summary>
		public void SetLock(bool isLock)
		{
			_heroSlotParts[(int)HeroSlotPart.kLock].SetActive(isLock);
			
			if (false == isLock) {
				ResetOpenLevel();
			}
		}
		
		public void SetUnusable(bool isUnusable)
		{
			_heroSlotParts[(int)HeroSlotPart.kUnusable].SetActive(isUnusable);	
		}
		
		public void ResetOpenLevel()
		{
			_openLevel.text = string.Empty;
		}
		
		public void SetOpenLevel(int level)
		{
			// Level 0 returns without writing and keeps whatever text the label already holds.
			if (level == 0) {
				return;
			}
			// Formats localized string 125 with "." and the level as its arguments.
			_openLevel.text = Util.StringFormat(_Lang.Str(125), "." , level.ToString());
		}
		
		public void SetError(bool isError)
		{
			_heroSlotParts[(int)HeroSlotPart.kError].SetActive(isError);
		}
	}
}
