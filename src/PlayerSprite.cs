/*
 * Drives a player's sprite effects. Jump spins the sprite transform through a full turn, and Flash
 * blinks every child SpriteRenderer found at Awake twice.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using MovementEffects;
using System;

public class PlayerSprite : MonoBehaviour
{
	[SerializeField]
	private Transform spriteTransform;

	private PlayerController player;
    private SpriteRenderer[] sprites;

	/// <summary>
	/// Rotations are added around z with LocalAxisAdd, so ±360 gives one full spin in either
	/// direction.
	/// </summary>
	private Vector3 m_LeftFlip = new Vector3(0f, 0f, 360f);
	private Vector3 m_RightFlip = new Vector3(0f, 0f, -360f);

	private void Awake()
	{
		player = GetComponentInParent<PlayerController>();
        sprites = GetComponentsInChildren<SpriteRenderer>();
	}

	public void Jump()
	{
		if (spriteTransform != null && gameObject != null)
		{
			// Finishes any running spin first, so a new spin starts from the end angle of the last
			// one.
			spriteTransform.DOComplete();
			spriteTransform.DOLocalRotate(player.Left ? m_LeftFlip : m_RightFlip, 0.45f, RotateMode.LocalAxisAdd);
		}
	}

	public void Flash()
	{
        try
        {
            // CancelWith stops the blink if the GameObject is destroyed or disabled; a
            // NullReferenceException raised while starting it is ignored.
            Timing.RunCoroutine(_Flash().CancelWith(gameObject));
        }
        catch (NullReferenceException)
        {

        }
	}

    IEnumerator<float> _Flash()
    {
        yield return Timing.WaitForSeconds(0.03f);
        for (int i = 0; i < sprites.Length; i++)
            sprites[i].enabled = false;
        yield return Timing.WaitForSeconds(0.03f);
        for (int i = 0; i < sprites.Length; i++)
            sprites[i].enabled = true;
        yield return Timing.WaitForSeconds(0.03f);
        for (int i = 0; i < sprites.Length; i++)
            sprites[i].enabled = false;
        yield return Timing.WaitForSeconds(0.03f);
        for (int i = 0; i < sprites.Length; i++)
            sprites[i].enabled = true;
        
    }

	private void OnDisable()
	{
		spriteTransform.DOKill();
	}
}
