/*
 * Tracks one character's timed status effects as fourteen slots of turns left and value, plus an
 * int bitmask of active effects, and saves and loads both. Status wraps a StatusSaveStruct and
 * keeps the two views in step. AddStatusChange fills a slot and sets its bit through flagBinds.
 * UpdateStatusChanges counts turns down once per call, and RemoveStatusChange clears slot and bit
 * together when turns run out. Every change that can alter derived stats raises needRecalc, which
 * stays set until SetRecalc(false) is called. The integer value of a StateFlag is the index into
 * both the slot array and flagBinds.
 */
using System;
using System.IO;
namespace Dugen
{
	/// <summary>
	/// Struct which contains save portion of player status.
	/// </summary>
	public struct StatusSaveStruct
	{
		/// <summary>
		/// The status changes.
		/// </summary>
		public StatusChange[] statusChanges;
		/// <summary>
		/// The calculated status word.
		/// </summary>
		public int calculatedStatus;
		
		/// <summary>
		/// Save entity to the specified writer.
		/// </summary>
		/// <param name='writer'>
		/// Section marked for saving.
		/// </param>
		public void Save(BinaryWriter writer)
		{
			// The layout is the status word followed by fourteen slots in index order, and Load
			// reads the same order, so both loops must agree on the count. statusChanges must hold
			// at least fourteen entries here, or indexing throws.
			writer.Write(calculatedStatus);
			for (int i = 0; i < 14; i++)
			{
				statusChanges[i].Save(writer);
			}
		}
		
		/// <summary>
		/// Load entity from the specified reader.
		/// </summary>
		/// <param name='reader'>
		/// Section marked for loading.
		/// </param>
		public static StatusSaveStruct Load(BinaryReader reader)
		{
			StatusSaveStruct sss = new StatusSaveStruct();
			sss.calculatedStatus = reader.ReadInt32();
			sss.statusChanges = new StatusChange[14];
			for (int i = 0; i < 14; i++)
			{
				// A reference to the array element lets the loaded value be written straight into
				// slot i of the freshly allocated array.
				ref StatusChange sch = ref (sss.statusChanges[i]);
				sch = StatusChange.Load(reader);
			}
			return sss;
		}
	}
	
