/*
 * Holds a catalogue of base skill entries, the per-character Skill objects built from them, and
 * the types that carry one use of a skill into an implementation. Each BaseSkillName entry pairs a
 * SkillType with a lookup string, a shared SkillImpl instance and a target mode, and the static
 * lookups search the skillNames array. A Skill copies its impl, type and target from one entry and
 * adds trigger, cost, piercing and an int parameter array. On use, a SkillData or PassiveSkillData
 * is handed to one of the SkillImpl.Process overloads, and passive impls record their on/off state
 * in the player's ActivatedSkills, which keeps one flag per SkillType.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Dugen {
	/// <summary>
	/// One row of the skill catalogue. Because impl is a class reference, every copy of an entry
	/// and every Skill built from it points at the same SkillImpl object.
	/// </summary>
	public struct BaseSkillName {
		public SkillType type;
		public string name;
		public SkillImpl impl;
		public TargetType target;

		public BaseSkillName( SkillType pClass, string name, SkillImpl impl, TargetType target ) {
			this.type = pClass;
			this.name = name;
			this.impl = impl;
			this.target = target;
		}

		/// <summary>
		/// Scans skillNames in array order with a case-sensitive string comparison, and the first
		/// match wins. An unknown string gives SkillType.ALL, which ActivatedSkills maps to no
		/// slot. The lookup key is the name string, not the field name: "fire_storm" gives
		/// FIRESTORM, while "firestorm" gives ALL.
		/// </summary>
		public static SkillType GetSkillType( string str ) {
			for( int i = 0; i < skillNames.Length; ++i ) {
				if( skillNames[i].name == str ) {
					return skillNames[i].type;
				}
			}
			return SkillType.ALL;
		}

		/// <summary>
		/// Runs the same scan but returns the whole entry. On a miss it returns invalid, whose type
		/// is ALL and whose impl is null, so a Skill built from an unknown name gets a null impl.
		/// </summary>
		public static BaseSkillName GetBaseSkillName( string str ) {
			for( int i = 0; i < skillNames.Length; ++i ) {
				if( skillNames[i].name == str ) {
					return skillNames[i];
				}
			}
			return invalid;
		}

		/// <summary>
		/// Reverse lookup from type to name, returning the first matching entry. It returns null on
		/// a miss, including for SkillType.ALL, because invalid is not in skillNames.
		/// </summary>
		public static string GetBaseSkillName( SkillType skillType ) {
			for( int i = 0; i < skillNames.Length; ++i ) {
				if( skillNames[i].type == skillType ) {
					return skillNames[i].name;
				}
			}
			return null;
		}

		/// <summary>
		/// Target mode is not compared, and impl is compared by reference, so two entries with the
		/// same type and name but separately created impl objects are not the same.
		/// </summary>
		public bool SameAs( BaseSkillName other ) {
			return type == other.type && name == other.name && impl == other.impl;
		}

		/// <summary>
		/// Each impl object is created once, when the struct's static fields are initialised. Any
		/// state an impl keeps is therefore shared by every monster using that skill.
		/// </summary>
		public static BaseSkillName near = new BaseSkillName( SkillType.NEAR_ATTACK, "near", new NearAttackImpl(), TargetType.DIRECTION_NEAR );
		public static BaseSkillName far = new BaseSkillName( SkillType.FAR_ATTACK, "far", new FarAttackImpl(), TargetType.DIRECTION );
		public static BaseSkillName staff = new BaseSkillName( SkillType.STAFF_ATTACK, "staff", new StaffAttackImpl(), TargetType.DIRECTION );
		/// <summary>
		/// This entry has a null impl, as do search, holy_aura, holy_armor and invalid. Calling
		/// Process through Skill.impl for these throws a NullReferenceException.
		/// </summary>
		public static BaseSkillName power = new BaseSkillName( SkillType.POWER, "power", null, TargetType.PASSIVE );
		public static BaseSkillName round_attack = new BaseSkillName( SkillType.ROUND_ATTACK, "round_attack", new RoundAttackSkillImpl(), TargetType.CROSS );
		public static BaseSkillName heal = new BaseSkillName( SkillType.HEAL, "heal", new HealSkillImpl(), TargetType.SELF );
		public static BaseSkillName fireball = new BaseSkillName( SkillType.FIREBALL, "fireball", new FireballSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName poison = new BaseSkillName( SkillType.POISON, "poison", new PoisonSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName frozenball = new BaseSkillName( SkillType.FROZENBALL, "frozenball", new FrozenballSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName lightningball = new BaseSkillName( SkillType.LIGHTNINGBALL, "lightningball", new LightningballSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName power_attack = new BaseSkillName( SkillType.POWER_ATTACK, "power_attack", new PowerAttackSkillImpl(), TargetType.DIRECTION_NEAR );
		public static BaseSkillName recovery = new BaseSkillName( SkillType.RECOVERY, "recovery", new RecoverySkillImpl(), TargetType.SELF );
		public static BaseSkillName stinger_attack = new BaseSkillName( SkillType.STINGER_ATTACK, "stinger_attack", new StingerAttackSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName desintegration = new BaseSkillName( SkillType.DESINTEGRATION, "desintegration", new DesintegrationSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName shackle = new BaseSkillName( SkillType.SHACKLE, "shackle", new ShackleSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName frost_nova = new BaseSkillName( SkillType.FROST_NOVA, "frost_nova", new FrostNovaSkillImpl(), TargetType.CROSS );
		public static BaseSkillName holy_beam = new BaseSkillName( SkillType.HOLY_BEAM, "holy_beam", new HolyBeamSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName horror = new BaseSkillName( SkillType.HORROR, "horror", new HorrorSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName madness = new BaseSkillName( SkillType.MADNESS, "madness", new MadnessSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName madness_all = new BaseSkillName( SkillType.MADNESS_ALL, "madness_all", new MadnessAllSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName ice_skin = new BaseSkillName( SkillType.ICE_SKIN, "ice_skin", new IceSkinSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName weakness = new BaseSkillName( SkillType.WEAKNESS, "weakness", new WeaknessSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName call_of_death = new BaseSkillName( SkillType.CALL_OF_DEATH, "call_of_death", new CallOfDeathSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName tornado = new BaseSkillName( SkillType.TORNADO, "tornado", new TornadoSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName ice_storm = new BaseSkillName( SkillType.ICE_STORM, "ice_storm", new IceStormSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName healing = new BaseSkillName( SkillType.HEALING, "healing", new HealingSkillImpl(), TargetType.SELF );
		public static BaseSkillName flame = new BaseSkillName( SkillType.FLAME, "flame", new FlameSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName backstab = new BaseSkillName( SkillType.BACKSTAB, "backstab", new BackstabSkillImpl(), TargetType.DIRECTION_NEAR );
		public static BaseSkillName plague = new BaseSkillName( SkillType.PLAGUE, "plague", new PlagueSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName dead_rising = new BaseSkillName( SkillType.DEAD_RISING, "dead_rising", new DeadRisingSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName vampirism = new BaseSkillName( SkillType.VAMPIRISM, "vampirism", new VampirismSkillImpl(), TargetType.DIRECTION );
		/// <summary>
		/// The lookup string "fire_storm" differs from the field name, so string lookups must use
		/// the underscored form.
		/// </summary>
		public static BaseSkillName firestorm = new BaseSkillName( SkillType.FIRESTORM, "fire_storm", new FireStormSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName weakness_all = new BaseSkillName( SkillType.WEAKNESS_ALL, "weakness_all", new WeaknessAllSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName mind_control = new BaseSkillName( SkillType.MIND_CONTROL, "mind_control", new MindControlSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName nemesis = new BaseSkillName( SkillType.NEMESIS, "nemesis", new NemesisSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName pray = new BaseSkillName( SkillType.PRAY, "pray", new PraySkillImpl(), TargetType.SELF );
		public static BaseSkillName darkness = new BaseSkillName( SkillType.DARKNESS, "darkness", new DarknessSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName summon_slime = new BaseSkillName( SkillType.SUMMON_SLIME, "summon_slime", new SummonSlimeSkillImpl(), TargetType.SELF );
		public static BaseSkillName quake = new BaseSkillName( SkillType.QUAKE, "quake", new QuakeSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName defense_break = new BaseSkillName( SkillType.DEFENSE_BREAK, "defense_break", new DefenseBreakSkillImpl(), TargetType.DIRECTION );
		public static BaseSkillName summon_gold = new BaseSkillName( SkillType.SUMMON_GOLD, "summon_gold", new GoldenmanSummonSkillImpl(), TargetType.SELF );
		public static BaseSkillName ressurect_area = new BaseSkillName( SkillType.RESSURECT_AREA, "ressurect_area", new RessurectAreaSkillImpl(), TargetType.SCREEN );
		public static BaseSkillName summon = new BaseSkillName( SkillType.SUMMON, "summon", new SummonSkillImpl(), TargetType.SELF );

		public static BaseSkillName poisoning_near = new BaseSkillName( SkillType.POISONING_NEAR, "poisoning_near", new PoisoningNearSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName charmer = new BaseSkillName( SkillType.CHARMER, "charmer", new CharmerSkillImpl(), TargetType.PASSIVE );

		public static BaseSkillName poisoning = new BaseSkillName( SkillType.POISONING, "poisoning", new PoisoningSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName finish_attack = new BaseSkillName( SkillType.FINISH_ATTACK, "finish_attack", new FinishAttackSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName active_defense = new BaseSkillName( SkillType.ACTIVE_DEFENSE, "active_defense", new ActiveDefenseSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName necromancy = new BaseSkillName( SkillType.NECROMANCY, "necromancy", new NecromancySkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName holy_weapon = new BaseSkillName( SkillType.HOLY_WEAPON, "holy_weapon", new HolyWeaponSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName mana_absorb = new BaseSkillName( SkillType.MANA_ABSORB, "mana_absorb", new ManaAbsorbSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName fiery = new BaseSkillName( SkillType.FIERY, "fiery", new FierySkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName hp_steal = new BaseSkillName( SkillType.HP_STEAL, "hp_steal", new HPStealSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName mp_steal = new BaseSkillName( SkillType.MP_STEAL, "mp_steal", new MPStealSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName kill_chance = new BaseSkillName( SkillType.KILL_CHANCE, "kill_chance", new KillChanceSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName death_blow = new BaseSkillName( SkillType.DEATH_BLOW, "death_blow", new DeathBlowSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName critical_stun = new BaseSkillName( SkillType.CRITICAL_STUN, "critical_stun", new CriticalStunSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_fire = new BaseSkillName( SkillType.ATTACHED_FIRE, "attached_fire", new AttachedFireSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_frost = new BaseSkillName( SkillType.ATTACHED_FROST, "attached_frost", new AttachedFrostSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_lightning = new BaseSkillName( SkillType.ATTACHED_LIGHTNING, "attached_lightning", new AttachedLightningSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_poison = new BaseSkillName( SkillType.ATTACHED_POISON, "attached_poison", new AttachedPoisonSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_shackle = new BaseSkillName( SkillType.ATTACHED_SHACKLE, "attached_shackle", new AttachedShackleSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_weakness = new BaseSkillName( SkillType.ATTACHED_WEAKNESS, "attached_weakness", new AttachedWeaknessSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_madness = new BaseSkillName( SkillType.ATTACHED_MADNESS, "attached_madness", new AttachedMadnessSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_horror = new BaseSkillName( SkillType.ATTACHED_HORROR, "attached_horror", new AttachedHorrorSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_rage = new BaseSkillName( SkillType.ATTACHED_RAGE, "attached_rage", new AttachedRageSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName intuition = new BaseSkillName( SkillType.INTUITION, "intuition", new IntuitionSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName resistance_aura = new BaseSkillName( SkillType.RESISTANCE_AURA, "resistance_aura", new ResistanceAuraSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName search = new BaseSkillName( SkillType.SEARCH, "search", null, TargetType.PASSIVE );
		public static BaseSkillName acceleration = new BaseSkillName( SkillType.ACCELERATION, "acceleration", new AccelerationSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_defense_break = new BaseSkillName( SkillType.ATTACHED_DEFENSE_BREAK, "attached_defense_break", new AttachedDefenseBreakSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName attached_fire_far = new BaseSkillName( SkillType.ATTACHED_FIRE_FAR, "attached_fire_far", new AttachedFireFarSkillImpl(), TargetType.PASSIVE );

		public static BaseSkillName heavy_armor = new BaseSkillName( SkillType.HEAVY_ARMOR, "heavy_armor", new HeavyArmorSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName block = new BaseSkillName( SkillType.BLOCK, "block", new BlockSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName light_armor = new BaseSkillName( SkillType.LIGHT_ARMOR, "light_armor", new LightArmorSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName parry = new BaseSkillName( SkillType.PARRY, "parry", new ParrySkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName killer_eye = new BaseSkillName( SkillType.KILLER_EYE, "killer_eye", new KillerEyeSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName meditation = new BaseSkillName( SkillType.MEDITATION, "meditation", new MeditationSkillImpl(), TargetType.PASSIVE );
		/// <summary>
		/// The lookup string here is "berserker", not "berserk".
		/// </summary>
		public static BaseSkillName berserk = new BaseSkillName( SkillType.BERSERK, "berserker", new BerserkerSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName holy_aura = new BaseSkillName( SkillType.HOLY_AURA, "holy_aura", null, TargetType.PASSIVE );
		public static BaseSkillName anger = new BaseSkillName( SkillType.ANGER, "anger", new AngerSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName holy_armor = new BaseSkillName( SkillType.HOLY_ARMOR, "holy_armor", null, TargetType.PASSIVE );
		public static BaseSkillName paralyzing_poison = new BaseSkillName( SkillType.PARALYZING_POISON, "paralyzing_poison", new ParalyzingPoisonSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName stronger = new BaseSkillName( SkillType.STRONGER, "stronger", new StrongerSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName agility = new BaseSkillName( SkillType.AGILITY, "agility", new AgilitySkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName herbal = new BaseSkillName( SkillType.HERBAL, "herbal", new HerbalSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName charmed_armor = new BaseSkillName( SkillType.CHARMED_ARMOR, "charmed_armor", new CharmedArmorSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName shadow = new BaseSkillName( SkillType.SHADOW, "shadow", new ShadowSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName mp_boost = new BaseSkillName( SkillType.MP_BOOST, "mp_boost", new MPBoostSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName fire_boost = new BaseSkillName( SkillType.FIRE_BOOST, "fire_boost", new FireBoostSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName ice_boost = new BaseSkillName( SkillType.ICE_BOOST, "ice_boost", new IceBoostSkillImpl(), TargetType.PASSIVE );
		public static BaseSkillName lightning_boost = new BaseSkillName( SkillType.LIGHTNING_BOOST, "lightning_boost", new LightningBoostSkillImpl(), TargetType.PASSIVE );

		/// <summary>
		/// Sentinel returned by the name lookup on a miss. It is not listed in skillNames, so it
		/// can never be found by name or type.
		/// </summary>
		public static BaseSkillName invalid = new BaseSkillName( SkillType.ALL, "invalid", null, TargetType.NONE );

		/// <summary>
		/// C# runs static initialisers in textual order, so this array must stay below every entry
		/// it lists; placed above them, it would capture default structs. The order here differs
		/// from declaration order and matters only if two entries share a name or type, since the
		/// lookups return the first hit. An entry left out of this list cannot be found by any
		/// lookup.
		/// </summary>
		public static BaseSkillName[] skillNames = new BaseSkillName[]{
			near,
			far,
			staff,
			power,
			round_attack,
			heal,
			fireball,
			poison,
			frozenball,
			lightningball,
			poisoning,
			heavy_armor,
			block,
			light_armor,
			parry,
			killer_eye,
			meditation,
			finish_attack,
			active_defense,
			berserk,
			necromancy,
			power_attack,
			recovery,
			holy_weapon,
			holy_aura,
			anger,
			holy_armor,
			paralyzing_poison,
			stinger_attack,
			holy_beam,
			mana_absorb,
			desintegration,
			fiery,
			shackle,
			frost_nova,
			ice_skin,
			weakness,
			horror,
			madness,
			charmer,
			call_of_death,
			tornado,
			ice_storm,
			healing,
			hp_steal,
			mp_steal,
			kill_chance,
			critical_stun,
			attached_fire,
			attached_frost,
			attached_lightning,
			attached_poison,
			attached_shackle,
			attached_weakness,
			attached_madness,
			attached_horror,
			flame,
			stronger,
			backstab,
			intuition,
			plague,
			agility,
			dead_rising,
			vampirism,
			firestorm,
			weakness_all,
			mind_control,
			nemesis,
			pray,
			resistance_aura,
			herbal,
			charmed_armor,
			shadow,
			search,
			darkness,
			summon_slime,
			quake,
			death_blow,
			madness_all,
			attached_rage,
			poisoning_near,
			mp_boost,
			acceleration,
			defense_break,
			fire_boost,
			ice_boost,
			lightning_boost,
			summon_gold,
			attached_fire_far,
			ressurect_area,
			summon,
			attached_defense_break
		};
	}

	/// <summary>
	/// A configured skill for one class or monster. Type, target and impl come from a
	/// BaseSkillName, while trigger, piercing, MP cost, rage, group and param are tuning supplied
	/// by the caller.
	/// </summary>
	public class Skill {
		public TriggerType trigger;
		public SkillImpl impl;
		public PlayerClass pclass;
		public string name;
		public SkillType skillType;
		public TargetType targetType;
		
		/// <summary>
		/// Fractional form of ipiercing, derived in the constructor; both fields are kept.
		/// </summary>
		public float piercing;
		public int ipiercing;		
		public int need_mp;
		public RageType rage;

		/// <summary>
		/// Values read by position inside each impl. HeavyArmor uses [0] for defense and [1] for
		/// power, Block uses [0] for evasion and [1] for stun, and RoundAttack uses [0] as a
		/// percentage of POWER. The array must be at least that long for the impl it is paired
		/// with.
		/// </summary>
		public int[] param;
		public SkillGroup group;
		public bool need_activation;
		
		public Skill(
			string name,
			BaseSkillName baseSkillDef, 
			TriggerType trigger, 
			int[] param, 
			PlayerClass pclass,
			int ipiercing,
			int need_mp,
			RageType rage,
			SkillGroup group,
			bool need_activation) {
			this.name = name;
			this.impl = baseSkillDef.impl;
			this.trigger = trigger;
			this.pclass = pclass;
			this.skillType = baseSkillDef.type;
			this.targetType = baseSkillDef.target;
			
			// Dividing by 100.0f forces float division. For example, 37 becomes 0.37f, whereas
			// integer division by 100 would give 0.
			this.piercing = ipiercing / 100.0f;
			this.ipiercing = ipiercing;
			this.need_mp = need_mp; 
			this.rage = rage;
			// The array is stored by reference, so later changes the caller makes to it are seen
			// by this skill.
			this.param = param;
			this.group = group;
			this.need_activation = need_activation;
		}

		/// <summary>
		/// Activation state lives in the ActivatedSkills passed in, keyed only by skillType. Two
		/// Skill objects of the same type therefore share one flag, and the call does nothing while
		/// that state is ignoring changes.
		/// </summary>
		public void Activate( ActivatedSkills skillsState ) {
			skillsState.SetActivated( this, true );
		}

		public void Deactivate( ActivatedSkills skillsState ) {
			skillsState.SetActivated( this, false );
		}

		public bool IsActive( ActivatedSkills skillsState ) {
			return skillsState.IsActive( this );
		}
	}

	/// <summary>
	/// Keeps one bool per SkillType, indexed by the enum's int value. The array length is
	/// (int)SkillType.ALL, so every other SkillType must have a value below ALL, or SetActivated
	/// and IsActive will index out of range.
	/// </summary>
	public class ActivatedSkills {
		private bool[] activatedSkills = new bool[(int)SkillType.ALL];
		/// <summary>
		/// While true, both SetActivated overloads return without writing; IsActive still reads the
		/// frozen values.
		/// </summary>
		private bool ignoreChanges = false;

		/// <summary>
		/// Returns -1 for a null skill or type ALL. Every reader and writer treats -1 as "no slot",
		/// so those inputs are ignored instead of throwing.
		/// </summary>
		public int Index( Skill skill ) {
			if( skill == null ) {
				return -1;
			}
			if( skill.skillType == SkillType.ALL ) {
				return -1;
			}
			return ( int )skill.skillType;
		}

		public int Index( SkillType skillType ) {
			if( skillType == SkillType.ALL ) {
				return -1;
			}
			return ( int )skillType;
		}

		public void SetActivated( Skill skill, bool active ) {
			if( ignoreChanges ) {
				return;
			}
			int index = Index( skill );
			if( index == -1 ) {
				return;
			}
			activatedSkills[index] = active;
		}

		public void SetActivated( SkillType skillType, bool active ) {
			if( ignoreChanges ) {
				return;
			}
			int index = Index( skillType );
			if( index == -1 ) {
				return;
			}
			activatedSkills[index] = active;
		}

		/// <summary>
		/// Returns false for null or ALL, and also for any type never set, since the array starts
		/// all false.
		/// </summary>
		public bool IsActive( Skill skill ) {
			int index = Index( skill );
			if( index == -1 ) {
				return false;
			}
			return activatedSkills[index];
		}

		public bool IsActive( SkillType skillType ) {
			int index = Index( skillType );
			if( index == -1 ) {
				return false;
			}
			return activatedSkills[index];
		}

		/// <summary>
		/// Freezes or unfreezes the flags; once frozen, they stay that way until this is called
		/// again with false.
		/// </summary>
		public void SetIgnore( bool toSet ) {
			ignoreChanges = toSet;
		}
	}

	/// <summary>
	/// Binary save record of a skill's type as a raw int plus its name. The MarshalAs attribute
	/// applies only to interop marshalling; BinaryWriter ignores it, so names longer than 32
	/// characters are still written in full.
	/// </summary>
	public struct FactorySkillSaveStruct {
		public int skillType;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string name;
		
		/// <summary>
		/// Writes the int first and then a length-prefixed string, and Load must read them in that
		/// same order. BinaryWriter.Write(string) throws ArgumentNullException if name is null.
		/// </summary>
		public void Save( BinaryWriter writer ) {
			writer.Write( skillType );
			writer.Write( name );
		}
		
		/// <summary>
		/// Object initialisers evaluate in textual order, so ReadInt32 runs before ReadString,
		/// matching the write order in Save.
		/// </summary>
		public static FactorySkillSaveStruct Load( BinaryReader reader ) {
			return new FactorySkillSaveStruct() { 
				skillType = reader.ReadInt32(), 
				name = reader.ReadString() };
		}
	}

	/// <summary>
	/// The working record for one use of an active skill, passed between impls, BattleLogics and
	/// the processor's event queue. It holds the user and target with their Stats, the damage and
	/// piercing being applied, flags, a spare int and an optional position.
	/// </summary>
	public class SkillData
	{
		public Monster user;
		public Monster target;
		
		public Stats userStats;
		public Stats targetStats;

		public AttackEffectType effect;

		public int damage;
		public float piercing;
		
		public Skill skill;
		public SkillFlags flags;
		public int data;

		/// <summary>
		/// Links to the record this one was derived from. Both copy constructors leave it null, so
		/// it is set only through the main constructor.
		/// </summary>
		public SkillData originalData;
		
		public DungeonPos pos;

		/// <summary>
		/// skill must not be null because its piercing is read here, while user and target may be
		/// null, which leaves their stats null. effect starts as ALL and damage as 0, and pos is
		/// not set, so it keeps its default until SetPos is called.
		/// </summary>
		public SkillData( Monster user, Monster target, Skill skill, SkillData originalData = null ) {
			this.skill = skill;
			flags = SkillFlags.NONE;
			data = 0;
			this.user = user;
			this.userStats = user != null ? user.GetStats() : null;
			this.target = null;
			this.targetStats = null;

			this.originalData = originalData;

			effect = AttackEffectType.ALL;
			damage = 0;
			piercing = skill.piercing;
			
			// The target is assigned through UpdateTarget so that targetStats is fetched together
			// with it.
			UpdateTarget(target);
		}
		
		/// <summary>
		/// Shallow copy: the user, target and Stats references are shared, while damage and flags
		/// become independent values. pos is not copied and originalData is cleared, so a copy has
		/// a default position and no parent link.
		/// </summary>
		public SkillData(SkillData data) {
			this.user = data.user;
			this.userStats = data.userStats;
			this.target = data.target;
			this.targetStats = data.targetStats;
			this.effect = data.effect;

			this.damage = data.damage;
			this.piercing = data.piercing;
			this.skill = data.skill;
			this.flags = data.flags;
			this.data = data.data;

			this.originalData = null;
		}

		/// <summary>
		/// Builds an active-skill record from a passive one. It has no target, damage starts at 0,
		/// piercing comes from the skill, and flags and data carry over.
		/// </summary>
		public SkillData(PassiveSkillData data) {
			this.user = data.user;
			this.userStats = data.userStats;
			this.target = null;
			this.targetStats = null;
			this.effect = AttackEffectType.ALL;

			this.damage = 0;
			this.piercing = data.skill.piercing;
			this.skill = data.skill;
			this.flags = data.flags;
			this.data = data.data;

			this.originalData = null;
		}

		public DungeonPos GetPos() {
			return pos;
		}

		public void SetPos( DungeonPos pos ) {
			this.pos = pos;
		}
		
		/// <summary>
		/// True only when every bit in checkFlag is set, not just any of them.
		/// </summary>
		public bool IsFlagSet( SkillFlags checkFlag ) {
			return (flags & checkFlag) == checkFlag;
		}
				                  
		public void SetFlag( SkillFlags setFlag ) {
			flags |= setFlag;
		}
		
		/// <summary>
		/// Replaces the whole flag set with a raw int and performs no checks on which bits it
		/// holds.
		/// </summary>
		public void SetAllFlags( int flags ) {
			this.flags = (SkillFlags)flags;
		}
		
		/// <summary>
		/// Clears the bits only when all of them are set. For example, with flags = A,
		/// ClearFlag(A|B) finds the mask not fully set and leaves A in place.
		/// </summary>
		public void ClearFlag( SkillFlags clearFlag ) {
			if( IsFlagSet( clearFlag ) ) {
				flags ^= clearFlag;
			}
		}

		/// <summary>
		/// Use this rather than assigning target directly, so that targetStats always belongs to
		/// the current target.
		/// </summary>
		public void UpdateTarget( Monster monster ) {
			target = monster;
			targetStats = target != null ? target.GetStats() : null;
		}
	}
	
	/// <summary>
	/// A value type, so each Process overload receives its own copy. Flags or data set inside an
	/// impl are not seen by the caller's copy.
	/// </summary>
	public struct PassiveSkillData
	{
		public Monster user;
		public Stats userStats;
		public Skill skill;
		public SkillFlags flags;
		public int data;
		
		public PassiveSkillData( Monster user, Skill skill ) {
			this.user = user;
			this.userStats = user != null ? user.GetStats() : null;
			this.skill = skill;
			flags = SkillFlags.NONE;
			data = 0;
		}

		/// <summary>
		/// Same all-bits rule as SkillData.IsFlagSet.
		/// </summary>
		public bool IsFlagSet( SkillFlags checkFlag ) {
			return (flags & checkFlag) == checkFlag;
		}
        
		public void SetFlag( SkillFlags setFlag ) {
			flags |= setFlag;
		}
        
		/// <summary>
		/// As in SkillData, a partly set mask is left unchanged.
		/// </summary>
		public void ClearFlag( SkillFlags clearFlag ) {
			if( IsFlagSet( clearFlag ) ) {
				flags ^= clearFlag;
			}
		}
	}

	/// <summary>
	/// Base implementation: every overload returns false unless a subclass overrides it. Active
	/// skills override the SkillData overload, which receives BattleLogics and DungeonProcessor,
	/// while stat passives such as HeavyArmor and Block override the overload that takes
	/// PassiveSkillData and istats.
	/// </summary>
	public class SkillImpl {
		public virtual bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
			return false;
		}

		[Obsolete( "use Process(data, istats)" )]
		public virtual bool Process( PassiveSkillData data ) {
			return false;
		}

		public virtual bool Process( PassiveSkillData data, int[] istats ) {
			return false;
		}

		public virtual bool Process( PassiveSkillData data, DungeonProcessor processor ) {
			return false;
		}
		
		public virtual bool Activate( PassiveSkillData data ) {
			return false;
		}

		public virtual bool Deactivate( PassiveSkillData data ) {
			return false;
		}
	}

	/// <summary>
	/// Applies while the player wears heavy body armour. It adds permanent DEFENSE of param[0] and
	/// POWER of param[1], tagged with this skill as the passive source, and sets the activation
	/// flag to match the armour check.
	/// </summary>
	public class HeavyArmorSkillImpl : SkillImpl {
		public override bool Process( PassiveSkillData data, int[] istats ) {
			// Non-players return false without touching any activation state.
			if( !data.user.IsPlayer() ) {
				return false;
			}
			// This hard cast throws InvalidCastException if a monster reports IsPlayer but is not
			// an EquippedMonster.
			EquippedMonster player = ( EquippedMonster )data.user;
			ActivatedSkills skillsState = player.GetActivatedSkills();
			Equipment eq = player.GetEquipment();
			Dugen.Items.Item item = eq.GetItemAt( Dugen.Items.EquipmentPlace.BODY );
			if( item == null ) {
				skillsState.SetActivated( data.skill, false );
				return false;
			}

			// The as cast yields null for a non-armour item in the body slot, which is handled the
			// same way as an empty slot.
			Dugen.Items.ArmorItemDefinition armor = item.GetBaseItem() as Dugen.Items.ArmorItemDefinition;
			if( armor == null ) {
				skillsState.SetActivated( data.skill, false );
				return false;
			}

			if( armor.subtype == Dugen.Items.ArmorType.HEAVY )
			{
				data.userStats.AddTraitChange(
					Trait.DEFENSE, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
					StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );
				
				data.userStats.AddTraitChange(
					Trait.POWER, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[1], TraitChangeStruct.INFINITE,
					StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );

				skillsState.SetActivated( data.skill, true );
			}
			else {
				skillsState.SetActivated( data.skill, false );
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Applies while any item occupies ARM2. Unlike HeavyArmor, the item's type is not checked; it
	/// adds permanent EVASION of param[0] and STUN of param[1] and marks the skill active.
	/// </summary>
	public class BlockSkillImpl : SkillImpl {
		public override bool Process( PassiveSkillData data, int[] istats ) {
			if( !data.user.IsPlayer() ) {
				return false;
			}
			EquippedMonster player = ( EquippedMonster )data.user;
			ActivatedSkills skillsState = player.GetActivatedSkills();
			Equipment eq = player.GetEquipment();
			Dugen.Items.Item item = eq.GetItemAt( Dugen.Items.EquipmentPlace.ARM2 );
			if( item == null ) {
				skillsState.SetActivated( data.skill, false );
				return false;
			}
			
			Stats stats = data.userStats;
			stats.AddTraitChange(
				Trait.EVASION, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );

			stats.AddTraitChange(
				Trait.STUN, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[1], TraitChangeStruct.INFINITE,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill );

			skillsState.SetActivated( data.skill, true );
			
			return true;
		}
	}
	
	/// <summary>
	/// Hits each occupied tile among the first four DirectionDescriptor offsets around the user.
	/// Each hit works on its own copy of data with its own damage and target, queues a hit and a
	/// skill event, and stuns the target. The original record is queued once at the end.
	/// </summary>
	public class RoundAttackSkillImpl : SkillImpl {
		public override bool Process( SkillData data, BattleLogics battleLogics, DungeonProcessor processor ) {
			Dungeon dungeon = battleLogics.GetDungeon();

			DungeonPos pos = data.user.GetPos();
			DirectionDescriptor[] dirDescs = DirectionDescriptor.directions;

			// The flag and effect are set before the loop so that every per-target copy made from
			// data inherits them.
			data.SetFlag( SkillFlags.PHYSICAL );
			data.effect = AttackEffectType.PHYSICAL;
			for( int dir = 0; dir < 4; dir++ ) {
				DungeonPos lookPos = new DungeonPos( pos.X + dirDescs[dir].dx, pos.Y + dirDescs[dir].dy );
				DungeonTile tile = dungeon.GetTile( lookPos );
				if( tile.occupied != null ) {
					// A fresh copy per neighbour keeps the damage and target of one hit from
					// leaking into the next.
					SkillData nextData = new SkillData( data );
					// Integer percentage of the user's POWER, truncated. For example, POWER 45
					// with param[0] 150 gives 6750 / 100 = 67.
					nextData.damage = ( nextData.user.GetTrait( Trait.POWER ) * nextData.skill.param[0] ) / 100;
					nextData.UpdateTarget( tile.occupied );
					// The hit event is queued after SkillAttack and reports nextData.damage as it
					// stands after that call.
					battleLogics.SkillAttack( nextData );
					processor.QueueHitEvent( nextData.target, data.user, nextData.damage );
					processor.QueueSkillEvent( nextData );
					// The stun is applied to every occupied neighbour, with no check on what
					// SkillAttack produced.
					nextData.targetStats.SetStunned( 3, 0 );
				}
			}
			// Queued even when no neighbour was hit. This record's target is whatever the caller
			// supplied, since only the copies were retargeted.
			processor.QueueSkillEvent( data );

			return true;
		}
	}
}
