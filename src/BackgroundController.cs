/*
 * Tints every child SpriteRenderer toward a preset sunset, dusk or night color over 1.5 seconds
 * with DOTween, and Day tweens each renderer back to its own starting color. Awake records those
 * starting colors by index, so Reset and Day rely on backgrounds and originalColor staying
 * aligned.
 */
using UnityEngine;
using DG.Tweening;

public class BackgroundController: MonoBehaviour
{
	SpriteRenderer[] backgrounds;
	Color[] originalColor;

	//night time color
	Color nightColor = new Color(0.25f,0.25f,0.25f);
	//sunset color
	Color yellowColor = new Color(1f,0.85f,0.63f);
	//dusk color
	Color purpleColor = new Color(0.875f,0.65f,0.96f);

	void Awake()
	{
		backgrounds = GetComponentsInChildren<SpriteRenderer>();
		originalColor = new Color[backgrounds.Length];

		for (int i=0; i<backgrounds.Length; i++)
			originalColor [i] = backgrounds [i].color;
	}

	public void Reset()
	{
		for (int i=0; i<backgrounds.Length; i++) 
		{
			// DOKill runs first so that a running color tween cannot overwrite the restored color
			// afterward.
			backgrounds[i].DOKill();
			backgrounds [i].color = originalColor [i];
		}
	}

	public void SunSet()
	{
		for (int i=0; i<backgrounds.Length; i++) 
			backgrounds [i].DOColor (yellowColor, 1.5f);
	}

	public void Dusk()
	{
		for (int i=0; i<backgrounds.Length; i++) 
			backgrounds [i].DOColor (purpleColor, 1.5f);
	}

	public void Night()
	{
		for (int i=0; i<backgrounds.Length; i++) 
			backgrounds [i].DOColor (nightColor, 1.5f);
	}

	public void Day()
	{
		for (int i=0; i<backgrounds.Length; i++)
			backgrounds[i].DOColor (originalColor[i], 0.5f);
	}
}
