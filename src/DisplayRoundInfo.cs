/*
 * Shows a round progress bar. Initialize first finds the child parts by index and shows the boss
 * icon only on boss stages. It then lays out one numbered label per round along the bar's
 * foreground width and places the player's face thumbnail at the current round. After that it
 * starts a coroutine. Every half second the coroutine polls the game rule's current round; when
 * the round changes, it advances the slider and tweens the face to that round's position. Every
 * field is set in Initialize, so it must run before anything else.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
    public class DisplayRoundInfo : MonoBehaviour
    {
        /// <summary>
        /// Values are keys into the child dictionary returned by UI.GetUIChildList.
        /// </summary>
        private enum Parts
        {
            kStartIcon,
            kBossIcon,
            kProgressBar,
            kCharacterTexture
        }
        private const string RoundNumberPrefabPath = "RenewalPrefab/RoundNumber_Item";
        private Dictionary<int, GameObject> _roundInfoParts;
        private GameObject _bossIconObject;
        private UISlider _dungeonProgressBar;
        private GameObject _characterTexture;
        private int _currentRound = 0;
        private int _totalRound;
        /// <summary>
        /// Horizontal distance between neighbouring round labels, in the bar's local units.
        /// </summary>
        private float _prefabRoundGap = 0;
        /// <summary>
        /// Slider value added per round, so that the last round index gives a value of 1.
        /// </summary>
        private float _progressRoundGap = 0;
        private float _progressStartX = 0;

        public void Initialize(bool isBossStage)
        { 
            _roundInfoParts = UI.GetUIChildList<GameObject>(this.gameObject);
            _bossIconObject = _roundInfoParts[(int)Parts.kBossIcon];
            _dungeonProgressBar = _roundInfoParts[(int)Parts.kProgressBar].GetComponent<UISlider>();
            _characterTexture = _roundInfoParts[(int)Parts.kCharacterTexture];

            _bossIconObject.SetActive(isBossStage);

            float dungeonProgressWidth = _dungeonProgressBar.foregroundWidget.width;
            _progressStartX = _dungeonProgressBar.foregroundWidget.transform.localPosition.x;
            _totalRound = DGWGameRule.Instance.TotalRound;
            // Example: width 300 and 4 rounds give a gap of 100, so labels sit at start, +100,
            // +200 and +300, with the first and last rounds on the bar's two ends. The slider step
            // is then 1/3.
            _prefabRoundGap = dungeonProgressWidth / (_totalRound - 1);
            _progressRoundGap = 1f / (_totalRound - 1);
            // Both the gaps and _progressStartX must be set before these calls, because both
            // layout methods read them.
            RoundNumberSetting();
            FaceCharacterSetting();

            StartCoroutine(CurrentRoundSituation());
        }

        private IEnumerator CurrentRoundSituation()
        {      
            // Rounds are 0-based here, so the loop ends once the last round (index _totalRound -
            // 1) has been shown.
            while (_currentRound < _totalRound - 1)
            {
                // Only a change in round triggers an update, so the tween is not restarted on
                // every poll.
                if (_currentRound != DGWGameRule.Instance.CurrentRound)
                {
                    _currentRound = DGWGameRule.Instance.CurrentRound;
                    CurrentRoundUISetting();
                    Debug.LogWarning("CurrentRoundSituation : " + _currentRound + " AA :  " + _totalRound);
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void CurrentRoundUISetting()
        {
            // Example: round 2 of 4 gives 2 × 1/3 ≈ 0.67.
            _dungeonProgressBar.value = _progressRoundGap * _currentRound;

            // The labels are created under the bar and so omit the bar's own x, but this position
            // adds it. The y and z coordinates are forced to 0.
            Vector3 position = new Vector3(_dungeonProgressBar.transform.localPosition.x + _progressStartX + (_currentRound * _prefabRoundGap)
                                           , 0, 0);
                         
            // Moves in local space with a spring ease, so the face overshoots slightly before
            // settling on the round.
            iTween.MoveTo(_characterTexture.gameObject,
                          iTween.Hash("position", position, "islocal", true, "easetype", iTween.EaseType.spring));
        }

        private void FaceCharacterSetting()
        {
            var faceID = SelfInfo.Instance.GetFaceCharacter().ID;
            var faceCharacter = Singleton<BaseData>.Instance.GetCharacter(faceID);
            var faceTexture = Util.GetThumbnailTexture(faceCharacter.ImageName);

            _characterTexture.GetComponent<UITexture>().mainTexture = faceTexture;
            // At this point _currentRound is still 0, so the face starts over the first round's
            // label.
            _characterTexture.transform.localPosition = new Vector3(_dungeonProgressBar.transform.localPosition.x +
                                                                    _progressStartX + _currentRound * _prefabRoundGap, 0, 0);
        }

        private void RoundNumberSetting()
        {   
            GameObject temporaryPrefab = null;

            // Labels show 1-based numbers, while positions use the 0-based index.
            for (int i = 0; i < _totalRound; i++)
            {
                temporaryPrefab = ResourceLoader.CreatePrefab(RoundNumberPrefabPath,
                                                              _dungeonProgressBar.transform);
                temporaryPrefab.GetComponent<UILabel>().text = (i + 1).ToString();
                temporaryPrefab.transform.localPosition = new Vector3(_progressStartX + (i * _prefabRoundGap), 0, 0);
            }

            // Starts the bar empty, matching round 0.
            _dungeonProgressBar.value = 0;
        }

    }

}
