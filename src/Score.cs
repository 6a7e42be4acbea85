/*
 * Holds the running score and turns cleared shapes into points. Setting Value raises ScoreChanged
 * with the old and new values, and Initialize also raises InitializedScore. ScoreDisplay listens
 * to both. It animates the shown number toward its target at fixed ticks, while Time Attack shows
 * elapsed time as minutes:seconds:tenths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class Score : MonoBehaviour 
{
	public static Score Instance { get; private set; }

    public event Action<float, float> ScoreChanged;
    public event Action<float> InitializedScore;

    public ShapeScoreDisplay ShapeScoreDisplay;
    public int MultiplierStartBlockCount;
    public float MultiplierPerBlock;

    private float _value;

    public float Value
    {
        get { return _value; }
        set
        {
            var oldScore = _value;
            _value = value;
            if (ScoreChanged != null)
                ScoreChanged(oldScore, _value);
        }
    }

    public void Initialize(float score)
    {
        // The Value setter raises ScoreChanged first, then InitializedScore follows.
        Value = score;
        if (InitializedScore != null)
            InitializedScore(score);
    }

	private void Awake()
	{
	    Instance = this;
	}

	public float CalculateScoreFromShape(Shape shape)
	{
	    var shapeCount = shape.Blocks.Count;

	    var totalValue = 0;
	    for (var i = 0; i < shapeCount; i++)
	        totalValue += shape.Blocks[i].Data.Value;

	    // Only blocks beyond MultiplierStartBlockCount add to the multiplier. Example: start count
	    // 3, 0.5 per block, five blocks worth 2 each give a total of 10, a multiplier of 1 + 2 *
	    // 0.5 = 2, and a score of 20.
	    var multiplier = 1f + Mathf.Max(0, shapeCount - MultiplierStartBlockCount) * MultiplierPerBlock;

	    return totalValue * multiplier;
    }

    private float _hackyLastTimeRemaining;
	public void HackySetTimeAttackScore(float timeElapsed, float timeRemaining)
	{
	    // Writes elapsed time around the setter, so ScoreChanged here carries the previous and
	    // current remaining time instead of scores.
	    _value = timeElapsed;

	    if (ScoreChanged != null)
	        ScoreChanged(_hackyLastTimeRemaining, timeRemaining);

	    _hackyLastTimeRemaining = timeRemaining;
	}

	public void AddScoreFromShape(Shape shape)
	{
	    var score = CalculateScoreFromShape(shape);
	    // The fraction is dropped before adding (20.7 adds 20), while ShapeScoreDisplay receives
	    // the unrounded value.
	    Value += (int) score;

        ShapeScoreDisplay.OnShapeGaveScore(shape, score);
    }
}

public class ShapeScoreEventArgs : EventArgs
{
    public Shape Shape;
    public float Score;

    public ShapeScoreEventArgs(Shape shape, float score)
    {
        Shape = shape;
        Score = score;
    }
}

public class ScoreChangedEventArgs : EventArgs
{
    public float OldScore;
    public float NewScore;

    public ScoreChangedEventArgs(float oldScore, float newScore)
    {
        OldScore = oldScore;
        NewScore = newScore;
    }
}

public class ScoreDisplay : MonoBehaviour
{
    public float ExtraStepPerDifference;
	public Score Score;
    public TextMeshProUGUI ScoreText;
	public float TextTweenStepPerSecond;
	public AudioSource TweenAudio;

    /// <summary>
    /// Tick length shared by the TweenText wait and Tween's step.
    /// </summary>
    private float _textTweenTime = 0.05f;

	private StringBuilder _builder;
    private float _currentScoreText;
    private float _targetScoreText;
    private bool _tweening;
    private WaitForSeconds _wfs;

	public static ScoreDisplay Instance { get; private set; }

	private void Awake()
    {
        Instance = this;
        // ClearBoard stops the tick loop; OnScoreInitialized starts a new one.
        Prime31.MessageKit.MessageKit.AddObserver(NotificationId.ClearBoard, OnGameOver);
        Score.InitializedScore += OnScoreInitialized;
	    _builder = new StringBuilder();
    }

    private void OnScoreInitialized(float score)
    {
	    _builder.Length = 0;
	    _builder.Concat(score);
        ScoreText.text = _builder.ToString();
        _currentScoreText = score;
        _targetScoreText = _currentScoreText;
        StartCoroutine(TweenText());
    }

    private void Start()
    {
        Score.ScoreChanged += OnScoreChanged;
    }

    private void OnGameOver()
    {
        StopAllCoroutines();
    }

    private System.Collections.IEnumerator TweenText()
    {
	    // Time Attack refreshes every 0.1 s and other modes every 0.05 s.
	    _textTweenTime = GameMode.Instance.Id == GameModeId.TimeAttack ? 0.1f : 0.05f;
        _wfs = new WaitForSeconds(_textTweenTime);
	    while (true)
	    {
	        if (_tweening)
	        {
                if (GameMode.Instance.Id == GameModeId.TimeAttack)
                {
	                // Time Attack shows the target time directly and does not count toward it.
	                var minutes = (uint)_targetScoreText / 60;
	                var seconds = (uint)(_targetScoreText % 60);
	                var tenths = (uint)((_targetScoreText - (int)_targetScoreText) * 10);

	                _builder.Length = 0;
	                _builder.ConcatFormat("{0:00}:{1:00}:{2:00}", minutes, seconds, tenths);

	                ScoreText.text = _builder.ToString();
	                _tweening = false;
	            }
                else if (Tween(ref _currentScoreText, ref _targetScoreText))
                {
                    _builder.Length = 0;
                    _builder.Concat(_currentScoreText);
	                ScoreText.text = _builder.ToString();
	                TweenAudio.Stop();
	                _tweening = false;
	            } else
                {
                    // The tick sound plays while the count is moving and stops once Tween reports
                    // the target reached.
                    if (!TweenAudio.isPlaying)
	                    TweenAudio.Play();
                    _builder.Length = 0;
                    _builder.Concat(_currentScoreText);
	                ScoreText.text = _builder.ToString();
	            }
            }

	        yield return _wfs;
	    }
	}

	/// <summary>
	/// Moves current toward target in either direction and returns true once it is reached,
	/// clamping any overshoot. Each call advances one tick of _textTweenTime. Example counting up:
	/// step 100, extra 2, gap 50, tick 0.05 gives (100 + 100) * 0.05 = 10.
	/// </summary>
	public bool Tween(ref float current, ref float target)
    {
	    var dir = current > target ? -1 : 1;
	    current += (TextTweenStepPerSecond + (target - current) * ExtraStepPerDifference) * _textTweenTime * dir;
	    if (dir == 1 && current > target || dir == -1 && current < target)
	    {
	        current = target;
	        return true;
        }
	    return false;
	}

    private void OnScoreChanged(float oldScore, float newScore)
    {
        // Only records the target; the running loop picks it up on its next tick.
        _targetScoreText = newScore;
        _tweening = true;
    }
}
