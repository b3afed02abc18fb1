/*
 * Runs one player's hero on every client. The owning client reads m_Left, m_Right and m_AttackDown
 * each frame to move within the camera's boundaries, attack at the weapon's rate, regenerate and
 * steer a pet. Copies owned by others only ease toward the position and facing streamed by
 * OnPhotonSerializeView. EquipItem turns equipment into PlayerStats' per-slot bonuses and
 * publishes it as the custom player properties weap, body, helm and shield, which each copy reads
 * back to draw its sprites. On death the hero saves or reloads as the zone says, may end the game
 * once every player is dead, and otherwise waits for a revive or the countdown.
 */
using UnityEngine;
using Talvoria;
using Com.LuisPedroFonseca.ProCamera2D;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The hero: moves on the keypad, swings or uses the hotbar item, wears the equipment and publishes
/// it as player properties so the other clients can draw it.
/// </summary>
public class PlayerController : Photon.MonoBehaviour
{
    public float speed = 4f;
    public SpriteRenderer bodySprite, helmSprite, weaponSprite, shieldSprite;
    /// <summary>
    /// The revive area (PlayerResurrect), shown while dead in a zone that allows resurrection.
    /// </summary>
    public GameObject resurrectZone;
    public int resurrectSeconds = 10;

    /// <summary>
    /// Keypad input: m_Left and m_Right are added in Update, so holding both can cancel out, and
    /// the sum is multiplied by speed to give the step.
    /// </summary>
    public int m_Left, m_Right;
    public bool m_AttackDown;
    public bool dead;

    PlayerStats stats = new PlayerStats();
    Transform myTransform;
    PlayerSprite playerSprite;
    WeaponTrigger trigger;
    WeaponTrigger[] triggers;
    SpriteRenderer[] sprites;
    ProCamera2DNumericBoundaries bounds;
    ItemAsset equippedWeapon;
    bool left;
    /// <summary>
    /// regenInterval is 3 seconds unless an equipped ring with a positive interval sets it.
    /// </summary>
    float nextAttack, switchTime, nextRegen, regenInterval = 3f, nextPetHeal;
    GameObject pet;
    ItemAsset petItem;
    UnitAsset petUnit;
    /// <summary>
    /// Last position received from the owner; copies that are not owned ease toward it in Update.
    /// </summary>
    Vector3 netPos;

    void Awake()
    {
        myTransform = transform;
        netPos = myTransform.position;
        playerSprite = GetComponentInChildren<PlayerSprite>();
        sprites = GetComponentsInChildren<SpriteRenderer>();
        triggers = GetComponentsInChildren<WeaponTrigger>();
        for (int i = 0; i < triggers.Length; i++)
        {
            // If more than one trigger is flagged real, the last one wins; only that one swings in
            // Attack, while every trigger follows facing and equipment.
            if (triggers[i].real)
                trigger = triggers[i];
        }
        // Move clamps to this component's boundaries, so ProCamera2D.Instance must exist with it
        // attached when the player awakes.
        bounds = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
    }

    void Start()
    {
        // Copies of other players register here; the local one does in InitCharacter.
        if (!photonView.isMine)
        {
            Register();
            UpdateArmorSprite();
            UpdateHelmSprite();
            UpdateWeaponSprite();
            UpdateShieldSprite();
        }
    }

    public PlayerStats Stats { get { return stats; } }

    public PhotonView PhotonView { get { return photonView; } }

    public Vector3 Position { get { return myTransform.position; } }

    public bool Left { get { return left; } }

    public ItemAsset EquippedWeapon { get { return equippedWeapon; } }

    /// <summary>
    /// True for a moment after the hotbar item changes, so a swing cannot use the old one.
    /// </summary>
    public bool SwitchWeaponDelay { get { return Time.time < switchTime; } }

    /// <summary>
    /// Falls back to the local PhotonPlayer when the view has no owner.
    /// </summary>
    PhotonPlayer Owner { get { return photonView.owner ?? PhotonNetwork.player; } }

    void Register()
    {
        GameController.instance.networkManager.AddPlayer(this);
        // TagObject lets code that holds a PhotonPlayer reach this controller.
        Owner.TagObject = this;
    }

