using System;

namespace Dugen.Items
{
    /// <summary>
    /// Members after BODY number themselves in order, so ALL is 8; inserting a member shifts every
    /// later value.
    /// </summary>
    public enum EquipmentPlace
    {
        BODY = 0,
	    ARM1,
	    ARM2,
	    PALM,
	    NECK,
	    HEAD,
	    LEG,
	    SECOND_WEAPON,
	    ALL
    }

    #region Flags
    /// <summary>
    /// With no access modifier, this enum is internal to its assembly.
    /// </summary>
    enum ItemContainerFlags
    {
        CONTAINER_INVISIBLE = 1
    }

    public enum ItemFlags
    {
        ITEM_CURSED = 1,
    }
    #endregion

    public enum ItemType
    {
        NONE = 0,
        ARMOR = 1,
        WEAPON = 2,
        SHIELD = 3,
        RING = 4,
        AMULET = 5,
        HELMET = 6,
        LOOT = 7,
        POTION = 8,
        BOOTS = 9,
        ALL = 10
    }

    #region Flags
    public enum ItemValueType
    {
        ITEM_SIMPLE = 0,
        ITEM_MAGIC = 1,
        ITEM_SKILL = 2,
        /// <summary>
        /// ITEM_BOTH equals ITEM_MAGIC and ITEM_SKILL combined bitwise (1 | 2 = 3).
        /// </summary>
        ITEM_BOTH = 3,
        ITEM_UNIQUE = 4
    };
    #endregion

    public enum LootType
    {
        NONE = 0,
        EXPBALL = 1,
        HPBALL = 2,
        MPBALL = 3,
        ALL = 4
    }

    /// <summary>
    /// Values count up implicitly from HEALTH = 0, which puts NONE at 25; any potion inserted
    /// before NONE changes its value.
    /// </summary>
    public enum PotionType
    {
        HEALTH = 0,
        MANA,
        POWER,
        SPEED,
        MAGIC,
        RAGE,
        CURE,
        VULNERABILITY,
        MADNESS,
        WEAKNESS,
        SLOW,
        WEAKMIND,
        PAIN,
        SICKNESS,
        KNOWLEDGE,
        OBLIVION,
        WARRIOR,
        MAGE,
        PERFECTION,
        BLIND,
        RECOVERY,
        BIGHEAD,
        RECOVERY_HP,
        RECOVERY_MP,
        STONE_SKIN,
        NONE
    }

    public enum ShieldType
    {
        SHIELD = 0,
        DAGA = 1,

        NONE = 2
    }

    public enum WeaponType
    {
        SWORD = 0,
        DAGGER,
        AXE,
        BOW,
        STAFF,
        CLAVE,

        /// <summary>
        /// NONE is pinned to 6, one past CLAVE's implicit 5, so a member added after CLAVE would
        /// also get 6.
        /// </summary>
        NONE = 6

    }
}
