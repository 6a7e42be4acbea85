using System.Linq;
using DG.Tweening;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, through the scene and the frame loop as the example's host runs them.
/// </summary>
public class JobTests
{
	// A block at (1,1) that points right; one tap turns it down onto the border: a closed shape.
	static readonly int[] ShapeOnTap = { 1, 1, 0, 1, 1, 2, 1, 0 };
	// Two blocks of column 1, the top one pointing right; one tap on it closes both onto the border.
	static readonly int[] ColumnShapeOnTap = { 1, 1, 1, 0, 1, 2, 0, 1 };

	[Fact]
	public void StartShowsTheMenu()
	{
		var screen = new Play().Run("show");
		Assert.Contains("screens: menu\n", screen);
		Assert.Contains("buttons: classic survival timeattack endless audio leaderboard quit", screen);
		Assert.Contains("audio: Audio On", screen);
		Assert.Contains("hint: Tap the trophy to sign in", screen);
		Assert.DoesNotContain("resume", screen);
	}

	[Fact]
	public void OpeningAModeShowsHelpOnFirstPlayThenStartsAndPauses()
	{
		var play = new Play();
		Assert.Contains("screens: menu, loading, game", play.Run("click survival"));
		play.Wait(0.5f);
		Assert.Contains("mode: Blocks drop faster", play.Run("show"));
		var demo = play.Scene.HelpScreen.GetComponent<HelpScreen>().ClosedBlocks;
		Assert.DoesNotContain(demo, b => b.IsClosed);
		play.Wait(1.1f);
		Assert.True(demo.All(b => b.IsClosed));
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("screens: game\n", play.Run("click help-ok"));
		play.Wait(1);
		var blocks = play.Blocks;
		Assert.True(blocks > 0);
		Assert.Contains("screens: game, pause", play.Run("click pause"));
		play.Wait(5);
		Assert.Equal(blocks, play.Blocks);
		play.Run("click resume");
		play.Wait(5);
		Assert.True(play.Blocks > blocks);
	}

	[Fact]
	public void ClassicDropsItsBlocksAndClosedShapesScoreAndQueueMore()
	{
		var fresh = new Play();
		fresh.Open("classic");
		fresh.WaitStacked(0.2f);
		Assert.Equal(12, fresh.Blocks);

		var play = Play.FromSave(GameModeId.Classic, new ClassicSaveData(), ShapeOnTap);
		play.Open("classic");
		var removed = play.Board.GetCell(1, 1);
		Assert.Contains("sound rotate", play.Run("tap 1 1"));
		Assert.True(play.Board.GetCell(1, 1).IsClosed && play.Board.GetCell(1, 0).IsClosed);
		play.Wait(0.7f);
		Assert.Contains("shape: +1", play.Run("show"));
		Assert.Equal(1f, Score.Instance.Value);
		play.Wait(1);
		Assert.Equal(1, play.Board.GetCell(1, 1).Data.Id);
		Assert.Equal(3, play.Blocks);
		Assert.False(removed.gameObject.activeSelf);
		play.Run("tap 1 1");
		Assert.True(removed.gameObject.activeSelf);
	}

	[Fact]
	public void SurvivalDropsFasterWithRisingPitchScoresAndEndsWhenFull()
	{
		var play = new Play();
		play.Open("survival");
		var spawner = play.Scene.Modes[1].GetComponent<SurvivalBlockSpawner>();
		Assert.True(play.Scene.PitchLerper.AudioSource.isPlaying);
		play.Wait(3);
		var blocks = play.Blocks;
		var delay = spawner.CurrentDelay;
		var pitch = play.Scene.PitchLerper.AudioSource.pitch;
		play.Wait(30);
		Assert.True(play.Blocks > blocks);
		Assert.True(spawner.CurrentDelay < delay);
		Assert.True(play.Scene.PitchLerper.AudioSource.pitch > pitch);

		var shaped = Play.FromSave(GameModeId.Survival, new SurvivalSaveData { NextBlock = 1000 }, ShapeOnTap);
		shaped.Open("survival");
		shaped.Run("tap 1 1");
		shaped.Wait(1);
		Assert.Equal(1f, Score.Instance.Value);

		var full = Play.FromSave(GameModeId.Survival, new SurvivalSaveData(), Play.FullBoard());
		full.Open("survival");
		Assert.True(full.Scene.GameOverScreen.activeSelf);
	}

