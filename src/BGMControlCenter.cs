/*
 * Plays one background track at a time on an AudioSource added to a persistent object, which
 * Instance creates on first use. SetMusic stores the requested name and loop flag, then starts a
 * coroutine. The coroutine fades out the current clip, loads the new one through Util.GetBGMAudio
 * and starts it at a volume set by a game option. Requests made while it runs only overwrite the
 * pending name, so the last one wins.
 */
using UnityEngine;
using System.Collections;

namespace MELNERIO
{
    public class BGMControlCenter : MonoBehaviour
    {
        private static BGMControlCenter singleton;
        private AudioSource source;
		private Coroutine currentCoroutine = null;
        private float origVol;

        private string currentPlayingMusic = string.Empty;
        private string transitioningMusic = string.Empty;

        private bool shouldLoop = true;
		private float originVolume = 1f;

        public static BGMControlCenter Instance
        {
            get
            {
                // Awake runs inside AddComponent, so source exists before the getter returns.
                if (singleton == null)
                {
                    GameObject obj = new GameObject("BGMController_DontTouch");
                    singleton = obj.AddComponent<BGMControlCenter>();
                }

                return singleton;
            }
        }

        public static string INTRO = "intro";
        public static string LOBBY_DAYTIME = "lobbyBgm";
        public static string LOBBY_NIGHT = "lobbyNightBgm";
        public static string VICTORY_SOUND = "victoryPangpare";
        public static string EASY_BATTLE_GROUND = "inGameNormalBtl";
        public static string NORMAL_BATTLE_GROUND = "inGameBgm";
        public static string HARD_BATTLE_GROUND = "inGameBgm";
        public static string SANDWORM_RAID_BGM = "swraid";
        public static string BOSS_THEME = "heroBgm";

        void Awake()
        {
            DontDestroyOnLoad(gameObject); 
            
			source = gameObject.AddComponent<AudioSource>();
            source.loop = true;
            source.volume = 0.3f;
        }

        void OnDestroy()
        {
            // Clearing the reference lets the next Instance access build a fresh object.
            singleton = null;
        }

        public void SetBGMOnOff(bool value)
        {
            if (value)
            {
                source.volume = 1f;
            }
            else
            {
                source.volume = 0f;
            }
        }

        public void SetMusic(string value, bool doIHaveToLoop = true)
        {
            // Compares against the finished track, not the pending one, so a request during a
            // transition still replaces the pending name.
            if (currentPlayingMusic == value)
                return;

            if (currentCoroutine != null)
            {
                // The running sequence reads these fields only after its fade, so it picks up this
                // newer request.
                transitioningMusic = value;
                shouldLoop = doIHaveToLoop;
                return;
            }

            transitioningMusic = value;
            shouldLoop = doIHaveToLoop;
            
            currentCoroutine = StartCoroutine("MusicTransitionSequence");
        }

        public IEnumerator MusicDecrease()
        {
            // MusicIncrease fades back up to this value; called first, it sees origVol at 0, skips
            // its loop and sets volume to 0.
            origVol = source.volume;
            while (source.volume > 0)
            {
                source.volume -= Time.deltaTime;
                yield return null;
            }
        }

        public IEnumerator MusicIncrease()
        {
            while (source.volume < origVol)
            {
                source.volume += Time.deltaTime;
                yield return null;
            }
            source.volume = origVol;
        }

        IEnumerator MusicTransitionSequence()
        {
            // A coroutine runs at once up to its first yield: without this one, a track that starts
            // at once would end the sequence before SetMusic keeps it in currentCoroutine, and every
            // later SetMusic would wait for a sequence that has ended.
            yield return null;
			if (source.isPlaying) {
				while (source.volume > 0f) {
					// With originVolume 1 the fade drops one unit per second, so 0.3 reaches zero
					// in about 0.3 s.
					source.volume -= originVolume * Time.deltaTime;
					yield return null;
				}
			}

            AudioClip clipToPlay = Util.GetBGMAudio(transitioningMusic);

            if (clipToPlay == null)
            {
                // Clearing state here lets the next SetMusic start a new sequence.
                currentPlayingMusic = null;
                currentCoroutine = null;
                transitioningMusic = null;
                yield break;
            }

            source.clip = clipToPlay;
			// Overrides any volume set by SetBGMOnOff.
			source.volume = MonoSingleton<GameOptionController>.Instance.GetSettingBoolean(GameOptionController.STATUS.GAME_OPTION_NUM) ? originVolume : 0f;
            source.Play();
            source.loop = shouldLoop;

            currentPlayingMusic = transitioningMusic;
            // Only after this can SetMusic start another sequence.
            currentCoroutine = null;
            transitioningMusic = null;
        }
    }
}
