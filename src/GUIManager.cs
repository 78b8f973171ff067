using UnityEngine;

public class GUIManager : MonoBehaviour {

	public static bool slowMusic2;
	public static bool backFromTheGame;

	public GameObject mainCamera;
	public AudioSource GameMusicPlayer2;

	Vector3 menuPosition;

	void Start () {
		menuPosition = mainCamera.transform.position;
	}

	void Update () {
		// The game-over track fades out as the game music does at a round end, then its pitch is
		// set back for the next track.
		if(slowMusic2)
		{
			if(GameMusicPlayer2.isPlaying && GameMusicPlayer2.pitch >= 0.015)
			{
				GameMusicPlayer2.pitch -= 0.015f;
			} else {
				GameMusicPlayer2.Stop ();
				GameMusicPlayer2.pitch = 1;
				slowMusic2 = false;
			}
		}

		if(backFromTheGame)
		{
			mainCamera.transform.position = menuPosition;
			backFromTheGame = false;
		}
	}
}
