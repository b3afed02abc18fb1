/*
 * Revives this object's dead PlayerController after a three-second countdown while another
 * collider stays inside its trigger. The first entry while the player is dead starts a MEC
 * coroutine that shows 3, 2 and 1 on the counter. StopRessurect is called if the reviving player
 * is flagged dead in their Photon properties, or when the last collider leaves. Only the owning
 * client calls Resurrect.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MovementEffects;
using TMPro;

public class PlayerResurrect : MonoBehaviour
{
	public TextMeshPro counter;

	private PlayerController player;
	private Transform myTransform;
	/// <summary>
	/// Tracks every collider currently inside, so a collider leaving only cancels the countdown
	/// when none remain.
	/// </summary>
	private List<Collider2D> inside = new List<Collider2D>();

	private IEnumerator<float> resRoutine;
	private bool ressing;

	private void Awake()
	{
		player = GetComponentInParent<PlayerController>();
		myTransform = transform;
	}
	
	private void OnEnable()
	{
		inside.Clear();
		myTransform.localPosition = Vector2.zero;
		// Hops once, two units high, over one second, starting from the parent's origin.
		myTransform.DOLocalJump(myTransform.localPosition, 2, 1, 1);
	}
	
	private void OnDisable()
	{
		myTransform.DOKill();
		if (resRoutine != null)
			Timing.KillCoroutines(resRoutine);
		ressing = false;
		inside.Clear();
	}
	
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (!inside.Contains(col))
			inside.Add(col);

		if (player.dead && !ressing)
		{
			ressing = true;
			counter.gameObject.SetActive(true);
			// ressing stops a second countdown from starting while one is already running.
			counter.text = "3";
			resRoutine = Timing.RunCoroutine(_Ressurrect(col.GetComponent<PlayerController>()));
		}
	}

	private void StopRessurect()
	{
		ressing = false;
		counter.gameObject.SetActive(false);
		if (resRoutine != null)
			Timing.KillCoroutines(resRoutine);
	}

	private IEnumerator<float> _Ressurrect(PlayerController otherPlayer)
	{
        if (otherPlayer != null && (int)otherPlayer.PhotonView.owner.customProperties["dead"] == 1)
        {
            StopRessurect();
        }
        yield return Timing.WaitForSeconds(1);
		counter.text = "2";

        if (otherPlayer != null && (int)otherPlayer.PhotonView.owner.customProperties["dead"] == 1)
        {
            StopRessurect();
        }
        yield return Timing.WaitForSeconds(1);
		counter.text = "1";

        if (otherPlayer != null && (int)otherPlayer.PhotonView.owner.customProperties["dead"] == 1)
        {
            StopRessurect();
        }
        yield return Timing.WaitForSeconds(1);

        if (otherPlayer != null && (int)otherPlayer.PhotonView.owner.customProperties["dead"] == 1)
        {
            StopRessurect();
            yield break;
        }
        counter.gameObject.SetActive(false);
        ressing = false;

		// The player's death state is checked again here because it may have changed during the
		// three seconds.
		if (player != null && player.dead && player.PhotonView.isMine)
        {
            player.Resurrect();
        }
	}
	
	private void OnTriggerExit2D(Collider2D col)
	{
		inside.Remove(col);
		if (inside.Count <= 0)
		{
			StopRessurect();
		}
	}
}
