/*
 * On-screen direction keys that write the player's horizontal input. Only left and right have any
 * effect: left sets m_Left to -1 and right sets m_Right to 1, and releasing a key sets it back to
 * 0.
 */
using UnityEngine;

public class DirectionalKeyPad : MonoBehaviour {
    public enum KeyDirection {
        left,
        right,
        up,
        down,
        topLeft,
        topRight,
        bottomLeft,
        bottomRight,
    }

    public KeyDirection direction;

    /// <summary>
    /// Static, so one CanMove call enables or disables movement for every pad at once.
    /// </summary>
    public static bool canMove = false;

    public void Up() {
        if(direction == KeyDirection.left) {
            GameController.instance.player.m_Left = 0;
        }
        else if(direction == KeyDirection.right) {
            GameController.instance.player.m_Right = 0;
        }
    }

    public void Down() {
        if(canMove)
        {
            if(direction == KeyDirection.left) {
                GameController.instance.player.m_Left = -1;
            }
            else if(direction == KeyDirection.right) {
                GameController.instance.player.m_Right = 1;
            }
        }
        else {
            // While movement is disabled, a press clears the input, so a key that was already held
            // stops driving the player.
            Up();
        }

    }

    public void CanMove(bool down)
    {
        canMove = down;
        // Reapplies the press at once, so the new permission takes effect without waiting for
        // another touch.
        Down();
    }

}
