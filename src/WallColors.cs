using UnityEngine;

public class WallColors : MonoBehaviour {

	public static bool changeColor;
	public static bool setColor;

	public Color[] colors;
	int colorIndex;

	void Update () {
		// setColor goes back to the first colour and wins over changeColor; both are cleared once
		// the walls have taken their colour.
		if(setColor)
		{
			colorIndex = 0;
		} else if(changeColor)
		{
			colorIndex = (colorIndex + 1) % colors.Length;
		}

		if(setColor || changeColor)
		{
			gameObject.GetComponent<SpriteRenderer>().color = colors[colorIndex];
			setColor = false;
			changeColor = false;
		}
	}
}
