/*
 * Fixed-layout binary records for save files. Each struct has a Save that writes its fields
 * through BinaryWriter and a static Load that reads them back in the same order. Nothing in the
 * stream marks field boundaries, so any change to field order or types in one method must be
 * matched in the other. ChunkInfo is a code-and-size header, and the other records hold level
 * state with equipped item names, map and room sizes, monster, set and skill counts, and single
 * equipment entries.
 */
using System.IO;
using Dugen;
using Dugen.Items;
using System.Runtime.InteropServices;
namespace TellaNor
{
    /// <summary>
    /// The header is written as two little-endian Int32 values, 8 bytes in all. Load casts the code
    /// back without checking it against the ChunkCode members.
    /// </summary>
    public struct ChunkInfo{
        public ChunkCode code;
        public int size;

		public ChunkInfo (ChunkCode code,int size)
		{
			this.code=code;
			this.size=size;
		}

        public void Save(BinaryWriter writer)
        {
            writer.Write((int)code);
            writer.Write(size);
        }

        public static ChunkInfo Load(BinaryReader reader)
        {
			return new ChunkInfo (
					(ChunkCode)reader.ReadInt32 (),
					reader.ReadInt32 ()
			);
        }
    }

    /// <summary>
    /// The marshal attributes cap the item names at 32 characters only for interop layout. Save and
    /// Load use length-prefixed strings instead.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct LevelInfo{

		public const int FLAG_IS_DEAD=1;
		public const int FLAG_IS_FINISHED=2;

        public int version;
        public int level;
		public int crystals;
		public int secondsPlayed;
        public int continuesLeft;
		public int flags;
		public int questFlags;
		public int turns;
		/// <summary>
		/// The valid field is neither written nor read, so a loaded record always has it false.
		/// </summary>
		public bool valid;
		public int gameMode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string head_item;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string body_item;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string arm1_item;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string arm2_item;

		/// <summary>
		/// An empty name leaves that slot null, and every slot is passed to Equip, null or not.
		/// </summary>
		public Equipment GetEquipment(ItemFactory itemFactory){
			EquipmentItem arm_1=(arm1_item!="")?itemFactory.CreateNamedItemComplete (arm1_item):null;
			EquipmentItem arm_2 = (arm2_item != "") ? itemFactory.CreateNamedItemComplete (arm2_item) : null;
			EquipmentItem head = (head_item != "") ? itemFactory.CreateNamedItemComplete (head_item) : null;
			EquipmentItem body = (body_item != "") ? itemFactory.CreateNamedItemComplete (body_item) : null;

			Equipment	equipment = new Equipment ();
			equipment.Equip (arm_1, EquipmentPlace.ARM1);
			equipment.Equip (arm_2, EquipmentPlace.ARM2);
			equipment.Equip (head, EquipmentPlace.HEAD);
			equipment.Equip (body, EquipmentPlace.BODY);
			return equipment;
		}

        public void Save(BinaryWriter writer)
        {
            // Save always writes gameMode, so Load reads the record back correctly only when
            // version is above 3. The four names must not be null, because
            // BinaryWriter.Write(string) throws on null; an unused slot should be an empty string.
            writer.Write(this.version);
            writer.Write(this.level);
			writer.Write (this.crystals);
			writer.Write (this.secondsPlayed);
            writer.Write(this.continuesLeft);
			writer.Write (this.flags);
			writer.Write (this.questFlags);
			writer.Write (this.turns);
			writer.Write (this.gameMode);
            writer.Write(this.head_item);
            writer.Write(this.body_item);
            writer.Write(this.arm1_item);
            writer.Write(this.arm2_item);
        }

        public static LevelInfo Load(BinaryReader reader)
        {
            LevelInfo res = new LevelInfo();
            res.version = reader.ReadInt32();
            res.level = reader.ReadInt32();
			res.crystals = reader.ReadInt32 ();
			res.secondsPlayed = reader.ReadInt32 ();
            res.continuesLeft = reader.ReadInt32();

			res.flags=reader.ReadInt32 ();
			res.questFlags=reader.ReadInt32 ();
			res.turns = reader.ReadInt32 ();
			// Records from version 3 or lower carry no gameMode. It defaults to 1, or to 2 when
			// questFlags has the 2 bit set; for example, questFlags 3 gives 3&2=2 and mode 2.
			if(res.version>3){
				res.gameMode=reader.ReadInt32 ();
			}else{
				res.gameMode=1;
				if((res.questFlags&2)==2){
					res.gameMode=2;
				}
			}
            res.head_item = reader.ReadString();
            res.body_item = reader.ReadString();
            res.arm1_item = reader.ReadString();
            res.arm2_item = reader.ReadString();

            return res;
        }

    }

	public struct MapInfo{

		public int width;
		public int height;

		public void Save(BinaryWriter writer){
			writer.Write (width);
			writer.Write (height);
		}

		public static MapInfo Load(BinaryReader reader){
			return new MapInfo(){
				width=reader.ReadInt32 (),
				height=reader.ReadInt32 ()
			};
		}

	}

	public struct LarvasInfo{

		public int larvas_width;
		public int larvas_height;
		public int room_width;
		public int room_height;

		public void Save(BinaryWriter writer){
			writer.Write (larvas_width);
			writer.Write (larvas_height);
			writer.Write (room_width);
			writer.Write (room_height);
		}

		public static LarvasInfo Load(BinaryReader reader){
			return new LarvasInfo(){
				larvas_width=reader.ReadInt32 (),
				larvas_height=reader.ReadInt32 (),
				room_width=reader.ReadInt32 (),
				room_height=reader.ReadInt32 ()
			};
		}

	}

	public struct MonstersInfo{
		
		public int alive;
		public int dead;

		public void Save(BinaryWriter writer){
			writer.Write (alive);
			writer.Write (dead);
		}

		public static MonstersInfo Load(BinaryReader reader){
			return new MonstersInfo(){
				alive=reader.ReadInt32 (),
				dead=reader.ReadInt32 ()
			};
		}

	}

	public struct SetInfo{

		public int count;

		public void Save(BinaryWriter writer){
			writer.Write (count);
		}

		public static SetInfo Load(BinaryReader reader){
			return new SetInfo(){
				count=reader.ReadInt32 ()
			};
		}

	}

	public struct EquipmentItemInfo{

		public int item_id;
		public EquipmentPlace place;

		public void Save(BinaryWriter writer){
			writer.Write (item_id);
			writer.Write ((int)place);
		}

		/// <summary>
		/// The place is cast back with no range check, so an unknown number passes through as an
		/// unnamed EquipmentPlace value.
		/// </summary>
		public static EquipmentItemInfo Load(BinaryReader reader){
			return new EquipmentItemInfo(){
				item_id=reader.ReadInt32(),
				place=(EquipmentPlace)reader.ReadInt32()
			};
		}

	}

	public struct SkillsInfo{

		public int count;
		public int active;

		public void Save(BinaryWriter writer){
			writer.Write (count);
			writer.Write (active);
		}
		public static SkillsInfo Load(BinaryReader reader){
			return new SkillsInfo(){
				count=reader.ReadInt32(),
				active=reader.ReadInt32()
			};
		}
			
	}



}