    public void InitCharacter(CharacterRaceAsset race)
    {
        GameController gc = GameController.instance;
        stats.StatsFromBase(race);
        Register();
        // Clears the dead flag that GameOver reads from every player.
        SetProperty("dead", 0);
        ReloadEquipmentFromSave();
        // Equipment raised the maximums; start full.
        stats.AddHP(stats.MaxHP);
        stats.AddMP(stats.MaxMP);
        stats.AddStamina(stats.MaxStamina);
        // A resumed zone was entered before the player existed.
        if (gc.map.myCurrentZone != -1)
            myTransform.position = gc.map.ZoneEntryPoint(gc.map.myCurrentZone);
    }

    public void ReloadEquipmentFromSave()
    {
        GameController.instance.hud.inventory.Load();
        GameController.instance.hud.inventory.LoadEquipment();
    }

    void Update()
    {
        if (!photonView.isMine)
        {
            // At 60 fps this covers about 5/60 of the gap each frame, so remote copies trail
            // smoothly instead of jumping between updates.
            myTransform.position = Vector3.Lerp(myTransform.position, netPos, Time.deltaTime * 5);
            return;
        }
        if (dead || !GameController.instance.Playing)
            return;

        int dir = m_Left + m_Right;
        if (dir != 0)
            Move(dir);

        if (m_AttackDown && Time.time >= nextAttack)
        {
            // The next swing comes after the weapon's WeaponSpeed seconds, or after 0.5 s with
            // nothing held.
            nextAttack = Time.time + (equippedWeapon != null ? equippedWeapon.WeaponSpeed : 0.5f);
            Attack();
        }

        if (Time.time >= nextRegen)
        {
            nextRegen = Time.time + regenInterval;
            // Each tick restores 2 MP where CanRegenMP holds and 1 otherwise; HP gains 1 only
            // where CanRegenHP holds.
            stats.AddMP(stats.CanRegenMP ? 2 : 1);
            if (stats.CanRegenHP)
                stats.AddHP(1);
        }

        UpdatePet();
    }

    void Move(int dir)
    {
        // A negative sum faces left; a zero sum never reaches here.
        SetFacing(dir < 0);
        Vector3 p = myTransform.position;
        p.x += dir * speed * Time.deltaTime;
        // The camera bounds of the town or zone are the walls.
        if (p.x < bounds.LeftBoundary)
            p.x = bounds.LeftBoundary;
        else if (p.x > bounds.RightBoundary)
            p.x = bounds.RightBoundary;
        myTransform.position = p;
    }

    void SetFacing(bool left)
    {
        // Skips the flip loops when facing is unchanged; this matters because remote copies call
        // it on every received update.
        if (this.left == left)
            return;
        this.left = left;
        for (int i = 0; i < sprites.Length; i++)
            sprites[i].flipX = left;
        for (int i = 0; i < triggers.Length; i++)
            triggers[i].Direction();
    }

    public void Jump()
    {
        if (!dead)
            playerSprite.Jump();
    }

    /// <summary>
    /// Food is eaten and traps are placed; anything else is swung.
    /// </summary>
    public void Attack()
    {
        if (dead)
            return;
        GameController gc = GameController.instance;
        ItemAsset item = equippedWeapon;
        if (item != null && item.Food)
        {
            // Both adds run before the check, since AddStamina is evaluated first in the
            // condition; the item is used up if either HP or stamina rose.
            bool healed = stats.AddHP(item.hp);
            if (stats.AddStamina(item.energy) || healed)
            {
                if (healed)
                    HealText(item.hp);
                gc.hud.inventory.UseEquipped();
            }
        }
        else if (item != null && item.Trap)
        {
            // Traps need a zone; in town (-1) nothing is placed and nothing is used up.
            if (gc.map.myCurrentZone != -1)
            {
                gc.dropManager.PlaceItem(Position, item, gc.map.myCurrentZone, left);
                gc.hud.inventory.UseEquipped();
            }
        }
        else
        {
            trigger.Swing();
        }
    }

    public bool UseMp(int value)
    {
        return stats.UseMp(value);
    }

    public bool AddHP(int value)
    {
        return stats.AddHP(value);
    }

    public void HealText(int value)
    {
        Unit.FloatText(Position, "+" + value, Color.green);
    }

