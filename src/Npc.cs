using UnityEngine;

/// <summary>
/// A villager the player talks to by hitting it. It gives its quest chain one quest at a time and
/// completes the current one when the player brings what it asks for.
/// </summary>
public class Npc : MonoBehaviour
{
    public string npcName;
    /// <summary>
    /// The portrait animation the conversation box plays.
    /// </summary>
    public string dialogAnim;
    /// <summary>
    /// What it says with no quest left.
    /// </summary>
    public string[] dialogs;
    public string[] errorDialog;
    public QuestAsset quest;

    /// <summary>
    /// True while a quest of its chain is not complete.
    /// </summary>
    public bool HasQuest()
    {
        return quest.TriggerQuest() != null;
    }

    public void Talk()
    {
        GameController gc = GameController.instance;
        string title = gc.lang.Translate(npcName);
        QuestAsset current = quest.TriggerQuest();
        if (current == null)
        {
            gc.hud.conversation.Show(dialogAnim, title, dialogs);
        }
        else if (!current.started)
        {
            gc.hud.conversation.Show(dialogAnim, title, current.dialogs, current.BeginQuest);
        }
        else if (current.CheckComplete())
        {
            current.CompleteQuest();
            if (current.completed)
                gc.hud.conversation.Show(dialogAnim, title, current.completeDialogs);
        }
        else
        {
            // Not done yet: the quest's lines again as a reminder.
            gc.hud.conversation.Show(dialogAnim, title, current.dialogs);
        }
    }
}
