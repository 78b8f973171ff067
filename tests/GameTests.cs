/*
 * These tests play a new Scene for each test through Scene.Run and check its objects, the game's
 * statics and the log text Run returns. The constructor calls Restart, which puts every static
 * field that is neither constant nor readonly back to the value it had when this class was loaded.
 * Restart also clears the engine's scene and log and the purchases, points PlayerPrefs at this
 * test's own temporary file and builds a new Scene. Calling Restart again within a test starts the
 * program afresh on the same saved file, which is how saved settings are checked. Parallel runs
 * are turned off because all tests share these statics.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene with the example's commands. Events that come from code
// outside these files (a hit, a power-up) are set through the game's public statics.
public class GameTests : IDisposable {

	/// <summary>
	/// GetTempFileName creates an empty file; reading it gives no lines, so a test starts with
	/// every saved value at its default.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();
	Scene scene;

	public GameTests () {
		Restart();
	}

	public void Dispose () {
		File.Delete(prefs);
	}

	// The game's statics as the program starts, before any test has played.
	static readonly (FieldInfo field, object value)[] firstValues = typeof(Gameplay).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

	// A new start of the program on the same saved data.
	void Restart (bool removeAdsBought = false) {
		// A static that holds a collection goes back to the same object, contents and all. That is
		// why the scene, the log and the purchases are cleared by hand below.
		foreach (var (field, value) in firstValues) {
			field.SetValue(null, value);
		}
		Engine.scene.Clear();
		Engine.log.Clear();
		Unibiller.purchases.Clear();
		if (removeAdsBought) {
			Unibiller.purchases["removeads"] = 1;
		}
		// This must follow the reset above, which puts path back to its first value.
		PlayerPrefs.path = prefs;
		scene = new Scene();
	}

	/// <summary>
	/// Each status carries only the log since the one before, so the joined text holds everything
	/// heard across the commands, one status per line.
	/// </summary>
	string Run (params string[] commands) {
		return string.Join("\n", commands.Select(scene.Run));
	}

	Transform Player => scene.gameplay.player.transform;
	AudioSource GameMusic => scene.audio.GameMusicPlayer;
	GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Timer");
	bool GameOverShows => scene.gameplay.replayButton.activeSelf && scene.gameplay.backButton.activeSelf && scene.gameplay.highScoreVisible.activeSelf;

	/// <summary>
	/// Reads a private float field of the Gameplay by reflection. It throws if no field has that
	/// name.
	/// </summary>
	float SpawnBound (string name) {
		return (float)typeof(Gameplay).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.gameplay);
	}

	[Fact]
	public void StartTakesSoundAndMusicFromTheSavedSettings () {
		// The file starts empty, so the defaults of 1 turn sound and music on.
		Assert.True(scene.audio.audioEnabled && scene.audio.musicEnabled);
		Assert.True(scene.audio.musicPlayer.isPlaying);
		SaveManager.musicEnabled = 0;
		SaveManager.SaveData();
		Restart();
		Assert.True(scene.audio.audioEnabled);
		Assert.False(scene.audio.musicEnabled || scene.audio.musicPlayer.isPlaying);
	}

	[Fact]
	public void SoundOffStopsTheEffectsAndIsKeptOverARestart () {
		scene.audio.PlayFail();
		Run("sound");
		Assert.False(scene.audio.FailPlayer.isPlaying);
		Restart();
		Assert.False(scene.audio.audioEnabled);
		Assert.DoesNotContain("ScorePlayer", Run("play", "tap", "wait 1"));
		Run("sound");
		Restart();
		Assert.True(scene.audio.audioEnabled);
	}

	[Fact]
	public void MusicOffStopsAllMusicAndOnRestartsTheMenuMusic () {
		Run("play");
		Run("music");
		Assert.False(scene.audio.musicPlayer.isPlaying || GameMusic.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("musicEnabled", 1));
		Gameplay.collided = true;
		Run("wait 1", "play");
		Assert.False(scene.audio.GameMusicPlayer2.isPlaying || GameMusic.isPlaying);
		Run("music");
		Assert.True(scene.audio.musicPlayer.isPlaying);
		Assert.False(GameMusic.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("musicEnabled", 0));
		// Music turned off between the round end and the game-over track's start.
		Gameplay.collided = true;
		Run("wait 0.02", "music", "wait 1");
		Assert.False(scene.audio.GameMusicPlayer2.isPlaying);
	}

	[Fact]
	public void EachSoundEffectPlaysItsClipWhileSoundIsOn () {
		var audio = scene.audio;
		var effects = new (Action play, AudioSource player, string clip)[] {
			(audio.PlayMenuClick, audio.buttonPlayer, "menuClick"), (audio.PlayTickTock, audio.TickTockPlayer, "tickTock"),
			(audio.PlayPointTop, audio.ScorePlayer, "successJump0"), (audio.PlayPointBot, audio.ScorePlayer, "successJump1"),
			(audio.PlayFail, audio.FailPlayer, "fail"), (audio.PlayGlassBreak, audio.GlassBreakPlayer, "glassBreak"),
			(audio.PlayExpandPop, audio.ExpandPopPlayer, "expandPop"), (audio.PlayAtomic, audio.AtomicPlayer, "atomic")
		};
		foreach (var effect in effects) {
			effect.play();
			Assert.True(effect.player.isPlaying);
			// StartsWith because glassBreak may be either glassBreak0 or glassBreak1. The two
			// score sounds are checked by their exact clips.
			Assert.StartsWith(effect.clip, effect.player.clip.name);
		}
		audio.StopTickTock();
		Assert.False(audio.TickTockPlayer.isPlaying);
		Run("sound");
		foreach (var effect in effects) {
			effect.play();
		}
		// Status drains the log, so any effect that played with sound off would show as "plays".
		Assert.DoesNotContain("plays", scene.Status());
	}

	[Fact]
	public void GameOverMusicPlaysAfterARoundAndFadesAtTheNext () {
		var music2 = scene.audio.GameMusicPlayer2;
		// With no tap, the round ends by itself within the seven seconds.
		Run("play", "wait 7");
		Assert.True(music2.isPlaying);
		Assert.Contains(music2.clip, scene.audio.music2);
		Run("play", "wait 0.5");
		// GUIManager takes 0.015 a frame off the pitch: after 30 frames the pitch is 1 − 0.45 =
		// 0.55.
		Assert.True(music2.isPlaying && music2.pitch < 0.6f);
		Run("wait 1");
		// After 66 steps the pitch is 0.01, below 0.015. The next frame stops the track and sets
		// the pitch back to 1, well within these 90 frames.
		Assert.False(music2.isPlaying);
		Assert.Equal(1f, music2.pitch);
	}

	[Fact]
	public void GameStartHidesTheGameOverObjectsAndLoadsAnAdUnlessRemoveAdsIsBought () {
		Assert.False(scene.gameplay.scoreVisible.activeSelf || scene.gameplay.highScoreVisible.activeSelf);
		Assert.False(scene.gameplay.replayButton.activeSelf || scene.gameplay.backButton.activeSelf);
		// The constructor's first frame logged the request.
		Assert.Contains("ad YOUR_AD_UNIT_ID requested", scene.Status());
		Restart(removeAdsBought: true);
		Assert.DoesNotContain("requested", scene.Status());
	}

	[Fact]
	public void RoundStartResetsPlayerScoreSpawningMusicWallsAndCamera () {
		Run("play", "tap", "wait 1", "tap", "wait 1");
		Gameplay.collided = true;
		Run("wait 1");
		// One frame with this flag set starts a new round from the game-over state. The checks
		// below expect every round value back at its start.
		Gameplay.fromMain2 = true;
		Run("wait 0.02");
		Assert.True(Gameplay.gameOn);
		Assert.Equal(new Vector3(0f, -2.5f, 0f), Player.position);
		Assert.InRange(Player.localScale.y, 0.1f, 0.101f);
		Assert.Equal(0, Gameplay.playerScore);
		Assert.Equal(1.25f, SpawnBound("spawnRateMin"));
		Assert.Equal(1.75f, SpawnBound("spawnRateMax"));
		Assert.True(GameMusic.isPlaying);
		Assert.Equal(1f, GameMusic.pitch);
		Assert.Equal(Scene.colors[0], scene.walls.color);
		Assert.Equal(new Vector3(0f, 0f, -10f), scene.gameplay.mainCamera.transform.position);
		Run("tap", "wait 1");
		// A tap in the new round still scores, so the round runs normally.
		Assert.Equal(1, Gameplay.playerScore);
	}

	[Fact]
	public void EachLandingScoresWithItsSoundEffectAndColour () {
		Run("play", "tap");
		var heard = Run("wait 1");
		Assert.Equal(1, Gameplay.playerScore);
		Assert.Equal("1", scene.gameplay.playerScoreText.text);
		// The first hop lands on top at y 3.25 and the second back at −2.5, switching the score
		// clip between successJump0 and successJump1.
		Assert.Equal(3.25f, Player.position.y);
		Assert.Contains("ScorePlayer plays successJump0", heard);
		Assert.Single(GameObject.FindGameObjectsWithTag("PointEffect"));
		Assert.Equal(Scene.colors[1], scene.walls.color);
		// Each point at a low score shortens both spawn bounds by 0.01: 1.25 becomes 1.24 and 1.75
		// becomes 1.74.
		Assert.Equal(1.24f, SpawnBound("spawnRateMin"), 4);
		Assert.Equal(1.74f, SpawnBound("spawnRateMax"), 4);
		Assert.Contains("ScorePlayer plays successJump1", Run("tap", "wait 1"));
		Assert.Equal(-2.5f, Player.position.y);
		Assert.Equal(Scene.colors[2], scene.walls.color);
	}

	[Fact]
	public void SpawnBoundsShortenByHalfAsMuchFromFiftyPoints () {
		Run("play");
		Gameplay.playerScore = 49;
		Run("tap", "wait 1");
		// From 49, the landing brings the score to 50, and the bounds drop by 0.005 instead of
		// 0.01: 1.25 becomes 1.245.
		Assert.Equal(1.245f, SpawnBound("spawnRateMin"), 4);
		Assert.Equal(1.745f, SpawnBound("spawnRateMax"), 4);
	}

	[Fact]
	public void RestingPlayerGrowsShrinksAfterAHopAndBursts () {
		Run("play", "wait 3");
		// After three seconds at rest, the scale has grown from 0.1 to between 0.17 and 0.18.
		Assert.InRange(Player.localScale.y, 0.17f, 0.18f);
		Run("tap", "wait 1");
		Assert.InRange(Player.localScale.y, 0.1f, 0.12f);
		Assert.Contains("ExpandPopPlayer plays expandPop", Run("wait 6.5"));
		Assert.False(Gameplay.gameOn);
		// PlayerScript destroys the player once the round has ended, and Destroy removes it from
		// the scene, so the tag search finds nothing.
		Assert.Null(GameObject.FindGameObjectWithTag("PlayerChar"));
	}

	[Fact]
	public void EnemiesAndPowerUpsSpawnOnTime () {
		scene.gameplay.playerSpeed = 0;
		Run("play", "wait 1.2");
		Assert.Empty(Enemies);
		Run("wait 0.6");
		// The first enemy comes between 1.2 and 1.8 seconds, which holds the spawn bounds of 1.25
		// to 1.75 seconds.
		Assert.Equal("enemy1(Clone)", Assert.Single(Enemies).name);
		Run("wait 13");
		Assert.Empty(GameObject.FindGameObjectsWithTag("PowerUp"));
		Run("wait 10.5");
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("PowerUp"));
	}

	[Fact]
	public void OneMoreEnemyKindJoinsEveryEightPoints () {
		scene.gameplay.playerSpeed = 0;
		Run("play");
		// The expected kinds follow score / 8 + 1: 7 gives 1, 8 gives 2, 39 gives 5 and 40 gives
		// 6, the last of the six prefabs.
		foreach (var (score, kinds) in new[] { (7, 1), (8, 2), (39, 5), (40, 6) }) {
			Gameplay.playerScore = score;
			// 150 seconds is 9000 frames, long enough for the random spawns to show every allowed
			// kind.
			Run("wait 150");
			Assert.Equal(kinds, Enemies.Select(e => e.name).Distinct().Count());
			// Clearing enemies between steps keeps the kinds from an earlier score out of the next
			// count.
			Array.ForEach(Enemies, UnityEngine.Object.Destroy);
		}
	}

	[Fact]
	public void StopTimeHaltsEnemiesAndSlowsTheMusicForThreeSeconds () {
		scene.gameplay.playerSpeed = 0;
		Run("play");
		Gameplay.stopTime = true;
		scene.audio.PlayTickTock();
		Run("wait 1");
		Assert.Equal(0f, Gameplay.enemySpeed);
		// One second into stopped time, the game music's pitch has fallen to about 0.45.
		Assert.InRange(GameMusic.pitch, 0.43f, 0.46f);
		Run("wait 1.5");
		Assert.Empty(Enemies);
		Run("wait 0.6");
		Assert.False(Gameplay.stopTime);
		// By 3.1 seconds, stopped time has ended: enemySpeed is back to 0.05 and the ticking has
		// stopped.
		Assert.Equal(0.05f, Gameplay.enemySpeed);
		Assert.False(scene.audio.TickTockPlayer.isPlaying);
		Run("wait 1");
		Assert.Equal(1f, GameMusic.pitch);
	}

	[Fact]
	public void PowerUp04RaisesTheMusicPitchUntilSlowedBack () {
		Run("play");
		PlayerScript.power04 = true;
		Run("wait 1");
		Assert.InRange(GameMusic.pitch, 1.175f, 1.181f);
		PlayerScript.power04 = false;
		Gameplay.slowBackMusic = true;
		Run("wait 1");
		// Slowing back brings the pitch to exactly 1 within a second and clears its own flag.
		Assert.Equal(1f, GameMusic.pitch);
		Assert.False(Gameplay.slowBackMusic);
	}

	[Fact]
	public void RoundEndClearsEnemiesSavesTheBestAndShowsTheButtonsAfterHalfASecond () {
		// Being signed in lets the round end report the score.
		SaveManager.gPlusEnabled = 1;
		Run("play", "tap", "wait 1.8");
		Assert.NotEmpty(Enemies);
		scene.audio.PlayTickTock();
		Gameplay.collided = true;
		var heard = Run("wait 0.4");
		Assert.Empty(Enemies);
		Assert.False(scene.audio.TickTockPlayer.isPlaying);
		Assert.Contains("score 1 reported to YOUR_LEADERBOARD_ID", heard);
		// At 0.4 seconds the buttons must not show yet; by 0.6 seconds they must.
		Assert.False(GameOverShows);
		Run("wait 0.2");
		Assert.True(GameOverShows);
		Assert.Equal("1", scene.gameplay.playerHighScoreText.text);
		Run("wait 0.6");
		Assert.False(GameMusic.isPlaying);
		Restart();
		// The best score and the games-played count reach the file, so a restart reads them back.
		Assert.Equal(1, SaveManager.bestScore);
		Assert.Equal(1, SaveManager.gamesPlayed);
	}

	[Fact]
	public void BestScoreIsKeptUnlessBeatenAndSentOnlyWhenSignedIn () {
		SaveManager.bestScore = 5;
		Run("play", "tap", "wait 1");
		Gameplay.collided = true;
		Assert.DoesNotContain("reported", Run("wait 1"));
		Assert.Equal(5, SaveManager.bestScore);
		SaveManager.gPlusEnabled = 1;
		Run("play");
		Gameplay.collided = true;
		// Once signed in, the round end reports the kept best of 5, not the round's own score.
		Assert.Contains("score 5 reported", Run("wait 1"));
	}

	[Fact]
	public void EighthRoundEndWaitsForTheInterstitial () {
		SaveManager.showAd = 7;
		Run("play");
		Gameplay.collided = true;
		Assert.DoesNotContain("shown", Run("wait 1.9"));
		Assert.Contains("ad YOUR_AD_UNIT_ID shown", Run("wait 0.6"));
		// The eighth round end shows the interstitial between 1.9 and 2.5 seconds and resets the
		// count to 0. The buttons follow only after the ad.
		Assert.Equal(0, SaveManager.showAd);
		Assert.False(GameOverShows);
		Run("wait 0.3");
		Assert.True(GameOverShows);
	}

	[Fact]
	public void AdCountShowsButtonsAtOnceRequestsAtFourAndStopsWithRemoveAds () {
		for (int round = 1; round <= 7; round++) {
			Run("play");
			Gameplay.collided = true;
			var heard = Run("wait 0.6");
			Assert.True(GameOverShows);
			Assert.Equal(round, SaveManager.showAd);
			// The ad request is made only at the fourth round end.
			Assert.Equal(round == 4, heard.Contains("requested"));
		}
		Restart(removeAdsBought: true);
		Run("play");
		Gameplay.collided = true;
		Assert.DoesNotContain("ad ", Run("wait 0.6", "wait 2"));
		Assert.True(GameOverShows);
		// A bought remove-ads leaves the saved count at 7 and makes no ad request or show.
		Assert.Equal(7, SaveManager.showAd);
	}

	[Fact]
	public void BackTakesTheCameraToTheMenu () {
		Run("play");
		Gameplay.collided = true;
		Run("wait 0.6");
		Assert.Contains("camera at the menu", Run("back"));
		Assert.False(GameOverShows || scene.gameplay.scoreVisible.activeSelf);
		Run("play");
		Assert.True(Gameplay.gameOn);
	}

	[Fact]
	public void AchievementsAreReportedAtEachThresholdWhenSignedIn () {
		Run("play");
		Gameplay.playerScore = 4;
		Assert.DoesNotContain("achievement", Run("tap", "wait 1"));
		SaveManager.gPlusEnabled = 1;
		Gameplay.playerScore = 19;
		var heard = Run("tap", "wait 1");
		// Going from 19 to 20 reports achievements 1, 2 and 3 at once.
		Assert.Equal(new[] { "1", "2", "3" }, Achievements(heard));
		Gameplay.doubleCheck = true;
		// doubleCheck sends the same three again in one frame and then clears itself.
		Assert.Equal(new[] { "1", "2", "3" }, Achievements(Run("wait 0.02")));
		Assert.False(Gameplay.doubleCheck);
	}

	static string[] Achievements (string heard) {
		// Splitting on the common prefix and taking one character per piece reads single-digit
		// achievement numbers only.
		return heard.Split("achievement YOUR_ACHIEVEMENT_ID_").Skip(1).Select(s => s.Substring(0, 1)).ToArray();
	}
}
