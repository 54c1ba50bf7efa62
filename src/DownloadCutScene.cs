/*
 * Runs the intro screen in two stages. Initialize stores the start callback and spawns the intro
 * prefab. LoadEnd, called later, saves the app version to prefs and replaces that prefab with the
 * game-start intro and its end screen. It also wires the skip and back buttons to StartGame, which
 * raises the flag read by IsStart and invokes the callback. Initialize must run before LoadEnd,
 * which destroys the prefab Initialize created.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DownloadCutScene : MonoBehaviour
    {
        private const float NEXT_CUTSCENE_TIME = 3f;
        private List<GameObject> _cutSceneList;
        private List<GameObject> _cutSceneObjectList;
        private Transform _currentPrefab;
        private Transform _introEndPrefab;
        private UIButton _startButton;
        private UIButton _startScreenButton;
        private Action _startGameDelegate;
        private int _currentCutScene;
        private int _cutSceneCount;
        private bool _isLoadEnd;
        private bool _isStart = false;

        public void LoadEnd()
        {
            DGWPlayerPrefs.SetString("AppVersion", DeviceController.GetAppVersion());

            // Removes the prefab created by Initialize; if Initialize has not run, _currentPrefab
            // is null here.
            Destroy(_currentPrefab.gameObject);

            _currentPrefab = ResourceLoader.CreatePrefab("0_Game_Start/Game_Start_Intro",
                                                         this.transform).transform;
            _introEndPrefab = ResourceLoader.CreatePrefab("0_Game_Start/Game_Start_Intro_End",
                                                          this.transform).transform;

            _startButton = _currentPrefab.Find("BTNSkip").GetComponent<UIButton>();

            _startButton.gameObject.SetActive(true);
            // Both buttons route to the same handler, and every click reaches StartGame and calls
            // the stored callback.
            EventDelegate.Add(_startButton.onClick, new EventDelegate.Callback(StartGame));

            _startScreenButton = _introEndPrefab.Find("Back").GetComponent<UIButton>();
            _startScreenButton.gameObject.SetActive(true);
            EventDelegate.Add(_startScreenButton.onClick, new EventDelegate.Callback(StartGame));

            _isLoadEnd = true;
        }

        /// <summary>
        /// Reports whether either start button has been clicked since LoadEnd wired them.
        /// </summary>
        public bool IsStart()
        {
            return _isStart;   
        }

        private void StartGame()
        {
            _isStart = true;
            _startGameDelegate();
        }

        public void Initialize(Action startGameDelegate)
        {
            _startGameDelegate = startGameDelegate;

            _currentPrefab = ResourceLoader.CreatePrefab("0_Intro/Intro",
                                                         this.transform).transform;
        }

    }
 }
