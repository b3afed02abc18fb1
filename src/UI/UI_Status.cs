/*
 * Redraws the local player's HP, MP and stamina as current/max every frame, and leaves the texts
 * as they are while there is no player; Reset blanks all three.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The local player's HP, MP and stamina.
/// </summary>
public class UI_Status : MonoBehaviour
{
    public TextMeshProUGUI hp;
    public TextMeshProUGUI mp;
    public TextMeshProUGUI stamina;

    void Update()
    {
        PlayerController player = GameController.instance.player;
        if (player == null)
            return;

        Talvoria.PlayerStats stats = player.Stats;
        // Only the current value goes through the Definitions formatter; the maximum is printed as
        // it is.
        hp.text = Definitions.HpStr(stats.currentHP) + "/" + stats.MaxHP;
        mp.text = Definitions.MpStr(stats.currentMP) + "/" + stats.MaxMP;
        stamina.text = Definitions.StaminaStr(stats.currentStamina) + "/" + stats.MaxStamina;
    }

    public void Reset()
    {
        hp.text = mp.text = stamina.text = string.Empty;
    }
}
