/*
 * Two-way lookup between class names and PlayerClass values through the classNames table. GetClass
 * maps a name to its class and returns ALL when there is no match. GetClassName returns the first
 * name listed for a class, or null. EquippedMonster resolves its class by passing the monster
 * definition's name to GetClass.
 */
using Dugen.Items;

namespace Dugen
{
public struct PlayerClassName {
	public PlayerClass type;
	public string name;
	public PlayerClassName(PlayerClass pClass, string name)
	{
		this.type = pClass;
		this.name = name;
	}
	public static PlayerClassName warrior = new PlayerClassName(PlayerClass.WARRIOR, "Warrior");
	public static PlayerClassName mage = new PlayerClassName(PlayerClass.MAGE, "Mage");
	public static PlayerClassName cleric = new PlayerClassName(PlayerClass.CLERIC, "Cleric");
	public static PlayerClassName rogue = new PlayerClassName(PlayerClass.ROGUE, "Rogue");

	public static PlayerClassName dark_knight = new PlayerClassName(PlayerClass.DARK_KNIGHT, "Dark knight");
	public static PlayerClassName barbarian = new PlayerClassName(PlayerClass.BARBARIAN, "Barbarian");
	public static PlayerClassName paladin = new PlayerClassName(PlayerClass.PALADIN, "Paladin");
	public static PlayerClassName ice_mage = new PlayerClassName(PlayerClass.ICE_MAGE, "Ice mage");
	public static PlayerClassName fire_mage = new PlayerClassName(PlayerClass.FIRE_MAGE, "Fire mage");
	public static PlayerClassName ninja = new PlayerClassName(PlayerClass.NINJA, "Ninja");
	public static PlayerClassName assassin = new PlayerClassName(PlayerClass.ASSASSIN, "Assassin");
	public static PlayerClassName ranger = new PlayerClassName(PlayerClass.RANGER, "Ranger");
	public static PlayerClassName inquisitor = new PlayerClassName(PlayerClass.INQUISITOR, "Inquisitor");
	public static PlayerClassName necromancer = new PlayerClassName(PlayerClass.NECROMANCER, "Necromancer");
	public static PlayerClassName shaman = new PlayerClassName(PlayerClass.SHAMAN, "Shaman");
	public static PlayerClassName alchemist = new PlayerClassName(PlayerClass.ALCHEMIST, "Alchemist");
	
	/// <summary>
	/// These names resolve to the same classes as "Warrior", "Mage" and "Rogue", so GetClass treats
	/// both spellings alike.
	/// </summary>
	public static PlayerClassName warrior_education = new PlayerClassName(PlayerClass.WARRIOR, "Warrior0");
	public static PlayerClassName mage_education = new PlayerClassName(PlayerClass.MAGE, "Mage0");
	public static PlayerClassName rogue_education = new PlayerClassName(PlayerClass.ROGUE, "Rogue0");
	/// <summary>
	/// Order matters: base names come before the "0" variants so GetClassName returns them first.
	/// The array must also stay below the fields it lists, because static initializers run in
	/// order.
	/// </summary>
	public static PlayerClassName[] classNames = {
		warrior,
		barbarian,
		paladin,
		dark_knight,
		rogue,
		assassin,
		ranger,
		ninja,
		cleric,
		inquisitor,
		necromancer,
		shaman,
		mage,
		ice_mage,
		fire_mage,
		alchemist,
		
		warrior_education,
		mage_education,
		rogue_education
	};
	public static PlayerClass GetClass(string str)
	{
		// Matching is exact and case-sensitive: "Dark Knight" does not match "Dark knight" and
		// returns ALL.
		for (int i = 0; i < classNames.Length; i++)
		{
			if (classNames[i].name == str)
				return classNames[i].type;
		}
		return PlayerClass.ALL;
	}
	public static string GetClassName(PlayerClass pClass)
	{
		// For example, PlayerClass.MAGE finds "Mage" at index 12 before "Mage0" at index 17; ALL
		// has no entry and gives null.
		for (int i = 0; i < classNames.Length; i++)
		{
			if (classNames[i].type == pClass)
				return classNames[i].name;
		}
		return null;
	}
};
};
