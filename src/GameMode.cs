/*
 * One selectable mode whose gameplay lives in a sibling BlockSpawner. Initialize makes it the
 * current Instance and finds or creates its SaveData entry, keyed by Id, in the global save. If
 * the entry's type differs from the spawner's save type, it converts the entry and keeps the
 * blocks, scores and invalid flag. Save and Load pass that entry to the spawner.
 */
using System;
using UnityEngine;

public class GameMode : MonoBehaviour
{
	public GameModeId Id;
	public string GameName;
	public string ModeName;
	public string Description;
	public string DownloadUrl;
	public string LeaderboardId;

	private BlockSpawner _blockSpawner;
	private SaveData _saveData;

	public static GameMode Instance { get; private set; }

	public void Initialize()
	{
		if (_blockSpawner == null)
			_blockSpawner = GetComponent<BlockSpawner>();

		Instance = this;

		var type = _blockSpawner.GetSaveDataType();
		if (!Globals.SaveGame.SaveData.TryGetValue(Id, out _saveData))
		{
			_saveData = (SaveData)Activator.CreateInstance(type);
			// A new entry gets one empty slot per board cell and starts invalid, so nothing is
			// offered for resume.
			_saveData.Blocks = new SerializedBlock[Board.Instance.Width * Board.Instance.Height];
			_saveData.IsInvalid = true;
			Globals.SaveGame.SaveData.Add(Id, _saveData);
		}

		// An entry of another SaveData subclass is rebuilt; fields that exist only in the subclass
		// start at their defaults.
		if (_saveData.GetType() != type)
		{
			var newSaveData = (SaveData) Activator.CreateInstance(type);
			newSaveData.Blocks = _saveData.Blocks;
			newSaveData.BestScore = _saveData.BestScore;
			newSaveData.IsInvalid = _saveData.IsInvalid;
			newSaveData.Score = _saveData.Score;
			_saveData = newSaveData;
			Globals.SaveGame.SaveData[Id] = _saveData;
		}

		_blockSpawner.Initialize();
		gameObject.SetActive(true);
	}

	public void Cleanup()
	{
		_blockSpawner.Cleanup();
		gameObject.SetActive(false);
	}

	public void MakeSaveInvalid()
	{
		_saveData.IsInvalid = true;
	}

	public bool Save()
	{
		return _blockSpawner.Save(_saveData);
	}

	public bool Load()
	{
		return _blockSpawner.Load(_saveData);
	}
}