	[Fact]
	public void TimeAttackCountsDownGainsTimeFromShapesAndEndsWithTheElapsedTime()
	{
		var play = new Play();
		play.Open("timeattack");
		play.Wait(2);
		Assert.Equal(54, play.Blocks);
		Assert.Matches("^00:5[78]:0\\d$", play.Text("score"));
		play.Wait(59);
		Assert.True(play.Scene.GameOverScreen.activeSelf);
		Assert.InRange(Score.Instance.Value, 60f, 61f);
		Assert.StartsWith("01:00:", play.Text("result"));
		play.Wait(1);
		Assert.Equal(0, play.Blocks);

		var shaped = Play.FromSave(GameModeId.TimeAttack, new TimeAttackSaveData { RemainingTime = 30 }, ShapeOnTap);
		shaped.Open("timeattack");
		var spawner = shaped.Scene.Modes[2].GetComponent<TimeAttackSpawner>();
		var remaining = spawner.RemainingTime;
		shaped.Run("tap 1 1");
		shaped.Wait(2);
		Assert.InRange(spawner.RemainingTime - (remaining - 2), 0.45f, 0.55f);
		Assert.Equal(54, shaped.Blocks);

		var stacked = Play.FromSave(GameModeId.TimeAttack, new TimeAttackSaveData { RemainingTime = 30 }, ColumnShapeOnTap);
		stacked.Open("timeattack");
		stacked.Run("tap 1 2");
		stacked.WaitStacked(1.5f);
		Assert.Equal(54, stacked.Blocks);
	}

	[Fact]
	public void EndlessKeepsTheBoardFullScoresShapesAndNeverEnds()
	{
		var play = Play.FromSave(GameModeId.Endless, new EndlessSaveData(), ShapeOnTap);
		play.Open("endless");
		play.Wait(1);
		Assert.Equal(54, play.Blocks);
		play.Run("tap 1 1");
		play.Wait(1.5f);
		Assert.Equal(1f, Score.Instance.Value);
		Assert.Equal(54, play.Blocks);
		play.Wait(120);
		Assert.False(play.Scene.GameOverScreen.activeSelf);

		var stacked = Play.FromSave(GameModeId.Endless, new EndlessSaveData(), ColumnShapeOnTap);
		stacked.Open("endless");
		stacked.Run("tap 1 2");
		stacked.WaitStacked(1.5f);
		Assert.Equal(54, stacked.Blocks);
	}

	[Fact]
	public void GameOverCountsUpKeepsTheBestClearsTheBoardAndRestarts()
	{
		var save = new ClassicSaveData { Score = 30, BestScore = 20, TotalToSpawn = 1 };
		var play = Play.FromSave(GameModeId.Classic, save, Play.FullBoard());
		play.Open("classic");
		Assert.True(play.Scene.GameOverScreen.activeSelf);
		Assert.Equal(0, play.Blocks);
		play.Wait(3);
		var screen = play.Run("show");
		Assert.Contains("result: 30", screen);
		Assert.Contains("best: 30", screen);
		Assert.Contains("new best", screen);
		var stored = SaveGameSystem.LoadGame(Globals.SaveDataFileName).SaveData[GameModeId.Classic];
		Assert.True(stored.IsInvalid);
		Assert.Equal(30f, stored.BestScore);

		screen = play.Run("click restart");
		Assert.DoesNotContain("new best", screen);
		Assert.False(play.Scene.GameOverScreen.activeSelf);
		Assert.Equal(0f, Score.Instance.Value);
		play.Wait(0.2f);
		Assert.Equal(12, play.Blocks);

		save.Score = 10;
		var back = Play.FromSave(GameModeId.Classic, save, Play.FullBoard());
		back.Open("classic");
		back.Wait(1);
		screen = back.Run("show");
		Assert.Contains("result: 10", screen);
		Assert.Contains("best: 20", screen);
		Assert.DoesNotContain("new best", screen);
		screen = back.Run("click menu");
		Assert.Contains("screens: menu\n", screen);
		Assert.DoesNotContain("resume classic", screen);
	}

	[Theory]
	[InlineData("menu")]
	[InlineData("key escape")]
	[InlineData("background")]
	[InlineData("exit")]
	public void LeavingAGameSavesItAndANewStartResumesIt(string leave)
	{
		var play = new Play();
		play.Open("classic");
		play.Wait(3);
		var board = Cells(play.Board);
		var score = Score.Instance.Value;
		if (leave == "menu")
			play.Run("click pause");
		play.Run(leave == "menu" ? "click menu" : leave);
		play.Restart();
		Assert.Contains("resume classic", play.Run("show"));
		play.Open("classic");
		Assert.Equal(board, Cells(play.Board));
		Assert.Equal(score, Score.Instance.Value);
	}

