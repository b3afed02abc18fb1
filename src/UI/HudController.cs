/*
 * Gathers references to the UI panels, so other code reaches them through
 * GameController.instance.hud. StartGame hides the loading screen, the menu and the character
 * screen and shows the in-game HUD. It shows the disconnect button and the player list only when
 * Photon is not in offline mode. MenuController.MainMenu undoes this by hiding inGame and showing
 * the menu and the character screen again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the screen's panels: the menu and character screen before a game, the in-game HUD during
/// one.
/// </summary>
public class HudController : MonoBehaviour
{
    public InventoryManager inventory;
    public StorageController storage;
    public UI_ItemInfo itemInfo;
    public UI_SellScreen sellScreen;
    public UI_Trade trade;
    public CombineController combine;
    public UI_Gems uiGems;
    public UI_Message message;
    public CharacterCreateController characterCreate;
    public UI_YesNoPrompt yesNoPrompt;
    public MenuController menu;
    public UI_CharInfo charInfo;
    public GameObject loading;
    public UI_PlayerList playerList;
    public PlayerIndicatorController playerIndicator;
    public UI_FriendRequest friendRequest;
    public UI_DeathCountDown deathCountDown;
    public UI_Status status;
    public RectTransform canvasRect;
    public Image flash;
    public UI_GameOver gameover;
    public UI_Teleport teleport;
    public UI_Clock clock;
    public GameObject suicideButton;
    public GiftSpinner giftSpinner;
    public GameObject adForGemButton;
    public SalePromo salePromo;
    public UI_Iap uiIap;
    public UI_Conversation conversation;
    public ActionButton attackButton;

    /// <summary>
    /// The in-game HUD's root, and the online-only disconnect button inside it.
    /// </summary>
    public GameObject inGame;
    public GameObject disconnectButton;

    public void ShowQuit()
    {
        LanguageController lang = GameController.instance.lang;
        // A yes runs GameController.Quit, and the no action is null, so a no only closes the
        // prompt.
        yesNoPrompt.ShowPrompt(lang.Translate("Quit game?"), GameController.instance.Quit, lang.Translate(Definitions.kYes), null, lang.Translate(Definitions.kNo));
    }

    public void ShowDisconnectButton(bool show)
    {
        disconnectButton.SetActive(show);
    }

    public void StartGame()
    {
        loading.SetActive(false);
        menu.gameObject.SetActive(false);
        characterCreate.gameObject.SetActive(false);
        inGame.SetActive(true);
        // Both are set again on every StartGame, so switching between offline and online play
        // between games updates them.
        ShowDisconnectButton(!PhotonNetwork.offlineMode);
        playerList.gameObject.SetActive(!PhotonNetwork.offlineMode);
    }

    public void ShowTrade()
    {
        trade.Show();
    }
}
