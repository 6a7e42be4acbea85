/*
 * Root of the save file: first-play and mute flags plus one SaveData per mode. HasValidData is
 * false for a missing entry or one flagged invalid.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveGame
{
	public bool HasPlayed;
	public bool Mute;
	public Dictionary<GameModeId, SaveData> SaveData = new Dictionary<GameModeId, SaveData>();

	public bool HasValidData(GameModeId id)
	{
		SaveData data;
		if (!SaveData.TryGetValue(id, out data))
			return false;
		return !data.IsInvalid;
	}
}
