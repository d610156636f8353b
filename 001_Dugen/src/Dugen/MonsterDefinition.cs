/*
 * Holds the data for one monster kind and copies it onto Monster instances. SetMonsterData writes
 * the base stats, scaling each value by its multiplier when gameMode is 0, then writes
 * resistances, colour, size, skills, flags and behaviour. For ordinary monsters it also applies a
 * StrongDefinition's trait changes, and it finishes by topping HP and MP up to their maxima.
 * SetMonsterDataWithStats takes ready-made base stats instead. AddItems equips the named items,
 * and Drop turns a roll on the drop table into loot or into an item with its own prefix, suffix
 * and curse rolls.
 */
using Dugen.Items;

namespace Dugen
{
public class MonsterDefinition {
	public ValueMultiplierPair maxMP;
	public ValueMultiplierPair power;
	public ValueMultiplierPair speed;
	public ValueMultiplierPair defense;
	public ValueMultiplierPair will;
	public ValueMultiplierPair evasion;
	public ValueMultiplierPair regenerationHP;
	public ValueMultiplierPair critical;
	public ValueMultiplierPair stun;
	public int rage;
	public int regenerationMP;
	public int baseExperience;
	public int r;
	public int g;
	public int b;
	public int cursedChance;
	public int afraidChance;
	public int moveChance;
	public string activateDialog;
	public int base_id;

	public PlayerCharacter character = PlayerCharacter.CHARACTER_NONE;

	public int floorMin = 1;
	public int floorMax = 1;
	public int viewRange = 5;
	public int suffixChance = 10;
	public int prefixChance = 10;
	public string monsterName = "slime";

	/// <summary>
	/// AddItems reads the first itemCount entries, so itemCount must not exceed 7.
	/// </summary>
	public string[] items = new string[7];
	
	public int sleepTime = 20;
	public int size = 1;
	public int turnsToDie = -1;

	public string rangeAttackAnimation = "weapons/arrow";
	public string deadMonsterAnimation = "dead_monster";
	public ValueMultiplierPair maxHP;
	public int resistanceToPhysical;
	public int resistanceToFire;
	public int resistanceToCold;
	public int resistanceToLightning;
	public int resistanceToPoison;
	public int resistanceToCurse;
	public int resistanceToStun;

	public static int MAX_SKILLS = 32;
	/// <summary>
	/// AddSkill fills this array from index 0 and keeps totalSkills as the count of used slots.
	/// </summary>
	public Skill[] skills = new Skill[MAX_SKILLS];
	public Skill firstSkill;
	public int totalSkills;

	public int monsterFlags;

	public DropTable<DropItemDefinition> drop;
	public DropTable<Skill> activeSkillsTable;

	public int crystalls;
	public int itemCount;

