/*
 * Runs survival mode. Once the board is initialized and the game mode has loaded, each LateUpdate
 * advances an elapsed clock and eases the drop delay from MaxDelay toward MinDelay along
 * SpawnDelayCurve. Whenever the scheduled time passes, it drops a weighted random block into a
 * random valid column, or posts GameOverUnchallenged when no column is valid. Removed shapes are
 * turned into score through a message observer that Initialize registers and Cleanup removes.
 * Elapsed time and the next drop time are saved and restored along with the base spawner state.
 */
using DG.Tweening;
using Prime31.MessageKit;
using UnityEngine;

public class SurvivalBlockSpawner : StandardBlockSpawner
{
    public SurvivalSoundPitchLerper AudioLerper;
    public float MaxDelay;
    public float MinDelay;
    public AnimationCurve SpawnDelayCurve;
    public float TimeToMaxDelay;
    private float _timeElapsed;
    /// <summary>
    /// Starting far in the past makes the first spawning frame drop a block at once, unless Load
    /// has replaced this value.
    /// </summary>
    private float _nextBlock = -100000000f;

    public float CurrentDelay { get; private set; }

    public override void Initialize()
    {
        CurrentDelay = MaxDelay;
        MessageKit<Shape>.AddObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        base.Initialize();
    }

    private void OnShapeRemoved(Shape shape)
    {
        Score.Instance.AddScoreFromShape(shape);
    }

    protected override void OnGameOver()
    {
        IsSpawning = false;
    }

    public override System.Type GetSaveDataType()
    {
        return typeof(SurvivalSaveData);
    }

    public override void Cleanup()
    {
        AudioLerper.Reset();
        MessageKit<Shape>.RemoveObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        base.Cleanup();
    }

    public override bool Save(SaveData saveData)
    {
        if (base.Save(saveData))
        {
            var surv = (SurvivalSaveData) saveData;
            surv.TimeElapsed = _timeElapsed;
            surv.NextBlock = _nextBlock;
            return true;
        }
        return false;
    }

    public override bool Load(SaveData saveData)
    {
        if (base.Load(saveData))
        {
            var surv = (SurvivalSaveData) saveData;
            _timeElapsed = surv.TimeElapsed;
            _nextBlock = surv.NextBlock;
            ResetColumnWeights(true);
            return true;
        }
        // With no saved state the clock restarts, so the first drop waits until MinDelay seconds
        // have elapsed.
        _timeElapsed = 0f;
        _nextBlock = MinDelay;
        ResetColumnWeights(false);
        return false;
    }

    protected override void OnBoardInitialized()
    {
        GameMode.Instance.Load();
        IsSpawning = true;

    }

    private void LateUpdate()
    {
        if (IsSpawning == false)
        {
            return;
        }
        this._timeElapsed += Time.deltaTime;
        // Example: with TimeToMaxDelay 60 and 30 s elapsed, the curve is sampled at 0.5; if the
        // curve gives 0.5, MaxDelay 2 and MinDelay 0.5 give 1.25 s. Mathf.Lerp clamps its factor,
        // so the delay never goes beyond either end.
        CurrentDelay = Mathf.Lerp(MaxDelay, MinDelay, SpawnDelayCurve.Evaluate(_timeElapsed/TimeToMaxDelay));

        if (this._nextBlock < this._timeElapsed)
        {
            int column = GetRandomValidColumn();
            if(column == -1)
            {
                // Returning here also skips the pitch update for this frame.
                MessageKit.Post(MessageType.GameOverUnchallenged);
                return;
            }
            this.Board.DropBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), column);
            // The next drop is scheduled from the current clock and delay, so a shorter delay
            // later does not bring forward a drop already scheduled.
            _nextBlock = _timeElapsed + CurrentDelay;
        }
        AudioLerper.DoUpdate();
    }
}
