/*
 * Defines dungeon traps: their saved form, a name table for trap types, a base Trap holding
 * position, flags, type and two integer parameters, one subclass per effect, and a factory. A trap
 * is built either fresh through TrapFactory, where zero parameters become per-type defaults, or
 * from a loaded TrapSaveStruct, where values are taken as stored. Activate marks the trap spent,
 * applies its effect through the monster's stats or the processor's BattleLogics, queues hit
 * events and returns a TrapEvent. Saving goes through GetSaveStruct and Save; loading goes through
 * Load and CreateTrap(TrapSaveStruct).
 */
using System;
using System.IO;
namespace Dugen
{
	/// <summary>
	/// Struct which contains save portion of trap;
	/// </summary>
	public struct TrapSaveStruct
	{
		/// <summary>
		/// The trap position.
		/// </summary>
		public DungeonPos pos;
		/// <summary>
		/// The trap flags.
		/// </summary>
		public int flags;
		/// <summary>
		/// The trap type.
		/// </summary>
		public TrapEventType type;
		/// <summary>
		/// The first parameter.
		/// </summary>
		public int p1;
		/// <summary>
		/// The second parameter.
		/// </summary>
		public int p2;
		
		/// <summary>
		/// Save the entity using specified writer.
		/// </summary>
		/// <param name='writer'>
		/// Section marked for saving.
		/// </param>
		public void Save(BinaryWriter writer)
		{
			// Six values are written in a fixed order, with the type written as its int; Load must
			// read them back in exactly this order.
			writer.Write(pos.X);
			writer.Write(pos.Y);
			writer.Write(flags);
			writer.Write((int)type);
			writer.Write(p1);
			writer.Write(p2);
		}
		
		/// <summary>
		/// Load struct with the specified reader.
		/// </summary>
		/// <param name='reader'>
		/// Section marked for loading.
		/// </param>
		public static TrapSaveStruct Load(BinaryReader reader)
		{
			TrapSaveStruct tss = new TrapSaveStruct();
			tss.pos.X = reader.ReadInt32();
			tss.pos.Y = reader.ReadInt32();
			tss.flags = reader.ReadInt32();
			// The int is cast back without a range check, so an unknown value reaches
			// TrapFactory.CreateTrap as an unmatched type and produces null.
			tss.type = (TrapEventType)reader.ReadInt32();
			tss.p1 = reader.ReadInt32();
			tss.p2 = reader.ReadInt32();

			return tss;
		}
	}
	/// <summary>
	/// Names of traps.
	/// </summary>
	public struct TrapEventTypeName
	{
		/// <summary>
		/// The type.
		/// </summary>
		public TrapEventType type;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.TrapEventTypeName"/> struct.
		/// </summary>
		/// <param name='type'>
		/// Type.
		/// </param>
		/// <param name='name'>
		/// Name.
		/// </param>
		public TrapEventTypeName(TrapEventType type, string name)
		{
			this.type = type;
			this.name = name;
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
		public static TrapEventType GetTrapEventType(string str)
		{
			// This is a linear scan with exact string comparison. An unknown or null name returns
			// TRAP_NONE, which the typed TrapFactory overloads turn into null.
			for (int i = 0; i < trapTypeNames.Length; i++)
			{
				if (trapTypeNames[i].name == str)
					return trapTypeNames[i].type;
			}
			return TrapEventType.TRAP_NONE;
		}
		
		/// <summary>
		/// Contants.
		/// </summary>
		public static TrapEventTypeName damage = new TrapEventTypeName(TrapEventType.TRAP_DAMAGE, "damage");
		public static TrapEventTypeName summon = new TrapEventTypeName(TrapEventType.TRAP_SUMMON, "summon");
		public static TrapEventTypeName poison = new TrapEventTypeName(TrapEventType.TRAP_POISON, "poison");
		public static TrapEventTypeName froze = new TrapEventTypeName(TrapEventType.TRAP_FROZE, "froze");
		public static TrapEventTypeName curse = new TrapEventTypeName(TrapEventType.TRAP_CURSE, "curse");
		public static TrapEventTypeName mp_steal = new TrapEventTypeName(TrapEventType.TRAP_MPSTEAL, "mp_steal");
		public static TrapEventTypeName lightning = new TrapEventTypeName(TrapEventType.TRAP_LIGHTNING, "lightning");
		public static TrapEventTypeName fire = new TrapEventTypeName(TrapEventType.TRAP_FIRE, "fire");
		
		/// <summary>
		/// The trait names.
		/// </summary>
		public static TrapEventTypeName[] trapTypeNames = {damage, summon, poison, froze, curse, mp_steal, lightning, fire};
	}
	
