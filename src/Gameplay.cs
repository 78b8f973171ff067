/*
 * Runs a round of a one-touch game. While at rest the player grows; releasing a press sends it
 * between y -2.5 and y 3.25, and each arrival scores, plays a sound and shortens the enemy spawn
 * interval. Other scripts steer it through static flags: goButtonActivated or fromMain2 start
 * RoundReset, collided ends the round once through RoundEnd, stopTime freezes enemies, and
 * backToMainCheck returns to the menu. After RoundEnd, Update waits half a second before showing
 * the game-over buttons. Unless the removeads item was bought, it shows an interstitial ad at
 * every eighth round end, and music pitch is ramped each frame for the slow-motion and end
 * effects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;


public class Gameplay : MonoBehaviour {

	public GameObject mainCamera;

	public GameObject replayButton;
	public GameObject backButton;
	public GameObject GameMusicPlayer;

	public GameObject GameMusicPlayer2;
	public GameObject scoreVisible;
	public GameObject highScoreVisible;
	public TextMesh playerScoreText;
	public TextMesh playerHighScoreText;

	public static bool goButtonActivated;
	public static bool fromMain2;
	public static bool gameOn;

	public static bool collided;

	public static bool doubleCheck;

	public static bool backToMainCheck;

	public static int playerScore;
	public static int playerBestScore;
	/// <summary>
	/// Seconds since RoundEnd, counted while timingButtons is set; it is reset to 0 once the
	/// buttons appear.
	/// </summary>
	float timedButtons;
	private bool timingButtons;



	private InterstitialAd interstitial;

	/// <summary>
	/// interstitialGo, delayForAd and timedButtonsAdDelay together run the ad round: the buttons
	/// are held back while delayForAd counts up, the ad is requested to show at 1.5 s, and the
	/// buttons appear at 2.15 s.
	/// </summary>
	private bool interstitialGo;
	private float delayForAd;

	private bool timedButtonsAdDelay;


	public GameObject playerToSpawn;
	public GameObject player;

	public static bool playerMoving;
	public static bool readyToPlay;

	public float playerSpeed;

	public static bool atBottom = true;
	public static bool atTop = false;
	public static bool goToTop = false;
	public static bool goToBottom = false;
	public static bool shrinkToNormal = false;
	private bool doItOnce = true;

	public GameObject[] enemyToSpawn;
	float spawnTimer;
	/// <summary>
	/// Bounds in seconds for the random gap between enemy spawns; each point lowers both, and
	/// RoundReset restores them.
	/// </summary>
	float spawnRateMin = 1.25f;
	float spawnRateMax = 1.75f;

	public static bool slowMusic;

	public GameObject[] pointToSpawn;
	float pointSpawnTimer;

	public static float enemySpeed = 0.05f;
	public static bool stopTime;
	float stopTimeTimer;

	bool speedBackMusic;

	public GameObject playerPoint;

	public static bool slowBackMusic;

	void TimeButtons()
	{
		timingButtons = true;
	} 

	// Use this for initialization
	void Start () {

		// An interstitial is loaded only when the purchase count for removeads is below 1; with
		// the purchase, interstitial stays null and the ad code in Update is never reached.
		if (Unibiller.GetPurchaseCount("removeads") < 1) {
			// Create an interstitial.
			
			
			interstitial = new InterstitialAd ("YOUR_AD_UNIT_ID");
			
			AdRequest request = new AdRequest.Builder ().
				AddTestDevice ("YOUR_TEST_DEVICE_ID_1").AddTestDevice ("YOUR_TEST_DEVICE_ID_2").AddTestDevice ("YOUR_TEST_DEVICE_ID_3").Build ();
			
			interstitial.LoadAd (request);
		}

		backButton.gameObject.SetActive (false);
		scoreVisible.gameObject.SetActive (false);
		highScoreVisible.gameObject.SetActive (false);
		replayButton.gameObject.SetActive (false);

		gameOn = false;
	}

	private void requestNewAd()
	{
		interstitial = new InterstitialAd ("YOUR_AD_UNIT_ID");
		
		AdRequest request = new AdRequest.Builder ().
			AddTestDevice ("YOUR_TEST_DEVICE_ID_1").AddTestDevice ("YOUR_TEST_DEVICE_ID_2").AddTestDevice ("YOUR_TEST_DEVICE_ID_3").Build ();
		
		interstitial.LoadAd (request);
	}

	// Update is called once per frame
	void Update () {


		//This is for the timer for showing the game over buttons
		if (timingButtons) {
			timedButtons += Time.deltaTime;


			if (timedButtons >= (0.5f)) {

				if(Unibiller.GetPurchaseCount("removeads") < 1)
				{
					// showAd counts finished rounds. Rounds that find it at 0 to 6 show the
					// buttons at once and raise it, so the round that finds it at 7 is the eighth,
					// and that round enters the ad delay instead.
					if(SaveManager.showAd <= 6 && !timedButtonsAdDelay)
					{
						backButton.gameObject.SetActive (true);
						replayButton.gameObject.SetActive (true);
						highScoreVisible.gameObject.SetActive (true);
						
						
						
						timingButtons = false;
						timedButtons = 0;
						
						SaveManager.showAd++;
						
						
						SaveManager.SaveData ();
						
					} else if(SaveManager.showAd >= 7)
					{
						timedButtonsAdDelay = true;
					}

					// This is checked right after the increment, so a fresh ad is loaded in the
					// round that raises showAd to 4, ready for the eighth round.
					if(SaveManager.showAd == 4)
					{
						requestNewAd();
					}

					if(timedButtonsAdDelay)
					{
						delayForAd += Time.deltaTime;

						// showAd is reset to 0 once, when the delay passes 1.5 s; the
						// !interstitialGo test keeps this from repeating on later frames.
						if(delayForAd >= 1.5f && !interstitialGo)
						{
							SaveManager.showAd = 0;

							SaveManager.SaveData();

							interstitialGo = true;
						}
						if(delayForAd >= 2.15f)
						{
							backButton.gameObject.SetActive (true);
							replayButton.gameObject.SetActive (true);
							highScoreVisible.gameObject.SetActive (true);
							
							
							
							timingButtons = false;
							timedButtons = 0;

							timedButtonsAdDelay = false;
							delayForAd = 0f;
						}
					}
				} else {
					backButton.gameObject.SetActive (true);
					replayButton.gameObject.SetActive (true);
					highScoreVisible.gameObject.SetActive (true);
				


					timingButtons = false;
					timedButtons = 0;
				}
			}
		}

		//show interstitial
		if(interstitialGo)
		{
		// Show is called on every frame while the ad is loaded. interstitialGo is cleared only
		// once the 2.15 s branch above has set delayForAd back to 0.
		if(interstitial.IsLoaded())
		{
			interstitial.Show();
		}

			if(delayForAd == 0)
			{
				interstitialGo = false;
			}
		}

		// RoundReset clears both trigger flags, so each request starts exactly one round.
		if (fromMain2) {

			RoundReset(); 
		}
		
		
		if (goButtonActivated) {
			RoundReset (); 
		}

		// doItOnce keeps RoundEnd to one call per round even though collided stays true until the
		// next RoundReset.
		if (collided && doItOnce) {
			RoundEnd ();
			doItOnce =false;
		}
		
		if (gameOn) {
			// The score text stays blank at 0 points and appears from the first point.
			if (playerScore >= 1) {
				scoreVisible.gameObject.SetActive (true);
				
				playerScoreText.text = playerScore.ToString ();
			} else {
				playerScoreText.text = " ";
			}
			
			// RoundReset clears readyToPlay, so a release launches the player only after a press
			// has been seen during this round.
			if(Input.GetMouseButton(0))
			{
				readyToPlay = true;
			}

			if (Input.GetMouseButtonUp (0) && playerMoving == false && readyToPlay ) {
				playerMoving = true;
			}
			
			if(shrinkToNormal)
			{
				// The Lerp moves 10% of the way to zero each frame, and once y is at or below 0.1
				// the scale is snapped to exactly 0.1, the resting size.
				if(player.transform.localScale.y > 0.1f)
				{
					player.transform.localScale = Vector3.Lerp(player.transform.localScale, new Vector3(0f,0f,0f), 0.1f);
				} else {
					player.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
					shrinkToNormal = false;
				}
			} else if(!shrinkToNormal && !playerMoving){
				
				if(player.transform.localScale.y < 0.25f)
				{
					// Each axis grows by playerSpeed * 0.0025 per second. With playerSpeed 10 that
					// is 0.025 per second, so growing from 0.1 to 0.25 takes 6 s before
					// PlayerScript.explode is set.
					player.transform.localScale = new Vector3(player.transform.localScale.x + playerSpeed * 0.0025f * Time.deltaTime, player.transform.localScale.y + playerSpeed * 0.0025f * Time.deltaTime, player.transform.localScale.z + playerSpeed * 0.0025f * Time.deltaTime);

				} else {
					PlayerScript.explode = true;
				}
				
			}
			
			// A launch reverses direction: a player at the top heads down and one at the bottom
			// heads up. The at* flags are cleared so this fires only once per launch.
			if (playerMoving) {
				if (atTop == true) {
					atTop = false;
					goToBottom = true;
				}	
				
				if (atBottom == true) {
					atBottom = false;
					goToTop = true;
				}	
			}
			
			if (goToTop == true && player.transform.position.y < 3.25f) {
				player.transform.position = new Vector3 (player.transform.position.x, player.transform.position.y + playerSpeed * Time.deltaTime, player.transform.position.z);
			}
			else if(goToTop == true)
			{
				if(player.transform.position.y >= 3.25f)
				{
					// The arrival snaps x to 0 and y to the end height, so overshoot from the last
					// frame's step is removed before scoring.
					player.transform.position = new Vector3(0f,3.25f,0f);
					atTop = true;
					goToTop = false;
					playerMoving = false;
					
					shrinkToNormal = true;
					
					playerScore++;

					AchievementCheck();
					
					Instantiate(playerPoint, player.transform.position, Quaternion.identity);

					AudioManager.Instance.PlayPointTop();
					
					if(WallColors.changeColor == false)
					{
						WallColors.changeColor = true;
					}
					
					// playerScore has already been raised here. Below 50 each point takes 0.01 s
					// off both bounds, so 10 points give 1.15–1.65. From 50 the step halves to
					// 0.005.
					if(playerScore < 50)
					{
						spawnRateMin -= 0.01f;
						spawnRateMax -= 0.01f;
					} else if(playerScore >= 50)
					{
						spawnRateMin -= 0.005f;
						spawnRateMax -= 0.005f;
					}
						
					
				}
			}
			
			if (goToBottom == true && player.transform.position.y > -2.5f) {
				player.transform.position = new Vector3 (player.transform.position.x, player.transform.position.y - playerSpeed * Time.deltaTime, player.transform.position.z);
			}
			else if(goToBottom == true)
			{
				if(player.transform.position.y <= -2.5f)
				{
					player.transform.position = new Vector3(0f,-2.5f,0f);
					atBottom = true;
					goToBottom = false;
					playerMoving = false;
					
					shrinkToNormal = true;
					
					playerScore++;
					AchievementCheck();
				
					Instantiate(playerPoint, player.transform.position, Quaternion.identity);

					AudioManager.Instance.PlayPointBot();
					
					
					if(WallColors.changeColor == false)
					{
						WallColors.changeColor = true;
					}
					
					if(playerScore < 50)
					{
						spawnRateMin -= 0.01f;
						spawnRateMax -= 0.01f;
					} else if(playerScore >= 50)
					{
						spawnRateMin -= 0.005f;
						spawnRateMax -= 0.005f;
					}
						
				}
			}

			// The spawn timer does not advance while time is stopped, so no new enemies appear
			// then.
			if(!stopTime)
			{
				spawnTimer += Time.deltaTime;
			}
			// The threshold is drawn again every frame, so a spawn fires on the first frame the
			// timer passes any draw, which favours gaps nearer spawnRateMin.
			if(spawnTimer > UnityEngine.Random.Range(spawnRateMin, spawnRateMax))
			{
				// Every eight points add one more prefab to the random choice (the upper bound is
				// exclusive), so from 40 points all six entries of enemyToSpawn are used.
				if(playerScore < 8)
				{
					
					Instantiate(enemyToSpawn[0], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				} else if(playerScore >= 8 && playerScore < 16)
				{
					
					Instantiate(enemyToSpawn[UnityEngine.Random.Range(0, 2)], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				} else if(playerScore >= 16 && playerScore < 24)
				{
					
					Instantiate(enemyToSpawn[UnityEngine.Random.Range(0, 3)], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				} else if(playerScore >= 24 && playerScore < 32)
				{
					
					Instantiate(enemyToSpawn[UnityEngine.Random.Range(0, 4)], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				} else if(playerScore >= 32 && playerScore < 40)
				{
					
					Instantiate(enemyToSpawn[UnityEngine.Random.Range(0, 5)], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				} else if(playerScore >= 40)
				{
					
					Instantiate(enemyToSpawn[UnityEngine.Random.Range(0, 6)], this.transform.position, Quaternion.identity);	
					spawnTimer = 0;
					
				}
			}
			
			pointSpawnTimer += Time.deltaTime;
			// The integer Range gives 15 to 24 whole seconds and is re-drawn every frame;
			// pointToSpawn needs six entries.
			if(pointSpawnTimer >  UnityEngine.Random.Range(15,25))
			{
				

				
				Instantiate(pointToSpawn[UnityEngine.Random.Range(0,6)], this.transform.position, Quaternion.identity);
				
				pointSpawnTimer = 0;
				
			}

			if(doubleCheck)
			{
				AchievementCheck();
			}

			// During a stop, enemySpeed is 0 and the music pitch falls by 0.015 per frame while
			// above 0.45, for up to 2.25 s. After 2.25 s speedBackMusic ramps it back up, and at 3
			// s the enemy speed and tick-tock sound are restored.
			if(stopTime)
			{
				enemySpeed = 0;
				
				if(GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch > 0.45 && stopTimeTimer <= 2.25f)
				{
					GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch -= 0.015f;
				}

				stopTimeTimer += Time.deltaTime;

				if(stopTimeTimer > 2.25f)
				{
					speedBackMusic = true;
				}

				if(stopTimeTimer > 3f)
				{
					stopTime = false;
					stopTimeTimer = 0;
					enemySpeed = 0.05f;
					AudioManager.Instance.StopTickTock();


				
				}

			}

		}

		if(speedBackMusic)
		{
			// The pitch rises 0.01 per frame until it reaches 1, then is set exactly to 1 and the
			// ramp ends.
			if(GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch < 1)
			{
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch += 0.01f;
			} else {
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch = 1;
				speedBackMusic = false;
			}
		}
		// While PlayerScript.power04 is set, the pitch creeps up 0.005 per frame to about 1.18;
		// slowBackMusic then brings it back down to 1 below.
		if(PlayerScript.power04 && slowBackMusic == false && GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch <= 1.175)
		{
			GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch += 0.005f;
		}


		if(slowBackMusic)
		{
			if(GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch > 1)
			{
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch -= 0.005f;
			} else {
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch = 1;
				slowBackMusic = false;
			}
		}

		// The end-of-round slowdown waits while speedBackMusic is raising the pitch, so the two
		// ramps don't cancel each other; once the pitch falls below 0.015 the music is stopped.
		if(slowMusic && !speedBackMusic)
		{
			if(GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch >= 0.015)
			{
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch -= 0.015f;
			} else {
				GameMusicPlayer.gameObject.GetComponent<AudioSource>().Stop();
				slowMusic = false;
			}
			
			
		}
		playerHighScoreText.text = SaveManager.bestScore.ToString();
		// Setting collided makes the collided check call RoundEnd on the next frame if this round
		// has not already ended, since doItOnce is still true then.
		if (backToMainCheck) {
			
			timingButtons = false;
			timedButtons = 0;
			collided = true;
			
			highScoreVisible.gameObject.SetActive (false);
			scoreVisible.gameObject.SetActive (false);
			
			backButton.gameObject.SetActive (false);
			replayButton.gameObject.SetActive (false);
			
			backToMainCheck = false;
			
			GUIManager.backFromTheGame = true;
		}
	}
	
	/// <summary>
	/// Ends a round: it starts the button timer, stops the game loop and slows the music. It clears
	/// the Timer-tagged objects, stores a new best score and reports the best to the leaderboard
	/// when enabled. The games-played count is then saved.
	/// </summary>
	public void RoundEnd()
	{
		TimeButtons();
		
		gameOn = false;
		
		SlowMusic ();
		if (SaveManager.musicEnabled == 1) {
			AudioManager.switchMusic2 = true;
		}
		scoreVisible.gameObject.SetActive (true);
		
		GameObject[] meteors = GameObject.FindGameObjectsWithTag("Timer");
		for(var i = 0 ; i < meteors.Length ; i ++)
		{
			Destroy(meteors[i]);
		}
		
		AudioManager.Instance.StopTickTock();
		
		playerBestScore = SaveManager.bestScore;

		// A new best is saved at once; the save at the end also stores the raised gamesPlayed.
		if(playerScore > playerBestScore)
		{
			SaveManager.bestScore = playerScore;
			playerBestScore = SaveManager.bestScore;
			SaveManager.SaveData();
			
		} 
		if(SaveManager.gPlusEnabled != 0)
		{
			Social.ReportScore(SaveManager.bestScore, "YOUR_LEADERBOARD_ID", (bool success) => {});

		}
		SaveManager.gamesPlayed++;
		
		SaveManager.SaveData ();
		
	}
	
	public void SlowMusic()
	{
		slowMusic = true;
		
	}
	
	/// <summary>
	/// Spawns a fresh player at the bottom position and finds it by the PlayerChar tag, so the
	/// prefab must carry that tag. It then puts every movement, spawn, music and UI flag back to
	/// its starting value before setting gameOn.
	/// </summary>
	public void RoundReset()
	{
		Instantiate(playerToSpawn, new Vector3(0f,-2.5f,0f), Quaternion.identity);	
		
		player = GameObject.FindGameObjectWithTag("PlayerChar");
		
		playerMoving = false;
		readyToPlay = false;
		atTop = false;
		atBottom = true;
		goToTop = false;
		goToBottom = false;
		shrinkToNormal = false;
		spawnRateMin = 1.25f;
		spawnRateMax = 1.75f;
		spawnTimer = 0;
		pointSpawnTimer = 0;
		
		slowMusic = false;
		GUIManager.slowMusic2 = true;
		GameMusicPlayer.gameObject.GetComponent<AudioSource>().pitch = 1;
		
		WallColors.changeColor = true;
		WallColors.setColor = true;
		
		enemySpeed = 0.05f;
		stopTime = false;
		stopTimeTimer = 0;

		speedBackMusic = false;
		slowBackMusic = false;
		
		highScoreVisible.gameObject.SetActive (false);
		scoreVisible.gameObject.SetActive (false);
		
		backButton.gameObject.SetActive (false);
		replayButton.gameObject.SetActive (false);
		
		doItOnce = true;

		doubleCheck = false;
		
		playerScore = 0;
		
		goButtonActivated = false;
		fromMain2 = false;
		
		collided = false;
		
		// In-game music restarts only when the saved music flag is 1, matching AudioManager's
		// check.
		if(SaveManager.musicEnabled == 1)
		{
			GameMusicPlayer.gameObject.GetComponent<AudioSource>().Play();
		}
		
		mainCamera.transform.position = new Vector3(0f,0f,mainCamera.transform.position.z);
		
		gameOn = true;
		
	}
	
	/// <summary>
	/// Reports every milestone the score has reached at 100%, lower ones again on each call. It
	/// runs on each point and on every frame that doubleCheck is set. doubleCheck is cleared only
	/// when the social feature is enabled.
	/// </summary>
	public void AchievementCheck()
	{
		if(SaveManager.gPlusEnabled != 0)
		{
			if(playerScore >= 5)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1", 100.0, (bool success) => {});
			}
			if(playerScore >= 10)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2", 100.0, (bool success) => {});
			
			}
			if(playerScore >= 20)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3", 100.0, (bool success) => {});
				
				
			}
			if(playerScore >= 30)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_4", 100.0, (bool success) => {});
				
				
			}
			if(playerScore >= 40)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100.0, (bool success) => {});
				
				
			}
			if(playerScore >= 50)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_6", 100.0, (bool success) => {});
				
				
			}
			if(playerScore >= 75)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_7", 100.0, (bool success) => {});
				
				
			}
			if(playerScore >= 100)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_8", 100.0, (bool success) => {});
				
				
			}

			
			doubleCheck = false;
		}
		
	}
	

}
