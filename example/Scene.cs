/*
 * Builds in code the object graph that the game's components expect from a Unity scene. Everything
 * hangs under Root, which Make creates inactive because it has no parent; children are wired up
 * while the whole tree is inactive, and Start activates it in one step. The Buttons, Texts and
 * Marks lists are the only view Host has for clicking and rendering, so an element not registered
 * there cannot be clicked or seen. The four modes share one block prefab and one array of block
 * types, but each mode object gets its own spawner and picker.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the Unity scene and its assets would hold, built in code from the game's own classes.
/// Fields are set while the root is inactive; Start activates it.
/// </summary>
public class Scene
{
	/// <summary>
	/// Of the screens, only MenuLevel is made active; the loading, game, help, pause and game over
	/// screens all start inactive.
	/// </summary>
	public readonly GameObject Root, MenuLevel, LoadingLevel, GameLevel, HelpScreen, PauseScreen, GameOverScreen;
	public readonly Board Board;
	public readonly Game Game;
	public readonly SurvivalSoundPitchLerper PitchLerper;
	/// <summary>
	/// Indexed by GameModeId, in the same order as modeNames: classic, survival, timeattack,
	/// endless.
	/// </summary>
	public readonly GameMode[] Modes = new GameMode[4];
	public readonly BlockData[] BlockTypes;

	/// <summary>
	/// The buttons and what their click does, as the scene's button events would wire them.
	/// </summary>
	public readonly List<Tuple<string, GameObject, Action>> Buttons = new List<Tuple<string, GameObject, Action>>();
	/// <summary>
	/// Each label name is printed by Host.Screen in front of its text.
	/// </summary>
	public readonly List<Tuple<string, TextMeshProUGUI>> Texts = new List<Tuple<string, TextMeshProUGUI>>();
	/// <summary>
	/// Images printed by name alone while they are enabled and shown.
	/// </summary>
	public readonly List<Tuple<string, Image>> Marks = new List<Tuple<string, Image>>();

	public Scene()
	{
		// A null parent makes Root inactive, so nothing under it is active in the hierarchy until
		// Start.
		Root = Make("Canvas", null);
		Root.AddComponent<Canvas>().pixelRect = new Rect(0, 0, 1080, 1920);
		// Four block types with one to three connections: a single end, a straight line (up and
		// down), a corner (up and right) and a T. Value and TimeValue grow with the number of
		// connections.
		BlockTypes = new[]
		{
			Data(0, 1, 0.5f, new Vector2i(0, 1)),
			Data(1, 2, 1f, new Vector2i(0, 1), new Vector2i(0, -1)),
			Data(2, 2, 1f, new Vector2i(0, 1), new Vector2i(1, 0)),
			Data(3, 3, 1.5f, new Vector2i(0, 1), new Vector2i(1, 0), new Vector2i(-1, 0))
		};
		// The prefab is a loose inactive object; spawners and the help screen copy it instead of
		// using it directly.
		var blockPrefab = BlockPrefab("Block", false);

		var globalsObject = Make("Globals", Root.transform);
		var globals = globalsObject.AddComponent<Globals>();
		globalsObject.AddComponent<ObjectPool>();
		var audio = globalsObject.AddComponent<GameAudio>();
		// Made with no parent, so the AudioGib source sits on a loose inactive object, like the
		// prefabs.
		audio.AudioGib = Make("AudioGib", null).AddComponent<AudioSource>();
		audio.PoolMaxSize = 8;
		globalsObject.AddComponent<TargetFrameRate>().FrameRate = 60;

		MenuLevel = Make("MenuLevel", Root.transform);
		// Only the label text is given here; the loading level stays hidden until something
		// activates it.
		LoadingLevel = Make("LoadingLevel", Root.transform, false);
		Label("loading", LoadingLevel, "Loading...");
		GameLevel = Make("GameLevel", Root.transform, false);

		var loader = MenuLevel.AddComponent<GameModeLoader>();
		loader.GameLevel = GameLevel;
		loader.MenuLevel = MenuLevel;
		loader.LoadingLevel = LoadingLevel;
		loader.Buttons = Make("Buttons", MenuLevel.transform).AddComponent<CanvasGroup>();
		var modeNames = new[] { "classic", "survival", "timeattack", "endless" };
		for (var i = 0; i < modeNames.Length; i++)
		{
			// The index is copied because every closure would otherwise share the loop variable i
			// and see its final value, 4.
			var mode = i;
			// Mode buttons sit under loader.Buttons, so that group's alpha and interactable flag
			// decide whether Host can see or click them.
			var button = Button(modeNames[i], loader.Buttons.gameObject, () => loader.Load(mode));
			var indicator = button.AddComponent<SaveIndicator>();
			indicator.Id = (GameModeId) i;
			// Each resume mark is a child of its mode button and is listed as "resume <mode>".
			indicator.Indicator = Make("Resume", button.transform).AddComponent<Image>();
			Marks.Add(Tuple.Create("resume " + modeNames[i], indicator.Indicator));
		}
		var toggle = Make("Audio", loader.Buttons.transform).AddComponent<AudioToggle>();
		// The toggle's label and click are attached to the toggle's own object, so Register is
		// used rather than Button, which would make a new child.
		toggle.Text = Label("audio", toggle.gameObject, null);
		Register("audio", toggle.gameObject, toggle.Toggle);
		var menuBoard = Make("Leaderboard", loader.Buttons.transform).AddComponent<Leaderboard>();
		Register("leaderboard", menuBoard.gameObject, menuBoard.ShowLeaderboard);
		// This "quit" shares its name with the pause screen's quit; Host clicks whichever is shown
		// first.
		Button("quit", loader.Buttons.gameObject, loader.Quit);
		var hint = Make("SignInHint", MenuLevel.transform);
		// The hint carries its own CanvasGroup, so Host hides the hint label whenever that group's
		// alpha is 0.
		hint.AddComponent<TrophyTapNotification>().Cg = hint.AddComponent<CanvasGroup>();
		Label("hint", hint, "Tap the trophy to sign in");
		var fancy = Make("FancyThing", MenuLevel.transform);
		fancy.AddComponent<Image>();
		var fancyThing = fancy.AddComponent<FancyThing>();
		fancyThing.Images = new[] { new Sprite(), new Sprite() };
		fancyThing.RotateSpeed = 30;
		fancyThing.MoveSpeed = 20;
		fancyThing.MinSpeed = 0.5f;
		fancyThing.MaxSpeed = 1;
		fancyThing.MinDelay = 1;
		fancyThing.MaxDelay = 3;
		var logo = Make("Logo", MenuLevel.transform).AddComponent<RotateCycle>();
		logo.Rotations = new float[] { 0, 90, 180, 270 };
		logo.Delay = 1;

		var boardObject = Make("Board", GameLevel.transform);
		((RectTransform) boardObject.transform).rect = new Rect(0, 0, 800, 1000);
		// The board's 800×1000 rect is centred horizontally on the 1080-wide canvas.
		boardObject.transform.localPosition = new Vector3(540, 800);
		Board = boardObject.AddComponent<Board>();
		Board.BlockPrefab = blockPrefab.GetComponent<Block>();
		// An 8×10 board with a one-cell border left, right and at the bottom. StandardBlockSpawner
		// then picks among 8 − 2·1 = 6 columns (x 1 to 6), each starting at weight 10 − 1 = 9.
		Board.Width = 8;
		Board.Height = 10;
		Board.Border = boardObject.AddComponent<BoardBorder>();
		Board.Border.BlockPrefab = BlockPrefab("BorderBlock", true);
		// Border blocks come from a static prefab with a value-0, single-up-connection type;
		// ShapeFinder closes static blocks again instead of removing them.
		Board.Border.BlockData = Data(0, 0, 0f, new Vector2i(0, 1));
		Board.Border.XBorder = 1;
		Board.Border.BottomBorder = 1;
		// Globals and the spawners reference this same Board instance.
		globals.Board = Board;

		var mover = GameLevel.AddComponent<BlockMover>();
		mover.Board = Board;
		mover.MoveSpeed = 2000;
		var tweener = GameLevel.AddComponent<BlockTweener>();
		tweener.OpenBgColor = Color.white;
		tweener.ClosedBgColor = new Color(0.3f, 0.8f, 0.3f);
		var blockAudio = GameLevel.AddComponent<BlockAudio>();
		blockAudio.ClosedSound = Clip("closed", 0.5f);
		blockAudio.ImpactSound = Clip("impact", 0.2f);
		blockAudio.RemoveSound = Clip("remove", 0.4f);
		blockAudio.RotatedSound = Clip("rotate", 0.2f);
		var finder = GameLevel.AddComponent<ShapeFinder>();
		finder.Board = Board;
		finder.RemovalDelay = 0.5f;

		var scoreObject = Make("Score", GameLevel.transform);
		scoreObject.transform.localPosition = new Vector3(540, 1800);
		var score = scoreObject.AddComponent<Score>();
		score.MultiplierStartBlockCount = 3;
		score.MultiplierPerBlock = 0.5f;
		var scoreDisplay = scoreObject.AddComponent<ScoreDisplay>();
		scoreDisplay.Score = score;
		scoreDisplay.ScoreText = Label("score", scoreObject, null);
		scoreDisplay.TextTweenStepPerSecond = 100;
		scoreDisplay.ExtraStepPerDifference = 2;
		scoreDisplay.TweenAudio = Source(scoreObject, "count", 0.3f);
		score.ShapeScoreDisplay = scoreObject.AddComponent<ShapeScoreDisplay>();
		score.ShapeScoreDisplay.Text = Label("shape", Make("ShapeScore", GameLevel.transform, false), null);
		score.ShapeScoreDisplay.ShowTime = 1;

		Game = Make("Game", GameLevel.transform).AddComponent<Game>();
		Game.GameLevel = GameLevel;
		Game.MenuLevel = MenuLevel;
		Game.Mover = mover;
		Game.GameModeParent = Make("Modes", GameLevel.transform).transform;
		Game.Modes = Modes;
		for (var i = 0; i < Modes.Length; i++)
		{
			var modeObject = Make(modeNames[i], Game.GameModeParent, false);
			Modes[i] = modeObject.AddComponent<GameMode>();
			Modes[i].Id = (GameModeId) i;
			Modes[i].GameName = "Blocks";
			Modes[i].ModeName = modeNames[i];
			Modes[i].LeaderboardId = modeNames[i];
		}
		var classic = Spawner<ClassicBlockSpawner>(0, blockPrefab);
		classic.InitialBlocks = 12;
		classic.ShapeFinder = finder;
		Modes[0].Description = "Turn the blocks so that their connections meet. Every turn drops a new block.";
		var survival = Spawner<SurvivalBlockSpawner>(1, blockPrefab);
		survival.MaxDelay = 2;
		survival.MinDelay = 0.5f;
		survival.SpawnDelayCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		survival.TimeToMaxDelay = 120;
		// A chained assignment: one lerper is both the survival spawner's AudioLerper and
		// Scene.PitchLerper, and it points back at that spawner.
		PitchLerper = survival.AudioLerper = Modes[1].gameObject.AddComponent<SurvivalSoundPitchLerper>();
		PitchLerper.Spawner = survival;
		// A 60-second music clip on the survival mode object, which plays on awake.
		PitchLerper.AudioSource = Source(Modes[1].gameObject, "music", 60);
		PitchLerper.AudioSource.playOnAwake = true;
		PitchLerper.Min = 1;
		PitchLerper.Max = 1.5f;
		Modes[1].Description = "Blocks drop faster and faster. Close shapes before the board fills up.";
		var timeAttack = Spawner<TimeAttackSpawner>(2, blockPrefab);
		timeAttack.StartTime = 60;
		timeAttack.ExtraTimePerBlock = 1;
		// The curve goes from 1 at time 0 to 0.5 at time 1.
		timeAttack.ExtraTimeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f));
		timeAttack.ExtraTimeMaxCurve = 300;
		Modes[2].Description = "Close shapes to win time. How long can you last?";
		Spawner<EndlessBlockSpawner>(3, blockPrefab);
		Modes[3].Description = "A full board and no end. Take your time.";

		HelpScreen = Game.HelpScreen = Make("HelpScreen", GameLevel.transform, false);
		var help = HelpScreen.AddComponent<HelpScreen>();
		help.ModeDescription = Label("mode", HelpScreen, null);
		help.ClosedBlockDelay = 1;
		help.ClosedBlock = Make("ClosedBlock", HelpScreen.transform);
		// Two helper blocks of type 0 are turned by 0 and 2 rotation steps.
		help.ClosedBlocks = new Block[2];
		for (var i = 0; i < help.ClosedBlocks.Length; i++)
		{
			// A copy of the inactive prefab is inactive too, so it is parented first and then
			// activated.
			var helper = help.ClosedBlocks[i] = UnityEngine.Object.Instantiate(blockPrefab).GetComponent<Block>();
			helper.IsHelper = true;
			helper.transform.SetParent(help.ClosedBlock.transform, false);
			helper.gameObject.SetActive(true);
			helper.SetData(BlockTypes[0]);
			helper.Rotate(i * 2, false);
		}
		// The tweener gets the same array, so both components act on the same two blocks.
		tweener.HelperBlocks = help.ClosedBlocks;
		Button("help-ok", HelpScreen, () => HelpScreen.SetActive(false));

		PauseScreen = Game.MenuScreen = Make("PauseScreen", GameLevel.transform, false);
		// The pause button lives on GameLevel itself, not on a sub-screen, so it stays listed
		// while the game level is active; Tap, however, refuses while the pause screen is up.
		Button("pause", GameLevel, () =>
		{
			Game.Pause(true);
			PauseScreen.SetActive(true);
		});
		Button("resume", PauseScreen, () =>
		{
			Game.Pause(false);
			PauseScreen.SetActive(false);
		});
		Button("menu", PauseScreen, Game.LoadMainMenu);
		Button("quit", PauseScreen, Game.QuitGame);

		GameOverScreen = Game.GameOverScreen = Make("GameOverScreen", GameLevel.transform, false);
		var effect = GameOverScreen.AddComponent<GameOverScoreScreenEffect>();
		effect.Score = score;
		effect.TargetText = Label("result", GameOverScreen, null);
		effect.SourceText = Label("counting", GameOverScreen, null);
		effect.BestText = Label("best", GameOverScreen, null);
		effect.NewBestEffectImage = Make("NewBest", GameOverScreen.transform).AddComponent<Image>();
		// The new-best image starts disabled, so "new best" is listed only after something enables
		// it.
		effect.NewBestEffectImage.enabled = false;
		Marks.Add(Tuple.Create("new best", effect.NewBestEffectImage));
		effect.TweenAudio = Source(GameOverScreen, "count", 0.3f);
		effect.TextTweenStepPerSecond = 50;
		effect.ExtraStepPerDifference = 2;
		var submit = GameOverScreen.AddComponent<Leaderboard>();
		submit.Score = score;
		// This CanvasGroup is on the screen object itself, so its alpha and interactable flag gate
		// Host's view and clicks for every game over button.
		GameOverScreen.AddComponent<CanvasGroup>();
		GameOverScreen.AddComponent<FadeInForInteraction>().Duration = 0.5f;
		var jingle = Make("Jingle", GameOverScreen.transform);
		// The jingle source plays on awake, and its object also carries InactiveOnAudioFinished.
		Source(jingle, "game over", 1.5f).playOnAwake = true;
		jingle.AddComponent<InactiveOnAudioFinished>();
		Button("restart", GameOverScreen, Game.Restart);
		// Submit uses the Leaderboard on the game over screen, the one given the score, not the
		// menu's.
		Button("submit", GameOverScreen, submit.SubmitFromCurrent);
		Button("menu", GameOverScreen, Game.LoadMainMenu);
	}

	public void Start()
	{
		// Activation cascades: every object built active under Root becomes active in the
		// hierarchy here.
		Root.SetActive(true);
	}

	/// <summary>
	/// A scene object under parent, or an inactive loose one (a prefab) when parent is null.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true)
	{
		var gameObject = new GameObject(name, typeof(RectTransform));
		// Objects are inactive when they have no parent (prefabs) or when asked. Every object gets
		// a RectTransform, so the board's transform cast holds.
		if (parent == null || !active)
			gameObject.SetActive(false);
		if (parent != null)
			gameObject.transform.SetParent(parent, false);
		return gameObject;
	}

	static GameObject BlockPrefab(string name, bool isStatic)
	{
		var prefab = Make(name, null);
		var block = prefab.AddComponent<Block>();
		block.IsStatic = isStatic;
		block.Background = Make("Background", prefab.transform).AddComponent<Image>();
		block.BlockImage = Make("Image", prefab.transform).AddComponent<Image>();
		return prefab;
	}

	static BlockData Data(int id, int value, float timeValue, params Vector2i[] connections)
	{
		var data = ScriptableObject.CreateInstance<BlockData>();
		data.Id = id;
		data.Value = value;
		data.TimeValue = timeValue;
		data.Connections = connections;
		data.Sprite = new Sprite();
		return data;
	}

	/// <summary>
	/// All spawners share the prefab. Each mode object gets its own BlockTypePicker whose Weight
	/// and MaxWeight both start at 3, 2, 3 and 1 for block types 0 to 3.
	/// </summary>
	T Spawner<T>(int mode, GameObject blockPrefab) where T : BlockSpawner, new()
	{
		var spawner = Modes[mode].gameObject.AddComponent<T>();
		spawner.Board = Board;
		spawner.BlockPrefab = blockPrefab;
		spawner.BlockTypePicker = Modes[mode].gameObject.AddComponent<BlockTypePicker>();
		var weights = new[] { 3, 2, 3, 1 };
		// The picker array matches BlockTypes, so each added block type needs a matching entry in
		// weights.
		spawner.BlockTypePicker.Data = new BlockTypePicker.WeightedBlockData[BlockTypes.Length];
		for (var i = 0; i < BlockTypes.Length; i++)
			spawner.BlockTypePicker.Data[i] = new BlockTypePicker.WeightedBlockData { Data = BlockTypes[i], MaxWeight = weights[i], Weight = weights[i] };
		return spawner;
	}

	static AudioClip Clip(string name, float length)
	{
		return new AudioClip { name = name, length = length };
	}

	static AudioSource Source(GameObject owner, string clip, float length)
	{
		var source = owner.AddComponent<AudioSource>();
		source.clip = Clip(clip, length);
		return source;
	}

	GameObject Button(string name, GameObject screen, Action click)
	{
		// Button creates a new child of the screen; Register attaches a click to an object that
		// already exists.
		return Register(name, Make(name, screen.transform), click);
	}

	GameObject Register(string name, GameObject button, Action click)
	{
		// Duplicate names are allowed; order of registration is order of lookup.
		Buttons.Add(Tuple.Create(name, button, click));
		return button;
	}

	TextMeshProUGUI Label(string label, GameObject owner, string text)
	{
		// The text component goes on the owner itself, so a label is visible exactly when its
		// owner is shown.
		var textObject = owner.AddComponent<TextMeshProUGUI>();
		textObject.text = text;
		Texts.Add(Tuple.Create(label, textObject));
		return textObject;
	}
}
