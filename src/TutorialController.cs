/*
 * Shows the intro conversation with the given NPC only once. The PlayerPrefs flag "tut1" is set
 * before the conversation opens, so later calls do nothing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TutorialController : MonoBehaviour {
	public Npc milk;
	public string[] introText;
	public void Introduction() {
		if (PlayerPrefs.GetInt("tut1", 0) == 0) {
			PlayerPrefs.SetInt("tut1", 1);
			GameController.instance.hud.conversation.Show(milk.dialogAnim, GameController.instance.lang.Translate(milk.npcName), introText, null);
		}
	}
}
