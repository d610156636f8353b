/*
 * Defines item data for loot balls, potions, shields and weapons: name tables that turn strings
 * into enum values, save structs that write and read a fixed field order with BinaryWriter and
 * BinaryReader, and the item classes built on them. PotionTable is a lazily created singleton that
 * gives each potion type a shuffled color index, tracks which types are identified, and caches
 * their localized names. Potion asks that table for its display name and shows "??????" while its
 * type is unidentified. After a table is rebuilt or restored slot by slot, TranslateTable must run
 * before names are read. Weapons are built from WeaponItemDefinition and save their added skill as
 * an index into a caller-supplied skill table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dugen.Items {
	#region Loot
	/// <summary>
	/// Maps text names to LootType. GetLootType scans lootTypeNames in order and returns the first
	/// exact, case-sensitive match, or NONE when nothing matches, null included. "gold",
	/// "crystall", "crystal" and "expball" all resolve to EXPBALL.
	/// </summary>
	public struct LootTypeName {
		public LootType type;
		public string name;

		public LootTypeName(LootType type, string name) {
			this.type = type;
			this.name = name;
		}

		public static LootType GetLootType(string str) {
			for (int a = 0; a < lootTypeNames.Length; a++) {
				if (lootTypeNames[a].name == str) {
					return lootTypeNames[a].type;
				}
			}
			return LootType.NONE;
		}

		public static LootTypeName none = new LootTypeName(LootType.NONE, "none");
		public static LootTypeName gold = new LootTypeName(LootType.EXPBALL, "gold");
		public static LootTypeName crystall = new LootTypeName(LootType.EXPBALL, "crystall");
		public static LootTypeName crystal = new LootTypeName(LootType.EXPBALL, "crystal");
		public static LootTypeName hpball = new LootTypeName(LootType.HPBALL, "hpball");
		public static LootTypeName mpball = new LootTypeName(LootType.MPBALL, "mpball");
		public static LootTypeName expball = new LootTypeName(LootType.EXPBALL, "expball");

		/// <summary>
		/// Static fields initialize in textual order, so this array must stay below the entries it
		/// lists; placed above them it would copy default structs whose names are null.
		/// </summary>
		public static LootTypeName[] lootTypeNames = new LootTypeName[] {
			none, gold, crystall, crystal, hpball, mpball, expball
		};
	}

	/// <summary>
	/// Binary layout is the type as a 32-bit int followed by value; Load must read in the same
	/// order Save writes.
	/// </summary>
	public struct LootSaveStruct {
		public LootType type;
		public int value;

		public void Save(BinaryWriter writer) {
			writer.Write((int)type);
			writer.Write(value);
		}

		public static LootSaveStruct Load(BinaryReader reader) {
			LootSaveStruct lss = new LootSaveStruct();
			lss.type = (LootType)reader.ReadInt32();
			lss.value = reader.ReadInt32();
			return lss;
		}
	}

	/// <summary>
	/// A loot pickup carrying a numeric value and a LootType; its name is always "dball".
	/// </summary>
	public class DungeonBall : Item {
		int value = 0;
		LootType lootType = LootType.EXPBALL;

		public DungeonBall(int value, LootType lootType) {
			this.value = value;
			this.name = "dball";
			this.lootType = lootType;
			SetVisibleName(null);
			UpdatePrefixSuffix(null);

		}

		public int GetValue() {
			return value;
		}

		public override ItemType GetItemType() {
			return ItemType.LOOT;
		}

		public LootType GetLootType() {
			return lootType;
		}

		public LootSaveStruct GetLootSaveStruct() {
			LootSaveStruct lss = new LootSaveStruct();
			lss.type = lootType;
			lss.value = value;
			return lss;
		}

		/// <summary>
		/// Per-tick countdown that reports expiry. EXPBALL balls never expire. Other types return
		/// true once value is zero and otherwise decrement it: starting at 3, calls return false
		/// three times (3 to 2, 2 to 1, 1 to 0) and true on the fourth.
		/// </summary>
		public bool Update() {
			if (lootType == LootType.EXPBALL) return false;
			if (value == 0) return true;
			this.value--;
			return false;
		}
	}

	public class LootTypeInfo : ItemTypeInfo {
		public LootType lootType;

		public LootTypeInfo(LootType lootType) {
			this.itemType = ItemType.LOOT;
			this.lootType = lootType;
		}

		public LootTypeInfo() {
			this.itemType = ItemType.LOOT;
			this.lootType = LootType.NONE;
		}
	}
	#endregion
	#region Potion
	/// <summary>
	/// Two-way lookup between PotionType and the short names used in data and in translation keys.
	/// Each type appears once in the array, so listing none last changes neither lookup.
	/// </summary>
	public struct PotionTypeName {
		public PotionType type;
		public string name;

		public PotionTypeName(PotionType type, string name) {
			this.type = type;
			this.name = name;
		}

		public static PotionType GetPotionType(string str) {
			for (int a = 0; a < potionTypeNames.Length; a++) {
				if (potionTypeNames[a].name == str) {
					return potionTypeNames[a].type;
				}
			}
			return PotionType.NONE;
		}

		/// <summary>
		/// Reverse lookup used to build translation keys; HEALTH gives "hp". A type missing from
		/// potionTypeNames yields "unknown_potion".
		/// </summary>
		public static string GetPotionNameFor(PotionType potionType) {
			for (int a = 0; a < potionTypeNames.Length; a++) {
				if (potionTypeNames[a].type == potionType) {
					return potionTypeNames[a].name;
				}
			}
			return "unknown_potion";
		}

		public static PotionTypeName none = new PotionTypeName(PotionType.NONE, "none");
		public static PotionTypeName hp_potion = new PotionTypeName(PotionType.HEALTH, "hp");
		public static PotionTypeName mp_potion = new PotionTypeName(PotionType.MANA, "mp");
		public static PotionTypeName power_potion = new PotionTypeName(PotionType.POWER, "power");
		public static PotionTypeName speed_potion = new PotionTypeName(PotionType.SPEED, "speed");
		public static PotionTypeName magic_potion = new PotionTypeName(PotionType.MAGIC, "magic");
		public static PotionTypeName rage_potion = new PotionTypeName(PotionType.RAGE, "rage");
		public static PotionTypeName cure_potion = new PotionTypeName(PotionType.CURE, "cure");
		public static PotionTypeName vulnerability_potion = new PotionTypeName(PotionType.VULNERABILITY, "vulnerability");
		public static PotionTypeName madness_potion = new PotionTypeName(PotionType.MADNESS, "madness");
		public static PotionTypeName weakness_potion = new PotionTypeName(PotionType.WEAKNESS, "weakness");
		public static PotionTypeName slow_potion = new PotionTypeName(PotionType.SLOW, "slow");
		public static PotionTypeName weakmind_potion = new PotionTypeName(PotionType.WEAKMIND, "weakmind");
		public static PotionTypeName pain_potion = new PotionTypeName(PotionType.PAIN, "pain");
		public static PotionTypeName sickness_potion = new PotionTypeName(PotionType.SICKNESS, "sickness");
		public static PotionTypeName knowledge_potion = new PotionTypeName(PotionType.KNOWLEDGE, "knowledge");
		public static PotionTypeName oblivion_potion = new PotionTypeName(PotionType.OBLIVION, "oblivion");
		public static PotionTypeName warrior_potion = new PotionTypeName(PotionType.WARRIOR, "warrior");
		public static PotionTypeName mage_potion = new PotionTypeName(PotionType.MAGE, "mage");
		public static PotionTypeName perfection_potion = new PotionTypeName(PotionType.PERFECTION, "perfection");
		public static PotionTypeName blind_potion = new PotionTypeName(PotionType.BLIND, "blind");
		public static PotionTypeName recovery_potion = new PotionTypeName(PotionType.RECOVERY, "recovery");
		public static PotionTypeName bighead = new PotionTypeName(PotionType.BIGHEAD, "bighead");
		public static PotionTypeName recovery_hp_potion = new PotionTypeName(PotionType.RECOVERY_HP, "recovery_hp");
		public static PotionTypeName recovery_mp_potion = new PotionTypeName(PotionType.RECOVERY_MP, "recovery_mp");
		public static PotionTypeName stone_skin_potion = new PotionTypeName(PotionType.STONE_SKIN, "stone_skin");

		/// <summary>
		/// Like the loot table, this array must stay after the entries it copies because static
		/// fields initialize in textual order.
		/// </summary>
		public static PotionTypeName[] potionTypeNames = new PotionTypeName[] {
			hp_potion, mp_potion, power_potion, speed_potion, magic_potion, rage_potion, cure_potion, vulnerability_potion, madness_potion,
			weakness_potion, slow_potion, weakmind_potion, pain_potion, sickness_potion, knowledge_potion, oblivion_potion, warrior_potion,
			mage_potion, perfection_potion, blind_potion, recovery_potion, bighead, recovery_hp_potion, recovery_mp_potion,
			stone_skin_potion, none
		};

	}

	public struct PotionSaveStruct {
		public PotionType potionType;
		public int value;

		public void Save(BinaryWriter writer) {
			writer.Write((int)potionType);
			writer.Write(value);
		}

		public static PotionSaveStruct Load(BinaryReader reader) {
			PotionSaveStruct pss = new PotionSaveStruct();
			pss.potionType = (PotionType)reader.ReadInt32();
			pss.value = reader.ReadInt32();
			return pss;
		}
	}

	/// <summary>
	/// Persisted state of one potion-table slot: the type, its color index and whether it is
	/// identified. Written as int, int, then a one-byte bool, and read back in that order.
	/// </summary>
	public struct PotionBindSaveStruct {
		public PotionType potionType;
		public int colorIndex;
		public bool known;

		public void Save(BinaryWriter writer) {
			writer.Write((int)potionType);
			writer.Write(colorIndex);
			writer.Write(known);
		}

		public static PotionBindSaveStruct Load(BinaryReader reader) {
			PotionBindSaveStruct pbss = new PotionBindSaveStruct();
			pbss.potionType = (PotionType)reader.ReadInt32();
			pbss.colorIndex = reader.ReadInt32();
			pbss.known = reader.ReadBoolean();
			return pbss;
		}
	}

	/// <summary>
	/// A table slot made of the saved state plus a cached localized name. Every constructor and
	/// Update clear knownName to null; only PotionTable.TranslateTable fills it.
	/// </summary>
	public struct PotionBind {
		public PotionBindSaveStruct inner;
		public string knownName;
		public PotionBind(PotionType potionType) {
			knownName = null;
			inner.potionType = potionType;
			inner.known = false;
			inner.colorIndex = 0;
		}

		/// <summary>
		/// PotionBind is a struct, so this changes the table only when called on the array element
		/// itself, as PotionTable does; calling it on a copy leaves the table unchanged.
		/// </summary>
		public void Update(PotionType potionType , int colorIndex, bool known) {
			knownName = null;
			inner.potionType = potionType;
			inner.known = known;
			inner.colorIndex = colorIndex;
		}

		public PotionBind(PotionBindSaveStruct pbss) {
			knownName = null;
			this.inner = pbss;

		}

		public PotionBindSaveStruct GetSaveStruct() {
			return inner;
		}
	}

	/// <summary>
	/// Slots are indexed by (int)PotionType, so potionBind's order must follow the enum's numeric
	/// values, and its length of 25 matches the hard-coded loops in BuildTable and TranslateTable.
	/// </summary>
	public class PotionTable {
		private static PotionTable instance;

		/// <summary>
		/// Fifteen types count as good; NONE and every unlisted type, such as VULNERABILITY or
		/// BLIND, return false.
		/// </summary>
		public static bool IsGoodPotion(PotionType pType) {
			switch (pType) {
				case PotionType.HEALTH: return true;
				case PotionType.MANA: return true;
				case PotionType.POWER: return true;
				case PotionType.SPEED: return true;
				case PotionType.MAGIC: return true;
				case PotionType.RAGE: return true;
				case PotionType.CURE: return true;
				case PotionType.KNOWLEDGE: return true;
				case PotionType.WARRIOR: return true;
				case PotionType.MAGE: return true;
				case PotionType.PERFECTION: return true;
				case PotionType.RECOVERY: return true;
				case PotionType.RECOVERY_HP: return true;
				case PotionType.RECOVERY_MP: return true;
				case PotionType.STONE_SKIN: return true;
				default: return false;
			}
		}

		/// <summary>
		/// Creates and shuffles the table on the first call only; later calls return the same
		/// instance without reshuffling.
		/// </summary>
		public static PotionTable GetInstance() {
			if (instance == null) {
				instance = new PotionTable();
				instance.BuildTable();
			}
			return instance;
		}

		/// <summary>
		/// Unlike GetInstance, this reshuffles an existing table as well, which also resets every
		/// identified flag except those of slots 0 and 1.
		/// </summary>
		public static void Rebuild() {
			if (instance == null) {
				instance = new PotionTable();
			}
			instance.BuildTable();

		}

		PotionBind[] potionBind = new PotionBind[] { 
			new PotionBind(PotionType.HEALTH),
			new PotionBind(PotionType.MANA),
			new PotionBind(PotionType.POWER),
			new PotionBind(PotionType.SPEED),
			new PotionBind(PotionType.MAGIC),
			new PotionBind(PotionType.RAGE),
			new PotionBind(PotionType.CURE),
			new PotionBind(PotionType.VULNERABILITY),
			new PotionBind(PotionType.MADNESS),
			new PotionBind(PotionType.WEAKNESS),
			new PotionBind(PotionType.SLOW),
			new PotionBind(PotionType.WEAKMIND),
			new PotionBind(PotionType.PAIN),
			new PotionBind(PotionType.SICKNESS),
			new PotionBind(PotionType.KNOWLEDGE),
			new PotionBind(PotionType.OBLIVION),
			new PotionBind(PotionType.WARRIOR),
			new PotionBind(PotionType.MAGE),
			new PotionBind(PotionType.PERFECTION),
			new PotionBind(PotionType.BLIND),
			new PotionBind(PotionType.RECOVERY),
			new PotionBind(PotionType.BIGHEAD),
			new PotionBind(PotionType.RECOVERY_HP),
			new PotionBind(PotionType.RECOVERY_MP),
			new PotionBind(PotionType.STONE_SKIN)};

		private PotionTable() {
		}

		/// <summary>
		/// pottable starts as the color indices 2 through 24, 23 values for the 23 slots 2 through
		/// 24.
		/// </summary>
		private void BuildTable() {
			Logger.Log("Building Potion Table");
			List<int> pottable = new List<int>(25);
			for (int ca=2;ca<25;ca++) {
				pottable.Add(ca);
			}
			for (int ca = 2; ca < 25; ca++) {
				// The chosen entry is removed right after use, so the slots receive the 23 colors
				// as a permutation with no repeats; when one entry remains the dice is skipped and
				// position 0 is taken.
				int rm = pottable.Count > 1? Dice.RandomValue(pottable.Count):0;
				// The type is reset to (PotionType)slot, so index and type agree after every
				// build, and each shuffled slot starts unidentified.
				potionBind[ca].Update((PotionType)ca, pottable[rm], false);
				pottable.RemoveAt(rm);
			}

			// Slots 0 and 1 keep fixed colors 0 and 1 and start identified.
			for (int ca = 0; ca < 2; ca++) {
				potionBind[ca].Update((PotionType)ca, ca, true);
			}
			// Update cleared every cached name, so translation has to follow the shuffle.
			TranslateTable();
		}

		/// <summary>
		/// index must lie in 0 to 24; any other value throws from the array access.
		/// </summary>
		public PotionBindSaveStruct GetPotionBindSaveStruct(int index) {
			return potionBind[index].GetSaveStruct();
		}

		/// <summary>
		/// Indexes at or past the table length are ignored, while a negative index throws. The
		/// restored slot's knownName is null, so TranslateTable must run after loading before
		/// GetKnownNameForPotion is used.
		/// </summary>
		public void SetPotionBind(int index, PotionBindSaveStruct pbss) {
			if (index >= potionBind.Length) return;
			this.potionBind[index] = new PotionBind(pbss);

		}

		/// <summary>
		/// Rebuilds every slot's cached name from the localisation key "potion:" plus the type's
		/// short name, for example "potion:stone_skin".
		/// </summary>
		public void TranslateTable() {
			Localisation loc = Localisation.GetInstance();
			for (int ca=0;ca<25;ca++) {
				potionBind[ca].knownName = loc.Translate("potion:" + PotionTypeName.GetPotionNameFor(potionBind[ca].inner.potionType));
			}
		}

		/// <summary>
		/// NONE yields color 0, which is also the color BuildTable gives slot 0.
		/// </summary>
		public int GetColorIndexForPotion(PotionType potionType) {
			if (potionType == PotionType.NONE) {
				return 0;
			}
			return potionBind[(int)potionType].inner.colorIndex;
		}

		/// <summary>
		/// Does not create the table: before GetInstance or Rebuild has run, it returns 0.
		/// </summary>
		public static int StaticGetColorIndexForPotion(PotionType potionType) {
			if (instance == null) {
				return 0;
			}
			return instance.GetColorIndexForPotion(potionType);
		}

		/// <summary>
		/// Returns the translated name whether or not the type is identified; Potion.GetShortName
		/// checks IsKnown first.
		/// </summary>
		public string GetKnownNameForPotion(PotionType potionType) {
			if (potionType == PotionType.NONE) {
				return "unknown_potion";
			}
			return potionBind[(int)potionType].knownName;
		}

		public bool IsKnown(PotionType potionType) {
			if (potionType == PotionType.NONE) return false;
			return potionBind[(int)potionType].inner.known;
		}

		public void SetKnown(PotionType potionType, bool known) {
			if (potionType == PotionType.NONE) return;
			potionBind[(int)potionType].inner.known = known;
		}

		public void LearnAll() {
			for (int ca=0;ca<potionBind.Length;ca++) {
				potionBind[ca].inner.known = true;
			}
		}

		/// <summary>
		/// Identifies up to number random unidentified potions. The continue statements inside the
		/// switch continue the outer for loop, so OBLIVION, BIGHEAD, RECOVERY_HP, RECOVERY_MP and
		/// STONE_SKIN are never candidates. Each pick is removed, so no slot is chosen twice;
		/// asking for 3 with 2 candidates learns both and returns early, and zero or a negative
		/// number does nothing.
		/// </summary>
		public void LearnRandom(int number) {
			List<int> potions = new List<int>(32);
			for (int ca=0;ca<potionBind.Length;ca++) {
				if (!potionBind[ca].inner.known) {
					switch (potionBind[ca].inner.potionType) {
						case PotionType.OBLIVION:continue;
						case PotionType.BIGHEAD:continue;
						case PotionType.RECOVERY_HP:continue;
						case PotionType.RECOVERY_MP:continue;
						case PotionType.STONE_SKIN:continue;
					}
					potions.Add(ca);
				}
			}
			for (int ca=0;ca<number;ca++) {
				int cnt = potions.Count;
				if (cnt == 0) {
					return;
				}
				int rv = cnt == 1 ? 0 : Dice.RandomValue(cnt);
				potionBind[potions[rv]].inner.known = true;
				potions.RemoveAt(rv);
			}

		}

		/// <summary>
		/// Same picking scheme as LearnRandom but without exclusions: any identified slot, slots 0
		/// and 1 included, can be forgotten.
		/// </summary>
		public void ForgetRandom(int number) {
			List<int> potions = new List<int>(32);
			for (int ca = 0; ca < potionBind.Length; ca++) {
				if (potionBind[ca].inner.known) {
					potions.Add(ca);
				}
			}
			for (int ca = 0; ca < number; ca++) {
				int cnt = potions.Count;
				if (cnt == 0) {
					return;
				}
				int rv = cnt == 1 ? 0 : Dice.RandomValue(cnt);
				potionBind[potions[rv]].inner.known = false;
				potions.RemoveAt(rv);
			}
		}
		

	}

	/// <summary>
	/// A potion item backed by its save struct, so GetPotionSaveStruct returns the stored state as
	/// is.
	/// </summary>
	public class Potion : Item {
		PotionSaveStruct inner;

		public Potion(int value, PotionType potionType) {
			inner.value = value;
			inner.potionType = potionType;
			SetVisibleName(null);
			UpdatePrefixSuffix(null);
		}

		public Potion(PotionSaveStruct pss) {
			inner = pss;
			SetVisibleName(null);
			UpdatePrefixSuffix(null);
		}

		public int GetValue() {
			return inner.value;
		}

		public override string GetFullName() {
			return GetShortName();
		}

		/// <summary>
		/// Calls GetInstance, so the first name request builds the table if nothing else has.
		/// Unidentified types show "??????"; identified ones show the cached translation, which is
		/// null if TranslateTable has not run since the slot was restored.
		/// </summary>
		public override string GetShortName() {
			PotionTable pt = PotionTable.GetInstance();
			if (!pt.IsKnown(inner.potionType)) {
				return "??????";
			}
			return pt.GetKnownNameForPotion(inner.potionType);
		}

		public override ItemType GetItemType() {
			return ItemType.POTION;
		}

		public PotionType GetPotionType() {
			return inner.potionType;
		}

		public PotionSaveStruct GetPotionSaveStruct() {
			return inner;
		}
	}

	public class PotionTypeInfo : ItemTypeInfo {
		public PotionType potionType;

		public PotionTypeInfo(PotionType potionType) {
			this.itemType = ItemType.POTION;
			this.potionType = potionType;
		}

		public PotionTypeInfo() {
			this.itemType = ItemType.POTION;
			this.potionType = PotionType.NONE;
		}
	}
	#endregion
	#region Shields
	/// <summary>
	/// Same first-match lookup as the other name tables; unknown names give NONE.
	/// </summary>
	public struct ShieldTypeName {
		public ShieldType type;
		public string name;

		public ShieldTypeName(ShieldType type, string name) {
			this.type = type;
			this.name = name;
		}

		public static ShieldType GetShieldType(string str) {
			for (int a = 0; a < shieldTypeNames.Length; a++) {
				if (shieldTypeNames[a].name == str) {
					return shieldTypeNames[a].type;
				}
			}
			return ShieldType.NONE;
		}

		public static ShieldTypeName none = new ShieldTypeName(ShieldType.NONE, "none");
		public static ShieldTypeName shield = new ShieldTypeName(ShieldType.SHIELD, "shield");
		public static ShieldTypeName daga = new ShieldTypeName(ShieldType.DAGA, "daga");

		public static ShieldTypeName[] shieldTypeNames = new ShieldTypeName[] {
			none, shield, daga
		};
	}

	public class ShieldTypeInfo : ItemTypeInfo {
		public ShieldType shieldType;

		public ShieldTypeInfo(ShieldType shieldType) {
			this.itemType = ItemType.SHIELD;
			this.shieldType = shieldType;
		}

		public ShieldTypeInfo() {
			this.itemType = ItemType.SHIELD;
			this.shieldType = ShieldType.NONE;
		}
	}

	/// <summary>
	/// Unlike WeaponItemDefinition, the item type comes from the caller instead of being fixed.
	/// </summary>
	public class ShieldItemDefinition : ItemBaseDefinition {
		public ShieldType subtype = ShieldType.NONE;

		public ShieldItemDefinition(ItemType type, ShieldType subtype) {
			this.type = type;
			this.subtype = subtype;
		}
	}
	#endregion
	#region Weapons


	/// <summary>
	/// "club" and "clave" both parse to CLAVE. GetWeaponTypeName returns the first name listed for
	/// a type, so CLAVE gives "club", and a type absent from the table gives null.
	/// </summary>
	public struct WeaponTypeName {
		public WeaponType type;
		public string name;

		public WeaponTypeName(WeaponType type, string name) {
			this.type = type;
			this.name = name;
		}

		public static WeaponType GetWeaponType(string str) {
			for (int a = 0; a < weaponTypeNames.Length; a++) {
				if (weaponTypeNames[a].name == str) {
					return weaponTypeNames[a].type;
				}
			}
			return WeaponType.NONE;
		}

		public static string GetWeaponTypeName(WeaponType type) {
			for (int a=0;a<weaponTypeNames.Length;a++) {
				if (weaponTypeNames[a].type == type) {
					return weaponTypeNames[a].name;
				}
			}
			return null;
		}

		public static WeaponTypeName none = new WeaponTypeName(WeaponType.NONE, "none");
		public static WeaponTypeName axe = new WeaponTypeName(WeaponType.AXE, "axe");
		public static WeaponTypeName sword = new WeaponTypeName(WeaponType.SWORD, "sword");
		public static WeaponTypeName dagger = new WeaponTypeName(WeaponType.DAGGER, "dagger");
		public static WeaponTypeName bow = new WeaponTypeName(WeaponType.BOW, "bow");
		public static WeaponTypeName staff = new WeaponTypeName(WeaponType.STAFF, "staff");
		public static WeaponTypeName club = new WeaponTypeName(WeaponType.CLAVE, "club");
		public static WeaponTypeName clave = new WeaponTypeName(WeaponType.CLAVE, "clave");

		public static WeaponTypeName[] weaponTypeNames = new WeaponTypeName[] {
			none, axe, sword, dagger, bow, staff, club, clave

		};
	}

	/// <summary>
	/// Written as skill_id, traitChanges, then type, which differs from field order; Load reads
	/// that same order and must stay in step with Save.
	/// </summary>
	public struct WeaponSaveStruct {
		public WeaponType type;
		public int skill_id;
		public int traitChanges;

		public void Save(BinaryWriter writer) {
			writer.Write(skill_id);
			writer.Write(traitChanges);
			writer.Write((int)type);
		}

		public static WeaponSaveStruct Load(BinaryReader reader) {
			WeaponSaveStruct wss = new WeaponSaveStruct();
			wss.skill_id = reader.ReadInt32();
			wss.traitChanges = reader.ReadInt32();
			wss.type = (WeaponType)reader.ReadInt32();
			return wss;
		}
	}

	public class Weapon : EquipmentItem {
		WeaponType subtype = WeaponType.NONE;

		public Weapon(string name, WeaponItemDefinition wid) : base(name, wid) {
			this.subtype = wid.subtype;
		}

		public WeaponType GetWeaponType() {
			return subtype;
		}

		/// <summary>
		/// skill_id is -1 when no skill was added, otherwise the position SkillFactory.SkillIndex
		/// reports for addedSkill in skillTable, so that same table is needed to resolve the index
		/// again.
		/// </summary>
		public WeaponSaveStruct GetWeaponSaveStruct(FactorySkillSaveStruct[] skillTable) {
			WeaponSaveStruct wss = new WeaponSaveStruct();
			wss.traitChanges = GetTraitChangesNumber();
			wss.type = subtype;
			if (addedSkill == null) {
				wss.skill_id = -1;
			}
			else {
				wss.skill_id = SkillFactory.SkillIndex(skillTable, addedSkill);
			}
			return wss;
		}
	}

	public class WeaponTypeInfo : ItemTypeInfo {
		public WeaponType weaponType;
		public WeaponTypeInfo(WeaponType weaponType) {
			this.itemType = ItemType.WEAPON;
			this.weaponType = weaponType;
		}
		public WeaponTypeInfo() {
			this.itemType = ItemType.WEAPON;
			this.weaponType = WeaponType.NONE;
		}
	}

	public class WeaponItemDefinition : ItemBaseDefinition {
		public WeaponType subtype = WeaponType.NONE;

		public WeaponItemDefinition(WeaponType subtype) {
			this.type = ItemType.WEAPON;
			this.subtype = subtype;
		}

		/// <summary>
		/// The Weapon constructor copies this definition's subtype, and SetItemData is then applied
		/// to the new item before it is returned.
		/// </summary>
		public override EquipmentItem CreateItem() {
			EquipmentItem item = new Weapon(name, this);
			SetItemData(item);
			return item;
		}

		public override EquipmentItem CreateItem(ItemSaveStruct iss) {
			EquipmentItem item = new Weapon(name, this);
			SetItemData(item);
			return item;
		}
	}
	#endregion
}
