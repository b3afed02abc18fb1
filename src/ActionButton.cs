/*
 * Touch button handlers for the player. Down makes the player jump for the Jump key, or sets
 * m_AttackDown for the Attack key, and Up clears m_AttackDown whichever key it is. Both reach the
 * player through GameController.instance, which must be set before any input arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;


public class ActionButton : MonoBehaviour {
    public enum Key {
        Attack,
        Jump
    }

    public Key key;

    public void Down() {
        if(key == Key.Jump) {
            GameController.instance.player.Jump();
        }
        else if(key == Key.Attack) {
            GameController.instance.player.m_AttackDown = true;
        }
    }

    public void Up() {
        GameController.instance.player.m_AttackDown = false;
    }


    private IEnumerator<float> _Down()
    {
        while(!GameController.instance.player.dead)
        {
            yield return Timing.WaitForSeconds(0.1f);
            GameController.instance.player.Attack();
        }
    }

}
