/*
 * Fills one row of a ranking list with one user's data. SetData first calls Initialize to look up
 * the row's child widgets by part ID. It then writes the rank, name, guild, score and level text,
 * tints a frame for the top three ranks and loads a face thumbnail from a hero ID. The user number
 * and optional callback it stores are used only when the face button is clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// ランキング画面用リストアイテムコントロール.
	/// </summary>
	public class RankingInfoListItem : MonoBehaviour
	{
    #region Enum

    /// <summary>
    /// パーツID.
    /// </summary>
    enum Parts
    {
      kUserRanking        = 1,    /// ユーザーランク.
      kUserName           = 2,    /// ユーザー名.
      kUserLevel          = 3,    /// ユーザーレベル.
      kUserFaceCharacter  = 4,    /// ユーザー顔画像.
      kUserVisitButton    = 5,    /// ユーザーのもとを訪れるボタン.
      kUserGuildName      = 6,    /// ユーザーのギルド名.
      kUserScore          = 7,    /// ユーザーのスコア.
      kTopRankerFrame     = 10,   /// 上位ランカー枠
    }

    #endregion

    /// <summary>
    /// Child objects keyed by the int values of Parts; each Dictionary lookup in Initialize throws
    /// if that key is absent.
    /// </summary>
    Dictionary<int, GameObject> _parts;
    UILabel         _userRanking;
		UILabel         _userName;
		UILabel         _userLevel;
		UITexture       _userFaceCharacter;
		UIButton        _userFaceCharacterButton;
    UILabel         _userGuildName;
    UILabel         _userScore;
    UISprite        _topRankFrame;
    ulong           _usn;
    Action<ulong>   _thumbnailClickAction;
		
		/// <summary>
		/// Resolves the widgets from _parts and hooks the face button to visiBtnClick; SetData
		/// calls it first, so the widgets are set before any text is written.
		/// </summary>
		public void Initialize()
		{
			_parts = UI.GetUIChildList<GameObject>(gameObject);

			_userRanking = _parts[ (int)Parts.kUserRanking ].GetComponent<UILabel>();
      _userName    = _parts[ (int)Parts.kUserName ].GetComponent<UILabel>();
      _userLevel   = _parts[ (int)Parts.kUserLevel ].GetComponent<UILabel>();

			_userFaceCharacter = _parts[ (int)Parts.kUserFaceCharacter ].GetComponent<UITexture>();
			_userFaceCharacterButton = _parts[ (int)Parts.kUserVisitButton ].GetComponent<UIButton>();
			EventDelegate.Add( _userFaceCharacterButton.onClick , visiBtnClick );

      _userGuildName = _parts[ (int)Parts.kUserGuildName ].GetComponent<UILabel>();
      _userScore     = _parts[ (int)Parts.kUserScore ].GetComponent<UILabel>();

      _topRankFrame  = _parts[ (int)Parts.kTopRankerFrame ].GetComponent<UISprite>();
    }

    public void SetData( ulong usn, int ranking, string name, string guildName, int score, string level, int faceHeroID, Action<ulong> clickAction = null )
    {
      Initialize();

      _usn = usn;
      // A zero rank shows "-" instead of a number, so ranking 0 gives "-" and ranking 12 gives
      // "12"; score follows the same rule.
      _userRanking.text = ranking == 0 ? "-" : ranking.ToString();
			_userName.text = name;
      _userGuildName.text = guildName;
      _userScore.text = score == 0 ? "-" : score.ToString();
      _userLevel.text = level;
      SetTopRankFrame( ranking );
      SetFaceCharacterThumbnail( faceHeroID );
      // Read only when the button is clicked; leaving it null keeps the default friend-list visit.
      _thumbnailClickAction = clickAction;
    }

    void SetTopRankFrame( int rank )
    {
      // Only ranks 1 to 3 show the frame; 0 or 4 hides it, so a row that is filled again with a
      // lower rank loses its old frame.
      if( rank >= 1 && rank <= 3 )
      {
        _topRankFrame.gameObject.SetActive( true );
        // Color.clear is only a starting value, since the switch overwrites it for every rank that
        // gets here.
        Color32 color = Color.clear;
        switch( rank )
        {
        case 1:
          color = new Color32( 0xFF, 0xB0, 0x13, 0xFF );
          break;
        case 2:
          color = new Color32( 0xFF, 0xFF, 0xFF, 0xFF );
          break;
        case 3:
          color = new Color32( 0xE3, 0x67, 0x43, 0xFF );
          break;
        }
        _topRankFrame.color = color;
      }
      else
      {
        _topRankFrame.gameObject.SetActive( false );
      }
    }

    void SetFaceCharacterThumbnail( int ID )
    {
      var hero = Singleton<BaseData>.Instance.GetCharacter( ID );
      // Stays null when no character matches ID, so an earlier thumbnail is cleared rather than
      // kept.
      Texture thumbnail = null;
      if( hero != null )
      {
        thumbnail = Util.GetThumbnailTexture( hero.ImageName );
      }
      _userFaceCharacter.mainTexture = thumbnail;
    }

    /// <summary>
    /// Uses the _usn from the most recent SetData call.
    /// </summary>
    void visiBtnClick()
    {
      // A supplied callback receives the user number; otherwise the user is visited through the
      // friend list.
      if( _thumbnailClickAction != null )
      {
        _thumbnailClickAction( _usn );
      }
      else
      {
        SelfInfo.Instance.FriendListInfo.Visit( _usn );
      }
    }
	}

}