	static string Cells(Board board)
	{
		return string.Join(" ", Enumerable.Range(0, 80).Select(i => board.GetCell(i % 8, i / 8)).Select(b => b == null ? "-" : b.Data.Id + "/" + b.Rot));
	}

	[Fact]
	public void OldBestScoresCarryOverAndTimeAttackIsResetOnce()
	{
		var folder = Play.NewFolder();
		Application.persistentDataPath = folder;
		PlayerPrefs.SetInt("ClassicbestScore", 42);
		PlayerPrefs.Save();
		var timeAttack = new SaveGame();
		timeAttack.SaveData[GameModeId.TimeAttack] = new TimeAttackSaveData { BestScore = 100, Blocks = new SerializedBlock[80] };
		new Play(folder);
		Assert.True(Globals.SaveGame.HasPlayed);
		Assert.Equal(42f, Globals.SaveGame.SaveData[GameModeId.Classic].BestScore);

		folder = Play.NewFolder();
		Application.persistentDataPath = folder;
		SaveGameSystem.SaveGame(timeAttack, Globals.SaveDataFileName);
		var play = new Play(folder);
		var data = Globals.SaveGame.SaveData[GameModeId.TimeAttack];
		Assert.True(data.IsInvalid);
		Assert.Equal(0f, data.BestScore);
		data.BestScore = 50;
		play.Run("exit");
		play.Restart();
		Assert.Equal(50f, Globals.SaveGame.SaveData[GameModeId.TimeAttack].BestScore);
	}

	[Fact]
	public void BlockSoundsPlayAtRandomPitchAndMuteIsKept()
	{
		var play = Play.FromSave(GameModeId.Survival, new SurvivalSaveData { NextBlock = 1000 }, ShapeOnTap);
		play.Open("survival");
		var heard = play.Run("tap 1 2") + play.Run("tap 1 1") + play.Run("wait 1");
		Assert.Contains("sound rotate", heard);
		Assert.Contains("sound closed", heard);
		Assert.Contains("sound remove", heard);
		var sources = (AudioSource[]) typeof(GameAudio).GetField("_cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Assert.All(sources, s => Assert.InRange(s.pitch, 0.9f, 1.1f));
		Assert.True(sources.Select(s => s.pitch).Distinct().Count() > 2);

		play.Run("key escape");
		Assert.Contains("audio: Audio Off", play.Run("click audio"));
		play.Open("survival");
		Assert.DoesNotContain("sound", play.Run("tap 1 1"));
		play.Run("exit");
		play.Restart();
		Assert.Contains("audio: Audio Off", play.Run("show"));
	}

	[Fact]
	public void LeaderboardSignsInShowsAndGetsTheScoreOnGameOver()
	{
		var play = Play.FromSave(GameModeId.TimeAttack, new TimeAttackSaveData { RemainingTime = 1, TimeElapsed = 82.5f });
		var screen = play.Run("click leaderboard");
		Assert.Contains("leaderboards: \n", screen);
		Assert.DoesNotContain("hint", screen);
		play.Open("timeattack");
		play.Wait(2);
		Assert.True(play.Scene.GameOverScreen.activeSelf);
		Assert.Matches("leaderboard timeattack: 83[45]\\d\\d\n", play.Run("click submit"));
		play.Run("click menu");
		Assert.Matches("leaderboards: timeattack 83[45]\\d\\d\n", play.Run("click leaderboard"));
	}

	[Fact]
	public void EscapeGoesFromTheGameToTheMenuAndThenQuits()
	{
		var play = new Play();
		play.Open("endless");
		Assert.Contains("screens: menu\n", play.Run("key escape"));
		Assert.False(EngineLoop.QuitRequested);
		play.Run("key escape");
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void FastActionCallsInOrderOnceEachUntilRemoved()
	{
		var calls = "";
		System.Action a = () => calls += "a";
		System.Action b = () => calls += "b";
		var action = new FastAction();
		action.Add(a);
		action.Add(b);
		action.Add(a);
		action.Call();
		action.Remove(a);
		action.Remove(a);
		action.Call();
		Assert.Equal("abb", calls);
		var withArgument = new FastAction<int, int>();
		withArgument.Add((x, y) => calls += x + y);
		withArgument.Call(1, 2);
		Assert.Equal("abb3", calls);
	}
}
