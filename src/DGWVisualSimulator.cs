/*
 * Holds the scene-wide DGWVisualSimulator reference and reacts to game event strings. Awake
 * registers the component as Instance and OnDestroy clears it, so Instance is null before Awake
 * and after destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = System.Random;
using UnityEngine;
using MELNERIO;

namespace MELNERIO
{
	public class DGWVisualSimulator : MonoBehaviour
	{
		static DGWVisualSimulator singleton = null;
		public static DGWVisualSimulator Instance {
			get {
				return singleton;
			}
		}

		WaitForSeconds WaitForSeconds_15 = new WaitForSeconds (Util.FrameToTime (15));

		DGWGameSimulation simulator;
		bool shouldGameEnd;

		void Awake() {
			singleton = this;
		}

		void OnDestroy() {
			singleton = null;
		}

		void Start()
		{
		}

		/// <summary>
		/// Waits the time of 15 frames per pass and stops at the first check after OnGameEvent
		/// receives "GameEnded".
		/// </summary>
		IEnumerator GameCoroutine()
		{
			while( true ) {
				if( shouldGameEnd ) {
					yield break;
				}
				yield return WaitForSeconds_15;
			}
		}

		void Update()
		{
			if( simulator == null ) {
				return;
			}
		}

		MELNERIOTeam CreateTeam( BaseData.PvERound roundData )
		{
			MELNERIOTeam _ret = new MELNERIOTeam();

			for( int i = 0; i < roundData.Character.Length; i++ ) {
				var data = roundData.Character[i];
				if( data == null ) {
					continue;
				}

				if( data.ID == -1 ) {
					continue;
				}
			}
			return _ret;
		}

		/// <summary>
		/// Every event string is logged, "GameEnded" included.
		/// </summary>
		void OnGameEvent( string eventValue )
		{
			if( eventValue == "GameEnded" ) {
				shouldGameEnd = true;
			}

			Debug.Log( eventValue );
		}
	}

}
