/*
 * Quest in a chain linked through nextQuest. TriggerQuest walks the chain to the first quest not
 * yet completed, and counts a saved ES2 key as completion. CheckComplete takes the required items
 * from the inventory. CompleteQuest then grants the reward, marks the quest done, and saves the
 * key only when saveQuest is set.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestAsset", menuName = "Items/QuestAsset")]
public class QuestAsset : ScriptableObject
{
    public int questId;
    public QuestAsset nextQuest;
    public string[] dialogs;
    public string[] completeDialogs;
    public ItemAsset reward;
    public int rewardQuantity = 1;
    public bool started;
    public bool completed;
    public ItemAsset required;
    public int quantity;

    [Header("Quest completion need to be saved to file otherwise it will reset")]
    public bool saveQuest;

    public void GenerateID()
    {
        if (questId == 0)
            questId = (int)(Helpers.GetTimeStamp() - 1.4698e+09);
    }

    void Start()
    {
        
    }

   

    public QuestAsset TriggerQuest()
    {
        if (!completed)
        {
            // Reads storage only while the in-memory flag is false; a missing key leaves it false.
            completed = ES2.Exists(Definitions.m_CharacterSavePath + "&tag=quest_" + questId);
        }

        if (completed)
        {
            if (nextQuest != null)
            {
                // Example: with A and B completed and C not, A returns C; when every quest in the
                // chain is completed, it returns null.
                return nextQuest.TriggerQuest();
            }
            return null;
        }

        return this;
    }

    

    public void BeginQuest()
    {
        started = true;
    }

    public void CompleteQuest()
    {
        // A quest with no reward completes at once. Otherwise the reward must fit in the
        // inventory, or the full-inventory message shows and the quest stays open.
        if ((reward == null) || GameController.instance.hud.inventory.AddToInventory(reward, rewardQuantity))
        {
            completed = true;
            started = false;
            GameController.instance.Save();
            GameController.instance.sound.PlaySfx(Sfx.bossEnd);

            if (saveQuest)
            {
                 ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=quest_" + questId);
            }
                
        }
        else
        {
           GameController.instance.hud.message.Show (Definitions.kInventoryFullText, true);
        }
    }

    public bool CheckComplete()
    {
        if (GameController.instance.hud.inventory.HaveItems (required.id, quantity))
        {
            // Items are removed only when EmptySlotsOver(1) passes. A true result means they are
            // already gone, so call it once before CompleteQuest.
            if (GameController.instance.hud.inventory.EmptySlotsOver (1))
            {
                GameController.instance.hud.inventory.RemoveItems(required.id, quantity);
                return true;
            }
            else
            {
                GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            }
        }
        return false;
    }

    
}
