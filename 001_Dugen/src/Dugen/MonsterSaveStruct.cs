/*
 * Plain record of a monster's saved runtime state. Save writes a fixed sequence of Int32 values
 * with BinaryWriter and ends with the base monster name as a length-prefixed string. Load must
 * read the fields in exactly that order. The experience slot is used to carry the two potion
 * counters.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Dugen
{
//==============================================================================
public struct MonsterSaveStruct
{
	public DungeonPos pos;
	public MonsterBehavior behavior;
	public Alignment alignment;
	public int rageBonus;
	public Direction lookingTo;
	public int crystalls;
	public int experience;
	public int ap;
	public int flags;
	public int sleepLeft;
	public int inactivity;
	public int size;
	public int turnsToDie;
	public LastAction lastAction;
	public int hp;
	public int mp;
	public int rage;
	/// <summary>
	/// This attribute only affects interop marshalling; BinaryWriter.Write(string) writes a
	/// length-prefixed string with no 32-character limit.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string base_monster;

	public int potionsHP;
	public int potionsMP;
	public void Save(BinaryWriter writer)
	{
		writer.Write(pos.X);
		writer.Write(pos.Y);
		writer.Write((int)behavior);
		writer.Write((int)alignment);
		writer.Write(rageBonus);
		writer.Write((int)lookingTo);
		writer.Write(crystalls);
		// Save replaces experience with the packed potion counts, HP in bits 8 and up and MP in
		// the low byte: 3 HP and 2 MP give 3 << 8 | 2 = 770.
		experience = potionsHP << 8 | potionsMP;
		writer.Write(experience);
		writer.Write(ap);
		writer.Write(flags);
		writer.Write(sleepLeft);
		writer.Write(inactivity);
		writer.Write(size);
		writer.Write(turnsToDie);
		writer.Write((int)lastAction);
		writer.Write(hp);
		writer.Write(mp);
		writer.Write(rage);
		// BinaryWriter.Write(string) throws ArgumentNullException if base_monster is null.
		writer.Write(base_monster);
	}
	public static MonsterSaveStruct Load(BinaryReader reader)
	{
		MonsterSaveStruct temp = new MonsterSaveStruct();
		temp.pos.X = reader.ReadInt32();
		temp.pos.Y = reader.ReadInt32();
		temp.behavior = (MonsterBehavior) reader.ReadInt32();
		temp.alignment = (Alignment)reader.ReadInt32();
		temp.rageBonus = reader.ReadInt32();
		temp.lookingTo = (Direction)reader.ReadInt32();
		temp.crystalls = reader.ReadInt32();
		temp.experience = reader.ReadInt32();
		temp.ap = reader.ReadInt32();
		temp.flags = reader.ReadInt32();
		temp.sleepLeft = reader.ReadInt32();
		temp.inactivity = reader.ReadInt32();
		temp.size = reader.ReadInt32();
		temp.turnsToDie = reader.ReadInt32();
		temp.lastAction = (LastAction)reader.ReadInt32();
		temp.hp = reader.ReadInt32();
		temp.mp = reader.ReadInt32();
		temp.rage = reader.ReadInt32();
		temp.base_monster = reader.ReadString();

		// Unpacks the shared slot: 770 >> 8 = 3 HP potions and 770 & 0xFF = 2 MP potions; MP
		// counts above 255 would not round-trip.
		temp.potionsHP = temp.experience >> 8;
		temp.potionsMP = temp.experience & 0xFF;
		return temp;
	}
};
};
