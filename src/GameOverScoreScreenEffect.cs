/*
 * Animates the game-over panel. When enabled it shows the mode's stored best. It then counts the
 * shown score up from zero to Score.Value while SourceText counts the remainder down, and turns on
 * a pulsing highlight once the count passes the best. Time Attack values are shown at once as
 * minutes:seconds:tenths. A new best is written into the global save data. The StartGame message
 * hides the highlight.
 */
using System.Collections;
using System.Text;
using DG.Tweening;
using Prime31.MessageKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScoreScreenEffect : MonoBehaviour
{
	public Score Score;
	public TextMeshProUGUI SourceText;
	public TextMeshProUGUI TargetText;
	public TextMeshProUGUI BestText;
	public Image NewBestEffectImage;
	public AudioSource TweenAudio;
	public float TextTweenStepPerSecond;
	public float ExtraStepPerDifference;

	private float _bestScore;
	private bool _newBestScore;
	private Tweener _highlightTween;
	private StringBuilder _builder;

	private void Awake()
	{
		_builder = new StringBuilder();
		MessageKit.AddObserver(NotificationId.StartGame, () =>
		{
			StopCoroutine(CarryOver());
			NewBestEffectImage.enabled = false;
			_highlightTween.Kill();
		});
	}

	private void OnEnable()
	{
		_bestScore = Globals.SaveGame.SaveData[GameMode.Instance.Id].BestScore;
		_builder.Length = 0;
		if (GameMode.Instance.Id == GameModeId.TimeAttack)
		{
			// Example: a best of 75.5 gives minutes 1, seconds 15 and tenths 5, shown as 01:15:05.
			var minutes = (int) _bestScore / 60;
			var seconds = (int) (_bestScore % 60);
			var tenths = (int) ((_bestScore - (int) _bestScore) * 10);

			_builder.Length = 0;
			_builder.ConcatFormat("{0:00}:{1:00}:{2:00}", minutes, seconds, tenths);
		} else
			_builder.Concat(_bestScore);
		
		BestText.text = _builder.ToString();
		BeginEffect();
	}

	private void BeginEffect()
	{
		StartCoroutine(CarryOver());
	}

	IEnumerator CarryOver()
	{
		_newBestScore = false;
		var currentScoreText = 0f;
		var targetScoreText = Score.Value;

		if (GameMode.Instance.Id == GameModeId.TimeAttack)
		{
			var minutes = (int) targetScoreText / 60;
			var seconds = (int) (targetScoreText % 60);
			var tenths = (int) ((targetScoreText - (int) targetScoreText) * 10);

			_builder.Length = 0;
			_builder.ConcatFormat("{0:00}:{1:00}:{2:00}", minutes, seconds, tenths);
			TargetText.text = _builder.ToString();
			if (targetScoreText > _bestScore)
			{
				BestText.text = _builder.ToString();
				NewBestScore();
				// In Time Attack, a longer elapsed time counts as the better score.
				Globals.SaveGame.SaveData[GameMode.Instance.Id].BestScore = targetScoreText;
			}
			yield break;
		}

		if (targetScoreText > _bestScore)
			Globals.SaveGame.SaveData[GameMode.Instance.Id].BestScore = (int)targetScoreText;
		TweenAudio.Play();
		
		while (currentScoreText < targetScoreText)
		{
			// The step grows with the remaining gap. Example: step 100, extra 2, gap 50 and
			// deltaTime 0.02 give (100 + 100) * 0.02 = 4. The fixed part keeps the count moving as
			// the gap nears zero, and the next lines clamp any overshoot.
			currentScoreText += (TextTweenStepPerSecond + (targetScoreText - currentScoreText) * ExtraStepPerDifference) * Time.deltaTime;
			if (currentScoreText > targetScoreText)
				currentScoreText = targetScoreText;
			
			_builder.Length = 0;
			_builder.Concat(currentScoreText);
			
			TargetText.text = _builder.ToString();

			// BestText follows the count, but the highlight is started only once.
			if (currentScoreText > _bestScore)
			{
				BestText.text = _builder.ToString();
				if (!_newBestScore)
					NewBestScore();
			}

			_builder.Length = 0;
			_builder.Concat(targetScoreText - currentScoreText);

			SourceText.text = _builder.ToString();
            
			yield return null;
		}
		TweenAudio.Stop();
	}

	private void NewBestScore()
	{
		_newBestScore = true;
		NewBestEffectImage.enabled = true;
		// Fades alpha to 1 over one second and yoyos with no end, until the StartGame handler
		// kills it.
		_highlightTween = DOTween.ToAlpha(() => NewBestEffectImage.color, c => NewBestEffectImage.color = c, 1, 1).SetLoops(-1, LoopType.Yoyo);
	}
}
