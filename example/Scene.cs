// The engine's part, played in a console: builds the game's scene in code, as the engine's scene
// would hold it, then runs frames of 1/60 s from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Scene {

	/// <summary>
	/// Status finds the walls' colour with Array.IndexOf over colors and prints the name at the
	/// same index, so the two arrays must keep the same order and length, and the walls must hold
	/// one of these colours.
	/// </summary>
	public static readonly string[] colorNames = { "red", "orange", "green", "blue", "purple" };
	/// <summary>
	/// Color is a struct, so IndexOf and the tests' Assert.Equal compare these values field by
	/// field. WallColors gets this same array, so its colour index lines up with colorNames.
	/// </summary>
	public static readonly Color[] colors = {
		new Color(0.9f, 0.2f, 0.2f), new Color(1f, 0.6f, 0.1f), new Color(0.2f, 0.8f, 0.3f),
		new Color(0.2f, 0.4f, 0.9f), new Color(0.6f, 0.3f, 0.8f)
	};

	public Gameplay gameplay;
	public AudioManager audio;
	public SpriteRenderer walls;
	/// <summary>
	/// AtMenu compares the camera to this vector exactly, so the camera counts as at the menu only
	/// when it stands on this spot.
	/// </summary>
	Vector3 menuView = new Vector3(0f, 10f, -10f);

	/// <summary>
	/// The SaveManager comes first because adding a behaviour to an object in the scene runs its
	/// Awake at once, so the saved values are read before any later behaviour is added.
	/// </summary>
	public Scene () {
		new GameObject("SaveManager").AddComponent<SaveManager>();
		var camera = new GameObject("camera");
		camera.transform.position = menuView;

		audio = new GameObject("AudioManager").AddComponent<AudioManager>();
		audio.musicPlayer = Player("musicPlayer", "menuMusic");
		audio.buttonPlayer = Player("buttonPlayer", null);
		audio.ScorePlayer = Player("ScorePlayer", null);
		audio.FailPlayer = Player("FailPlayer", null);
		audio.GlassBreakPlayer = Player("GlassBreakPlayer", null);
		audio.ExpandPopPlayer = Player("ExpandPopPlayer", null);
		audio.TickTockPlayer = Player("TickTockPlayer", null);
		audio.GameMusicPlayer = Player("GameMusicPlayer", "gameMusic");
		audio.GameMusicPlayer2 = Player("GameMusicPlayer2", null);
		audio.AtomicPlayer = Player("AtomicPlayer", null);
		audio.menuClickClip = new AudioClip("menuClick");
		audio.successJump = Clips("successJump", 2);
		audio.expandPop = new AudioClip("expandPop");
		audio.fail = new AudioClip("fail");
		audio.glassBreak = Clips("glassBreak", 2);
		audio.tickTock = new AudioClip("tickTock");
		audio.music2 = Clips("music2_", 4);
		audio.atomic = new AudioClip("atomic");

		gameplay = new GameObject("Gameplay").AddComponent<Gameplay>();
		gameplay.mainCamera = camera;
		gameplay.replayButton = new GameObject("replay");
		gameplay.backButton = new GameObject("back");
		gameplay.scoreVisible = new GameObject("score");
		gameplay.playerScoreText = gameplay.scoreVisible.AddComponent<TextMesh>();
		gameplay.highScoreVisible = new GameObject("best");
		gameplay.playerHighScoreText = gameplay.highScoreVisible.AddComponent<TextMesh>();
		gameplay.GameMusicPlayer = audio.GameMusicPlayer.gameObject;
		gameplay.GameMusicPlayer2 = audio.GameMusicPlayer2.gameObject;
		gameplay.playerSpeed = 10;
		// A prefab is outside the scene, so it never wakes or updates and tag searches skip it.
		// Only copies made by Instantiate join the scene, each with a copy of the prefab's
		// components.
		gameplay.playerToSpawn = Engine.Prefab("player", "PlayerChar");
		gameplay.playerToSpawn.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		gameplay.playerToSpawn.AddComponent<PlayerScript>();
		// The six enemy prefabs share the tag Timer, which Status counts as enemies. The six
		// power-ups share the tag PowerUp.
		gameplay.enemyToSpawn = Enumerable.Range(1, 6).Select(i => Engine.Prefab("enemy" + i, "Timer")).ToArray();
		gameplay.pointToSpawn = Enumerable.Range(1, 6).Select(i => Engine.Prefab("powerUp" + i, "PowerUp")).ToArray();
		gameplay.playerPoint = Engine.Prefab("pointEffect", "PointEffect");

		var wallObject = new GameObject("walls");
		walls = wallObject.AddComponent<SpriteRenderer>();
		walls.color = colors[0];
		wallObject.AddComponent<WallColors>().colors = colors;

		var gui = new GameObject("GUIManager").AddComponent<GUIManager>();
		gui.mainCamera = camera;
		gui.GameMusicPlayer2 = audio.GameMusicPlayer2;

		// One frame here runs every Start, so the first status already shows the started menu and
		// whatever that frame logged.
		Frame(false);
	}

	static AudioSource Player (string name, string clip) {
		var player = new GameObject(name).AddComponent<AudioSource>();
		player.clip = clip == null ? null : new AudioClip(clip);
		return player;
	}

	static AudioClip[] Clips (string name, int count) {
		return Enumerable.Range(0, count).Select(i => new AudioClip(name + i)).ToArray();
	}

	static void Frame (bool mouseButton) {
		Engine.Frame(1f / 60, mouseButton);
	}

	bool AtMenu () {
		return gameplay.mainCamera.transform.position.Equals(menuView);
	}

	/// <summary>
	/// Carries out one typed command and says what a player would see and hear after it.
	/// </summary>
	public string Run (string command) {
		// RemoveEmptyEntries makes extra spaces harmless. An empty line gives no words, so
		// FirstOrDefault returns null and falls to the default case.
		var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float seconds = 0;
		switch (words.FirstOrDefault()) {
		case "play":
			// The menu's play button shows at the menu, the replay button after a round.
			if (!AtMenu() && !gameplay.replayButton.activeSelf) {
				return "no play or replay button shows now";
			}
			Gameplay.goButtonActivated = true;
			Frame(false);
			break;
		case "tap":
			// The first frame holds the button. The second frame releases it, so Engine.Frame sets
			// released and GetMouseButtonUp is true only in that frame.
			Frame(true);
			Frame(false);
			break;
		case "wait":
			// InvariantCulture makes '.' the decimal point whatever the machine's locale.
			if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
				return "wait takes seconds, as in: wait 1.5";
			}
			// The frame count is seconds × 60 rounded: wait 1.5 runs 90 frames and wait 0.02 runs
			// 1 (1.2 rounds to 1). A value of 0.0083 (0.5 frames) or less runs none.
			for (int frame = 0; frame < Math.Round(seconds * 60); frame++) {
				Frame(false);
			}
			break;
		case "back":
			if (!gameplay.backButton.activeSelf) {
				return "the back button does not show";
			}
			Gameplay.backToMainCheck = true;
			Frame(false);
			break;
		case "sound":
			AudioManager.Instance.ChangeAudioState();
			break;
		case "music":
			AudioManager.Instance.ChangeMusicState();
			break;
		default:
			return "'" + command + "' is no command; the commands are play, tap, wait S, back, sound and music";
		}
		return Status();
	}

	public string Status () {
		// Only active objects are listed, in this order, by name: score, best, replay, back.
		var shown = new[] { gameplay.scoreVisible, gameplay.highScoreVisible, gameplay.replayButton, gameplay.backButton }.Where(o => o.activeSelf);
		var status = "score '" + gameplay.playerScoreText.text + "', best '" + gameplay.playerHighScoreText.text
			+ "'; showing: " + string.Join(" ", shown.Select(o => o.name))
			+ "; camera at the " + (AtMenu() ? "menu" : "game") + "; walls " + colorNames[Array.IndexOf(colors, walls.color)]
			+ "; enemies " + GameObject.FindGameObjectsWithTag("Timer").Length
			+ "; game music pitch " + audio.GameMusicPlayer.pitch.ToString("0.00", CultureInfo.InvariantCulture);
		// The log is emptied after each status, so each line reports only what happened since the
		// previous command.
		if (Engine.log.Count > 0) {
			status += "\n  " + string.Join("; ", Engine.log);
			Engine.log.Clear();
		}
		return status;
	}

	static void Main () {
		var scene = new Scene();
		Console.WriteLine("start: " + scene.Status());
		string command;
		// ReadLine returns null at the end of input, which ends the loop.
		while ((command = Console.ReadLine()) != null) {
			Console.WriteLine(command + ": " + scene.Run(command));
		}
	}
}