	public float light;
	private void SetTraitValue(Stats stats, Trait trait, ValueMultiplierPair pair, bool hardcore)
	{
		// In hardcore the product is truncated: value 10 with multiplier 1.5 gives 15, and with
		// 1.25 gives 12.
		int value = hardcore ? (int)(pair.value * pair.multiplier) : pair.value;
		stats.SetCharacteristic(trait, value);
	}
	public void SetMonsterData(Monster monster, StrongDefinition strong, 
		bool ignoreSkills, bool noCrystalls, int gameMode)
	{
		Stats stats = monster.GetBaseStats();
		// Only gameMode 0 applies the multipliers; every other mode uses the raw values.
		bool hardcore = gameMode == 0;
		
		SetTraitValue(stats, Trait.MAX_MP, this.maxMP, hardcore);
		// HP and MP start at their maxima because they are filled from the same pairs.
		SetTraitValue(stats, Trait.MP, this.maxMP, hardcore);

		SetTraitValue(stats, Trait.MAX_HP, this.maxHP, hardcore);
		SetTraitValue(stats, Trait.HP, this.maxHP, hardcore);

		SetTraitValue(stats, Trait.POWER, power, hardcore);
		SetTraitValue(stats, Trait.SPEED, speed, hardcore);
		SetTraitValue(stats, Trait.DEFENSE, defense, hardcore);
		SetTraitValue(stats, Trait.REGENERATION_HP, regenerationHP, hardcore);
		SetTraitValue(stats, Trait.CRITICAL, critical, hardcore);
		SetTraitValue(stats, Trait.STUN, stun, hardcore);

		SetTraitValue(stats, Trait.WILL, will, hardcore);
		SetTraitValue(stats, Trait.EVASION, evasion, hardcore);
		
		stats.SetCharacteristic(Trait.RAGE_GROWTH, rage);
		stats.SetCharacteristic(Trait.REGENERATION_MP, regenerationMP);
		stats.SetResistance(Trait.RESISTANCE_PHYSICAL, resistanceToPhysical);
		stats.SetResistance(Trait.RESISTANCE_FIRE, resistanceToFire);
		stats.SetResistance(Trait.RESISTANCE_FREEZE, resistanceToCold);
		stats.SetResistance(Trait.RESISTANCE_LIGHTNING, resistanceToLightning);
		stats.SetResistance(Trait.RESISTANCE_POISON, resistanceToPoison);
		stats.SetResistance(Trait.RESISTANCE_CHARM, resistanceToCurse);
		stats.SetResistance(Trait.RESISTANCE_STUN, resistanceToStun);

		stats.SetCharacteristic(Trait.BALL_BONUS_MP, 0);
		stats.SetCharacteristic(Trait.POTION_BONUS_HP, 0);
		stats.SetCharacteristic(Trait.BALL_BONUS_HP, 0);
		stats.SetCharacteristic(Trait.POTION_BONUS_MP, 0);

		monster.SetColor(r, g, b);
		monster.baseExperience = baseExperience;
		if (!noCrystalls)
		{
			monster.AddCrystalls(crystalls);
		}
		
		monster.SetSize(size);
		
		stats.SetTrait(Trait.VIEW_RANGE, viewRange);

		// Skills are added in array order from index 0 up to totalSkills - 1.
		if (!ignoreSkills)
		{
			SkillSet skillSet = monster.GetSkillSet();
			for (int i = 0; i < totalSkills; i++)
			{
				skillSet.AddSkill(skills[i]);
			}
		}
		monster.StareTo(Direction.SOUTH);
		monster.SetMonsterFlags(monsterFlags);
		bool isBossFlag = monster.IsFlagSet(MonsterFlag.MONSTER_BOSS), 
		isMiniBoss = monster.IsFlagSet(MonsterFlag.MONSTER_MINIBOSS),
		normalOnly = monster.IsFlagSet(MonsterFlag.MONSTER_NORMAL_ONLY);
		
		// Only an afraidChance of exactly 100 makes the monster afraid; any other value gives boss
		// behaviour for boss-flagged monsters and brave behaviour for the rest.
		if (afraidChance != 100)
		{
			monster.SetBehavior(isBossFlag ? MonsterBehavior.BEHAVIOR_BOSS : MonsterBehavior.BEHAVIOR_BRAVE);
		}
		else
		{
				monster.SetBehavior(MonsterBehavior.BEHAVIOR_AFRAID);
		}
		// The strong variant is skipped for bosses, minibosses and normal-only monsters, and
		// whenever strong is null.
		if (strong != null && !isBossFlag && !isMiniBoss && !normalOnly)
		{
			// Changes are written straight into the trait array, and each trait is validated right
			// after it is changed.
			int[] traits = stats.GetTraits();
			monster.SetFlag(MonsterFlag.MONSTER_STRONG);
			for (int i = 0, count = strong.traitChanges.Count; i < count; i++)
			{
				TraitChange change = strong.traitChanges[i];
				if (change.type == StatsChangeType.CHANGE_ABSOLUTE)
				{
					traits[(int) change.trait] += change.value;
				}
				else
				{
					// The percentage uses integer division: a trait of 40 with value 25 becomes 40
					// + 1000/100 = 50, but a trait of 3 with 25 stays at 3 (75/100 = 0).
					traits[(int) change.trait] += (traits[(int) change.trait] * change.value) / 100;
				}
				stats.Validate(change.trait);
			}
			
		}		
		int maxHP = stats.GetTrait(Trait.MAX_HP);
		int HP = stats.GetTrait(Trait.HP);
		// HP is only raised to match a larger maximum, for example one increased by a strong
		// change, and is never lowered.
		if (maxHP > HP)
		{
			stats.SetTrait(Trait.HP, maxHP);
		}
		int maxMP = stats.GetTrait(Trait.MAX_MP);
		int MP = stats.GetTrait(Trait.MP);
		if (maxMP > MP)
		{
			stats.SetTrait(Trait.MP, maxMP);
		}
	}
	/// <summary>
	/// Skips stat setup, view range, facing and the afraid check; behaviour is set to boss or brave
	/// only.
	/// </summary>
	public void SetMonsterDataWithStats(Monster monster, Stats baseStats, 
		bool ignoreSkills, bool noCrystalls)
	{
		monster.SetBaseStats(baseStats);
		monster.SetColor(r, g, b);
		monster.baseExperience = baseExperience;
		if (!noCrystalls)
		{
			monster.AddCrystalls(crystalls);
		}
		
		monster.SetSize(size);
		
		if (!ignoreSkills)
		{
			SkillSet skillSet = monster.GetSkillSet();
			for (int i = 0; i < totalSkills; i++)
			{
				skillSet.AddSkill(skills[i]);
			}
		}
		monster.SetMonsterFlags(monsterFlags);
		bool isBossFlag = monster.IsFlagSet(MonsterFlag.MONSTER_BOSS), 
			isMiniBoss = monster.IsFlagSet(MonsterFlag.MONSTER_MINIBOSS),
			normalOnly = monster.IsFlagSet(MonsterFlag.MONSTER_NORMAL_ONLY);

		monster.SetBehavior(isBossFlag ? MonsterBehavior.BEHAVIOR_BOSS : MonsterBehavior.BEHAVIOR_BRAVE);
	}
	/// <summary>
	/// Unknown item names make the factory return null and are skipped; skills that come with an
	/// item go into the monster's skill set.
	/// </summary>
	public void AddItems(EquippedMonster emonster, ItemFactory itemFactory)
	{
		if (itemCount > 0)
		{
			Equipment equipment = emonster.GetEquipment();
			for (int i = 0; i < itemCount; i++)
			{
				EquipmentItem item = itemFactory.CreateNamedItemComplete(items[i]);
				if (item != null)
				{
					equipment.Equip(item);

					Skill skill = item.GetAddedSkill();
					if (skill != null)
					{
						emonster.AddSkill(skill);
					}
				}
			}
		}
	}
	public void AddItems(Equipment equipment, ItemFactory itemFactory)
	{
		if (itemCount > 0)
		{
			for (int i = 0; i < itemCount; i++)
			{
				EquipmentItem item = itemFactory.CreateNamedItemComplete(items[i]);
				if (item != null)
				{
					equipment.Equip(item);
				}
			}
		}
	}
	public void AddSkill(Skill skill)
	{
		// Once all 32 slots are used, further skills are dropped without notice.
		if (totalSkills == MAX_SKILLS)
			return;
		this.skills[totalSkills] = skill;
		totalSkills++;
	}
	public bool HaveDrop()
	{
		return drop != null;
	}
	/// <summary>
	/// Requires a drop table (see HaveDrop). Entries with no info, or loot of type NONE, give null;
	/// other items roll prefix, suffix and curse separately from their chance fields.
	/// </summary>
	public Item Drop(ItemFactory factory)
	{
		DropItemDefinition item = drop.Get();
		if (item.info == null)
			return null;

		ItemType itemType = item.info.itemType;
		if (itemType == ItemType.LOOT)
		{
			LootTypeInfo lootTypeInfo = (LootTypeInfo) item.info;
			if (lootTypeInfo.lootType == LootType.NONE)
				return null;
			return factory.CreateLoot(lootTypeInfo);
		}
		else 
		{
			return factory.CreateItem(item.info,
				Dice.Occurs(prefixChance),
				Dice.Occurs(suffixChance),
				Dice.Occurs(cursedChance));
		}
	}
};
};
