/*
 * Loads and saves the single global SaveGame. On Awake it activates Google Play Games with the
 * default configuration. It then loads the save file or creates a fresh SaveGame, importing old
 * PlayerPrefs best scores when the Classic key exists. While PlayerPrefs lacks the resetTimeAttack
 * flag, it resets the Time Attack entry and then sets the flag. SaveToStorage lets the current
 * mode write its board first, then writes the whole SaveGame; it runs on quit and on pause.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31.MessageKit;
using UnityEngine;

public class Globals : MonoBehaviour
{
    public const string SaveDataFileName = "SaveData";

    public static SaveGame SaveGame;

	public Board Board;
	public static Globals Instance { get; set; }

	private void Awake()
	{
		Instance = this;
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = GooglePlayGames.BasicApi.PlayGamesClientConfiguration.DefaultConfiguration;
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();

	    if (SaveGameSystem.DoesSaveGameExist(SaveDataFileName))
		{
			SaveGame = SaveGameSystem.LoadGame(SaveDataFileName);
            // If loading gives null, a fresh SaveGame is used instead.
            if (SaveGame == null)
                SaveGame = new SaveGame();
	    }
        else
        {
            SaveGame = new SaveGame();
            if (PlayerPrefs.HasKey("ClassicbestScore"))
                TransferSave(SaveGame);
        }

        if (!PlayerPrefs.HasKey("resetTimeAttack"))
        {
            SaveData saveData;
            if (SaveGame.SaveData.TryGetValue(GameModeId.TimeAttack, out saveData))
            {
                // Invalidates any stored Time Attack board, zeroes its best score and saves at
                // once.
                saveData.IsInvalid = true;
                saveData.BestScore = 0;
                SaveToStorage();
            }
            PlayerPrefs.SetInt("resetTimeAttack", 1);
            PlayerPrefs.Save();
        }
	}

    private void TransferSave(SaveGame saveGame)
    {
        saveGame.HasPlayed = true;
        // Only Classic and Survival get entries. Both have empty boards sized from the Board
        // reference and are marked invalid, so only the best scores carry over.
        saveGame.SaveData = new[]
        {
            new KeyValuePair<GameModeId, SaveData>(GameModeId.Classic, new ClassicSaveData
            {
                BestScore = PlayerPrefs.GetInt("ClassicbestScore", 0),
                IsInvalid = true,
                Blocks = new SerializedBlock[Board.Width * Board.Height]
            }),
            new KeyValuePair<GameModeId, SaveData>(GameModeId.Survival, new SurvivalSaveData
            {
                BestScore = PlayerPrefs.GetInt("SurvivalbestScore", 0),
                IsInvalid = true,
                Blocks = new SerializedBlock[Board.Width * Board.Height]
            })
        }.ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    private void OnApplicationQuit()
    {
        SaveToStorage();
    }

    private void OnApplicationPause(bool state)
    {
        // Saves only when the app goes to the background, not when it resumes.
        if (state)
            SaveToStorage();
    }

    public static void SaveToStorage()
    {
        // The board is written into the mode's SaveData only during an unfinished game on an
        // initialized board; otherwise only the existing SaveGame contents are written.
        if (GameMode.Instance != null && !Game.IsGameOver && Board.Instance.Initialized)
            GameMode.Instance.Save();

        SaveGameSystem.SaveGame(SaveGame, SaveDataFileName);
    }
}
