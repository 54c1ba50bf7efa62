/*
 * Shows one congratulation popup at a time, either a level-up summary or a feature-unlock notice,
 * and queues any that arrive while one is up. Callers go through Instance, which builds the popup
 * from its prefab on first use, then call InsertPopup, which shows the content or queues it
 * according to the static IsPopupActive flag. A tap runs OnClick, which after half a second
 * invokes the current end action, then shows the next queued content on the same object or
 * destroys the object and clears the flag. The queue and the flag are static, so they outlive any
 * one instance.
 */
using UnityEngine;
using System;
using System.Collections;
using static MELNERIO.BaseData;
using System.Collections.Generic;

namespace MELNERIO
{
	// 모든 컨텐츠에서 레벨업 등 특정 정보 팝업을 하나의 팝업에서 처리.
	public class CongratPopUp : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UIPanel PopupPanel;
		public GameObject MainTrans;

		// 레벨업 팝업용 UI
		public GameObject LevelUpTrans;
		public UITexture CharImage;
		public UILabel NickLabel;
		public UILabel LevelLabel;
		public UILabel ItemInvenLabel;
		public UILabel DevaInvenLabel;
		public UILabel MaxAPLabel;

		// 기능 해금 팝업용 UI
		public GameObject ContentsUnlockTrans;
		public UITexture ContentsImage;
		public UILabel ContentsDesc;

		/// <summary>
		/// Set by ShowText to the end action of the popup on screen, and replaced for each queued
		/// popup.
		/// </summary>
		public Action ActionEnd;

		/// <summary>
		/// Stops repeated taps from starting more than one exit while the delay runs; it is reset
		/// only when the next queued popup is shown.
		/// </summary>
		private bool isExiting = false;

		private static CongratPopUp _instance = null;
		private static Queue<Content> contentQueue = new Queue<Content>();

		public static bool IsPopupActive = false;

		static CongratPopUp CreateInstance()
		{
			_instance = Util.CreatePrefabOnUI("InGamePrefab/Global/InGameUI/CongratPopUp", true).GetComponent<CongratPopUp>();

			return _instance;
		}

		public static CongratPopUp Instance
		{
			get
			{
				// Created lazily; OnDestroy nulls the field so that the next access builds a fresh
				// popup.
				if( _instance == null)
				{
					_instance = CreateInstance();
				}
				
				return _instance;
			}
		}

		protected void OnDestroy()
		{
			_instance = null;
			// A popup gone with its scene (before its tap) no longer holds back the next one.
			IsPopupActive = false;
		}

		public enum INFO_TYPE
		{
			None,
			LevelUp,
			ContentsUnlock
		}

		// public 으로 팝업띄우는 엔드포인트.
		public void InsertPopup( INFO_TYPE type, string title, string desc = "", string image = "", Action endAction = null )
		{
			// 현재 팝업이 떠있으면 큐에 추가
			if( IsPopupActive )
			{
				// IsPopupActive is static, so content inserted while any popup is up waits in the
				// queue in arrival order.
				contentQueue.Enqueue(new Content(type, title, desc, image, endAction));
			}
			else
			{
				ShowText( type, title, desc, image, endAction );
				IsPopupActive = true;
			}
		}

		void NextPopup()
		{
			Content nextContent = contentQueue.Dequeue();
			ShowText(nextContent.InfoType, nextContent.Title, nextContent.Desc, nextContent.ImageName, nextContent.EndAction);
		}

		void ShowText( INFO_TYPE type, string title, string desc, string image, Action endAction )
		{
			// Starts hidden and scaled to zero so the tweens below fade it in over 0.4s and grow
			// it over 0.2s.
			PopupPanel.alpha = 0f;
			MainTrans.transform.localScale = Vector2.zero;

			Util.PlayAudio("Audio_Global", "congratReward", 1f);

			TitleLabel.text = title;

			// INFO_TYPE.None sets neither layout, so only the title changes.
			switch( type )
			{
				case INFO_TYPE.LevelUp:
				{
					SetLevelUpPopup();
					break;
				}
				
				case INFO_TYPE.ContentsUnlock:
				{
					SetContentsUnlockPopup(image, desc);
					break;
				}
			}

			// 움직여라! 팝업아!
			TweenAlpha.Begin( PopupPanel.gameObject, 0.4f, 1.0f );
			TweenScale.Begin( MainTrans, 0.2f, Vector3.one );

			ActionEnd = endAction;
		}

		void SetLevelUpPopup()
		{
			LevelUpTrans.SetActive( true );
			ContentsUnlockTrans.SetActive( false );

			int curLvl = SelfInfo.Instance.UserInfo.Lv;
			
			// Master data is looked up by the normal deck's selected index plus one.
			MasterTableData selCharBase = Singleton<BaseData>.Instance.GetMasterData( SelfInfo.Instance.HeroDeckInfoList[ SelfInfo.DeckName.Normal ].SelCharDeckIdx + 1 );
			
			CharImage.mainTexture = (Texture)ResourceLoader.LoadResource( Util.StringFormat("BundleResources/", selCharBase.MasterThumbnail) );
			NickLabel.text = SelfInfo.Instance.UserInfo.Nick;
			LevelLabel.text = curLvl.ToString();
			
			// Shows the item inventory, hero inventory and action point caps for the player's
			// current level.
			ItemInvenLabel.text = Util.GetNumberStr( Singleton<BaseData>.Instance.GetUserItemInventoryCap( curLvl ) );
			DevaInvenLabel.text = Util.GetNumberStr( Singleton<BaseData>.Instance.GetUserHeroInventoryCap( curLvl ) );
			MaxAPLabel.text = Util.GetNumberStr( Singleton<BaseData>.Instance.GetUserMaxActionPointCap( curLvl ) );
		}

		void SetContentsUnlockPopup(string image, string desc)
		{
			LevelUpTrans.SetActive( false );
			ContentsUnlockTrans.SetActive( true );

			ContentsImage.mainTexture = Util.GetBackgroundTexture( image );
			ContentsDesc.text = desc;
		}

		public void OnClick()
		{
			if( isExiting )
				return;

			isExiting = true;
			StartCoroutine( ExitSequence() );
		}

		IEnumerator ExitSequence()
		{
			yield return new WaitForSeconds( 0.5f );

			// The end action runs before the next popup is chosen, so content it inserts lands in
			// the queue and is then shown in turn.
			if(ActionEnd != null)
				ActionEnd();

			if( contentQueue.Count > 0 )
			{
				NextPopup();
				isExiting = false;
			}
			else
			{
				IsPopupActive = false;
				Destroy( gameObject );
			}
		}

		/// <summary>
		/// Holds the arguments of one InsertPopup call until NextPopup shows them.
		/// </summary>
		public class Content
		{
			public Content(INFO_TYPE type, string title, string desc, string image, Action endAction)
			{
				InfoType = type;
				Title = title;
				Desc = desc;
				ImageName = image;
				EndAction = endAction;
			}

			public INFO_TYPE InfoType{ get; private set; }

			public string Title{ get; private set; }
			
			public string Desc{ get; private set; }
			
			public string ImageName{ get; private set; }

			public Action EndAction{ get; private set;}
		}
	}
}
