/*
 * Describes map decorations with footprints of one or two tiles per side, checks whether a
 * footprint fits, marks the tiles it covers, and tracks hit points and bit flags for damage and
 * destruction. DecorationTypeName maps a type to a text name and to one shared prototype instance,
 * from which Clone gives fresh objects. Every decoration keeps its persistent state in a
 * DungeonObjectSaveStruct, so saving means writing that struct, and loading means LoadFromSave
 * followed by Place(map), which reuses the stored anchor position. Subclasses differ only in type,
 * placement check, the tiles they mark and the tile used for draw sorting.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Dugen
{
    /// <summary>
    /// Pairs a decoration type with its text name and a prototype instance; the static table at the
    /// end is the lookup used by both helpers.
    /// </summary>
    public struct DecorationTypeName
    {
        public DecorationObjectType type;
        public string name;
        public DungeonDecoration decoration;
        public DecorationTypeName(DecorationObjectType type, string name, DungeonDecoration decoration)
        {
            this.type = type;
            this.name = name;
            this.decoration = decoration;
        }

        /// <summary>
        /// Linear, case-sensitive search of decorationNames by name; an unknown or null string
        /// yields DecorationObjectType.ALL, which GetDecoration then turns into null.
        /// </summary>
        public static DecorationObjectType GetDecorationType(string str)
        {
            for (int i = 0; i < DecorationTypeName.decorationNames.Length; ++i)
            {
                if (DecorationTypeName.decorationNames[i].name == str)
                {
                    return DecorationTypeName.decorationNames[i].type;
                }
            }
            return DecorationObjectType.ALL;
        }

        public static DungeonDecoration GetDecoration(DecorationObjectType decorType)
        {
            if (decorType == DecorationObjectType.ALL)
            {
                return null;
            }

            // Indexes the table by the enum's integer value, so this works only while the enum
            // order matches the array order below; a value outside 0..3 throws. The result is the
            // shared prototype, not a copy; call Clone for a new instance.
            return DecorationTypeName.decorationNames[(int)decorType].decoration;
        }

        /// <summary>
        /// Static initializers run in textual order, so these entries must stay above
        /// decorationNames, or the array would copy default structs with a null name and a null
        /// decoration.
        /// </summary>
        public static DecorationTypeName decor_1x1 = new DecorationTypeName(DecorationObjectType.DECOR_1x1, "1x1", new DungeonObject1x1());
        public static DecorationTypeName decor_2x2 = new DecorationTypeName(DecorationObjectType.DECOR_2x2, "2x2", new DungeonObject2x2());
        public static DecorationTypeName decor_1x2 = new DecorationTypeName(DecorationObjectType.DECOR_1x2, "1x2", new DungeonObject1x2());
        public static DecorationTypeName decor_2x1 = new DecorationTypeName(DecorationObjectType.DECOR_2x1, "2x1", new DungeonObject2x1());

        public static DecorationTypeName[] decorationNames = { decor_1x1, decor_2x2, decor_1x2, decor_2x1 };
    }

	/// <summary>
	/// Holds everything a decoration persists; Save and Load use the same field order, and a new
	/// field must be added to both at the same position.
	/// </summary>
	public struct DungeonObjectSaveStruct
	{
        public DecorationObjectType decorationType;
        public DungeonPos pos;
		public int flags;
		public int hp;
		public float light;
        /// <summary>
        /// The MarshalAs size limit applies only to interop marshaling; Save writes the whole
        /// string with a length prefix.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string sprite;

        public void Save(BinaryWriter writer)
        {
            writer.Write((int)decorationType);
            writer.Write(pos.X);
            writer.Write(pos.Y);
            writer.Write(flags);
            writer.Write(hp);
            writer.Write(light);
            // A null sprite is written as an empty string, so after Load the payload is an empty
            // string rather than null.
            writer.Write(sprite != null ? sprite : "");
        }

        public static DungeonObjectSaveStruct Load(BinaryReader reader)
        {
            DungeonObjectSaveStruct doss = new DungeonObjectSaveStruct();
            // The cast does not validate the integer, so an unknown value read here passes through
            // as an enum value with no table entry.
            doss.decorationType = (DecorationObjectType)reader.ReadInt32();
            doss.pos.X = reader.ReadInt32();
            doss.pos.Y = reader.ReadInt32();
            doss.flags = reader.ReadInt32();
            doss.hp = reader.ReadInt32();
            doss.light = reader.ReadSingle();
            doss.sprite = reader.ReadString();
            return doss;
        }
	}

    /// <summary>
    /// Base decoration with a single-tile footprint; all persisted state lives in inner, while the
    /// names and id below stay in memory only and are not written by Save.
    /// </summary>
    public class DungeonDecoration
    {
        /// <summary>
        /// Starting hit points set by every subclass constructor; two hits of damage 1 destroy a
        /// decoration.
        /// </summary>
        protected const int MAX_DECORATION_HP = 2;

        protected DungeonObjectSaveStruct inner;

        private string objectName;
        private string variantName;

        public int id;

        /// <summary>
        /// Replaces the whole state, including type, position, flags, hit points and payload; call
        /// Place(map) afterwards to mark the tiles again.
        /// </summary>
        public void LoadFromSave(DungeonObjectSaveStruct doss)
        {
            inner = doss;
        }

        public virtual DecorationObjectType GetDecorationType()
        {
            return inner.decorationType;
        }

        /// <summary>
        /// Checks only the anchor tile; subclasses widen this to their footprint plus a one-tile
        /// border.
        /// </summary>
        public virtual bool CanPlace(DungeonPos pos, DungeonTile[,] map)
        {
            if (map[pos.X, pos.Y].HaveObject())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks one tile and then stores the position; the overload without coordinates reuses the
        /// stored position, as after loading.
        /// </summary>
        public virtual void Place(DungeonPos pos, DungeonTile[,] map)
        {
            map[pos.X, pos.Y].SetDecoration(this);
            SetPosition(pos);
        }

        public virtual void Place(DungeonTile[,] map)
        {
            map[inner.pos.X, inner.pos.Y].SetDecoration(this);
        }

        public virtual void Place(int x, int y, DungeonTile[,] map)
        {
            SetPosition(x, y);
            Place(map);
        }
        public virtual DungeonDecoration Clone()
        {
            return null;
        }

        public void SetPosition(DungeonPos posToSet)
        {
            inner.pos = posToSet;
        }

        public void SetPosition(int x, int y)
        {
            inner.pos = new DungeonPos(x, y);
        }


        public DungeonPos GetPosition()
        {
            return inner.pos;
        }

        public virtual DungeonPos GetPositionForSorting()
        {
            return inner.pos;
        }

        public bool CanMove()
        {
            // True only when the bit is set; flags start at zero in every constructor, so a new
            // decoration is neither movable nor attackable until flags are set.
            return (inner.flags & ((int)DecorationFlag.DECOR_FLAG_CAN_MOVE)) == ((int)DecorationFlag.DECOR_FLAG_CAN_MOVE);
        }

        public bool CanHit()
        {
            return (inner.flags & ((int)DecorationFlag.DECOR_FLAG_CAN_DESTROY)) == ((int)DecorationFlag.DECOR_FLAG_CAN_DESTROY);
        }

        public bool IsDestroyed()
        {
            return (inner.flags & ((int)DecorationFlag.DECOR_FLAG_DESTROYED)) == ((int)DecorationFlag.DECOR_FLAG_DESTROYED);
        }

        /// <summary>
        /// Subtracts damage without checking CanHit; at zero or below, hit points are clamped to 0
        /// and the decoration becomes destroyed and passable. Example: from 2, Hit(1) leaves 1, a
        /// second Hit(1) gives 0 and sets both flags, and further hits change nothing. A negative
        /// damage raises hit points with no upper limit.
        /// </summary>
        public void Hit(int damage)
        {
            inner.hp -= damage;
            if (inner.hp <= 0)
            {
                inner.hp = 0;
                inner.flags |= ((int)DecorationFlag.DECOR_FLAG_DESTROYED);
                inner.flags |= ((int)DecorationFlag.DECOR_FLAG_CAN_PASS);
            }
        }

        /// <summary>
        /// The payload is kept in the sprite field, so it is saved and loaded with the decoration.
        /// </summary>
        public void SetPayload(string str)
        {
            inner.sprite = str;
        }

        public String GetPayload()
        {
            return inner.sprite;
        }

        public void SetName(string name)
        {
            objectName = name;
        }

        public void SetNameVariant(string name)
        {
            variantName = name;
        }

        public string GetName()
        {
            return objectName;
        }

        public string GetVariantName()
        {
            return variantName;
        }

        /// <summary>
        /// inner is a struct, so the caller gets a copy; changing it does not affect this
        /// decoration.
        /// </summary>
        public DungeonObjectSaveStruct GetSaveStruct()
        {
            return inner;
        }

        public float GetLight()
        {
            return inner.light;
        }

        public void SetLight(float light)
        {
            inner.light = light;
        }

        public bool IsFlagSet(DecorationFlag flag)
        {
            return (inner.flags & ((int)flag)) == ((int)flag);
        }

        public bool AreFlagsSet(int flags)
        {
            // True only when every bit in flags is set; passing 0 always returns true.
            return (inner.flags & flags) == flags;
        }

        public void SetFlag(DecorationFlag flag)
        {
            inner.flags |= ((int)flag);
        }

        /// <summary>
        /// Replaces all flags, unlike SetFlag which only adds one bit; this can clear DESTROYED.
        /// </summary>
        public void SetFlags(int flags)
        {
            inner.flags = flags;
        }
    }

    /// <summary>
    /// Occupies the anchor tile plus the tiles to its right, below, and diagonally below-right.
    /// </summary>
    public class DungeonObject2x2 : DungeonDecoration
    {
        public DungeonObject2x2()
        {
            inner.decorationType = DecorationObjectType.DECOR_2x2;
            inner.hp = MAX_DECORATION_HP;
        }
        public override DungeonDecoration Clone()
        {
            return new DungeonObject2x2();
        }
        /// <summary>
        /// Scans from one tile before the anchor to one tile past the footprint on both axes: for
        /// an anchor at (5,5), x and y run from 4 to 7, 16 tiles, each of which must be room area
        /// and free of objects. The caller must keep this border inside the map, since indices are
        /// not checked.
        /// </summary>
        public override bool CanPlace(DungeonPos pos, DungeonTile[,] map)
        {
            for (int x = pos.X - 1; x < (pos.X + 3); ++x)
            {
                for (int y = pos.Y - 1; y < (pos.Y + 3); ++y)
                {
                    if (map[x, y].HaveObject())
                    {
                        return false;
                    }
                    if (!map[x, y].IsRoomArea())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void Place(DungeonPos pos, DungeonTile[,] map)
        {
            SetPosition(pos);
            // Only the anchor tile takes SetDecoration; the other three covered tiles are marked
            // with SetPartOf.
            map[pos.X, pos.Y].SetDecoration(this);
            map[pos.X + 1, pos.Y].SetPartOf(this);
            map[pos.X, pos.Y + 1].SetPartOf(this);
            map[pos.X + 1, pos.Y + 1].SetPartOf(this);
        }

        public override void Place(DungeonTile[,] map)
        {
            map[inner.pos.X, inner.pos.Y].SetDecoration(this);
            map[inner.pos.X + 1, inner.pos.Y].SetPartOf(this);
            map[inner.pos.X, inner.pos.Y + 1].SetPartOf(this);
            map[inner.pos.X + 1, inner.pos.Y + 1].SetPartOf(this);
        }

        /// <summary>
        /// Sorting uses the bottom-right tile: an anchor at (5,5) sorts as (6,6).
        /// </summary>
        public override DungeonPos GetPositionForSorting()
        {
            return new DungeonPos(inner.pos.X + 1, inner.pos.Y + 1);
        }
    }

    /// <summary>
    /// Single-tile decoration; unlike the base class it also requires a free room-area border
    /// around it.
    /// </summary>
    public class DungeonObject1x1 : DungeonDecoration
    {
        public DungeonObject1x1()
        {
            inner.decorationType = DecorationObjectType.DECOR_1x1;
            inner.hp = MAX_DECORATION_HP;
        }
        public override DungeonDecoration Clone()
        {
            return new DungeonObject1x1();
        }
        public override bool CanPlace(DungeonPos pos, DungeonTile[,] map)
        {
            // Checks the 3x3 block centred on the anchor, for example x and y from 4 to 6 for an
            // anchor at (5,5).
            for (int x = pos.X - 1; x < (pos.X + 2); ++x)
            {
                for (int y = pos.Y - 1; y < (pos.Y + 2); ++y)
                {
                    if (map[x, y].HaveObject())
                    {
                        return false;
                    }
                    if (!map[x, y].IsRoomArea())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void Place(DungeonPos pos, DungeonTile[,] map)
        {
            SetPosition(pos);
            map[pos.X, pos.Y].SetDecoration(this);
        }

        public override DungeonPos GetPositionForSorting()
        {
            return inner.pos;
        }
    }

    /// <summary>
    /// Covers the anchor tile and the tile below it.
    /// </summary>
    public class DungeonObject1x2 : DungeonDecoration
    {
        public DungeonObject1x2()
        {
            inner.decorationType = DecorationObjectType.DECOR_1x2;
            inner.hp = MAX_DECORATION_HP;
        }
        public override DungeonDecoration Clone()
        {
            return new DungeonObject1x2();
        }
        public override bool CanPlace(DungeonPos pos, DungeonTile[,] map)
        {
            // Checks x from pos.X-1 to pos.X+1 and y from pos.Y-1 to pos.Y+2, a 3 by 4 block of 12
            // tiles.
            for (int x = pos.X - 1; x < (pos.X + 2); ++x)
            {
                for (int y = pos.Y - 1; y < (pos.Y + 3); ++y)
                {
                    if (map[x, y].HaveObject())
                    {
                        return false;
                    }
                    if (!map[x, y].IsRoomArea())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void Place(DungeonPos pos, DungeonTile[,] map)
        {
            SetPosition(pos);
            map[pos.X, pos.Y].SetDecoration(this);
            map[pos.X, pos.Y + 1].SetPartOf(this);
        }

        public override void Place(DungeonTile[,] map)
        {
            map[inner.pos.X, inner.pos.Y].SetDecoration(this);
            map[inner.pos.X, inner.pos.Y + 1].SetPartOf(this);
        }

        public override DungeonPos GetPositionForSorting()
        {
            // Sorts by the lower tile: an anchor at (5,5) sorts as (5,6).
            return new DungeonPos(inner.pos.X, inner.pos.Y + 1);
        }
    }

    /// <summary>
    /// Covers the anchor tile and the tile to its right.
    /// </summary>
    public class DungeonObject2x1 : DungeonDecoration
    {
        public DungeonObject2x1()
        {
            inner.decorationType = DecorationObjectType.DECOR_2x1;
            inner.hp = MAX_DECORATION_HP;
        }
        public override DungeonDecoration Clone()
        {
            return new DungeonObject2x1();
        }
        public override bool CanPlace(DungeonPos pos, DungeonTile[,] map)
        {
            // Checks x from pos.X-1 to pos.X+2 and y from pos.Y-1 to pos.Y+1, a 4 by 3 block of 12
            // tiles.
            for (int x = pos.X - 1; x < (pos.X + 3); ++x)
            {
                for (int y = pos.Y - 1; y < (pos.Y + 2); ++y)
                {
                    if (map[x, y].HaveObject())
                    {
                        return false;
                    }
                    if (!map[x, y].IsRoomArea())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void Place(DungeonPos pos, DungeonTile[,] map)
        {
            SetPosition(pos);
            map[pos.X, pos.Y].SetDecoration(this);
            map[pos.X + 1, pos.Y].SetPartOf(this);
        }

        public override void Place(DungeonTile[,] map)
        {
            map[inner.pos.X, inner.pos.Y].SetDecoration(this);
            map[inner.pos.X + 1, inner.pos.Y].SetPartOf(this);
        }

        public override DungeonPos GetPositionForSorting()
        {
            // Both tiles share a row, so the anchor position is used for sorting.
            return new DungeonPos(inner.pos.X, inner.pos.Y);
        }
    }
}
