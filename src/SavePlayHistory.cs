/*
 * Persists the whole play history as one JSON object wrapping an array of attempts. SaveLocation
 * in the interface setup decides where it goes: a file under Application.persistentDataPath,
 * PlayerPrefManager.PlayHistory, or nowhere. Loading reads from the same place and passes the
 * records to GameManager's PlayHistory to merge. The PlayHistoryEmpty flag tracks whether any
 * history is stored and changes the active GUI panel when it flips.
 */
using System.IO;
using UnityEngine;

public static class SavePlayHistory
{
	private const string PlayHistorySaveName = "PlayHistory.json";

	static bool playHistoryEmpty = true;

	public static bool PlayHistoryEmpty
    {
		get { return playHistoryEmpty; }
		set
        {
			// The panel changes only when the value actually flips while the level selection panel
			// is showing.
			if (playHistoryEmpty != value)
            {
				playHistoryEmpty = value;
				//toggle the level tab between two options, default show instructions, or allow deleting of play history
				if(GuiAPI.Instance.ActivePanel == prilaTec.PanelSelection.LevelSelection)
					GuiAPI.Instance.ChangeActivePanel();
			}
		}
    }
	public static bool LogSaveLocation = false;



	public static void SaveCurrentData()
	{
		if (SingletonPersistant<GameManager>.Instance.iSet.SaveLocation == prilaTec.SaveSetting.None)
			return;


		// The JSON is built before the branch, so both destinations receive the same text.
		string play_history_save_file = JsonUtility.ToJson(new PlayHistorySave(GetAllPlayHistoryFromCurrentlyLoaded()));

		if (SingletonPersistant<GameManager>.Instance.iSet.SaveLocation == prilaTec.SaveSetting.LocalJSON)
		{
			SavePlayHistoryToDisk(play_history_save_file);
        } else
        {
			PlayerPrefManager.PlayHistory = play_history_save_file;
        }
    }

	private static void SavePlayHistoryToDisk(string saveData)
    {
		string saveFile = Path.Combine(Application.persistentDataPath, PlayHistorySaveName);
		File.WriteAllText(saveFile, saveData);
		if (LogSaveLocation)
			Debug.Log("Saved Data Location: " + saveFile);
	}

	static void DeleteDiskPlayHistory()
    {
		string saveFile = Path.Combine(Application.persistentDataPath, PlayHistorySaveName);
		if (File.Exists(saveFile))
			File.Delete(saveFile);
	}

	public static void LoadSavedData()
	{
		if (SingletonPersistant<GameManager>.Instance.iSet.SaveLocation == prilaTec.SaveSetting.None)
        {
			PlayHistoryEmpty = true;
			return;
		}

		string play_history_save_file;
		if (SingletonPersistant<GameManager>.Instance.iSet.SaveLocation == prilaTec.SaveSetting.LocalJSON)
		{
			string saveFile = Path.Combine(Application.persistentDataPath, PlayHistorySaveName);
			// A missing file returns without touching PlayHistoryEmpty, so the flag keeps its
			// prior value, which starts as true.
			if (!File.Exists(saveFile))
				return;

			play_history_save_file = System.IO.File.ReadAllText(saveFile);
			if (LogSaveLocation)
				Debug.Log("Loaded Data Location: " + saveFile);
        } else
        {
			play_history_save_file = PlayerPrefManager.PlayHistory;
			// When no text is stored there is nothing to load; as with a missing file, the flag is
			// left as is.
			if (play_history_save_file.Length == 0)
				return;
		}

		PlayHistorySave loaded = JsonUtility.FromJson<PlayHistorySave>(play_history_save_file);
		// A saved object holding an empty array counts as empty history.
		PlayHistoryEmpty = loaded.PlayHistories.Length == 0;
		SingletonPersistant<GameManager>.Instance.playHistory.LoadPlayHistory(loaded.PlayHistories);
	}

	public static int ConfirmDeletePlayHistoryPressCount = 0;
	/// <summary>
	/// Clears the chosen store, then the in-memory history, then sets the flag; with
	/// SaveSetting.None only the in-memory part is cleared.
	/// </summary>
	public static void DeletePlayHistory()
    {
		switch (SingletonPersistant<GameManager>.Instance.iSet.SaveLocation)
        {
			case prilaTec.SaveSetting.PlayPrefs:
				PlayerPrefManager.PlayHistory = "";
				break;
			case prilaTec.SaveSetting.LocalJSON:
				DeleteDiskPlayHistory();
				break;
			case prilaTec.SaveSetting.None:
				break;
		}
		SingletonPersistant<GameManager>.Instance.playHistory.ClearLocalPlayHistory();
		PlayHistoryEmpty = true;
	}

	/// <summary>
	/// Counts all records first to size the array, then copies each level's list in dictionary
	/// order; two levels holding 3 and 0 records give a 3-element array.
	/// </summary>
	public static LevelPlayHistory[] GetAllPlayHistoryFromCurrentlyLoaded()
	{
		var history = SingletonPersistant<GameManager>.Instance.playHistory.lessonIDHistory;
		int totalSize = 0;
		foreach (string key in history.Keys)
		{
			totalSize += history[key].Count;
		}

		LevelPlayHistory[] allLevelHistory = new LevelPlayHistory[totalSize];
		int index = 0;
		foreach (string key in history.Keys)
		{
			for (int levelIndex = 0; levelIndex < history[key].Count; levelIndex++)
			{
				allLevelHistory[index] = history[key][levelIndex];
				index++;
			}
		}
		return allLevelHistory;
	}

	//we need a struct because
	//it is serializable, but a Dictionary<string, List<LevelPlayHistory>> is not, and C# 7 can't write unity json
	[System.Serializable]
	private struct PlayHistorySave : System.IEquatable<PlayHistorySave>
	{
		public LevelPlayHistory[] PlayHistories;

		public PlayHistorySave(LevelPlayHistory[] playHistories)
		{
			PlayHistories = playHistories ?? throw new System.ArgumentNullException(nameof(playHistories));
		}

		public PlayHistorySave(System.Collections.Generic.List<LevelPlayHistory> playHistories)
        {
			PlayHistories = playHistories.ToArray();
        }

		public override bool Equals(object obj)
		{
			return obj is PlayHistorySave save && Equals(save);
		}

		public bool Equals(PlayHistorySave other)
		{
			// The default comparer for arrays compares references, so two saves are equal only
			// when they share the same array.
			return System.Collections.Generic.EqualityComparer<LevelPlayHistory[]>.Default.Equals(PlayHistories, other.PlayHistories);
		}

		public override int GetHashCode()
		{
			return unchecked(1677117509 * -1521134295) + System.Collections.Generic.EqualityComparer<LevelPlayHistory[]>.Default.GetHashCode(PlayHistories);
		}

		public static bool operator ==(PlayHistorySave left, PlayHistorySave right) => left.Equals(right);

		public static bool operator !=(PlayHistorySave left, PlayHistorySave right) => !(left == right);
	}
}
