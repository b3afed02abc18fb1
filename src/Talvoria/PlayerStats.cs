/*
 * Holds a character's HP, MP and stamina, the bonuses each equipment slot adds, two ring
 * properties and a list of status effects. Base maxima and current values live in ObscuredInt
 * fields behind plain int properties. Each public maximum adds the five per-slot bonus entries,
 * and adding points or changing a bonus clamps the current value to that total. StatsFromBase sets
 * base and current values from a race asset, and the other methods read or adjust them.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Talvoria
{
public class PlayerStats
{
	//Most object will use these oscured values, which protect it from live editing.
    private ObscuredInt _maxHP;
    private ObscuredInt _currentHP;

    private ObscuredInt _maxMP;
    private ObscuredInt _currentMP;

	private ObscuredInt _maxStamina;
    private ObscuredInt _currentStamina;
	
    /// <summary>
    /// Each array is indexed by the EquipSlot cast to int, so slots must map to 0 through 4.
    /// </summary>
    public int[] extraHP = new int[5];
    public int[] extraMP = new int[5];
	public int[] extraStamina = new int[5];

	public int[] extraDamage = new int[5];
	public int[] extraMDamage = new int[5];
	public int[] extraDef = new int[5];

	public ItemProperty ring1, ring2;

	public List<UnitStatus> status = new List<UnitStatus>();

    /// <summary>
    /// There is no lower clamp, so HP can go negative; the result is whether HP is still above
    /// zero.
    /// </summary>
    public bool TakeDamage(int dmg)
    {
        currentHP -= dmg;
        return Alive;
    }
	
	private int maxHP
	{
        get
        {
            return _maxHP;
        }
        set
        {
            _maxHP = value;
        }
	}

	private int maxMP
	{
        get
        {
            return _maxMP;
        }
        set
        {
            _maxMP = value;
        }
	}

	private int maxStamina
	{
        get
        {
			return _maxStamina;
        }
        set
        {
			_maxStamina = value;
        }
	}
	
	public int currentHP
	{
        get
        {
			return _currentHP;
        }
        set
        {
			_currentHP = value;
        }
	}

	public int currentMP
	{
        get
        {
            return _currentMP;
        }
        set
        {
            _currentMP = value;
        }
	}

	public int currentStamina
	{
        get
        {
            return _currentStamina;
        }
        set
        {
            _currentStamina = value;
        }
	}

	/// <summary>
	/// Fills current values to the base amount, not to the bonus-inclusive maximum; slot bonuses
	/// are left unchanged.
	/// </summary>
	public void StatsFromBase(CharacterRaceAsset heroBase)
	{
        maxHP = heroBase.baseHP;
        currentHP = heroBase.baseHP;

        maxMP = heroBase.baseMP;
        currentMP = heroBase.baseMP;

		maxStamina = heroBase.baseStamina;
        currentStamina = heroBase.baseStamina;
	}

	public bool Alive => currentHP > 0;

	public void ClearStatus()
	{
		status.Clear();
	}

	public bool HasStatus(UnitStatus status)
	{
		return this.status.Contains(status);
	}

	public bool AddStatus(UnitStatus status)
	{
		if (!HasStatus(status))
		{
			this.status.Add(status);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Refuses when HP is already at or over the maximum; otherwise it adds and clamps, so at 95 of
    /// 100, adding 10 gives 100 and returns true. A negative value lowers HP with no floor.
    /// </summary>
    public bool AddHP(int value = 1)
    {
		if (currentHP >= MaxHP)
			return false;

        currentHP += value;
        if (currentHP > MaxHP)
            currentHP = MaxHP;

        return true;
    }

    public bool AddMP(int value = 1)
    {
        if (currentMP >= MaxMP)
            return false;

        currentMP += value;
        if (currentMP > MaxMP)
            currentMP = MaxMP;

        return true;
    }

	/// <summary>
	/// Spends only when enough MP is available; otherwise nothing changes and false is returned.
	/// </summary>
	public bool UseMp(int value)
	{
		if(currentMP >= value)
		{
			currentMP -= value;
			return true;
		}
		return false;
	}

	public bool AddStamina(int value = 1)
    {
		if (currentStamina >= MaxStamina)
			return false;

		currentStamina += value;
        if (currentStamina > MaxStamina)
            currentStamina = MaxStamina;

        return true;
    }

    /// <summary>
    /// Either ring slot holding the regen property is enough.
    /// </summary>
    public bool CanRegenHP => ring1 == ItemProperty.HPRegen || ring2 == ItemProperty.HPRegen;

    public bool CanRegenMP => ring1 == ItemProperty.MPRegen || ring2 == ItemProperty.MPRegen;

    public void RemoveStatus(UnitStatus status)
	{
		this.status.Remove(status);
	}

    /// <summary>
    /// With base 100 and bonuses of 20 and 5 in two slots, MaxHP is 125.
    /// </summary>
    public int MaxHP => maxHP + ExtraHPValue;

    public int MaxMP => maxMP + ExtraMPValue;

    public int MaxStamina => maxStamina + ExtraStaminaValue;

    public int ExtraHPValue => extraHP[0] + extraHP[1] + extraHP[2] + extraHP[3] + extraHP[4];

	public int ExtraMPValue => extraMP[0] + extraMP[1] + extraMP[2] + extraMP[3] + extraMP[4];

	public int ExtraStaminaValue => extraStamina[0] + extraStamina[1] + extraStamina[2] + extraStamina[3] + extraStamina[4];

	public int ExtraDamageValue => extraDamage[0] + extraDamage[1] + extraDamage[2] + extraDamage[3] + extraDamage[4];

	public int ExtraMDamageValue => extraMDamage[0] + extraMDamage[1] + extraMDamage[2] + extraMDamage[3] + extraMDamage[4];

	public int ExtraDefenseValue => extraDef[0] + extraDef[1] + extraDef[2] + extraDef[3] + extraDef[4];

	/// <summary>
	/// Replaces the slot's bonus rather than adding to it, then trims current HP if the new maximum
	/// is lower: at 120 of 120, setting a 20 bonus to 0 leaves 100.
	/// </summary>
	public void ExtraHP(EquipSlot slot, int value)
	{
		extraHP[(int)slot] = value;
		if (currentHP > MaxHP)
			currentHP = MaxHP;
	}
	
	public void ExtraMP(EquipSlot slot, int value)
	{
		extraMP[(int)slot] = value;
		if (currentMP > MaxMP)
			currentMP = MaxMP;
	}
	
	public void ExtraStamina(EquipSlot slot, int value)
	{
		extraStamina[(int)slot] = value;
		if (currentStamina > MaxStamina)
			currentStamina = MaxStamina;
	}
	
	/// <summary>
	/// Damage, magic damage and defense bonuses have no current value to clamp, so these methods
	/// only store the slot entry.
	/// </summary>
	public void ExtraDamage(EquipSlot slot, int value)
	{
		extraDamage[(int)slot] = value;
	}

	public void ExtraMDamage(EquipSlot slot, int value)
	{
		extraMDamage[(int)slot] = value;
	}

	public void ExtraDefense(EquipSlot slot, int value)
	{
		extraDef[(int)slot] = value;
	}
}
}
