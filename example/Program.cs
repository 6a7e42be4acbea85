/*
 * Runs the game as a text program. Main reads the --seed and --data pairs, builds a Host, prints
 * the first screen, then hands each stdin line to Host.Run until input ends or
 * EngineLoop.QuitRequested is set. Host builds the Scene, activates it and steps one frame. Each
 * command calls a registered button action, calls a block's click handler, or sends an engine
 * event, and then steps one more frame. Screen then renders the visible screens, labels, marks,
 * buttons and board as text. EngineLoop.Output collects what was heard or shown between two
 * renders, and Screen empties it after printing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays the host's part: builds the scene, runs one command a line through it and the frame loop,
/// and prints what is on screen.
/// </summary>
public class Host
{
	public const string Usage = "commands: click NAME | tap X Y | key escape | wait SECONDS | background | foreground | show | exit";

	public readonly Scene Scene;

	public Host(int? seed, string dataPath)
	{
		// Reset comes first so that static engine state from an earlier Host does not carry over;
		// DOTween's tween list, for one, is cleared through EngineLoop.Resetting.
		EngineLoop.Reset();
		if (seed.HasValue)
			UnityEngine.Random.InitState(seed.Value);
		if (dataPath != null)
			Application.persistentDataPath = dataPath;
		Scene = new Scene();
		Scene.Start();
		// One frame runs before anything is printed, so the first Screen shows a scene that has
		// already been stepped.
		EngineLoop.Step(FrameTime);
	}

	/// <summary>
	/// With a target rate of 60 a frame is 1/60 ≈ 0.0167 s; a zero or negative target falls back to
	/// 60.
	/// </summary>
	static float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

	public string Run(string line)
	{
		// Empty entries are dropped, so "tap  3   4" parses like "tap 3 4"; only spaces split
		// words, not tabs.
		var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int x, y;
		float seconds;
		// click and tap return their own output, because each of them steps and renders by itself.
		if (words.Length == 2 && words[0] == "click")
			return Click(words[1]);
		if (words.Length == 3 && words[0] == "tap" && int.TryParse(words[1], out x) && int.TryParse(words[2], out y))
			return Tap(x, y);
		// The remaining commands fall through to the single Step at the end. For wait, one frame
		// is subtracted because that Step runs it: "wait 1" at 60 fps gives 59 frames in Wait plus
		// 1 in Step, which is 60. A bare "show" only steps and renders, and any other input
		// returns the usage text without stepping.
		if (words.Length == 2 && words[0] == "key" && words[1] == "escape")
			EngineLoop.PressKey(KeyCode.Escape);
		else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			Wait(seconds - FrameTime);
		else if (words.Length == 1 && (words[0] == "background" || words[0] == "foreground"))
			EngineLoop.SendApplicationPause(words[0] == "background");
		else if (words.Length == 1 && words[0] == "exit")
			Application.Quit();
		else if (words.Length != 1 || words[0] != "show")
			return "unknown command '" + line + "'\n" + Usage + "\n";
		// After "exit", Step skips the frame because quit is already requested, but the screen is
		// still returned.
		return Step();
	}

	public void Wait(float seconds)
	{
		// The frame count is rounded: 0.5 s at 60 fps gives 30 frames, and zero, negative or tiny
		// values give none. The loop stops early once quit is requested.
		for (var frames = (int) Math.Round(seconds / FrameTime); frames > 0 && !EngineLoop.QuitRequested; frames--)
			EngineLoop.Step(FrameTime);
	}

	string Click(string name)
	{
		// Names repeat across screens (menu and quit both appear twice), so the first registered
		// button that is clickable right now is the one used.
		var button = Scene.Buttons.FirstOrDefault(b => b.Item1 == name && Shown(b.Item2.transform, true));
		if (button == null)
			return "no button '" + name + "' on screen\n";
		// The registered action is invoked directly; no pointer event or UI raycast is involved.
		button.Item3();
		return Step();
	}

	string Tap(int x, int y)
	{
		// A tap needs the game level active in the hierarchy and a board that is initialized;
		// cells are addressed the same way Screen numbers them.
		if (!Scene.GameLevel.activeInHierarchy || !Scene.Board.Initialized)
			return "no board on screen\n";
		if (Scene.HelpScreen.activeSelf || Scene.PauseScreen.activeSelf || Scene.GameOverScreen.activeSelf)
			return "the board is covered\n";
		var block = Scene.Board.GetCell(x, y);
		if (block == null)
			return "no block at " + x + " " + y + "\n";
		// The handler gets a PointerEventData with default fields, so it receives no position or
		// button data.
		block.OnPointerClick(new PointerEventData());
		return Step();
	}

	string Step()
	{
		// Once quit is requested no further frames run, but Screen still reports the current
		// state.
		if (!EngineLoop.QuitRequested)
			EngineLoop.Step(FrameTime);
		return Screen();
	}

	/// <summary>
	/// Shown when active and under no faded-out canvas group; to be clicked, under no
	/// non-interactable one either.
	/// </summary>
	static bool Shown(Transform transform, bool toClick)
	{
		if (!transform.gameObject.activeInHierarchy)
			return false;
		// The walk starts at the object itself and goes up to the root, so a CanvasGroup on any
		// ancestor can hide the object or block clicks on it.
		for (; transform != null; transform = transform.parent)
		{
			var group = transform.GetComponent<CanvasGroup>();
			if (group != null && (group.alpha <= 0f || toClick && !group.interactable))
				return false;
		}
		return true;
	}

	public string Screen()
	{
		var screen = new StringBuilder();
		var screens = new[]
		{
			Tuple.Create("menu", Scene.MenuLevel), Tuple.Create("loading", Scene.LoadingLevel), Tuple.Create("game", Scene.GameLevel),
			Tuple.Create("help", Scene.HelpScreen), Tuple.Create("pause", Scene.PauseScreen), Tuple.Create("game over", Scene.GameOverScreen)
		};
		screen.AppendLine("screens: " + string.Join(", ", screens.Where(s => s.Item2.activeInHierarchy).Select(s => s.Item1)));
		// Labels print in the order Scene registered them; empty or null text is skipped.
		foreach (var text in Scene.Texts.Where(t => t.Item2.enabled && Shown(t.Item2.transform, false) && !string.IsNullOrEmpty(t.Item2.text)))
			screen.AppendLine("  " + text.Item1 + ": " + text.Item2.text);
		foreach (var mark in Scene.Marks.Where(m => m.Item2.enabled && Shown(m.Item2.transform, false)))
			screen.AppendLine("  " + mark.Item1);
		// Distinct collapses repeated names, such as menu and quit, when more than one of them is
		// clickable at once.
		screen.AppendLine("  buttons: " + string.Join(" ", Scene.Buttons.Where(b => Shown(b.Item2.transform, true)).Select(b => b.Item1).Distinct()));
		var board = Scene.Board;
		if (Scene.GameLevel.activeInHierarchy && board.Initialized)
		{
			screen.Append("    ");
			for (var x = 0; x < board.Width; x++)
				screen.Append(x.ToString().PadRight(3));
			screen.AppendLine();
			// Rows print from Height-1 down to 0, so row 0 is at the bottom, as on the board. Each
			// cell takes three characters, like the padded column header.
			for (var y = board.Height - 1; y >= 0; y--)
			{
				screen.Append(y.ToString().PadLeft(3));
				for (var x = 0; x < board.Width; x++)
				{
					var block = board.GetCell(x, y);
					// Each cell is a prefix plus a glyph plus a space. The prefix is # for a
					// static block, * for a closed one and a space otherwise; an empty cell shows
					// " . ".
					screen.Append(block == null ? " . " : (block.IsStatic ? "#" : block.IsClosed ? "*" : " ") + Glyph(block) + " ");
				}
				screen.AppendLine();
			}
		}
		if (EngineLoop.Output.Count > 0)
			screen.AppendLine("  heard/shown: " + string.Join("; ", EngineLoop.Output));
		EngineLoop.Output.Clear();
		return screen.ToString();
	}

	/// <summary>
	/// A box-drawing glyph with a line toward each of the block's connections.
	/// </summary>
	static char Glyph(Block block)
	{
		var mask = 0;
		for (var i = 0; i < block.ConnectionCount; i++)
		{
			var connection = block.RotatedConnections[i];
			// Each connection sets one bit: up 1, right 2, down 4, left 8. Y is tested before X,
			// and the ORs mean a repeated direction counts once. For example, (0,1) and (1,0) give
			// mask 3, which indexes '└'.
			mask |= connection.Y > 0 ? 1 : connection.X > 0 ? 2 : connection.Y < 0 ? 4 : 8;
		}
		return " ╵╶└╷│┌├╴┘─┴┐┤┬┼"[mask];
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		int? seed = null;
		string dataPath = null;
		int value;
		// Arguments are read in pairs. An unknown flag, a flag with no value, or a seed that is
		// not an integer prints the usage line and returns exit code 2.
		for (var i = 0; i < args.Length; i += 2)
		{
			if (i + 1 < args.Length && args[i] == "--seed" && int.TryParse(args[i + 1], out value))
				seed = value;
			else if (i + 1 < args.Length && args[i] == "--data")
				dataPath = args[i + 1];
			else
			{
				Console.Error.WriteLine("usage: dotnet run --project example [-- --seed N] [--data DIR]");
				return 2;
			}
		}
		// UTF-8 output is needed for the box-drawing glyphs on the board.
		Console.OutputEncoding = Encoding.UTF8;
		var host = new Host(seed, dataPath);
		Console.WriteLine(Host.Usage);
		Console.Write(host.Screen());
		string line;
		// Output is written after each line, and the loop ends at end of input or once quit is
		// requested.
		while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
			Console.Write(host.Run(line));
		return 0;
	}
}
