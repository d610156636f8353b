/*
 * Holds the fixed lookup tables that turn trait and resistance names, as read from text, into
 * Trait values and back, together with three-character short labels. Each table is a static array
 * of small structs built from static fields. The lookups scan the array linearly with exact string
 * comparison and return Trait.ALL or null when nothing matches. The resistance table and the
 * resistance rows of the trait table use the same names, except for stun resistance.
 */
using System;
namespace Dugen
{
	/// <summary>
	/// Names of resistances (probably to move to more appropriate place).
	/// </summary>
	public struct ResistanceName
	{
		/// <summary>
		/// The type.
		/// </summary>
		public Trait type;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The short name.
		/// </summary>
		public string shortName;

		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.ResistanceName"/> struct.
		/// </summary>
		/// <param name='type'>
		/// Type.
		/// </param>
		/// <param name='name'>
		/// Name.
		/// </param>
		public ResistanceName(Trait type, string name, string shortName)
		{
			this.type = type;
			this.name = name;
			this.shortName = shortName;
		}

		/// <summary>
		/// Getss the trait by string.
		/// </summary>
		/// <returns>
		/// The trait.
		/// </returns>
		/// <param name='str'>
		/// String.
		/// </param>
		public static Trait GetResistance(string str)
		{
			// This is a linear scan with case-sensitive ordinal comparison, and the first match
			// wins. An unknown or null string matches nothing and yields Trait.ALL, so callers
			// must treat ALL as not found.
			for (int i = 0; i < resistanceNames.Length; i++)
			{
				if (resistanceNames[i].name == str)
					return resistanceNames[i].type;
			}
			return Trait.ALL;
		}
		
		/// <summary>
		/// Contants.
		/// </summary>
		public static ResistanceName physical_resistance = new ResistanceName(Trait.RESISTANCE_PHYSICAL, "physical", "PHR");
		public static ResistanceName cold_resistance = new ResistanceName(Trait.RESISTANCE_FREEZE, "cold", "CDR");
		public static ResistanceName fire_resistance = new ResistanceName(Trait.RESISTANCE_FIRE, "fire", "FRR");
		public static ResistanceName lightning_resistance = new ResistanceName(Trait.RESISTANCE_LIGHTNING, "lightning", "LIR");
		/// <summary>
		/// The charm resistance is looked up under the name curse.
		/// </summary>
		public static ResistanceName charm_resistance = new ResistanceName(Trait.RESISTANCE_CHARM, "curse", "CSR");
		public static ResistanceName poison_resistance = new ResistanceName(Trait.RESISTANCE_POISON, "poison", "PNR");
		/// <summary>
		/// Here RESISTANCE_STUN is named stun, while TraitName uses stun for Trait.STUN, so the
		/// same string resolves differently in the two tables. These fields must stay above
		/// resistanceNames, because static initializers run in text order and the array stores
		/// copies of the struct values at that moment.
		/// </summary>
		public static ResistanceName stun_resistance = new ResistanceName(Trait.RESISTANCE_STUN, "stun", "STR");
		
		/// <summary>
		/// The resistance names.
		/// </summary>
		public static ResistanceName[] resistanceNames = {poison_resistance, cold_resistance, fire_resistance, lightning_resistance, charm_resistance, physical_resistance, stun_resistance};
	}
	
	/// <summary>
	/// Names of traits.
	/// </summary>
	public struct TraitName
	{
		/// <summary>
		/// The type.
		/// </summary>
		public Trait type;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The short name.
		/// </summary>
		public string shortname;
		/// <summary>
		/// The percent option.
		/// </summary>
		public bool relative;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.TraitName"/> struct.
		/// </summary>
		/// <param name='type'>
		/// Type.
		/// </param>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='relative'>
		/// Relative.
		/// </param>
		public TraitName(Trait type, string name, string shortname, bool relative)
		{
			this.type = type;
			this.name = name;
			this.shortname = shortname;
			this.relative = relative;
		}

		/// <summary>
		/// Gets the trait by string.
		/// </summary>
		/// <returns>
		/// The trait.
		/// </returns>
		/// <param name='str'>
		/// String.
		/// </param>
		public static Trait GetTrait(string str)
		{
			// Uses the same scan as GetResistance over traitNames, which includes the resistance
			// rows, so names such as poison or fire also resolve here. Unmatched strings give
			// Trait.ALL.
			for (int i = 0; i < traitNames.Length; i++)
			{
				if (traitNames[i].name == str)
					return traitNames[i].type;
			}
			return Trait.ALL;
		}
		
