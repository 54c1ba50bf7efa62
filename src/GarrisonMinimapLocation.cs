/*
 * Draws one location on the garrison minimap as bare ground, a lock mark, or a building with
 * working and completion effects, and reports clicks with the location's number. Initialize
 * instantiates the location-parts prefab as a child and caches three levels of parts: this
 * object's children, the prefab's children and the building subtree. SetLocation resets the view
 * and stores the number and callback, and SetLocationData shows a building. When a work end time
 * is given, a coroutine polls ServerTime until it has passed and then shows completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
	public class GarrisonMinimapLocation : MonoBehaviour
	{
		private enum Parts 
		{		
			kGround = 0,		// UISprite
			kLocationParts = 1,
		}
		
		/// <summary>
		/// Keys inside the instantiated prefab; BuildingParts are keys one level deeper, under
		/// kBuildingParts.
		/// </summary>
		private enum LocationParts
		{
			kLockMark = 1,
			kBuildingParts = 2,
		}
		
		private enum BuildingParts
		{
			kImage = 1,			// UISprite
			kName = 2,			// UILabel
			kWorkingEffect = 3,	// UISprite
			kCompleteEffect = 4,
		}
		
		
		//================================================================================================
		//
		// Global variables
		//
		//================================================================================================

		private const string GARRISON_LOCATION_PARTS = "Prefab/GarrisonLocationParts";
		
		private Dictionary<int, GameObject> _parts = null;
		private Dictionary<int, GameObject> _locationParts = null;
		private Dictionary<int, GameObject> _buildingParts = null;
		private System.Action<int> _buttonAction = null;
		
		private UISprite _groundImage = null;
		private GameObject _lockGameObject = null;
		private GameObject _buildingRootGameObject = null;
		private UISprite _buildingImage = null;
		private UILabel _buildingName = null;
		private UISprite _buildingWorkingEffect = null;
		private GameObject _buildingWorkComplete = null;
		
		/// <summary>
		/// End of the current work, converted to UTC; CheckWorkState adds one second before
		/// comparing it with ServerTime.Now.
		/// </summary>
		private DateTime _workingEndTime;
		
		
		private bool _isInitialize = false;
		private int _lsn = 0;
		
		//================================================================================================
		//
		// Public methods
		//
		//================================================================================================	
		public void Initialize()
		{	
			// SetLocation checks this flag and calls Initialize only while it is false.
			_isInitialize = true;
			
			// The prefab is created and renamed before UI.GetUIChildList runs, so the child
			// dictionary is built with the new name in place.
			var locationParts = ResourceLoader.CreatePrefab(GARRISON_LOCATION_PARTS, transform);
			locationParts.name = "01_LocationParts";
			EventDelegate.Add(locationParts.GetComponent<UIButton>().onClick, Click);
			
			
			_parts = UI.GetUIChildList<GameObject>(gameObject);
			// kLocationParts has to resolve to the instantiated prefab for the nested lookups
			// below to reach the lock mark and the building subtree.
			_locationParts = UI.GetUIChildList<GameObject>(_parts[(int)Parts.kLocationParts]);
			_buildingParts = UI.GetUIChildList<GameObject>(_locationParts[(int)LocationParts.kBuildingParts]);
			
			_groundImage			= _parts[(int)Parts.kGround].GetComponent<UISprite>();
			_lockGameObject 		= _locationParts[(int)LocationParts.kLockMark];
			_buildingRootGameObject = _locationParts[(int)LocationParts.kBuildingParts];
			
			_buildingImage 			= _buildingParts[(int)BuildingParts.kImage].GetComponent<UISprite>();
			_buildingName  			= _buildingParts[(int)BuildingParts.kName].GetComponent<UILabel>();
			_buildingWorkingEffect	= _buildingParts[(int)BuildingParts.kWorkingEffect].GetComponent<UISprite>(); 
			_buildingWorkComplete	= _buildingParts[(int)BuildingParts.kCompleteEffect];
		}
		
		public void SetLocation(int lsn, System.Action<int> buttonAction)
		{
			if (_isInitialize == false) {
				Initialize();
			}
			
			_lsn = lsn;
			_buttonAction = buttonAction;

			// Resets to ground only, with the building, working effect and completion marker
			// hidden; the lock mark is left as it was.
			_groundImage.gameObject.SetActive(true);
			_buildingRootGameObject.SetActive(false);
			_buildingWorkingEffect.gameObject.SetActive(false);
			_buildingWorkComplete.SetActive(false);
		}
		
		public void UnlockLocation()
		{
			_lockGameObject.SetActive(false);	
		}
		
		public void SetLocationData(int bsn, string buildingImageName, string acquireTime)
		{
			_lockGameObject.SetActive(false);
			
			// bsn 0 means no building: the building root is hidden and the ground stays as
			// SetLocation left it.
			bool isBuilding = (bsn != 0);
			_buildingRootGameObject.SetActive(isBuilding);
			
			if (false == isBuilding) {
				return;
			}
			
			_groundImage.gameObject.SetActive(false);
			_buildingImage.spriteName = buildingImageName; 
			_buildingName.text = string.Empty;
			// The working effect reuses the building's sprite name and replaces the still image
			// while work runs.
			_buildingWorkingEffect.spriteName = buildingImageName;
			_buildingImage.gameObject.SetActive(true);
			
			// A null or empty acquireTime leaves the still image shown and starts no polling.
			if(string.IsNullOrEmpty(acquireTime) == false) {
				_workingEndTime = DateTime.Parse(acquireTime).ToUniversalTime();
				_buildingImage.gameObject.SetActive(false);
				_buildingWorkingEffect.gameObject.SetActive(true);
				
				StartCoroutine(CheckWorkState());
			}
		}
		
		private IEnumerator CheckWorkState()
		{
			// Recomputed on each pass; the extra 1000 ms makes completion appear one second after
			// the parsed end, e.g. for end time T it shows from T + 1 s server time.
			TimeSpan remainingTime = _workingEndTime.AddMilliseconds(1000) - ServerTime.Now;
			Debug.LogWarning("GarrisonMinimapLocation remainingTime.TotalMinutes " + remainingTime.TotalMinutes);
			
			if (remainingTime.TotalMilliseconds <= 0) {
				_buildingWorkingEffect.gameObject.SetActive(false);
				_buildingImage.gameObject.SetActive(true);
				_buildingWorkComplete.SetActive(true);
				Debug.LogWarning("GarrisonMinimapLocation Working End");
			}
			
			// A new coroutine starts only if time remained at the top of this pass; once the
			// remainder is zero or less, the completion parts are shown and polling stops.
			yield return new WaitForSeconds(remainingTime.Seconds);
			
			if (remainingTime.TotalMilliseconds > 0) {
				StartCoroutine(CheckWorkState());
			}
		}

		private void Click()
		{
			if (_buttonAction != null) {
				_buttonAction.Invoke(_lsn);
			}	
		}
		
		public UISprite GetGroundImageSprite()
		{
			return _groundImage;
		}
		
		public UISprite GetBuildingImageSprite()
		{
			return _buildingImage;
		}
	}
}
