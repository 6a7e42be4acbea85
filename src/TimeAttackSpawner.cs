/*
 * Runs time-attack mode. A countdown starts at StartTime; each spawning LateUpdate subtracts frame
 * time from it, adds the same to an elapsed clock, and posts GameOverChallenged while the
 * countdown is below zero. When the board is initialized, every empty cell inside the borders is
 * filled with a block raised one board height above its cell. Each block removed while spawning
 * adds one to its column's pending count, and LateUpdate drops those blocks back in. Clearing a
 * shape adds bonus time from its blocks' TimeValue, scaled by ExtraTimeCurve over elapsed time.
 */
using System;
using UnityEngine;
using Prime31.MessageKit;

public class TimeAttackSpawner : BlockSpawner
{
	public float StartTime;
	public float ExtraTimePerBlock;
	public AnimationCurve ExtraTimeCurve;
	public float ExtraTimeMaxCurve;

	public float RemainingTime { get; private set; }
	public float TimeElapsed { get; private set; }

	public override void Initialize()
	{
		MessageKit<Shape>.AddObserver(MessageType.ShapeRemoved, OnShapeRemoved);
		MessageKit<Block>.AddObserver(MessageType.BlockRemoving, OnBlockRemoving);
		base.Initialize();
	}

	private void OnShapeRemoved(Shape shape)
	{
		// Calculate bonus
		float bonusTime = 0;
		for(int i = 0; i < shape.Blocks.Count; i++)
		{
			bonusTime += shape.Blocks[i].Data.TimeValue;
		}

		// Example: with ExtraTimeMaxCurve 120 and 60 s elapsed, the curve is sampled at 0.5;
		// blocks worth 3 s in total with a curve value of 0.5 add 1.5 s.
		bonusTime *= ExtraTimeCurve.Evaluate(TimeElapsed / ExtraTimeMaxCurve);

		RemainingTime += bonusTime;

		// The shape's score display shows the bonus time as the amount this shape gained.
		Score.Instance.ShapeScoreDisplay.OnShapeGaveScore(shape, bonusTime);
	}

	public override void Cleanup()
	{
		MessageKit<Shape>.RemoveObserver(MessageType.ShapeRemoved, OnShapeRemoved);
		MessageKit<Block>.RemoveObserver(MessageType.BlockRemoving, OnBlockRemoving);
		base.Cleanup();
	}

    protected override void OnGameOver()
    {
        _isSpawning = false;
    }

	protected override void OnBoardInitialized()
	{
		RemainingTime = StartTime;
		TimeElapsed = 0f;
		// Holds one pending refill count per column, indexed by x.
		_toSpawn = new int[Board.Width];

        GameMode.Instance.Load();
        
		BoardBorder border = Board.Border;
		// XBorder columns are skipped on both sides; rows run from BottomBorder up to the top of
		// the board.
		for (int x = border.XBorder; x < Board.Width-border.XBorder; x++)
		{
			for (int y = border.BottomBorder; y < Board.Height; y++)
			{
				if (Board.GetCell(x, y) != null)
				{
					continue;
				}
				var block = Board.CreateBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), x, y, true);
				// Each new block is offset upward by a full board height from its own cell.
				block.transform.localPosition += Vector3.up * Board.CellSize.y * Board.Height;
				block.Rotate(0, false);
			}
		}

		// Begin spawning
		_isSpawning = true;
	}

	public override bool Save(SaveData saveData)
	{
		if (base.Save(saveData))
		{
			var saveDataTyped = (TimeAttackSaveData) saveData;
			saveDataTyped.TimeElapsed = TimeElapsed;
			saveDataTyped.RemainingTime = RemainingTime;
			return true;
		}
		return false;
	}

	public override bool Load(SaveData saveData)
	{
		if (base.Load(saveData))
		{
			var saveDataTyped = (TimeAttackSaveData)saveData;
			TimeElapsed = saveDataTyped.TimeElapsed;
			RemainingTime = saveDataTyped.RemainingTime;
			return true;
		}

		TimeElapsed = 0f;
		RemainingTime = StartTime;
		return false;
	}
    
	private void LateUpdate()
	{
		if(_isSpawning == false)
		{
			return;
		}
		RemainingTime -= Time.deltaTime;
		TimeElapsed += Time.deltaTime;
		// The score display is refreshed with both clocks every spawning frame.
		Score.Instance.HackySetTimeAttackScore(TimeElapsed, RemainingTime);

		if(RemainingTime < 0f)
		{
			MessageKit.Post(MessageType.GameOverChallenged);
		}

		for (int i = 0; i < _toSpawn.Length; i++)
		{
			// The count is read before the loop, so decrementing the counter inside it does not
			// shorten it. A drop that returns null leaves its count pending for a later frame.
			for (int j = 0, count = _toSpawn[i]; j < count; j++)
			{
				Block block = this.Board.DropBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), i);
				if (block != null)
				{
					// The j-th block in a column is offset up by j rows, so several drops in one
					// frame do not start at the same spot.
					block.transform.localPosition += Board.GetLocalCoordPos(0, j);
					_toSpawn[i]--;
				}
			}
		}
	}

	private bool _isSpawning;
	private int[] _toSpawn;

	public override System.Type GetSaveDataType()
	{
		return typeof(TimeAttackSaveData);
	}

	private void OnBlockRemoving(Block block)
	{
		// Removals before OnBoardInitialized or after game over queue no refill.
		if(_isSpawning == false)
		{
			return;
		}
		_toSpawn[block.Pos.X]++;
	}
}
