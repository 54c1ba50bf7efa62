using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The story told at points of the game (a battle's start, a round's start, its end). The
	/// battle asks for the story of a point and goes on when it has been told. The stories are the
	/// scripts that Resources/Story/StoryList names (StoryItem reads them); at a point, the first
	/// by priority that has not ended, whose preconditions hold and that has a telling for the
	/// point tells it; with none the battle goes on at once.
	/// </summary>
	public class StoryManager : MonoSingleton<StoryManager>
	{
		public enum EventEntry
		{
			Battle_BeforeStart,
			Battle_RoundStart,
			Battle_Ended,
		}

		private List<StoryItem> _stories;
		private bool _runEntryDelegate;

		private void Awake()
		{
			_stories = new List<StoryItem>();
			foreach (string line in Resources.Load<TextAsset>("Story/StoryList").text.Split('\n'))
			{
				string name = line.Trim();
				if (name.Length == 0 || name.StartsWith("#"))
					continue;
				StoryItem story = StoryItem.CreateStoryBasedOnScript(Resources.Load<TextAsset>("Story/" + name).text);
				story.Initialize(this);
				_stories.Add(story);
			}
			_stories.Sort((a, b) => a.priority.CompareTo(b.priority));
		}

		/// <summary>Tells the story of entry, then runs onEnd (unless the story says not to).</summary>
		public static void OnEventEntry(EventEntry entry, Action onEnd)
		{
			StoryManager manager = Instance;
			StoryItem story = manager._stories.Find(item => item.CurrStat != StoryItem.Status.Ended
				&& item.CheckActivePrecondition(entry) && item.IsThereAvailableStory(entry));
			if (story == null)
			{
				onEnd();
				return;
			}
			manager.StartCoroutine(manager.Tell(story, entry, onEnd));
		}

		private IEnumerator Tell(StoryItem story, EventEntry entry, Action onEnd)
		{
			_runEntryDelegate = true;
			story.CurrStat = StoryItem.Status.Active;
			yield return StartCoroutine(story.OnEventEntry(entry));
			if (_runEntryDelegate)
			{
				onEnd();
			}
		}

		/// <summary>Stops the story being told, if any: its speech goes, and its point's onEnd is not run.</summary>
		public static void CancelCurrentStory()
		{
			Instance.StopAllCoroutines();
			SpeechPanel.Instance.gameObject.SetActive(false);
		}

		/// <summary>The story being told goes on, but its point's onEnd is not run after it.</summary>
		public static void DontRunEntryDelegate()
		{
			Instance._runEntryDelegate = false;
		}

		/// <summary>Stops (or lets again) the player's input while the story is told.</summary>
		public static void SetEventBlocker(bool isBlock)
		{
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker(isBlock);
		}
	}
}