    public void EquipItem(ItemType slotType, ItemAsset item, int slotIndex)
    {
        // Any type other than Weapon, Body, Hat or Shield falls through to Ring.
        EquipSlot slot = slotType == ItemType.Weapon ? EquipSlot.Weapon : slotType == ItemType.Body ? EquipSlot.Body :
            slotType == ItemType.Hat ? EquipSlot.Hat : slotType == ItemType.Shield ? EquipSlot.Shield : EquipSlot.Ring;
        bool has = item != null;
        // Every bonus is written, with zero when unequipping, so the old item's values in that
        // slot are replaced and never stack.
        stats.ExtraHP(slot, has ? item.extraHP : 0);
        stats.ExtraMP(slot, has ? item.extraMP : 0);
        stats.ExtraStamina(slot, has ? item.extraStam : 0);
        stats.ExtraDamage(slot, has ? item.extraAtk : 0);
        stats.ExtraDefense(slot, has ? item.extraDef : 0);
        // WeaponTrigger adds the held weapon's magic attack itself.
        stats.ExtraMDamage(slot, has && slot != EquipSlot.Weapon ? item.extraMagicAtk : 0);

        switch (slot)
        {
            case EquipSlot.Weapon:
                equippedWeapon = item;
                // Opens the 0.25 s SwitchWeaponDelay window.
                switchTime = Time.time + 0.25f;
                for (int i = 0; i < triggers.Length; i++)
                    triggers[i].Equip(item);
                if (has && item.Pet)
                    SummonPet(item);
                // 0 is published when the slot is emptied.
                SetProperty("weap", has ? item.id : 0);
                UpdateWeaponSprite();
                break;
            case EquipSlot.Body:
                SetProperty("body", has ? item.id : 0);
                UpdateArmorSprite();
                break;
            case EquipSlot.Hat:
                SetProperty("helm", has ? item.id : 0);
                UpdateHelmSprite();
                break;
            case EquipSlot.Shield:
                SetProperty("shield", has ? item.id : 0);
                UpdateShieldSprite();
                break;
            default:
                ItemProperty[] props = has ? item.ringProperties : new ItemProperty[0];
                // Only the first two ring properties are used; a missing one becomes none.
                stats.ring1 = props.Length > 0 ? props[0] : ItemProperty.none;
                stats.ring2 = props.Length > 1 ? props[1] : ItemProperty.none;
                // A ring with interval 2 regenerates every 2 s; removing it, or an interval of 0
                // or less, restores 3 s.
                regenInterval = has && item.interval > 0 ? item.interval : 3f;
                break;
        }
    }

    void SetProperty(string key, int value)
    {
        Hashtable h = new Hashtable();
        h[key] = value;
        // Writes to the local PhotonPlayer whichever copy calls it, not to Owner.
        PhotonNetwork.player.SetCustomProperties(h);
    }

    ItemAsset PropertyItem(string key)
    {
        object id = Owner.customProperties[key];
        // A missing or non-int property yields no item, which hides the sprite.
        return id is int ? GameController.instance.itemList.Item((int)id) : null;
    }

    void ShowItem(SpriteRenderer renderer, ItemAsset item)
    {
        renderer.sprite = item != null ? item.sprite : null;
        renderer.enabled = item != null;
    }

    public void UpdateArmorSprite()
    {
        ShowItem(bodySprite, PropertyItem("body"));
    }

    public void UpdateHelmSprite()
    {
        ShowItem(helmSprite, PropertyItem("helm"));
    }

    public void UpdateShieldSprite()
    {
        ShowItem(shieldSprite, PropertyItem("shield"));
    }

    public void UpdateWeaponSprite()
    {
        ItemAsset item = PropertyItem("weap");
        ShowItem(weaponSprite, item);
        // Other players' copies swing what their owner holds.
        if (!photonView.isMine)
        {
            // Remote copies learn their weapon only from the weap property, so their swings use
            // what the owner published.
            equippedWeapon = item;
            for (int i = 0; i < triggers.Length; i++)
                triggers[i].Equip(item);
        }
    }

    /// <summary>
    /// A pet item's companion is the unit with the item's id; it follows and heals every interval.
    /// </summary>
    void SummonPet(ItemAsset item)
    {
        UnitAsset unit = GameController.instance.unitsList.Unit(item.id);
        if (item == petItem)
            return;
        // Any current pet is removed by force before the new one is taken from the pool.
        UnsummonPet(0, true);
        pet = FastPoolManager.GetPool(unit.id, unit.prefab, true).FastInstantiate();
        pet.transform.position = Position;
        petItem = item;
        petUnit = unit;
        nextPetHeal = Time.time + item.interval;
    }

    public void UnsummonPet(int id, bool force)
    {
        // Without force, only a pet whose item id matches id is removed.
        if (pet == null || (!force && petItem.id != id))
            return;
        FastPoolManager.GetPool(petUnit.id, petUnit.prefab, true).FastDestroy(pet);
        pet = null;
        petItem = null;
        petUnit = null;
    }

