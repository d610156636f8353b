/*
 * Saves and loads status effects, a 28-slot trait array and trait changes with BinaryWriter and
 * BinaryReader, and also defines a runtime trait-change record. Each Save writes 32-bit ints in a
 * fixed field order, and the matching Load reads them back in that same order, so the two must be
 * changed together. Enums are stored as their int values.
 */
namespace Dugen
{
	public struct StatusChange
	{
		public int turnsLeft;

		public int value;

		public void Save(System.IO.BinaryWriter writer)
		{
			writer.Write(turnsLeft);
			writer.Write(value);
		}

		public static StatusChange Load(System.IO.BinaryReader reader)
		{
			return new StatusChange
			{
				turnsLeft = reader.ReadInt32(),
				value = reader.ReadInt32()
			};
		}
	}

	public struct StatsSaveStruct
	{
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 28)]
		public int[] traits;

		/// <summary>
		/// Always allocates 28 slots and copies at most 28 entries from the source. A source of
		/// length 30 copies its first 28. A source of length 5 leaves slots 5 to 27 at zero. A null
		/// source leaves all 28 at zero.
		/// </summary>
		public StatsSaveStruct(StatsSaveStruct other)
		{
			int count = 28;
			traits = new int[count];
			if (other.traits == null)
			{
				return;
			}
			int num = other.traits.Length;
			num = ((num <= count) ? num : count);
			for (int i = 0; i < num; i++)
			{
				traits[i] = other.traits[i];
			}
		}

		public void Save(System.IO.BinaryWriter writer)
		{
			// Writes exactly 28 ints, so traits must be non-null and hold at least 28 entries.
			for (int i = 0; i < 28; i++)
			{
				writer.Write(traits[i]);
			}
		}

		/// <summary>
		/// Reads traitsCount ints rather than 28, so the caller must pass the count that was
		/// written to the stream.
		/// </summary>
		public static StatsSaveStruct Load(System.IO.BinaryReader reader, int traitsCount)
		{
			StatsSaveStruct result = new StatsSaveStruct();
			result.traits = new int[traitsCount];
			for (int i = 0; i < traitsCount; i++)
			{
				result.traits[i] = reader.ReadInt32();
			}
			return result;
		}
	}

	public struct TraitChangeSaveStruct
	{
		public Trait trait;

		public StatsChangeType type;

		public int value;

		public int turnsLeft;

		public StatsChangeSource source;

		public int objIndex;

		public void Save(System.IO.BinaryWriter writer)
		{
			writer.Write((int)trait);
			writer.Write((int)type);
			writer.Write(value);
			writer.Write(turnsLeft);
			writer.Write((int)source);
			writer.Write(objIndex);
		}

		public static TraitChangeSaveStruct Load(System.IO.BinaryReader reader)
		{
			return new TraitChangeSaveStruct
			{
				trait = (Trait)reader.ReadInt32(),
				type = (StatsChangeType)reader.ReadInt32(),
				value = reader.ReadInt32(),
				turnsLeft = reader.ReadInt32(),
				source = (StatsChangeSource)reader.ReadInt32(),
				objIndex = reader.ReadInt32()
			};
		}
	}

	public class TraitChangeStruct
	{
		public const int INFINITE = 123456;

		public Trait trait;

		public int value;

		public StatsChangeSource source;

		public object obj;

		public StatsChangeType type;

		public int turnsLeft;

		public TraitChangeStruct(Trait trait, StatsChangeType type, int value, int duration, StatsChangeSource source, object obj)
		{
			this.trait = trait;
			this.type = type;
			this.value = value;
			turnsLeft = duration;
			this.source = source;
			this.obj = obj;
		}

		public void Set(Trait trait, StatsChangeType type, int value, int duration, StatsChangeSource source, object obj)
		{
			// Assigns the same fields as the constructor, so an existing instance can be reused.
			// The duration argument goes into turnsLeft.
			this.trait = trait;
			this.type = type;
			this.value = value;
			turnsLeft = duration;
			this.source = source;
			this.obj = obj;
		}
	}
}
