/*
 * Menu-side loader. It stores the chosen mode index for Game and shows the loading screen. It then
 * activates the game level, where Game.OnEnable initializes the mode, forces a garbage collection
 * and waits briefly. Finally it posts GameLoaded and hides the loading and menu levels.
 */
using System;
using System.Collections;
using DG.Tweening;
using Prime31.MessageKit;
using UnityEngine;
using UnityEngine.UI;

public class GameModeLoader : MonoBehaviour
{
	public GameObject GameLevel;
	public GameObject MenuLevel;
	public GameObject LoadingLevel;
	public CanvasGroup Buttons;

	private void Awake()
	{
		DOTween.Init(true, null, null);
	}
	private void OnEnable()
	{
		// Game.Pause can leave timeScale at 0, for example when the menu is opened from the help
		// screen. The WaitForSeconds in Load needs scaled time running.
		Time.timeScale = 1;
		Buttons.gameObject.SetActive(true);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}

	public void Load(int gameMode)
	{
		Game.GameModeToLoad = gameMode;
		StartCoroutine(Load());
	}

	IEnumerator Load()
	{
		Buttons.gameObject.SetActive(false);
		LoadingLevel.SetActive(true);
        
		// Waits one frame so the loading screen is drawn before the game level is activated.
		yield return null;

		GameLevel.SetActive(true);

        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        yield return new WaitForSeconds(0.2f);

		MessageKit.Post(NotificationId.GameLoaded);

		LoadingLevel.SetActive(false);
		MenuLevel.SetActive(false);
	}

	public void Quit()
	{
		Application.Quit();
	}
}
