/*
 * Keeps the hero of the chosen player slot in GameController.hero. The race index and nickname are
 * read and written through ES2 under keys from SlotKey, which include the current playerSlot.
 * SelectSlot first stores the slot number, clears the hero and reloads the storage chest, so every
 * key built afterwards points at the new slot. A slot with a saved race becomes the hero at once;
 * otherwise the screen shows race 0 with no nickname until Create saves both values. Race unlocks
 * are kept under one key per race index, and all slots share them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The character screen: picks a player slot, loads its hero or creates one (race and nickname),
/// and sets GameController.hero. A locked race opens once its character card is looted.
/// </summary>
public class CharacterCreateController : MonoBehaviour
{
    public List<CharacterRaceAsset> races;
    public TextMeshProUGUI heroText;
    public Image raceImage;
    public TextMeshProUGUI gemText;

    int race;
    string nickname = string.Empty;

    void Start()
    {
        UpdateGemText();
        SelectSlot(GameController.instance.playerSlot);
    }

    /// <summary>
    /// Builds a per-slot key, so call it only after playerSlot is set; for example, key 3 in slot 2
    /// gives the save path plus "&amp;tag=3_pSlot2".
    /// </summary>
    string SlotKey(int key)
    {
        return Definitions.m_CharacterSavePath + "&tag=" + key + "_pSlot" + GameController.instance.playerSlot;
    }

    string UnlockKey(int raceIndex)
    {
        return Definitions.m_CharacterSavePath + "&tag=unlockedRace_" + raceIndex;
    }

    public CharacterRaceAsset RaceAssetAtIndex(int i)
    {
        return races[i];
    }

    public bool Locked(int raceIndex)
    {
        // A race is locked only when its asset is flagged locked and no unlock key exists for its
        // index; the index must fall within races.
        return races[raceIndex].locked && !ES2.Exists(UnlockKey(raceIndex));
    }

    public void UnlockCharacter(CharacterRaceAsset character)
    {
        // A character that is not in races gives -1, and then nothing is saved.
        int i = races.IndexOf(character);
        if (i != -1)
            ES2.Save(true, UnlockKey(i));
    }

    public void UpdateGemText()
    {
        gemText.text = GameController.instance.goods.Gems.ToString();
    }

    public void SelectSlot(int slot)
    {
        GameController.instance.playerSlot = slot;
        GameController.instance.hero = null;
        GameController.instance.hud.storage.Load();
        if (ES2.Exists(SlotKey(Definitions.m_CharacterSlotRace)))
        {
            // The nickname key is loaded whenever the race key exists, which holds because Create
            // writes both keys together.
            SetHero(ES2.Load<int>(SlotKey(Definitions.m_CharacterSlotRace)), ES2.Load<string>(SlotKey(Definitions.m_CharacterSlotNickname)));
        }
        else
        {
            race = 0;
            nickname = string.Empty;
            Refresh();
        }
    }

    public void SelectRace(int raceIndex)
    {
        GameController.instance.sound.PlayClick();
        if (Locked(raceIndex))
        {
            GameController.instance.hud.message.Show(Definitions.kCharacterLocked, true);
            return;
        }
        race = raceIndex;
        Refresh();
    }

    public void SetNickname(string value)
    {
        nickname = value.Trim();
        Refresh();
    }

    /// <summary>
    /// Creates the hero of an empty slot from the chosen race and nickname.
    /// </summary>
    public void Create()
    {
        GameController.instance.sound.PlayClick();
        // An existing hero means the slot already has a character, so Create stops here after the
        // click sound.
        if (GameController.instance.hero != null)
            return;

        if (nickname.Length == 0)
        {
            GameController.instance.hud.message.Show("Enter a nickname.", true);
            return;
        }

        if (Locked(race))
        {
            GameController.instance.hud.message.Show(Definitions.kCharacterLocked, true);
            return;
        }

        ES2.Save(race, SlotKey(Definitions.m_CharacterSlotRace));
        ES2.Save(nickname, SlotKey(Definitions.m_CharacterSlotNickname));
        SetHero(race, nickname);
    }

    void SetHero(int race, string nickname)
    {
        this.race = race;
        this.nickname = nickname;
        GameController.instance.hero = new Character { race = race, nickname = nickname };
        Refresh();
    }

    void Refresh()
    {
        // race indexes straight into races, so it must stay within the list; an empty slot resets
        // it to 0.
        string raceName = GameController.instance.lang.Translate(races[race].title);
        // The " - " separator is added only when a nickname is set, so a new slot shows just the
        // translated race title.
        heroText.text = (nickname.Length > 0 ? nickname + " - " : string.Empty) + raceName;
        raceImage.sprite = races[race].sprite;
    }
}
