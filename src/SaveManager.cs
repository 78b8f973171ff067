using UnityEngine;

/// <summary>
/// The saved settings and counts, as ints (1 means on). Awake reads them from PlayerPrefs when the
/// scene loads, before any script's Start; SaveData writes them back.
/// </summary>
public class SaveManager : MonoBehaviour {

	public static int audioEnabled;
	public static int musicEnabled;
	public static int showAd;
	public static int bestScore;
	public static int gPlusEnabled;
	public static int gamesPlayed;

	void Awake () {
		audioEnabled = PlayerPrefs.GetInt ("audioEnabled", 1);
		musicEnabled = PlayerPrefs.GetInt ("musicEnabled", 1);
		showAd = PlayerPrefs.GetInt ("showAd", 0);
		bestScore = PlayerPrefs.GetInt ("bestScore", 0);
		gPlusEnabled = PlayerPrefs.GetInt ("gPlusEnabled", 0);
		gamesPlayed = PlayerPrefs.GetInt ("gamesPlayed", 0);
	}

	public static void SaveData()
	{
		PlayerPrefs.SetInt ("audioEnabled", audioEnabled);
		PlayerPrefs.SetInt ("musicEnabled", musicEnabled);
		PlayerPrefs.SetInt ("showAd", showAd);
		PlayerPrefs.SetInt ("bestScore", bestScore);
		PlayerPrefs.SetInt ("gPlusEnabled", gPlusEnabled);
		PlayerPrefs.SetInt ("gamesPlayed", gamesPlayed);
	}
}
