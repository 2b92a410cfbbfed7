/*
 * Records finished level attempts and derives each level's pass state and menu display state from
 * them. A LevelPlayHistory is one attempt, either captured from GameManager's active level or
 * rebuilt from saved data. PlayHistory keeps these in lists per LessonID alongside a LevelStats
 * per ID, and its methods add keys to both dictionaries together. Saved records arrive through
 * LoadPlayHistory and new ones through SaveCurrentLevelToHistory, which also has SavePlayHistory
 * persist everything. After each change the lists are sorted newest first and the registered menu
 * item is told to redraw.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public struct LevelPlayHistory : IEquatable<LevelPlayHistory>
{
	public string levelID;
	/// <summary>
	/// Seconds since the Unix epoch in UTC, set by the capturing constructor and turned back into
	/// local time by Epoch2String.
	/// </summary>
	public double date;
	public bool passed;
	public float time;
	public float avgTime;
	public int num_correct;
	public int wrong_problems;

	/// <summary>
	/// Reads everything from GameManager's activeLevel, which must be non-null. A level still
	/// running is recorded as a failure with every question counted wrong. Otherwise wrong_problems
	/// is the question count minus correct answers, so 10 questions with 7 correct gives 3.
	/// </summary>
	public LevelPlayHistory(bool useCurrentLevel = true)
	{
		//do not change the order of the below set up items
		levelID = SingletonPersistant<GameManager>.Instance.activeLevel.leveldata.LessonID;
		date = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

		if (SingletonPersistant<GameManager>.Instance.activeLevel.IsStillRunning)
		{
			Debug.LogError("Creating a LevelPlayHistory from the active level when it's still running, the saved info will be wrong!");
			passed = false;
			num_correct = 0;
			wrong_problems = SingletonPersistant<GameManager>.Instance.activeLevel.questions.Count;
		} else
        {
			passed = SingletonPersistant<GameManager>.Instance.activeLevel.HasPassed;
			num_correct = SingletonPersistant<GameManager>.Instance.activeLevel.CorrectAnswers;
			wrong_problems = SingletonPersistant<GameManager>.Instance.activeLevel.questions.Count - num_correct;
		}
		time = SingletonPersistant<GameManager>.Instance.activeLevel.TimeElapsed;
		avgTime = SingletonPersistant<GameManager>.Instance.activeLevel.AverageTime;
	}

	public LevelPlayHistory(string levelID, double date, bool passed, float time, float avgTime, int num_correct, int wrong_problems)
	{
		this.levelID = levelID ?? throw new ArgumentNullException(nameof(levelID));
		this.date = date;
		this.passed = passed;
		this.time = time;
		this.avgTime = avgTime;
		this.num_correct = num_correct;
		this.wrong_problems = wrong_problems;
	}

	//copy constructor
	public LevelPlayHistory(LevelPlayHistory loading)
    {
		this.levelID = loading.levelID;
		date = loading.date;
		passed = loading.passed;
		time = loading.time;
		avgTime = loading.avgTime;
		num_correct = loading.num_correct;
		wrong_problems = loading.wrong_problems;
	}

	public override bool Equals(object obj)
	{
		return obj is LevelPlayHistory history && Equals(history);
	}

	/// <summary>
	/// Compares all seven fields exactly, floats and date included; LoadPlayHistory relies on this
	/// to skip a saved record it already holds.
	/// </summary>
	public bool Equals(LevelPlayHistory other)
	{
		return levelID == other.levelID &&
			   date == other.date &&
			   passed == other.passed &&
			   time == other.time &&
			   avgTime == other.avgTime &&
			   num_correct == other.num_correct &&
			   wrong_problems == other.wrong_problems;
	}

	public override int GetHashCode()
	{
		int hashCode = 1514232773;
		hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(levelID);
		hashCode = hashCode * -1521134295 + date.GetHashCode();
		hashCode = hashCode * -1521134295 + passed.GetHashCode();
		hashCode = hashCode * -1521134295 + time.GetHashCode();
		hashCode = hashCode * -1521134295 + avgTime.GetHashCode();
		hashCode = hashCode * -1521134295 + num_correct.GetHashCode();
		hashCode = hashCode * -1521134295 + wrong_problems.GetHashCode();
		return hashCode;
	}

	private string Epoch2String(double epoch)
	{
		DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddSeconds(epoch);
		return dtDateTime.ToLocalTime().ToString();
	}

	/// <summary>
	/// Formats time as whole minutes and zero-padded seconds, dropping fractions: 125.7 seconds
	/// gives 2 and 5, shown as 2:05.
	/// </summary>
	string MinSecTime
    {
		get
        {
			int minutes = Mathf.FloorToInt(time / 60F);
			int seconds = Mathf.FloorToInt(time - minutes * 60);
			return string.Format("{0}:{1:D2}", minutes, seconds);
		}

    }

	/// <summary>
	/// Builds two lines: correct answers out of the total, elapsed time and average per problem;
	/// then the local date, the translated level name and a translated pass or fail tag.
	/// </summary>
	public override string ToString()
    {
		return $"{num_correct}/{num_correct + wrong_problems} {SingletonPersistant<Translate>.Instance.Tag("#correct")}, {MinSecTime} {SingletonPersistant<Translate>.Instance.Tag("#capital-time")}, {avgTime:F2} {SingletonPersistant<Translate>.Instance.Tag("#sec/prob")}\n{Epoch2String(date)} - {SingletonPersistant<Translate>.Instance.IfTag(SingletonPersistant<GameManager>.Instance.LevelNameByLessonID(levelID))} {(passed ? SingletonPersistant<Translate>.Instance.Tag("#passed!"): SingletonPersistant<Translate>.Instance.Tag("#failed!"))}";
    }

	public static bool operator ==(LevelPlayHistory left, LevelPlayHistory right) => left.Equals(right);

	public static bool operator !=(LevelPlayHistory left, LevelPlayHistory right) => !(left == right);
}


/// <summary>
/// Per-level menu state: whether the level was passed, failed or never tried, and how far its entry
/// is expanded, starting hidden.
/// </summary>
public class LevelStats
{
	public LevelAttempt levelAttempted;
	public LevelExpand expanded;

	public LevelStats(LevelAttempt levelAttempted)
	{
		this.levelAttempted = levelAttempted;
		expanded = LevelExpand.Hide;
	}
}

/// <summary>
/// Both data dictionaries are keyed by LessonID. Every method here that adds a key to one also adds
/// it to the other, so each key in lessonIDHistory has a LevelStats.
/// </summary>
public class PlayHistory
{
	// LevelName, Attempted?
	public Dictionary<string, LevelStats> passedLevels = new Dictionary<string, LevelStats>();

	// LevelName, LevelTryHistoryList
	public Dictionary<string, List<LevelPlayHistory>> lessonIDHistory = new Dictionary<string, List<LevelPlayHistory>>();
	/// <summary>
	/// Menu items keyed by LessonID; only levels registered here are redrawn after a history change
	/// or reset by ClearLocalPlayHistory.
	/// </summary>
	public Dictionary<string, LoadLevelMenuItemControl> MenuControllers = new Dictionary<string, LoadLevelMenuItemControl>();

	/// <summary>
	/// Adds an empty history and a NotAttempted entry for each loaded LessonID and leaves existing
	/// entries alone, so a second call keeps earlier history.
	/// </summary>
	public void AddLevelIDsFromLoadedLevels()
	{
		string id = "";
		var loadedLevels = SingletonPersistant<GameManager>.Instance.Levels;
		for (int i = 0; i < loadedLevels.Count; i++)
		{
			id = loadedLevels[i].LessonID;
			if (!lessonIDHistory.ContainsKey(id))
			{
				lessonIDHistory[id] = new List<LevelPlayHistory>();
			}
			if (!passedLevels.ContainsKey(id))
			{
				passedLevels[id] = new LevelStats(LevelAttempt.NotAttempted); 
			}
		}
	}

	public void LoadPlayHistory(LevelPlayHistory[] playHistories)
	{
		List<LevelPlayHistory> playHistoriesList = new List<LevelPlayHistory>(playHistories);
		LoadPlayHistory(playHistoriesList);
	}


	/// <summary>
	/// Merges saved records, skipping exact duplicates, then recomputes every known level, not just
	/// the IDs in the input.
	/// </summary>
	public void LoadPlayHistory(List<LevelPlayHistory> playHistories)
	{
		//had disk saved history
		for (int i = 0; i < playHistories.Count; i++)
		{
			if (!lessonIDHistory.ContainsKey(playHistories[i].levelID))
			{
				lessonIDHistory[playHistories[i].levelID] = new List<LevelPlayHistory>();
			}
			if (!passedLevels.ContainsKey(playHistories[i].levelID))
			{
				passedLevels[playHistories[i].levelID] = new LevelStats(LevelAttempt.NotAttempted);
			}
			if (!lessonIDHistory[playHistories[i].levelID].Contains(playHistories[i]))
				lessonIDHistory[playHistories[i].levelID].Add(playHistories[i]);
		}

		//rewrite the current LevelAttempt in passedLevels data
		foreach (string levelID in lessonIDHistory.Keys)
		{ 
			// Starting from NotAttempted means an empty list stays that way. Any passing record
			// makes the level Passed; otherwise any record makes it Failed. Records fail then pass
			// go Failed, then Passed, and the loop stops.
			passedLevels[levelID].levelAttempted = LevelAttempt.NotAttempted;
			for (int sessionAttempt = 0; sessionAttempt < lessonIDHistory[levelID].Count; sessionAttempt++)
			{
				if (lessonIDHistory[levelID][sessionAttempt].passed)
				{
					passedLevels[levelID].levelAttempted = LevelAttempt.Passed;
					break;
				}
				else
				{
					passedLevels[levelID].levelAttempted = LevelAttempt.Failed;
				}
			}

			//show the failed attempt because the user failed, has attempted it at least once, and can use it
			if (passedLevels[levelID].levelAttempted == LevelAttempt.Failed &&
				SingletonPersistant<GameManager>.Instance.IsLevelID_NotA_Exercize(levelID))
            {
				// Reached only for failed non-Exercise levels; every other level keeps its current
				// expansion.
				passedLevels[levelID].expanded = LevelExpand.ShowHistoryAndLevels;
            }

			SortPlayHistoryForLevel(levelID);
			// Levels without a registered, non-null menu item are skipped.
			if (MenuControllers.TryGetValue(levelID, out LoadLevelMenuItemControl menu) && menu != null)
				menu.UpdateLevelPanelDsplyWithNewHistory();
		}
	}

	/// <summary>
	/// Sorts newest first because s2 is compared to s1; lists of zero or one record are left
	/// untouched.
	/// </summary>
	private void SortPlayHistoryForLevel(string levelID)
	{
		//sorts list by date, more recent at the top
		if (lessonIDHistory[levelID].Count > 1)
		{
			lessonIDHistory[levelID].Sort(delegate (LevelPlayHistory s1, LevelPlayHistory s2)
			{
				return (s2.date.CompareTo(s1.date));
			});
		}
	}

	/// <summary>
	/// Resets only levels that have a registered menu item: their state returns to NotAttempted and
	/// their list is emptied, while keys and expansion state remain.
	/// </summary>
	public void ClearLocalPlayHistory()
    {
		foreach (string levelID in MenuControllers.Keys)
		{
			passedLevels[levelID].levelAttempted = LevelAttempt.NotAttempted;
			lessonIDHistory[levelID].Clear();
			MenuControllers[levelID].UpdateLevelPanelDsplyWithNewHistory();
		}
	}

	/// <summary>
	/// Persists all in-memory history, not just the new attempt, through
	/// SavePlayHistory.SaveCurrentData.
	/// </summary>
	void SubmitCurrentLevel(LevelPlayHistory newLevelAttempt)
	{
		SavePlayHistory.SaveCurrentData();
	}

	/// <summary>
	/// Pass state is sticky, so a level already Passed stays Passed after a failed attempt. The
	/// level's ID must already be in passedLevels, lessonIDHistory and MenuControllers;
	/// AddLevelIDsFromLoadedLevels creates the first two.
	/// </summary>
	public void SaveCurrentLevelToHistory()
	{
		//doesn't work while the the activeLevel is still running
		if (SingletonPersistant<GameManager>.Instance.activeLevel.IsStillRunning)
		{
			Debug.LogWarning("SaveCurrentLevelHistory called in PlayHistory when the ActiveLevel is still running.  Only call this function when the level is complete.");
			return;
		}

		LevelPlayHistory currentLevelHistory = new LevelPlayHistory(true);
		bool passNew = passedLevels[currentLevelHistory.levelID].levelAttempted == LevelAttempt.Passed || currentLevelHistory.passed;
		passedLevels[currentLevelHistory.levelID].levelAttempted = passNew ? LevelAttempt.Passed : LevelAttempt.Failed;

		//show the failed attempt because the user failed, has attempted it at least once, and can use it
		if (passedLevels[currentLevelHistory.levelID].levelAttempted == LevelAttempt.Failed &&
			SingletonPersistant<GameManager>.Instance.IsLevelID_NotA_Exercize(currentLevelHistory.levelID))
        {
			// Keeps ShowHistoryAndLevels if it is already set, otherwise uses ShowLevels.
			passedLevels[currentLevelHistory.levelID].expanded = passedLevels[currentLevelHistory.levelID].expanded == LevelExpand.ShowHistoryAndLevels ? LevelExpand.ShowHistoryAndLevels : LevelExpand.ShowLevels;
        }
		// Marks stored history as non-empty before saving; if the flag flips, the GUI panel may
		// switch.
		SavePlayHistory.PlayHistoryEmpty = false;
		lessonIDHistory[currentLevelHistory.levelID].Add(currentLevelHistory);
		SortPlayHistoryForLevel(currentLevelHistory.levelID);
		SubmitCurrentLevel(currentLevelHistory);
		MenuControllers[currentLevelHistory.levelID].UpdateLevelPanelDsplyWithNewHistory();

	}
}
