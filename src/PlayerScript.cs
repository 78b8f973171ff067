using UnityEngine;

public class PlayerScript : MonoBehaviour {

	// Set by Gameplay when the resting player has grown too big.
	public static bool explode;
	// The fourth power-up is running. Set by the power-up's own code.
	public static bool power04;

	void Update () {
		if(explode)
		{
			AudioManager.Instance.PlayExpandPop ();
			explode = false;
			Gameplay.collided = true;
		}

		// The player is gone at every round end, so RoundReset finds only the new one by its tag.
		if(Gameplay.collided)
		{
			Destroy (gameObject);
		}
	}
}