	/// <summary>
	/// Class, responsible for trap event.
	/// </summary>
	public class Trap
	{
		/// <summary>
		/// The trap save struct (mostly everything is there).
		/// </summary>
		protected TrapSaveStruct inner;
		
		/// <summary>
		/// Sets the flag.
		/// </summary>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public void SetFlag(TrapFlags flag)
		{
			// Adds bits without clearing any others.
			inner.flags |= (int)flag;
		}
		
		/// <summary>
		/// Determines whether this instance is flag set the specified flag.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is flag set the specified flag; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public bool IsFlagSet(TrapFlags flag)
		{
			// Every bit of the given flag must be set, so a multi-bit flag that matches only
			// partly counts as not set.
			return ((inner.flags & (int)flag) == (int)flag);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Trap"/> class for placing trap on screen.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public Trap(DungeonPos pos, int p1, int p2)
		{
			// The type stays TRAP_NONE until a subclass constructor overwrites it, so a plain Trap
			// built here never gets a type.
			inner.pos = pos;
			inner.flags = 0;
			inner.type = TrapEventType.TRAP_NONE;
			inner.p1 = p1;
			inner.p2 = p2;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.Trap"/> class  for creation in TrapFactory.
		/// </summary>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public Trap(int p1, int p2)
		{
			// The position is left at the default DungeonPos.
			inner.flags = 0;
			inner.type = TrapEventType.TRAP_NONE;
			inner.p1 = p1;
			inner.p2 = p2;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.Trap"/> class for unpacking from save struct.
		/// </summary>
		/// <param name='trs'>
		/// Save struct
		/// </param>
		public Trap(TrapSaveStruct trs)
		{
			// Takes the stored values as they are, so the zero-to-default replacement in the
			// subclass constructors does not run on load.
			inner = trs;
		}
		
		/// <summary>
		/// Sets the trap activated.
		/// </summary>
		public void SetActivated()
		{
			// This assigns rather than ORs, so any other bit, TRAP_FOUND included, is cleared once
			// the trap fires.
			inner.flags = (int)(TrapFlags.TRAP_ACTIVATED);
		}
		
		/// <summary>
		/// Determines whether this instance is activated.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is activated; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActivated()
		{
			// Reads the TRAP_ACTIVATED bit that both SetActivated and Disactivate set.
			return IsFlagSet(TrapFlags.TRAP_ACTIVATED);
		}
		
		/// <summary>
		/// Determines whether this instance is trap found on screen.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is trap found on screen; otherwise, <c>false</c>.
		/// </returns>
		public bool IsFound()
		{
			// In this code TRAP_FOUND is set only through SetFlag, and it is cleared when
			// SetActivated overwrites the flags.
			return (IsFlagSet(TrapFlags.TRAP_FOUND));
		}

		/// <summary>
		/// Activate the specified monster and checks if the physical effect should happen.
		/// </summary>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public virtual TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			// The base trap has no effect and returns no event; every typed trap overrides this.
			return null;
		}
		
		/// <summary>
		/// Disactivate the specified traps. 
		/// </summary>
		/// <remarks>
		/// Designed for case when mosnter flies. In such case it avoids trap effects.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		public virtual TrapEvent Disactivate(Monster monster)
		{
			// The trap is spent without applying its effect, and the event is built with null in
			// place of the trap.
			SetActivated();
			return new TrapEvent(monster, null);
		}
		
		/// <summary>
		/// Gets the type of the trap.
		/// </summary>
		/// <returns>
		/// The trap type.
		/// </returns>
		public virtual TrapEventType GetTrapType()
		{
			return inner.type;
		}
		
		/// <summary>
		/// Gets the position of trap.
		/// </summary>
		/// <returns>
		/// The position.
		/// </returns>
		public DungeonPos GetPos()
		{
			return inner.pos;
		}
		
		/// <summary>
		/// Gets the save struct.
		/// </summary>
		/// <returns>
		/// The save struct.
		/// </returns>
		public TrapSaveStruct GetSaveStruct()
		{
			return inner;
		}
		
		/// <summary>
		/// Gets the parameter.
		/// </summary>
		/// <returns>
		/// The parameter.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		public int GetParam(int index)
		{
			// Index 1 selects p2; any other index, including 0 and out-of-range values, selects
			// p1.
			if (index == 1)
				return inner.p2;
			return inner.p1;
		}
	}
	
	/// <summary>
	/// Trap to make damage to victim.
	/// </summary>
	public class DamageTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.DamageTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public DamageTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			// The type is set after the base constructor, which always leaves TRAP_NONE.
			inner.type = TrapEventType.TRAP_DAMAGE;
			if (p1 == 0) // We don't want zero damage for our traps
				inner.p1 = 10;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.DamageTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public DamageTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We make damage and send appropriate events.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			// This trap does not go through BattleLogics.MakeDamage as the elemental traps do. The
			// full p1 is recorded on the event, passed to monster.Hit and queued as the hit
			// amount.
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			te.SetDamage(inner.p1);
			monster.Hit(inner.p1);
			dungeonProcessor.QueueHitEvent(monster, null, inner.p1);
			Logger.Log("trap activated (damage)");
			return te;
		}
	}
	
