/*
 * Tests of the game's rules. Most build a board with Play.FromSave, where cells come in fours of
 * x, y, type and rotation, then open a mode and drive it with taps and game time. Some call
 * WeightedPicker, Score and SaveGameSystem directly, with no board.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests
{
	// Survival with its next drop far off, so that nothing but the test changes the board.
	static Play Board(params int[] cells)
	{
		var play = Play.FromSave(GameModeId.Survival, new SurvivalSaveData { NextBlock = 1000 }, cells);
		play.Open("survival");
		return play;
	}

	[Fact]
	public void BlocksTurnAQuarterClockwisePerTapAndLinkOnlyWhenBothPointAtEachOther()
	{
		// The end block at (3,1), turned to 3, points left at the corner at (2,1). The end block
		// at (2,2), at rotation 0, points up and away from the corner.
		var play = Board(2, 1, 2, 0, 3, 1, 0, 3, 2, 2, 0, 0, 5, 1, 0, 3);
		var corner = play.Board.GetCell(2, 1);
		var end = play.Board.GetCell(3, 1);
		Assert.Equal(new Vector2i(-1, 0), end.RotatedConnections[0]);
		Assert.True(corner.ConnectsWith(end) && end.ConnectsWith(corner));
		Assert.False(corner.ConnectsWith(play.Board.GetCell(2, 2)));
		Assert.False(corner.IsClosed);

		var turning = play.Board.GetCell(5, 1);
		var pointing = new[] { new Vector2i(0, 1), new Vector2i(1, 0), new Vector2i(0, -1), new Vector2i(-1, 0) };
		// The block starts at rotation 3, so the first tap wraps it to 0 (up) and each later tap
		// moves it a quarter clockwise: up, right, down, left.
		for (var i = 0; i < 4; i++)
		{
			play.Run("tap 5 1");
			Assert.Equal(i, turning.Rot);
			Assert.Equal(pointing[i], turning.RotatedConnections[0]);
		}
	}

	[Fact]
	public void ColumnsFillFromTheTopBlockAndBlocksFallOntoStaticAndClosedFloors()
	{
		var column = Enumerable.Range(1, 9).SelectMany(y => new[] { 2, y, 0, 0 });
		// Column 2 is full from row 1 to 9, so it has no free row (-1). Column 1 is empty, and
		// column 5's only block sits at row 3, so its free row is 4. In column 4, a block pointing
		// down at row 1 is closed, with a loose block above it at row 3.
		var play = Board(column.Concat(new[] { 4, 1, 0, 2, 4, 3, 0, 0, 5, 3, 0, 0 }).ToArray());
		Assert.Equal(-1, play.Board.GetAvailableRow(2));
		Assert.Equal(1, play.Board.GetAvailableRow(1));
		Assert.Equal(4, play.Board.GetAvailableRow(5));
		Assert.True(play.Board.GetCell(4, 1).IsClosed);
		// After the update, column 4's loose block rests on the closed block at row 2, and column
		// 5's block falls to row 1.
		play.Board.UpdateColumn(4);
		play.Board.UpdateColumn(5);
		Assert.Equal(0, play.Board.GetCell(4, 2).Data.Id);
		Assert.Null(play.Board.GetCell(4, 3));
		Assert.NotNull(play.Board.GetCell(5, 1));
		Assert.Null(play.Board.GetCell(5, 3));
	}

	[Fact]
	public void WeightsStayWithinTheirMaxAndThePickerFollowsTheirChanges()
	{
		// A fixed seed keeps the 400-pick count below repeatable.
		Random.InitState(1);
		var a = new WeightedData<string>("a", 3);
		var b = new WeightedData<string>("b", 2);
		var picker = new WeightedPicker<string>(new[] { a, b });
		// The setter clamps to 0 up to MaxWeight, which here starts at 3.
		a.Weight = 10;
		Assert.Equal(3, a.Weight);
		a.Weight = -1;
		Assert.Equal(0, a.Weight);
		Assert.All(Enumerable.Range(0, 50), i => Assert.Same(b, picker.GetRandomWeightedData()));
		a.Weight = 3;
		// Lowering the cap also lowers b's weight from 2 to 1.
		b.MaxWeight = 1;
		Assert.Equal(1, b.Weight);
		var picks = Enumerable.Range(0, 400).Select(i => picker.GetRandomWeightedData()).ToList();
		// With weights 3 and 1, b should come up about 100 times in 400.
		Assert.InRange(picks.Count(p => p == b), 60, 140);
		Assert.DoesNotContain(null, picks);
		a.Weight = 0;
		b.Weight = 0;
		Assert.Null(picker.GetRandomWeightedData());
	}

	[Fact]
	public void DropsGoOnlyToColumnsWithRoomAndTheGameEndsWhenNoneHasRoom()
	{
		// Column 3 is filled to row 6, leaving rows 7 to 9 free: exactly the three drops
		// TotalToSpawn allows.
		var cells = Play.FullBoard(3).Concat(Enumerable.Range(1, 6).SelectMany(y => new[] { 3, y, 0, 0 })).ToArray();
		var play = Play.FromSave(GameModeId.Classic, new ClassicSaveData { TotalToSpawn = 3 }, cells);
		play.Open("classic");
		play.Wait(1);
		Assert.Equal(-1, play.Board.GetAvailableRow(3));
		Assert.False(play.Scene.GameOverScreen.activeSelf);
		play.Run("tap 1 1");
		Assert.True(play.Scene.GameOverScreen.activeSelf);
	}

	[Fact]
	public void ShapesCloseOnlyWhenEveryConnectionMeetsAndATurnCancelsThem()
	{
		// The down-pointing block at (3,1) meets row 0 and closes. The corner at (5,1) and the end
		// block at (6,1) link, but the corner has another connection with no partner, so neither
		// is closed.
		var play = Board(3, 1, 0, 2, 5, 1, 2, 0, 6, 1, 0, 3);
		Assert.True(play.Board.GetCell(3, 1).IsClosed && play.Board.GetCell(3, 0).IsClosed);
		Assert.False(play.Board.GetCell(5, 1).IsClosed || play.Board.GetCell(6, 1).IsClosed);

		play.Run("tap 3 1");
		Assert.False(play.Board.GetCell(3, 1).IsClosed || play.Board.GetCell(3, 0).IsClosed);
		play.Wait(1);
		Assert.NotNull(play.Board.GetCell(3, 1));
		Assert.Equal(0f, Score.Instance.Value);

		// Three more taps take rotation 3 round to 2, so the block points down again.
		play.Run("tap 3 1");
		play.Run("tap 3 1");
		play.Run("tap 3 1");
		Assert.True(play.Board.GetCell(3, 1).IsClosed);
		play.Wait(1);
		Assert.Null(play.Board.GetCell(3, 1));
		Assert.False(play.Board.GetCell(3, 0).IsClosed);
		Assert.Equal(1f, Score.Instance.Value);
	}

	[Fact]
	public void BigShapesScoreWithAMultiplier()
	{
		var score = new Score { MultiplierStartBlockCount = 3, MultiplierPerBlock = 0.5f };
		var data = new BlockData { Value = 2 };
		var blocks = Enumerable.Range(0, 5).Select(i => new Block { Data = data }).ToList();
		// Five blocks worth 2 each sum to 10 and are scored 20. Three blocks, at the start count,
		// score just their sum of 6.
		Assert.Equal(20f, score.CalculateScoreFromShape(new Shape(blocks)));
		Assert.Equal(6f, score.CalculateScoreFromShape(new Shape(blocks.Take(3).ToList())));
	}

	[Fact]
	public void AnOlderSaveTypeIsMovedToTheModesOwnKeepingItsGame()
	{
		// A plain SaveData with a block of type 1 at (3,1) stands in the Classic slot.
		var play = Play.FromSave(GameModeId.Classic, new SaveData { Score = 5, BestScore = 9 }, 3, 1, 1, 1);
		play.Open("classic");
		var data = Globals.SaveGame.SaveData[GameModeId.Classic];
		Assert.IsType<ClassicSaveData>(data);
		Assert.Equal(9f, data.BestScore);
		Assert.Equal(5f, Score.Instance.Value);
		Assert.Equal(1, play.Board.GetCell(3, 1).Data.Id);
	}

	[Fact]
	public void SavesRoundTripAndAnUnreadableOneGivesAFreshStart()
	{
		Application.persistentDataPath = Play.NewFolder();
		var save = new SaveGame { Mute = true };
		save.SaveData[GameModeId.Endless] = new EndlessSaveData { BestScore = 3, Blocks = new[] { new SerializedBlock { Type = 2, Rot = 1 } } };
		SaveGameSystem.SaveGame(save, "test");
		var loaded = SaveGameSystem.LoadGame("test");
		Assert.True(loaded.Mute);
		Assert.IsType<EndlessSaveData>(loaded.SaveData[GameModeId.Endless]);
		Assert.Equal(3f, loaded.SaveData[GameModeId.Endless].BestScore);
		Assert.Equal(1, loaded.SaveData[GameModeId.Endless].Blocks[0].Rot);

		// Play.Open is not used below because it would close the help screen; with the save
		// unreadable, the start counts as never played, so the help screen shows.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, Globals.SaveDataFileName), "not a save");
		Assert.Null(SaveGameSystem.LoadGame(Globals.SaveDataFileName));
		var play = new Play(Application.persistentDataPath);
		Assert.False(Globals.SaveGame.HasPlayed);
		play.Run("click classic");
		play.Wait(0.5f);
		Assert.True(play.Scene.HelpScreen.activeSelf);
	}
}
