/*
 * Plays the game's sound effects and music through one AudioSource per purpose. Each effect is
 * gated on audioEnabled and music on musicEnabled. Start copies the saved 0/1 flags from
 * SaveManager into these bools, publishes this component as the static Instance and starts the
 * menu music if music is on. ChangeAudioState and ChangeMusicState flip a flag, stop the matching
 * sources when switching off, write the flag back to SaveManager and save. Other scripts set the
 * static switchMusic2, and Update then calls CycleMusic2 to start a random in-game track.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	// Audio Sources
	public AudioSource musicPlayer;
	public AudioSource buttonPlayer;
	public AudioSource ScorePlayer;
	public AudioSource FailPlayer;
	public AudioSource GlassBreakPlayer;
	public AudioSource ExpandPopPlayer;
	public AudioSource TickTockPlayer;
	public AudioSource GameMusicPlayer;
	public AudioSource GameMusicPlayer2;
	public AudioSource AtomicPlayer;

	// Clips
	public AudioClip menuClickClip;
	public AudioClip[] successJump;
	public AudioClip expandPop;
	public AudioClip fail;
	public AudioClip[] glassBreak;
	public AudioClip tickTock;
	public AudioClip[] music2;
	public AudioClip atomic;

	private float timer;
	private float timer2;
	public bool audioEnabled;
	public bool musicEnabled;

	int glassBreakCount;
	int randChoice01;

	int randChoice;
	int randChoice2;
	int glassBreakChoice;

	public static bool switchMusic2;

	void Start () {
		// Instance stays null until this Start runs, so calls through AudioManager.Instance made
		// earlier would have no object to use.
		instance = this;

		// SaveManager keeps the flags as ints; only 1 counts as enabled, and any other value
		// disables.
		if(SaveManager.audioEnabled == 1)
		{
			audioEnabled = true;
		} else {
			audioEnabled = false;
		}

		if(SaveManager.musicEnabled == 1)
		{
			musicEnabled = true;
			
			if(musicPlayer)
			{
				musicPlayer.Play ();
			}
		} else {
			musicEnabled = false;
		}
	}

	static AudioManager instance = null;

	public static AudioManager Instance {
		get 
		{
			return instance;
		}
	}

	/// <summary>
	/// Switching effects off stops every effect source that is playing; the null checks let a
	/// source be left unassigned. Switching on plays nothing and only lets later Play calls
	/// through.
	/// </summary>
	public void ChangeAudioState()
	{
		if(audioEnabled)
		{
			audioEnabled = false;
			SaveManager.audioEnabled = 0;

			if(buttonPlayer)
			{
				buttonPlayer.Stop();
			}

			if(ScorePlayer)
			{
				ScorePlayer.Stop();
			}
			if(ExpandPopPlayer)
			{
				ExpandPopPlayer.Stop();
			}
			if(FailPlayer)
			{
				FailPlayer.Stop();
			}
			if(GlassBreakPlayer)
			{
				GlassBreakPlayer.Stop();
			}
			if(TickTockPlayer)
			{
				TickTockPlayer.Stop();
			}
			if(AtomicPlayer)
			{
				AtomicPlayer.Stop();
			}
		} else {
			audioEnabled = true;
			SaveManager.audioEnabled = 1;

		}
		SaveManager.SaveData ();
	}
	
	/// <summary>
	/// Turning music back on restarts only the menu player; the in-game players are started by
	/// other code.
	/// </summary>
	public void ChangeMusicState()
	{
		if(musicEnabled)
		{
			musicEnabled = false;
			SaveManager.musicEnabled = 0;
			
			if(musicPlayer)
			{
				musicPlayer.Stop();
			}
			
			if(GameMusicPlayer)
			{
				GameMusicPlayer.Stop();
			}
			
			if(GameMusicPlayer2)
			{
				GameMusicPlayer2.Stop();
			}
		} else {
			musicEnabled = true;
			SaveManager.musicEnabled = 1;
			if(musicPlayer)
			{
				musicPlayer.Play ();
			}
		}
		SaveManager.SaveData ();
	}
	
	public void PlayMenuClick()
	{
		if(menuClickClip && audioEnabled)
		{
			
			buttonPlayer.clip = menuClickClip;
			buttonPlayer.Play ();
		}
	}

	public void PlayTickTock()
	{
		if(tickTock && audioEnabled)
		{
			TickTockPlayer.clip = tickTock;
			TickTockPlayer.Play ();
		}

	}

	public void StopTickTock()
	{
		TickTockPlayer.Stop();

	}
	public void PlayPointTop()
	{
		// Element 0 of successJump is the clip for reaching the top and element 1 the clip for
		// reaching the bottom.
		if(successJump[0] && audioEnabled)
		{
			ScorePlayer.clip = successJump[0];
			ScorePlayer.Play ();
		}
		
	}
	public void PlayPointBot()
	{
		if(successJump[1] && audioEnabled)
		{
			ScorePlayer.clip = successJump[1];
			ScorePlayer.Play ();
		}
		
	}
	
	public void PlayFail()
	{
		if(fail && audioEnabled)
		{
			FailPlayer.clip = fail;
			FailPlayer.Play ();
		}
	}

	public void PlayGlassBreak()
	{
		if(glassBreak[glassBreakChoice] && audioEnabled)
		{
			// The integer overload of Random.Range excludes its upper bound, so this picks element
			// 0 or 1.
			glassBreakChoice = Random.Range (0,2);
			GlassBreakPlayer.clip = glassBreak[glassBreakChoice];
			GlassBreakPlayer.Play ();

			glassBreakCount++;
		}
	}

	public void PlayExpandPop()
	{
		if(expandPop && audioEnabled)
		{
			
			ExpandPopPlayer.clip = expandPop;
			ExpandPopPlayer.Play ();
		}
	}

	public void CycleMusic2()
	{
		
		if(musicEnabled)
		{
			// Random.Range(0,4) yields 0 to 3, so music2 needs at least four clips.
			GameMusicPlayer2.clip = music2[Random.Range(0,4)];
			GameMusicPlayer2.gameObject.GetComponent<AudioSource>().Play();
		}

		// The flag is cleared even when music is off, so a request is used up instead of being
		// retried every frame.
		switchMusic2 = false;

	}

	public void PlayAtomic()
	{
		if(atomic && audioEnabled)
		{
			AtomicPlayer.clip = atomic;
			AtomicPlayer.Play ();
		}
	}
	public void Update () {

		// Both timers count up to just past one second and then stop growing.
		if(timer <= 1.0f)
		{
			timer += Time.deltaTime;
		}

		if(timer2 <= 1.0f)
		{
			timer2 += Time.deltaTime;
		}

		if(switchMusic2)
		{
			CycleMusic2 ();
		}

	}


}
