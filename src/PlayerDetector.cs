/*
 * Heals the local player by value when they touch this object during a 0.06 second window after it
 * is enabled; the trigger collider is switched on in OnEnable and off again by a coroutine.
 */
using UnityEngine;
using System.Collections;

public class PlayerDetector : MonoBehaviour
{
	public int value;

	private new Collider2D collider;	//The circle or box collider
	WaitForSeconds wait = new WaitForSeconds(0.06f);	//The player needs to be within contact for a few frames

	private void Awake()
	{
		collider = GetComponent<Collider2D>();
		// Kept off until OnEnable so the trigger can only fire during the window.
		collider.enabled = false;
	}
	
	private void OnEnable()
	{
		collider.enabled = true;
		StartCoroutine(_Trigger());
	}

	private IEnumerator _Trigger()
	{
		yield return wait;
		collider.enabled = false;
	}
	
	private void OnTriggerEnter2D(Collider2D col)
	{
		// Only the local, living player is healed; other players' copies are ignored.
		if (col.gameObject.layer == Definitions.kPlayerLayer && col.gameObject == GameController.instance.player.gameObject && !GameController.instance.player.dead)
		{
			GameController.instance.player.AddHP(value);
			GameController.instance.player.HealText(value);
			GameController.instance.sound.PlaySfx(Sfx.healing);
		}
	}
}
