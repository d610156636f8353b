/*
 * Models one map cell: its saved part, a tile type and TILE_FLAGS bits, is written and read as two
 * 32-bit ints, while the runtime part holds the occupying monster, one placed object and the big
 * decoration the tile belongs to. Passability and attack-through checks combine a tile flag with
 * the state of a door or decoration on the tile.
 */
using System.IO;
using Dugen.Items;

namespace Dugen
{
	public struct DungeonTileSaveStruct
	{
		public DungeonTileType type;
		public int flags;

		/// <summary>
		/// Field order must match Load: type, then flags, both as Int32.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write((int)type);
			writer.Write(flags);
		}

		public static DungeonTileSaveStruct Load(BinaryReader reader)
		{
			DungeonTileSaveStruct s;
			// No range check: an out-of-range int becomes an unnamed DungeonTileType value.
			s.type = (DungeonTileType)reader.ReadInt32();
			s.flags = reader.ReadInt32();
			return s;
		}
	}

	/// One object at most per tile (objectType tells which); partOf marks the other tiles of a big decoration.
	public struct DungeonTile
	{
		public DungeonTileSaveStruct inner;
		public Monster occupied;
		public DungeonObjectType objectType;
		public DungeonDecoration partOf;
		/// <summary>
		/// Typed only as object; each Get accessor casts with as, so asking for the wrong kind
		/// yields null instead of throwing.
		/// </summary>
		private object obj;

		public bool visible { get { return IsFlagSet(TILE_FLAGS.VISIBLE); } }
		public bool empty { get { return IsFlagSet(TILE_FLAGS.EMPTY); } }

		/// <summary>
		/// DungeonTile is a struct, so these flag setters and the object setters below change only
		/// the copy they are called on, not a tile stored elsewhere.
		/// </summary>
		public bool IsFlagSet(TILE_FLAGS flag)
		{
			return (inner.flags & (int)flag) != 0;
		}

		public void SetFlag(TILE_FLAGS flag)
		{
			inner.flags |= (int)flag;
		}

		public void ClearFlag(TILE_FLAGS flag)
		{
			inner.flags &= ~(int)flag;
		}

		/// <summary>
		/// PASSABLE is required first; then a door alone decides by being open, otherwise the
		/// tile's own decoration, or failing that the decoration it is part of, must carry
		/// DECOR_FLAG_CAN_PASS. A flagged tile with nothing on it is passable, and the occupying
		/// monster is not considered.
		/// </summary>
		public bool IsPassable()
		{
			if (!IsFlagSet(TILE_FLAGS.PASSABLE))
				return false;
			Door door = GetDoor();
			if (door != null)
				return door.IsOpen();
			DungeonDecoration decor = GetDecoration() ?? partOf;
			return decor == null || decor.IsFlagSet(DecorationFlag.DECOR_FLAG_CAN_PASS);
		}

		/// <summary>
		/// Same order as IsPassable, except that a destroyed decoration no longer blocks attacks.
		/// </summary>
		public bool CanAttackThroughIt()
		{
			if (!IsFlagSet(TILE_FLAGS.THROUGH_ATTACK))
				return false;
			Door door = GetDoor();
			if (door != null)
				return door.IsOpen();
			DungeonDecoration decor = GetDecoration() ?? partOf;
			return decor == null || decor.IsDestroyed() || decor.IsFlagSet(DecorationFlag.DECOR_FLAG_CAN_ATTACK_THROUGH);
		}

		public bool IsRoomArea()
		{
			return inner.type == DungeonTileType.TILE_ROOM || inner.type == DungeonTileType.TILE_SECRET_ROOM;
		}

		public bool HaveObject()
		{
			return objectType != DungeonObjectType.OBJECT_NONE;
		}

		public bool IsPartOf()
		{
			return partOf != null;
		}

		/// <summary>
		/// A null object resets objectType to OBJECT_NONE, keeping HaveObject consistent with obj.
		/// </summary>
		private void SetObject(object o, DungeonObjectType type)
		{
			obj = o;
			objectType = (o == null) ? DungeonObjectType.OBJECT_NONE : type;
		}

		public void SetDoor(Door door) { SetObject(door, DungeonObjectType.OBJECT_DOOR); }
		public void SetTrap(Trap trap) { SetObject(trap, DungeonObjectType.OBJECT_TRAP); }
		public void SetTeleport(Teleport teleport) { SetObject(teleport, DungeonObjectType.OBJECT_TELEPORT); }
		public void SetLadder(Ladder ladder) { SetObject(ladder, DungeonObjectType.OBJECT_LADDER); }
		public void SetDecoration(DungeonDecoration decor) { SetObject(decor, DungeonObjectType.OBJECT_DECOR); }
		public void SetItemContainer(ItemContainer ic) { SetObject(ic, DungeonObjectType.OBJECT_ITEM_CONTAINER); }

		/// <summary>
		/// partOf is kept apart from obj, so a tile can hold its own object and still belong to a
		/// big decoration; the checks above prefer the tile's own decoration.
		/// </summary>
		public void SetPartOf(DungeonDecoration decor)
		{
			partOf = decor;
		}

		public Door GetDoor() { return obj as Door; }
		public Trap GetTrap() { return obj as Trap; }
		public Teleport GetTeleport() { return obj as Teleport; }
		public Ladder GetLadder() { return obj as Ladder; }
		public DungeonDecoration GetDecoration() { return obj as DungeonDecoration; }
		public ItemContainer GetItemContainer() { return obj as ItemContainer; }

		public Item GetItem()
		{
			ItemContainer ic = GetItemContainer();
			return (ic == null) ? null : ic.GetItem();
		}

		/// <summary>
		/// Only inner is returned; the occupant, the object and partOf are not included.
		/// </summary>
		public DungeonTileSaveStruct GetSaveStuct()
		{
			return inner;
		}

		public void LoadFromSaveStruct(DungeonTileSaveStruct s)
		{
			inner = s;
		}
	}
}
