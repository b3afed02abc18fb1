/*
 * A hidden click-counting egg that grants the prize item once. Awake turns it off if the reward
 * flag is already saved or no character save exists. Each accepted Click adds one to count and
 * plays a sound. Clicks count only while canClick is set. When REQUIRED clicks are reached and the
 * prize fits in the inventory, the flag is saved, the egg is deactivated, the game is saved and a
 * success event is logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecretWhiteBall : MonoBehaviour {
	public ItemAsset prize;
	private string savePath;
	private int count;
	private const int REQUIRED = 168;
	public Button egg;
	private bool canClick;

	public Image eggImg;
	private bool isEnabled;

	public string achievementId = "ACHIEVEMENT_ID";

	private bool started;


	private void Awake()
	{
		savePath = Definitions.m_CharacterSavePath + "&tag=secretWhiteBall";
		isEnabled = true;
		canClick = false;
		egg.interactable = false;
		eggImg.enabled = false;
		if(ES2.Exists(savePath) || !ES2.Exists(Definitions.m_CharacterSavePath))
		{
			gameObject.SetActive(false);
			isEnabled = false;
		}
	}
	// Use this for initialization
	void Start ()
	{
		started = true;
	}

	private void OnEnable()
	{
		egg.enabled = false;
		eggImg.enabled = false;
	}



	public void Click()
	{
		if(!canClick)
		{
			return;
		}
		count ++;
		GameController.instance.sound.PlaySfx(Sfx.combineSlot);
		// Because of short-circuiting, AddToInventory is called only once the count is reached. If
		// it fails, each later click tries again.
		if(count >= REQUIRED && GameController.instance.hud.inventory.AddToInventory(prize, 1))
		{
			GameController.instance.sound.PlaySfx(Sfx.bossEnd);
			ES2.Save(true, savePath);
			gameObject.SetActive(false);
			GameController.instance.Save();
			MyAnalytics.LogSuccess("SecretEggMenu");
			isEnabled = false;
			
		}
	}
}
