using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the program, as the example's host runs it, over a save folder of its own.
/// </summary>
public class Play
{
	public readonly string Data;
	public Host Host;

	public Play(string data = null)
	{
		Data = data ?? NewFolder();
		Restart();
	}

	public Scene Scene => Host.Scene;
	public Board Board => Host.Scene.Board;

	/// <summary>
	/// The non-static blocks on the board.
	/// </summary>
	public int Blocks => Enumerable.Range(0, Board.Width * Board.Height).Select(i => Board.GetCell(i % Board.Width, i / Board.Width)).Count(b => b != null && !b.IsStatic);

	public static string NewFolder() => Directory.CreateTempSubdirectory("game-tests").FullName;

	/// <summary>
	/// A new start of the program: the game's statics are as a fresh process has them.
	/// </summary>
	public void Restart()
	{
		var fields = typeof(Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
		foreach (var field in fields.Where(f => !f.IsLiteral && !f.IsInitOnly))
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		Host = new Host(7, Data);
	}

	public string Run(string command) => Host.Run(command);

	public void Wait(float seconds) => Host.Wait(seconds);

	/// <summary>
	/// Lets that much game time pass, checking after each frame that the blocks of every column,
	/// falling or not, stand at least a cell apart.
	/// </summary>
	public void WaitStacked(float seconds)
	{
		for (var frames = (int) Math.Round(seconds * 60); frames > 0; frames--)
		{
			Wait(1f / 60);
			for (var x = 0; x < Board.Width; x++)
			{
				var ys = Enumerable.Range(0, Board.Height).Select(y => Board.GetCell(x, y)).Where(b => b != null).Select(b => b.transform.localPosition.y).ToArray();
				Assert.All(ys.Skip(1).Zip(ys), pair => Assert.True(pair.First - pair.Second > Board.CellSize.y - 0.01f));
			}
		}
	}

	public string Text(string label) => Scene.Texts.First(t => t.Item1 == label).Item2.text;

	/// <summary>
	/// Opens a mode from the menu, closing the help screen if it comes up.
	/// </summary>
	public void Open(string mode)
	{
		Assert.DoesNotContain("no button", Run("click " + mode));
		Wait(0.5f);
		if (Scene.HelpScreen.activeSelf)
			Run("click help-ok");
	}

	/// <summary>
	/// A start over a save that holds this mode's game; cells are x, y, type, rotation in fours.
	/// </summary>
	public static Play FromSave(GameModeId mode, SaveData data, params int[] cells)
	{
		var folder = NewFolder();
		Application.persistentDataPath = folder;
		data.Blocks = Enumerable.Repeat(new SerializedBlock { Type = -1 }, 80).ToArray();
		for (var i = 0; i < cells.Length; i += 4)
			data.Blocks[cells[i + 1] * 8 + cells[i]] = new SerializedBlock { Type = cells[i + 2], Rot = cells[i + 3] };
		var save = new SaveGame { HasPlayed = true };
		save.SaveData[mode] = data;
		SaveGameSystem.SaveGame(save, Globals.SaveDataFileName);
		PlayerPrefs.SetInt("resetTimeAttack", 1);
		PlayerPrefs.Save();
		return new Play(folder);
	}

	/// <summary>
	/// Every cell inside the border holds an end block pointing up, so none links.
	/// </summary>
	public static int[] FullBoard(params int[] freeColumns)
	{
		return Enumerable.Range(1, 6).Except(freeColumns).SelectMany(x => Enumerable.Range(1, 9).SelectMany(y => new[] { x, y, 0, 0 })).ToArray();
	}
}