    void UpdatePet()
    {
        if (pet == null)
            return;
        Vector3 p = Position;
        // The pet trails one unit behind the facing direction: to the right when facing left.
        p.x += left ? 1f : -1f;
        pet.transform.position = Vector3.Lerp(pet.transform.position, p, Time.deltaTime * 3);
        if (Time.time >= nextPetHeal)
        {
            nextPetHeal = Time.time + petItem.interval;
            // Heals by the pet unit's maxHp; the text and sound only appear when AddHP reports a
            // change.
            if (AddHP(petUnit.maxHp))
            {
                HealText(petUnit.maxHp);
                GameController.instance.sound.PlaySfx(Sfx.healing);
            }
        }
    }

    public void TakeDamage(int dmg)
    {
        if (dead || !photonView.isMine)
            return;
        // Defense subtracts a flat amount, but at least 1 always gets through: 10 damage against
        // 15 defense deals 1.
        dmg = System.Math.Max(1, dmg - stats.ExtraDefenseValue);
        playerSprite.Flash();
        Unit.FloatText(Position, dmg.ToString(), new Color(1f, 0.3f, 0.3f));
        // A false result from the stats leads to death.
        if (!stats.TakeDamage(dmg))
            Die();
    }

    public void Suicide()
    {
        if (!dead)
        {
            stats.currentHP = 0;
            Die();
        }
    }

    void Die()
    {
        GameController gc = GameController.instance;
        dead = true;
        // Clears held input so that after a revive the hero does not resume a stale walk or swing.
        m_AttackDown = false;
        m_Left = m_Right = 0;
        SetProperty("dead", 1);
        Zone zone = gc.map.CurrentZone;
        // Loot since the last save is kept only where the zone says so.
        if (zone != null && zone.zoneAsset.saveOnDeath)
            gc.Save();
        else if (zone != null)
            gc.LoadLastSave();

        // Where death does not send to town, the last one standing ends the game.
        if (zone != null && !zone.zoneAsset.townOnDeath && GameOver())
            return;
        // Offline there are no teammates, so the revive area stays hidden.
        if (zone != null && zone.zoneAsset.canResurrect && !PhotonNetwork.offlineMode)
            resurrectZone.SetActive(true);
        // Ends in GameController.BackToTown unless a teammate revives first.
        gc.hud.deathCountDown.StartCountDown(resurrectSeconds);
    }

    bool GameOver()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        for (int i = 0; i < players.Length; i++)
        {
            object d = players[i].customProperties["dead"];
            // Any player whose flag is missing or 0 keeps the game going.
            if (!(d is int) || (int)d == 0)
                return false;
        }
        // Offline the RPC body runs directly on this copy.
        if (PhotonNetwork.offlineMode)
            RPCGameOver();
        else
            photonView.RPC("RPCGameOver", PhotonTargets.All);
        return true;
    }

    [PunRPC]
    public void RPCGameOver()
    {
        GameController gc = GameController.instance;
        gc.hud.deathCountDown.EndCountDown();
        // The run is over: a survival zone starts again from day one.
        if (gc.map.InSurvivalZone)
            ((SurvivalZoneController)gc.map.CurrentZone).DeleteSurvivalSave();
        // Also removes the resumable zone record on each client that runs this.
        gc.DeleteZoneSave();
        gc.hud.gameover.Show();
    }

    public void Resurrect()
    {
        dead = false;
        // A revive restores full HP, not what was left.
        stats.currentHP = stats.MaxHP;
        SetProperty("dead", 0);
        resurrectZone.SetActive(false);
        GameController.instance.hud.deathCountDown.EndCountDown();
    }

    public void TeleportToTown()
    {
        GameController gc = GameController.instance;
        // Inside a zone, ExitZone takes the hero out; in town the hero is placed at the entry
        // point.
        if (gc.map.CurrentZone != null)
            gc.map.CurrentZone.ExitZone(true);
        else
            myTransform.position = gc.town.entry.position;
        // Resurrect also ends the death countdown.
        if (dead)
            Resurrect();
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Write order must match the reading branch: position first, then facing.
            stream.SendNext(myTransform.position);
            stream.SendNext(left);
        }
        else
        {
            netPos = (Vector3)stream.ReceiveNext();
            SetFacing((bool)stream.ReceiveNext());
        }
    }
}