	/// <summary>
	/// The poison trap.
	/// </summary>
	public class PoisonTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.PoisonTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public PoisonTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_POISON;
			if (p1 == 0) // no idea why it should be zero, just in case
				inner.p1 = 4;
			if (p2 == 0) // we don't want zero turns
				inner.p2 = 5;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.PoisonTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public PoisonTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We poison the monster.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			Stats ms = monster.GetStats();
			// Passes p2, the turn count, first and p1 second. This trap deals no damage and queues
			// no hit event.
			ms.SetPoisoned(inner.p2, inner.p1);
			Logger.Log("trap activated (poison)");
			return te;
		}
	}

	/// <summary>
	/// The froze trap.
	/// </summary>
	public class FrozeTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.FrozeTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public FrozeTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_FROZE;
			if (p1 == 0) // no damage is abominable
				inner.p1 = 50;
			if (p2 == 0) // no turns either
				inner.p2 = 5;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.FrozeTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public FrozeTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We make damage and send appropriate events. If monster has 100% resistance to the trap damage is zero and we do not freeze anything.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			Logger.Log("trap activated (froze)");
			// The trap is marked spent before the damage is known, so a fully resisted freeze
			// still uses it up and still returns the event.
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			Stats ms = monster.GetStats();
			BattleLogics battleLogics = dungeonProcessor.GetBattleLogics();
			// Freezing and the hit event both depend on a positive return from MakeDamage, and the
			// queued hit uses that returned amount rather than p1.
			int dealtDamageValue = battleLogics.MakeDamage(AttackEffectType.FREEZE, monster, 1.0f, inner.p1);
			if (dealtDamageValue > 0)
			{
				// The freeze lasts p2 turns with a fixed 50 as its second argument, independent of
				// the damage in p1.
				ms.SetFrozen(inner.p2, 50);
				dungeonProcessor.QueueHitEvent(monster, null, dealtDamageValue);
			}
			return te;
		}
	}
	
	/// <summary>
	/// The summon trap.
	/// </summary>
	public class SummonTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.SummonTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter.
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public SummonTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_SUMMON;
			if (p1 == 0) // zero monsters seems unnecessary
				inner.p1 = 4;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.SummonTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public SummonTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// Should summon monster, so we need a dungeon. Also sends appropriate event.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			// The trap is marked activated before the player check, so a non-player that steps on
			// it uses it up, nothing is summoned and null is returned.
			SetActivated();
			
			// Summon monsters only if player activated them
			if (!monster.IsPlayer())
				return null;

			TrapEvent te = new TrapEvent(monster, this);
			Dungeon dng = dungeonProcessor.GetDungeon();
			// p1 is the number of summon attempts, and attempt i uses direction i of
			// DirectionDescriptor.directions as its offset from the trap, so p1 may not exceed
			// that table's length. An attempt that yields null or a boss leaves its direction
			// empty. With the default of 4, at most four monsters appear, one in each of the first
			// four directions.
			for (int i = 0; i < inner.p1; i++)
			{
				Monster mnstr = dng.CreateMonster(false, false); // Don't check for bad, default position - wherever monster generator places it
				if ((mnstr != null) && (!mnstr.IsBossOrMiniboss())) // we're summoning new monsters, not angry old ones!
				{
					// For example, a trap at (10, 7) and a direction with dx 1 and dy 0 place the
					// monster at (11, 7).
					DungeonPos mpos = new DungeonPos(inner.pos.X + DirectionDescriptor.directions[i].dx, inner.pos.Y + DirectionDescriptor.directions[i].dy);
					dng.DropMonster(mnstr, mpos);
					Stats ms = mnstr.GetStats();
					ms.SetActive(true); // otherwise, since monster is created, it would wait for a shuffle order to act, which is unfair for a player
				}
			}
			Logger.Log("trap activated (summon)");
			return te;
		}
	}
	
	/// <summary>
	/// Conatining multiple curses.
	/// </summary>
	/// <remarks>
	/// Weakness, madness, shackle, view range.
	/// </remarks>
	public class CurseTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.CurseTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public CurseTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_CURSE;
			if (p1 == 0) // One curse at least
				inner.p1 = 1;
			if (p2 == 0) // No turns is nonsense
				inner.p2 = 5;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.CurseTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public CurseTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// Single curses are depend on the resistance  of monster to charm trap.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			Logger.Log("trap activated (curse)");
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			Stats stats = monster.GetStats();
			// p1 is a bit set of curses: bit 0 is WEAKNESS, bit 1 madness, bit 2 shackle and bit 3
			// view range, each using p2. For p1 = 11, binary 1011, WEAKNESS, madness and the view
			// range change apply but not shackle. The default of 1 applies WEAKNESS only.
			if ((inner.p1 & 0x01) == 0x01)
				stats.SetWeakness(inner.p2);
			// The shift binds tighter than the AND, so this tests (p1 >> 1) & 1, the second bit.
			if ((inner.p1 >> 1 & 0x01) == 0x01)
				stats.SetMadness(inner.p2);
			if ((inner.p1 >> 2 & 0x01) == 0x01)
				stats.SetShackled(inner.p2, StatsChangeSource.SOURCE_TRAP, this);
			if ((inner.p1 >> 3 & 0x01) == 0x01)
			{
				// The first three curses are set without consulting resistance here; only the view
				// range change reads RESISTANCE_CHARM, and a resistance of exactly 3 skips it
				// entirely.
				int resistance = stats.GetTrait(Trait.RESISTANCE_CHARM);
				if (resistance != 3) // we want positve min_range even on boss
				{
					float resistValue = BattleLogics.GetResistanceValue(resistance);
					// The product is truncated toward zero, so small results are dropped. If
					// GetResistanceValue returned 0.5, p2 of 5 gives 2 and the change applies; if
					// it returned 0.1, the result is 0 and nothing is added. The -6 is passed
					// unchanged, and only the fourth argument depends on resistance.
					int deltaValue = (int)(inner.p2 * resistValue);
					if (deltaValue > 0)
						stats.AddTraitChange(Trait.VIEW_RANGE, StatsChangeType.CHANGE_ABSOLUTE, -6, deltaValue, StatsChangeSource.SOURCE_TRAP, this);
				}
			}
			return te;
		}
	}
	
	/// <summary>
	/// The mana steal trap
	/// </summary>
	public class MPStealTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.MPStealTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter - not used.
		/// </param>
		public MPStealTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_MPSTEAL;
			if (p1 == 0) // no mana steal at all
				inner.p1 = 10;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.MPStealTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public MPStealTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We make mana steal and send appropriate event
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			Logger.Log("trap activated (mp_steal)");
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			Stats ms = monster.GetStats();
			// Mana is reduced by passing the negated p1 to AddMana, with no resistance step and no
			// hit event. The default drain is 10.
			ms.AddMana(-inner.p1);
			return te;
		}
	}

	/// <summary>
	/// The lightning trap.
	/// </summary>
	public class LightningTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.LightningTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public LightningTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_LIGHTNING;
			if (p1 == 0) // no damage, no effect!
				inner.p1 = 10;
			if (p2 == 0) // no turns
				inner.p2 = 5;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.LightningTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public LightningTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We make damage and stun monster (position is not used). Events of both types are sent. If there is no damage, victim is not stunned.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			Logger.Log("trap activated (lightning)");
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			BattleLogics battleLogics = dungeonProcessor.GetBattleLogics();
			Stats ms = monster.GetStats();
			// Both the hit event and the stun require a positive dealt amount. The stun lasts p2
			// turns, with 0 as its second argument.
			int dealtDamageValue = battleLogics.MakeDamage(AttackEffectType.LIGHTNING, monster, 1.0f, inner.p1);
			if (dealtDamageValue > 0)
			{
				dungeonProcessor.QueueHitEvent(monster, null, dealtDamageValue);
				ms.SetStunned(inner.p2, 0);
			}
			return te;
		}
	}
	
	/// <summary>
	/// The fire trap.
	/// </summary>
	public class FireTrap : Trap
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.FireTrap"/> class.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='p1'>
		/// First parameter
		/// </param>
		/// <param name='p2'>
		/// Second parameter
		/// </param>
		public FireTrap(DungeonPos pos, int p1, int p2) : base(pos, p1, p2)
		{
			inner.type = TrapEventType.TRAP_FIRE;
			if (p1 == 0) // no damage, no effect!
				inner.p1 = 10;
			if (p2 == 0) // no turns
				inner.p2 = 5;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.FireTrap"/> class.
		/// </summary>
		/// <param name='trs'>
		/// Save struct.
		/// </param>
		public FireTrap(TrapSaveStruct trs) : base(trs)
		{
		}
		
		/// <summary>
		/// Activate the specified monster.
		/// </summary>
		/// <remarks>
		/// We make damage to the monster (position is not used) and send the hit event. As always, if there is no damage, there is no effect.
		/// </remarks>
		/// <param name='monster'>
		/// Monster.
		/// </param>
		/// <param name='dungeonProcessor'>
		/// Dungeon processor.
		/// </param>
		public override TrapEvent Activate(Monster monster, DungeonProcessor dungeonProcessor)
		{
			Logger.Log("trap activated (fire)");
			SetActivated();
			TrapEvent te = new TrapEvent(monster, this);
			BattleLogics battleLogics = dungeonProcessor.GetBattleLogics();
			// Fire damage is the whole effect: a positive dealt amount queues a hit event and
			// nothing else changes.
			int dealtDamageValue = battleLogics.MakeDamage(AttackEffectType.FIRE, monster, 1.0f, inner.p1);
			if (dealtDamageValue > 0)
			{
				dungeonProcessor.QueueHitEvent(monster, null, dealtDamageValue);
			}
			return te;
		}
	}
	
	/// <summary>
	/// Creates appropriate trap at the given position.
	/// </summary>
	public class TrapFactory
	{
		/// <summary>
		/// Creates a random trap.
		/// </summary>
		/// <returns>
		/// The trap.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		public static Trap CreateTrap(DungeonPos pos)
		{
			// Results 0 to 7 each select one trap type with both parameters zero, so each
			// constructor's defaults decide its strength. Any other value returns null, which
			// callers must handle.
			switch (Dice.RandomValue(8))
			{
				case 0:
					return new SummonTrap(pos, 0, 0); // some sensible constants
				case 1:
					return new DamageTrap(pos, 0, 0);
				case 2:
					return new PoisonTrap(pos, 0, 0);
				case 3:
					return new FrozeTrap(pos, 0, 0);
				case 4:
					return new CurseTrap(pos, 0, 0);
				case 5:
					return new MPStealTrap(pos, 0, 0);
				case 6:
					return new FireTrap(pos, 0, 0);
				case 7:
					return new LightningTrap(pos, 0, 0);
				default: // should never happen
					break;
			}
			return null;
		}

		/// <summary>
		/// Creates the trap - deprecated
		/// </summary>
		/// <returns>
		/// The trap.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='trapType'>
		/// Trap type.
		/// </param>
		[Obsolete("Seemes unused.")]
		public static Trap CreateTrap(DungeonPos pos, TrapEventType trapType)
		{
			switch (trapType)
			{
				case TrapEventType.TRAP_SUMMON:
					return new SummonTrap(pos, 0, 0);
				case TrapEventType.TRAP_DAMAGE:
					return new DamageTrap(pos, 0, 0);
				case TrapEventType.TRAP_POISON:
					return new PoisonTrap(pos, 0, 0);
				case TrapEventType.TRAP_FROZE:
					return new FrozeTrap(pos, 0, 0);
				case TrapEventType.TRAP_CURSE:
					return new CurseTrap(pos, 0, 0);
				case TrapEventType.TRAP_MPSTEAL:
					return new MPStealTrap(pos, 0, 0);
				case TrapEventType.TRAP_FIRE:
					return new FireTrap(pos, 0, 0);
				case TrapEventType.TRAP_LIGHTNING:
					return new LightningTrap(pos, 0, 0);
				default: // should never happen
					break;
			}
			return null;
		}
		
		/// <summary>
		/// Creates the trap using TrapDefinition to exactly placeholders.
		/// </summary>
		/// <returns>
		/// The trap.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		/// <param name='td'>
		/// Trap definition.
		/// </param>
		public static Trap CreateTrap(DungeonPos pos, TrapDefinition td)
		{
			// The definition's parameters are passed through, so a zero p1 or p2 in the definition
			// still falls back to that type's default. TRAP_NONE or any unlisted type gives null.
			switch (td.trapType)
			{
				case TrapEventType.TRAP_SUMMON:
					return new SummonTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_DAMAGE:
					return new DamageTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_POISON:
					return new PoisonTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_FROZE:
					return new FrozeTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_CURSE:
					return new CurseTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_MPSTEAL:
					return new MPStealTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_FIRE:
					return new FireTrap(pos, td.p1, td.p2);
				case TrapEventType.TRAP_LIGHTNING:
					return new LightningTrap(pos, td.p1, td.p2);
				default: // should never happen
					break;
			}
			return null;
		}
		
		/// <summary>
		/// Creates the trap using save struct.
		/// </summary>
		/// <returns>
		/// The trap.
		/// </returns>
		/// <param name='trs'>
		/// Trs.
		/// </param>
		public static Trap CreateTrap(TrapSaveStruct trs)
		{
			// Rebuilds the matching subclass from a loaded struct without applying defaults. A
			// struct whose type is TRAP_NONE or unknown, such as one taken from a plain Trap,
			// gives null, which the caller must handle.
			switch (trs.type)
			{
				case TrapEventType.TRAP_DAMAGE:
					return new DamageTrap(trs);
				case TrapEventType.TRAP_SUMMON:
					return new SummonTrap(trs);
				case TrapEventType.TRAP_POISON:
					return new PoisonTrap(trs);
				case TrapEventType.TRAP_FROZE:
					return new FrozeTrap(trs);
				case TrapEventType.TRAP_CURSE:
					return new CurseTrap(trs);
				case TrapEventType.TRAP_MPSTEAL:
					return new MPStealTrap(trs);
				case TrapEventType.TRAP_FIRE:
					return new FireTrap(trs);
				case TrapEventType.TRAP_LIGHTNING:
					return new LightningTrap(trs);
				default: // should n ever happen
					break;
			}
			return null;
		}
	}
	
}
