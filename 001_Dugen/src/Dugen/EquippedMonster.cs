/*
 * Extends Monster into the player character by adding equipment, activated skills, a class taken
 * from the definition's name, and potion counters kept in the inner state. Stat rebuilding runs
 * the base pass first and then reapplies the saved status and the equipment through Stats. After
 * loading, the base stats are copied in and equipment is reapplied, with no full base pass. The
 * potion methods share inner.potionsHP and inner.potionsMP: CanTakePotion limits the two combined
 * to under 5, while TakePotion alone caps only each counter at 5.
 */
using Dugen.Items;

namespace Dugen
{
//==============================================================================
public class EquippedMonster : Monster
{
	private Equipment equipment = new Equipment();
	private ActivatedSkills activatedSkills = new ActivatedSkills();
	private PlayerClass playerClass = PlayerClass.ALL;
	public EquippedMonster(MonsterDefinition def) : base(def)
	{
		// Names missing from the PlayerClassName table give PlayerClass.ALL, the same value the
		// parameterless constructor keeps.
		playerClass = PlayerClassName.GetClass(def.monsterName);
		UpdateActiveAlignment();
	}
	public EquippedMonster(MonsterDefinition def, MonsterSaveStruct ms) : base(def, ms)
	{
		playerClass = PlayerClassName.GetClass(def.monsterName);
		UpdateActiveAlignment();
	}
	public EquippedMonster() : base()
	{
		UpdateActiveAlignment();
	}
	override public void AddAP()
	{
		base.AddAP();
		// Each call adds 10 while the bonus is below 100, so from 0 it stops at 100 after ten
		// calls.
		if (this.inner.rageBonus < 100)
		{
			this.inner.rageBonus += 10;
		}
	}
	public PlayerClass GetMonsterClass()
	{
		return playerClass;
	}
	public Equipment GetEquipment()
	{
		return equipment;
	}
	public void SetEquipment(Equipment equipmentToSet)
	{
		equipment = equipmentToSet;
	}
	
	/// <summary>
	/// Only a BOW counts as long range; an empty weapon slot gives false.
	/// </summary>
	public bool HaveLongRangeWeapon()
	{
		Weapon weapon = equipment.GetWeapon();
		if (weapon == null)
			return false;
		WeaponType type = weapon.GetWeaponType();
		if (type == WeaponType.BOW)
			return true;
		return false;
	}
	public override void RecalcStates(bool init)
	{
		Stats stats = GetStats();
		// The status is read before the base pass so the equipment step can reapply it afterwards.
		Status status = stats.GetStatus();
		base.RecalcStates(init);
		// Stats is fetched again after the base pass, so CalculateStats works on whatever object
		// that pass leaves in place.
		stats = GetStats();
		stats.CalculateStats(status, equipment, this);
	}
	public override void RecalcStatesAgain()
	{
		RecalcStates(false);
	}
	public void RecalcAfterEquipmentChanges(EquipmentSetBonus newBonus, EquipmentItem oldItem,
												EquipmentItem newItem)
	{
		Stats stats = GetStats();
		stats.CalculateTraitsAfterEquipmentChange(newBonus, oldItem, newItem, this);
	}
	public void RecalcAfterChangedSkill()
	{
		Stats stats = GetStats();
		stats.CalculateTraitsAfterSkillChange(this);
	}
	public void FullRecover()
	{
		Stats stats = GetStats();
		stats.SetMP(stats.GetMaxMP());
		stats.SetHP(stats.GetMaxHP());
	}

	public override void RecalcStatesAfterLoading()
	{
		Stats stats = GetStats();
		Status status = stats.GetStatus();
		// Base stats are copied in while preserving current values, then status and equipment are
		// layered on top.
		stats.SetStatsPreserving(GetBaseStats());
		stats.CalculateStatsAfterLoading(status, equipment, this);
	}
	public override bool IsPlayer()
	{
		return true;
	}

	public override ActivatedSkills GetActivatedSkills()
	{
		return activatedSkills;
	}
	public void AddSkill(Skill skill)
	{
		if (skillSet != null)
			skillSet.AddSkill(skill);
	}

	public void ClearAll()
	{
		Status status = GetStatus();
		status.Clear();
		Stats stats = GetStats();
		// Status, rage and trait changes are cleared before the recalculation, so the maxima used
		// for the refill below come from the cleaned stats.
		stats.SetTrait(Trait.RAGE, 0);
		stats.ClearTraitChanges();
		RecalcStatesAgain();
		stats.SetHP(stats.GetMaxHP());
		stats.SetMP(stats.GetMaxMP());
	}

	// after beginning a NEW game !!!
	public void StartNewPlayer()
	{
		// this is somewhat hardcoded...
		if (inner.base_monster == "Alchemist")
		{
			PotionTable pt = PotionTable.GetInstance();
			pt.LearnAll();
		}
	}

	/// <summary>
	/// Counts HP and MP potions together: with 3 HP and 2 MP potions the sum is 5 and no more of
	/// either type can be taken.
	/// </summary>
	public bool CanTakePotion(PotionType potionType)
	{
		switch (potionType)
		{
		case PotionType.HEALTH:
		case PotionType.MANA:
			return inner.potionsHP + inner.potionsMP < 5;		
		default:
			return false;
		}
	}
	public void TakePotion(PotionType potionType)
	{
		switch (potionType)
		{
		case PotionType.HEALTH:
			if (inner.potionsHP < 5)
			{
				inner.potionsHP++;
			}
			break;
		case PotionType.MANA:
			if (inner.potionsMP < 5)
			{
				inner.potionsMP++;
			}
			break;
		}
	}
	public bool HavePotion(PotionType potionType)
	{
		switch (potionType)
		{
		case PotionType.HEALTH:
			return inner.potionsHP > 0;
		case PotionType.MANA:
			return inner.potionsMP > 0;
		default:
			return false;
		}
	}
	/// <summary>
	/// Returns true only when a counter was actually decremented; an empty counter or any other
	/// potion type gives false.
	/// </summary>
	public bool UsePotion(PotionType potionType)
	{
		switch (potionType)
		{
		case PotionType.HEALTH:
			if (inner.potionsHP > 0)
			{
				inner.potionsHP--;
				return true;
			}
			break;
		case PotionType.MANA:
			if (inner.potionsMP > 0)
			{
				inner.potionsMP--;
				return true;
			}
			break;
		}
		return false;
	}
};
};
