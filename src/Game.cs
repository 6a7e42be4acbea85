/*
 * Runs a play session. When enabled, it sets up the mode selected by GameModeToLoad. It listens
 * for the GameLoaded and GameOver messages and broadcasts StartGame and ClearBoard to other
 * components. On the very first play it freezes time, shows the help screen and starts the game
 * only after that screen is closed; later plays start at once. Pausing works through
 * Time.timeScale. Returning to the menu saves unless the game is over, kills every tween and swaps
 * which level objects are active.
 */
using System;
using System.Collections;
using DG.Tweening;
using Prime31.MessageKit;
using UnityEngine;
using Random = UnityEngine.Random;

public class Game : MonoBehaviour
{
	public static Game Instance;

	/// <summary>
	/// Index into Modes. GameModeLoader.Load sets it before the game level is activated, so
	/// OnEnable reads the new value.
	/// </summary>
	public static int GameModeToLoad;

	public GameObject GameLevel;
	public GameObject MenuLevel;
	public GameObject GameOverScreen;
	public GameObject HelpScreen;
	public GameObject MenuScreen;
	public GameMode[] Modes;
	public Transform GameModeParent;
	public BlockMover Mover;

	public static bool IsGameOver;

	public bool IsPaused { get; private set; }

	public bool IsPlaying
	{
		get { return gameObject.activeInHierarchy; }
	}

	private void Awake()
	{
		Instance = this;
		MessageKit.AddObserver(NotificationId.GameOver, GameOver);
		MessageKit.AddObserver(NotificationId.GameLoaded, OnGameLoaded);
	}

	IEnumerator StartRoutine()
	{
		Pause(true);
		Globals.SaveGame.HasPlayed = true;
		HelpScreen.SetActive(true);
		// A coroutine yielding null still advances every frame while timeScale is 0, so this loop
		// waits until the player deactivates the help screen.
		while (HelpScreen.activeSelf)
			yield return null;
		StartGame();
	}

	public void OnGameLoaded() 
	{
		if (Globals.SaveGame.HasPlayed)
			StartGame();
		else
			StartCoroutine(StartRoutine());
	}

	void OnEnable()
	{
		if (GameMode.Instance != null)
		{
			// Re-enabling with the same mode keeps that mode's state. Only a switch to another
			// mode cleans up the previous one first.
			if (GameMode.Instance == Modes[GameModeToLoad])
				return;
			
			GameMode.Instance.Cleanup();
		}

		Modes[GameModeToLoad].Initialize();
	}

	public void Pause(bool state)
	{
		IsPaused = state;
		Time.timeScale = state ? 0 : 1;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			LoadMainMenu();
	}

	public void LoadMainMenu()
	{
		// After a game over, GameOver has already saved with the slot marked invalid.
		if (!IsGameOver)
			Globals.SaveToStorage();

		DOTween.KillAll(false);

		GameOverScreen.SetActive(false);
		HelpScreen.SetActive(false);
		MenuScreen.SetActive(false);
		GameLevel.SetActive(false);
		MenuLevel.SetActive(true);

		Mover.Clear();
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	private void GameOver()
	{
		IsGameOver = true;
		GameOverScreen.SetActive(true);
		MessageKit.Post(NotificationId.ClearBoard);
		// The slot is invalidated before the save, so the finished board is not offered for
		// resume.
		GameMode.Instance.MakeSaveInvalid();
		Globals.SaveToStorage();
	}

	public void StartGame()
	{
		Pause(false);
		IsGameOver = false;
		MessageKit.Post(NotificationId.StartGame);
	}

	public void Restart()
	{
		MessageKit.Post(NotificationId.ClearBoard);
		GameMode.Instance.MakeSaveInvalid();
		GameOverScreen.SetActive(false);
		StartGame();
	}
}