	/// <summary>
	/// Class, contains complete information about status
	/// </summary>
	public class Status
	{
		/// <summary>
		/// Internally, it basically just contains the save struct
		/// We also provide some of convenience methods thich make it easier to use
		/// </summary>
		private StatusSaveStruct inner;
		/// <summary>
		/// The need for recalc.
		/// </summary>
		private bool needRecalc;

		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.Status"/>
		/// class.
		/// </summary>
		public Status()
		{
			// Allocates the fourteen slots that every indexer in this class assumes; the status
			// word starts at 0, so no bit is set.
			inner.statusChanges = new StatusChange[14];
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.Status"/>
		/// class.
		/// </summary>
		/// <param name='saveStruct'>
		/// Save struct.
		/// </param>
		public Status(StatusSaveStruct saveStruct)
		{
			// Struct assignment copies only the array reference, so the caller's struct and this
			// Status share the same slots.
			inner = saveStruct;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Dugen.Status"/>
		/// class.
		/// </summary>
		/// <param name='statusChanges'>
		/// Status changes.
		/// </param>
		/// <param name='calculatedStatus'>
		/// Calculated status.
		/// </param>
		private Status(StatusChange[] statusChanges, int calculatedStatus)
		{
			// Gives the new Status its own array object, so later slot changes on either side do
			// not reach the other; Clone relies on this.
			inner.statusChanges = (StatusChange[])statusChanges.Clone();
			inner.calculatedStatus = calculatedStatus;
		}
		/// <summary>
		/// Describes how status bits are associated with flags.
		/// </summary>
		public static StateFlagMask[] flagBinds = new StateFlagMask[14]
		{StateFlagMask.POISONED, StateFlagMask.FROZEN, StateFlagMask.FIRED, StateFlagMask.STUNNED, StateFlagMask.BERSERK, StateFlagMask.INVISIBLE, StateFlagMask.MIND_CONTROL, StateFlagMask.WEAKNESS,
			StateFlagMask.SHACKLED, StateFlagMask.BIGHEAD, StateFlagMask.HORROR, StateFlagMask.MADNESS, StateFlagMask.SLEEPY, StateFlagMask.ACTIVE};
		
		/// <summary>
		/// Needs the status recalc.
		/// </summary>
		/// <returns>
		/// true if need to recalc, otherwise false.
		/// </returns>
		public bool NeedStatsRecalc()
		{
			return needRecalc;
		}
		
		/// <summary>
		/// Gets the status word.
		/// </summary>
		/// <returns>
		/// The status word.
		/// </returns>
		public int GetStatusWord()
		{
			return inner.calculatedStatus;
		}
		
		/// <summary>
		/// Returns turns left for specified change
		/// </summary>
		/// <param name='flag'>
		/// Flags.
		/// </param>
		public int TurnsLeft(StateFlag flag)
		{
			// Indexes the slot by the StateFlag integer, so every flag passed here must map to 0
			// through 13.
			return inner.statusChanges[(int)flag].turnsLeft;
		}
		
		/// <summary>
		/// Determines whether specified flag is on.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance has status the specified flag; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public bool HaveStatus(StateFlag flag)
		{
			// Reads the bitmask, not the slot, and the effect counts as on only if every bit of
			// its mask from flagBinds is set. The Is... methods below read the slots instead, so
			// the two answers can differ, for example after Clear zeroes the word but leaves the
			// last two slots.
			int sflag = (int)flagBinds[(int)flag];
			if ((inner.calculatedStatus & sflag) == sflag)
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Determines whether this instance is poisoned.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is poisoned; otherwise, <c>false</c>.
		/// </returns>
		public bool IsPoisoned()
		{
			// Poison, frozen, fired and stunned count as active while turns remain; the other
			// Is... checks below test the slot value instead.
			if (inner.statusChanges[(int)StateFlag.POISONED].turnsLeft != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Poison value.
		/// </summary>
		/// <returns>
		/// Poison value.
		/// </returns>
		public int PoisonValue()
		{
			return inner.statusChanges[(int)StateFlag.POISONED].value;
		}
		/// <summary>
		/// Determines whether this character is frozen.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is frozen; otherwise, <c>false</c>.
		/// </returns>
		public bool IsFrozen()
		{
			if (inner.statusChanges[(int)StateFlag.FROZEN].turnsLeft != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Gets the fired value for character.
		/// </summary>
		/// <returns>
		/// The fired value.
		/// </returns>
		public int GetFired()
		{
			// A leftover value counts for nothing once turns reach 0: with 3 turns left and value
			// 7 the result is 7, and with 0 turns it is 0.
			if (inner.statusChanges[(int)StateFlag.FIRED].turnsLeft == 0)
				return 0;
			return inner.statusChanges[(int)StateFlag.FIRED].value;
		}
		
		/// <summary>
		/// Determines whether this characters is fired instance is fired.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is fired; otherwise, <c>false</c>.
		/// </returns>
		public bool IsFired()
		{
			if (inner.statusChanges[(int)StateFlag.FIRED].turnsLeft != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is stunned.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is stunned; otherwise, <c>false</c>.
		/// </returns>
		public bool IsStunned()
		{
			if (inner.statusChanges[(int)StateFlag.STUNNED].turnsLeft != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is berserk.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is berserk; otherwise, <c>false</c>.
		/// </returns>
		public bool IsBerserk()
		{
			// This tests the value, not the turns, so an effect added with value 0 reads as off
			// here even while its turns and bit are set.
			if (inner.statusChanges[(int)StateFlag.BERSERK].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is mind controlled.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is mind controlled; otherwise, <c>false</c>.
		/// </returns>
		public bool IsMindControlled()
		{
			if (inner.statusChanges[(int)StateFlag.MIND_CONTROL].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is weak.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is weak; otherwise, <c>false</c>.
		/// </returns>
		public bool IsWeak()
		{
			if (inner.statusChanges[(int)StateFlag.WEAKNESS].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is shackled.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is shackled; otherwise, <c>false</c>.
		/// </returns>
		public bool IsShackled()
		{
			if (inner.statusChanges[(int)StateFlag.SHACKLED].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is active.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is actuve; otherwise, <c>false</c>.
		/// </returns>
		public bool IsActive()
		{
			if (inner.statusChanges[(int)StateFlag.ACTIVE].value != 0)
				return true;
			return false;
		}
		/// <summary>
		/// Determines whether this instance is sleepy.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is sleepy; otherwise, <c>false</c>.
		/// </returns>
		public bool IsSleepy()
		{
			if (inner.statusChanges[(int)StateFlag.SLEEPY].value != 0)
				return true;
			return false;
		}
		/// <summary>
		/// Determines whether this instance is bighead.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is bighead; otherwise, <c>false</c>.
		/// </returns>
		public bool IsBighead()
		{
			if (inner.statusChanges[(int)StateFlag.BIGHEAD].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is horrored.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is horrored; otherwise, <c>false</c>.
		/// </returns>
		public bool IsHorrored()
		{
			if (inner.statusChanges[(int)StateFlag.HORROR].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is mad.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is mad; otherwise, <c>false</c>.
		/// </returns>
		public bool IsMad()
		{
			if (inner.statusChanges[(int)StateFlag.MADNESS].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Determines whether this character is cursed.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is cursed; otherwise, <c>false</c>.
		/// </returns>
		public bool IsCursed()
		{
			// Only WEAKNESS, HORROR, SHACKLED and MADNESS count here; BIGHEAD, which ClearCurse
			// also removes, does not make this true.
			return (IsWeak() || IsHorrored() || IsShackled() || IsMad());
		}
		
		/// <summary>
		/// Determines whether this instance is invisible.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is invisible; otherwise, <c>false</c>.
		/// </returns>
		public bool IsInvisible()
		{
			if (inner.statusChanges[(int)StateFlag.INVISIBLE].value != 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Sets the need to recalc.
		/// </summary>
		/// <param name='toSet'>
		/// Need to recalc.
		/// </param>
		public void SetRecalc(bool toSet)
		{
			needRecalc = toSet;
		}
		
		/// <summary>
		/// Applys the status change specified by flag.
		/// </summary>
		/// <remarks>
		/// This does not make any checks, so make sure flag is unset to avoid mass confusion.
		/// </remarks>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public void ApplyStatusChange(StateFlag flag)
		{
			// Sets only the bit. Slot turns, value and needRecalc are left untouched, and setting
			// an already set bit changes nothing.
			inner.calculatedStatus |= (int)flagBinds[(int)flag];
		}
		
		/// <summary>
		/// Removes the status change specified by flag.
		/// </summary>
		/// <remarks>
		/// This does not make any checks, so don't call it unless need to.
		/// </remarks>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public void RemoveStatusChange(StateFlag flag)
		{
			int uflag = (int)flag;
			// XOR toggles bits, so without this test a clear bit would be switched on. With the
			// test, a set bit is cleared and a clear one stays clear.
			if ((inner.calculatedStatus & (int)flagBinds[uflag]) != 0) // not necessary to XOR
				inner.calculatedStatus ^= (int)flagBinds[uflag];
			// The slot is zeroed and needRecalc is raised even when the effect was not active, so
			// removing an absent effect still requests a recalculation.
			inner.statusChanges[uflag].turnsLeft = 0;
			inner.statusChanges[uflag].value = 0;
			SetRecalc(true);
		}
		
		/// <summary>
		/// Gets the value of specified status change.
		/// </summary>
		/// <returns>
		/// The status change value.
		/// </returns>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public int GetStatusChangeValue(StateFlag flag)
		{
			return inner.statusChanges[(int)flag].value;
		}
		
		/// <summary>
		/// Gets the number of turns left for specified status change..
		/// </summary>
		/// <returns>
		/// The status change turns left.
		/// </returns>
		/// <param name='flag'>
		/// Flag.
		/// </param>
		public int GetStatusTurnsLeft(StateFlag flag)
		{
			return inner.statusChanges[(int)flag].turnsLeft;
		}
		
		/// <summary>
		/// Adds the status change.
		/// </summary>
		/// <remarks>
		/// There are some special cases: poison - all positive values
		/// override previous; burn - only positive and greater value
		/// override previous, frozen - only negative and lesser value override
		/// previous.
		/// </remarks>
		/// <param name='flag'>
		/// Flags.
		/// </param>
		/// <param name='turns'>
		/// Turns.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public void AddStatusChange(StateFlag flag, int turns, int value)
		{
			int uflag = (int)flag;
			// A slot with 0 turns left is treated as empty, whatever value it still holds.
			if (inner.statusChanges[uflag].turnsLeft == 0) // if it's a new status change
			{
				inner.statusChanges[uflag].value = value;
				ApplyStatusChange(flag);
			}
			else
			{
				// check if we can improve previous change
				if ((inner.statusChanges[uflag].value < value) && (inner.statusChanges[uflag].value >= 0))
					inner.statusChanges[uflag].value = value;
				// Together with the test above, a non-negative value is only ever raised and a
				// negative one only ever lowered. Old 3 and new 5 give 5; old 5 and new 3 keep 5.
				// Old -2 and new -5 give -5; old -5 and new -2 keep -5. A sign change, such as old
				// -2 and new 4, keeps the old value.
				if ((inner.statusChanges[uflag].value > value) && (inner.statusChanges[uflag].value < 0))
					inner.statusChanges[uflag].value = value;
			}
			// Turns are always overwritten, even when shorter than what remained. With turns 0 the
			// slot stays empty and UpdateStatusChanges never counts it down, although a new change
			// still sets the bit.
			inner.statusChanges[(int)flag].turnsLeft = turns;
			SetRecalc(true);
		}
		
		/// <summary>
		/// Updates the status changes (decrease turns counnter of all status changes.
		/// </summary>
		public void UpdateStatusChanges()
		{
			// Only the first twelve slots are counted down, so the last two, which flagBinds binds
			// to SLEEPY and ACTIVE, keep their turns until removed. A slot at 1 turn drops to 0
			// and is removed in the same call, which clears its bit and value.
			for (int i = 0; i < 12; i++)
				if (inner.statusChanges[i].turnsLeft != 0)
			{
				inner.statusChanges[i].turnsLeft--;
				if (inner.statusChanges[i].turnsLeft == 0)
					RemoveStatusChange((StateFlag)i);
			}
		}
		
		/// <summary>
		/// Remove "bad" effects. For example, Antidote
		/// </summary>
		public void ClearBad()
		{
			// Berserk, invisible, bighead, sleepy and active are left in place, and each removal
			// raises needRecalc.
			RemoveStatusChange(StateFlag.FIRED);
			RemoveStatusChange(StateFlag.FROZEN);
			RemoveStatusChange(StateFlag.POISONED);
			RemoveStatusChange(StateFlag.STUNNED);
			RemoveStatusChange(StateFlag.MIND_CONTROL);
			RemoveStatusChange(StateFlag.WEAKNESS);
			RemoveStatusChange(StateFlag.SHACKLED);
			RemoveStatusChange(StateFlag.HORROR);
			RemoveStatusChange(StateFlag.MADNESS);
		}
		
		/// <summary>
		/// Remove all "bad" effects, plus bighead
		/// </summary>
		public void ClearBadAll()
		{
			RemoveStatusChange(StateFlag.FIRED);
			RemoveStatusChange(StateFlag.FROZEN);
			RemoveStatusChange(StateFlag.POISONED);
			RemoveStatusChange(StateFlag.STUNNED);
			RemoveStatusChange(StateFlag.MIND_CONTROL);
			RemoveStatusChange(StateFlag.WEAKNESS);
			RemoveStatusChange(StateFlag.SHACKLED);
			RemoveStatusChange(StateFlag.HORROR);
			RemoveStatusChange(StateFlag.MADNESS);
			RemoveStatusChange(StateFlag.BIGHEAD);
		}
		
		/// <summary>
		/// Clears the curse.
		/// </summary>
		public void ClearCurse()
		{
			// Removes the four effects IsCursed checks plus BIGHEAD.
			RemoveStatusChange(StateFlag.WEAKNESS);
			RemoveStatusChange(StateFlag.SHACKLED);
			RemoveStatusChange(StateFlag.HORROR);
			RemoveStatusChange(StateFlag.MADNESS);
			RemoveStatusChange(StateFlag.BIGHEAD);
		}
		
		/// <summary>
		/// Clear all.
		/// </summary>
		public void Clear()
		{
			// Only the first twelve slots are zeroed, but the whole word is set to 0. The last two
			// slots can therefore still report through IsSleepy and IsActive while HaveStatus
			// reports them off.
			for (int i = 0; i < 12; i++)
			{
				inner.statusChanges[i].turnsLeft = 0;
				inner.statusChanges[i].value = 0;
			}
			inner.calculatedStatus = 0;
			SetRecalc(true);
		}

		/// <returns>
		/// Returns copy of self.
		/// </returns>
		public Status Clone()
		{
			// The copy gets its own array but starts with needRecalc false, whatever the source
			// holds.
			return new Status(inner.statusChanges, inner.calculatedStatus);
		}
		
		/// <summary>
		/// Gets save struct for screen.
		/// </summary>
		/// <returns>
		/// Save struct.
		/// </returns>
		public StatusSaveStruct GetSaveStruct()
		{
			// The struct is returned by value, but its array is the live one, so writing into it
			// changes this Status.
			return inner;
		}
		
		/// <summary>
		/// Gets the status changes (for saving).
		/// </summary>
		/// <returns>
		/// The status changes.
		/// </returns>
		public StatusChange[] GetStatusChanges()
		{
			// Returns the live array, not a copy. Editing a slot through it bypasses both the
			// bitmask and needRecalc.
			return inner.statusChanges;
		}
	}
}
