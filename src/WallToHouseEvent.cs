/*
 * Wall tied to a quest. It hides itself at start unless its quest can be triggered, and it loses
 * one hp per interaction with the matching item. When hp reaches zero it plays a pooled death
 * effect and then completes the quest.
 */
using UnityEngine;

public class WallToHouseEvent : Objects
{
    public DeathEffect deathEffect;
    public Transform effectPosition;
    public QuestAsset quest;

    public int hp = 5;

	private void Start()
	{
		if (quest.TriggerQuest () == null) {
			gameObject.SetActive (false);
			return;
		}
	}

	public override void Interact(ItemAsset item)
	{
        if (item == null) {
			return;
		}
        // Only the exact itemAsset damages the wall. Other tools show the "need a better tool"
        // message, and non-tool items do nothing.
        if (item == itemAsset) {
			Damage();
        } else if (item.Tool) {
			GameController.instance.hud.message.Show(Definitions.kNeedBetterEquipement, true);
		}
	}

    private void Damage()
    {
		GameController.instance.sound.PlaySfx(Sfx.mineStone);
		hp--;
		// The alive flag makes the effect and quest completion run only once. With hp 5, the fifth
		// hit triggers them, and later hits only lower hp further.
		if (alive && hp <= 0)
        {
			alive = false;

			// Only deathEffect values above 10000 spawn an effect, taken from the FastPool whose
			// id is that value.
			if ((int)deathEffect > 10000)
            {
                GameObject go = FastPoolManager.GetPool((int)deathEffect).FastInstantiate(null);
                go.transform.position = effectPosition.position;
            }

            // Hiding the wall and completing the quest run 0.6 s later through Invoke.
            Invoke("CompleteQuest", 0.6f);
        }
    }

	void CompleteQuest() {
		gameObject.SetActive (false);
		quest.CompleteQuest ();
	}
}
