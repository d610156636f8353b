/*
 * Binary save records for items, equipment extras and container slots. Each has a Save that writes
 * its fields in a fixed order and a static Load that reads them back in the same order. Changing
 * the order or width of any write breaks the reading of existing saves.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Dugen.Items {
	public struct ItemSaveStruct {
		public int flags;
		public ItemType itemType;
		/// <summary>
		/// These MarshalAs sizes apply only to interop marshalling. Save and Load use
		/// BinaryWriter's length-prefixed strings, which have no 32-character cap.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string suffix;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string prefix;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string base_name;

		public void Save(BinaryWriter writer) {
			writer.Write(flags);
			// The enum is stored as its int value, so reordering ItemType members changes what old
			// saves mean.
			writer.Write((int)itemType);
			// Null is written as an empty string, so after Load these string fields are never
			// null.
			writer.Write(base_name != null ? base_name : "");
			writer.Write(prefix != null ? prefix : "");
			writer.Write(suffix != null ? suffix : "");
		}

		public static ItemSaveStruct Load(BinaryReader reader) {
			ItemSaveStruct item = new ItemSaveStruct();
			item.flags = reader.ReadInt32();
			item.itemType = (ItemType)reader.ReadInt32();
			item.base_name = reader.ReadString();
			item.prefix = reader.ReadString();
			item.suffix = reader.ReadString();
			return item;
		}
	}

	public struct EquipmentItemSaveStruct {
		public int skill_id;
		public int traitChanges;
		public void Save(BinaryWriter writer) {
			writer.Write(skill_id);
			writer.Write(traitChanges);
		}

		public static EquipmentItemSaveStruct Load(BinaryReader reader) {
			EquipmentItemSaveStruct itemSave = new EquipmentItemSaveStruct();
			itemSave.skill_id = reader.ReadInt32();
			itemSave.traitChanges = reader.ReadInt32();
			return itemSave;
		}
	}

	public struct ItemContainerSaveStruct {
		public Int32 pos_x;
		public Int32 pos_y;
		public Int32 item_id;
		public Int32 flags;

		public void Save(BinaryWriter writer) {
			// Each slot is four 32-bit ints, 16 bytes in total.
			writer.Write(pos_x);
			writer.Write(pos_y);
			writer.Write(item_id);
			writer.Write(flags);
		}

		public static ItemContainerSaveStruct Load(BinaryReader reader) {
			ItemContainerSaveStruct itemSave = new ItemContainerSaveStruct();
			itemSave.pos_x = reader.ReadInt32();
			itemSave.pos_y = reader.ReadInt32();
			itemSave.item_id = reader.ReadInt32();
			itemSave.flags = reader.ReadInt32();
			return itemSave;
		}
	}

}