		/// <summary>
		/// Gets the trait name by trait.
		/// </summary>
		/// <returns>
		/// The trait name.
		/// </returns>
		/// <param name='trait'>
		/// Trait.
		/// </param>
		public static String GetTraitName(Trait trait)
		{
			// Returns the long name of the first row whose type matches, or null when no row has
			// that trait, so callers must check for null.
			for (int i = 0; i < traitNames.Length; i++)
			{
				if (traitNames[i].type == trait)
					return traitNames[i].name;
			}
			return null;
		}
		
		/// <summary>
		/// Contants.
		/// </summary>
		public static TraitName hp = new TraitName(Trait.HP, "hp", "HP ", false);
		public static TraitName mp = new TraitName(Trait.MP, "mp", "MP ", false);
		public static TraitName power = new TraitName(Trait.POWER, "power", "PWR", false);
		public static TraitName speed = new TraitName(Trait.SPEED, "speed", "SPD", false);
		/// <summary>
		/// The relative flag is true only for critical, stun, the two regeneration rates and
		/// evasion.
		/// </summary>
		public static TraitName critical = new TraitName(Trait.CRITICAL, "critical", "CRT", true);
		public static TraitName stun = new TraitName(Trait.STUN, "stun", "STN", true);
		public static TraitName regeneration_hp = new TraitName(Trait.REGENERATION_HP, "regeneration_hp", "RHP", true);
		public static TraitName regeneration_mp = new TraitName(Trait.REGENERATION_MP, "regeneration_mp", "RMP", true);
		public static TraitName defense = new TraitName(Trait.DEFENSE, "defense", "DEF", false);
		/// <summary>
		/// Trait.WILL is listed under the name magic and the short name MAG.
		/// </summary>
		public static TraitName magic = new TraitName(Trait.WILL, "magic", "MAG", false);
		/// <summary>
		/// Short names are always three characters wide: hp uses HP with a trailing space and
		/// max_hp uses the same letters with a leading space, which keeps the pair distinct.
		/// </summary>
		public static TraitName max_hp = new TraitName(Trait.MAX_HP, "max_hp", " HP", false);
		public static TraitName max_mp = new TraitName(Trait.MAX_MP, "max_mp", " MP", false);
		public static TraitName evasion = new TraitName(Trait.EVASION, "evasion", "EVA", true);
		public static TraitName rage = new TraitName(Trait.RAGE, "rage", "RGE", false);
		public static TraitName rage_growth = new TraitName(Trait.RAGE_GROWTH, "rage_growth", "RGG", false);
		public static TraitName view = new TraitName(Trait.VIEW_RANGE, "view", "VR ", false);
		
		public static TraitName physical_resistance = new TraitName(Trait.RESISTANCE_PHYSICAL, "physical", "PHR", false);
		public static TraitName cold_resistance = new TraitName(Trait.RESISTANCE_FREEZE, "cold", "CDR", false);
		public static TraitName fire_resistance = new TraitName(Trait.RESISTANCE_FIRE, "fire", "FRR", false);
		public static TraitName lightning_resistance = new TraitName(Trait.RESISTANCE_LIGHTNING, "lightning", "LIR", false);
		public static TraitName charm_resistance = new TraitName(Trait.RESISTANCE_CHARM, "curse", "CSR", false);
		public static TraitName poison_resistance = new TraitName(Trait.RESISTANCE_POISON, "poison", "PNR", false);
		/// <summary>
		/// This name must differ from the stun row above, because GetTrait returns the first match
		/// and a second stun would never be reached.
		/// </summary>
		public static TraitName stun_resistance = new TraitName(Trait.RESISTANCE_STUN, "stun_resistance", "SNR", false);
		
		public static TraitName potion_bonus_hp = new TraitName(Trait.POTION_BONUS_HP, "potion_hp", "PHP", false);
		public static TraitName potion_bonus_mp = new TraitName(Trait.POTION_BONUS_MP, "potion_mp", "PMP", false);
		public static TraitName ball_bonus_hp = new TraitName(Trait.BALL_BONUS_HP, "ball_hp", "BHP", false);
		public static TraitName ball_bonus_mp = new TraitName(Trait.BALL_BONUS_MP, "ball_mp", "BMP", false);
		
		/// <summary>
		/// The trait names.
		/// </summary>
		public static TraitName[] traitNames = {defense, power, speed, magic, critical, stun, evasion, regeneration_hp, regeneration_mp, max_hp, max_mp, hp, mp, rage, rage_growth, view,
			poison_resistance, cold_resistance, fire_resistance, lightning_resistance, charm_resistance, physical_resistance, stun_resistance, potion_bonus_hp, potion_bonus_mp,
			ball_bonus_hp, ball_bonus_mp};
	}
}
