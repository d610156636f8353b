/*
 * Loads item, equipment-set, prefix/suffix and chest definitions from one XML file into weighted
 * drop tables, then builds random or named items from them. The private constructor allocates
 * every table and calls LoadData, which reads sets, then items, then name-trait groups, then
 * chests, and finally builds the tables. SetLevel must run before any prefix or suffix is drawn,
 * because selection reads only the per-level copies it fills. Item creation sums trait changes
 * from the base definition, suffix and prefix into two shared scratch arrays: ZeroChanges clears
 * them first and CommitTraitChanges writes them to the item last. One instance is kept through
 * Init and GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace Dugen.Items
{
	public class ItemFactory
	{
		/// <summary>
		/// Maps item name to base definition for plain items and set items alike; Dictionary.Add
		/// throws on a repeated name, so names must be unique across both.
		/// </summary>
		Dictionary<string, ItemBaseDefinition> definitionsDictionary = new Dictionary<string, ItemBaseDefinition>();

		/// <summary>
		/// Indexed by ItemType. The ItemType.NONE slot also receives every loaded item, so it acts
		/// as a table of all plain items.
		/// </summary>
		DropTable<ItemDefinition>[] itemDropTables = new DropTable<ItemDefinition>[(int) ItemType.ALL];
		/// <summary>
		/// Sized by WeaponType.NONE, so NONE has no slot here; a weapon request with subtype NONE
		/// draws from itemDropTables[WEAPON] instead.
		/// </summary>
		DropTable<WeaponItemDefinition>[] weaponDropTables = new DropTable<WeaponItemDefinition>[(int) WeaponType.NONE];
		/// <summary>
		/// One table of sets per armor subtype; sets whose subtype is NONE are never added.
		/// </summary>
		DropTable<EquipmentSet>[] setDropTables = new DropTable<EquipmentSet>[(int) ArmorType.NONE];
		/// <summary>
		/// Set name to set. Items that name a set look it up here, which is why sets are loaded
		/// before items.
		/// </summary>
		Dictionary<string, EquipmentSet> setDict = new Dictionary<string, EquipmentSet>();

		DropTable<ItemTypeInfo> chestDropTable;

		// Stores chest tables for chests specified by name
		Dictionary<string, ChestTableEntry> chestTable = new Dictionary<string, ChestTableEntry>();

		// Level chest table
		DropTable<ChestTableEntry> levelChestTable;

		// secret chest
		ChestTableEntry secretChest;

		// Suffix and prefix DropTables
		Dictionary<string, NameTraitDefinition> suffixDictionary = new Dictionary<string, NameTraitDefinition>();
		Dictionary<string, NameTraitDefinition> prefixDictionary = new Dictionary<string, NameTraitDefinition>();
		/// <summary>
		/// Level-independent suffix tables per item type, filled at load time. SetLevel copies the
		/// entries whose level range fits into the matching level table, and only those copies are
		/// drawn from.
		/// </summary>
		DropTable<NameTraitDefinition>[] suffixDropTables = new DropTable<NameTraitDefinition>[(int) ItemType.ALL];
		/// <summary>
		/// A weapon suffix filtered to WEAPON with no subtype is added to every slot of this array
		/// as well as to suffixDropTables[WEAPON].
		/// </summary>
		DropTable<NameTraitDefinition>[] weaponSuffixDropTables = new DropTable<NameTraitDefinition>[(int) WeaponType.NONE];
		DropTable<NameTraitDefinition>[] prefixDropTables = new DropTable<NameTraitDefinition>[(int) ItemType.ALL];
		DropTable<NameTraitDefinition>[] weaponPrefixDropTables = new DropTable<NameTraitDefinition>[(int) WeaponType.NONE];

		// Level drop tables
		DropTable<NameTraitDefinition>[] levelSuffixDropTables = new DropTable<NameTraitDefinition>[(int) ItemType.ALL];
		/// <summary>
		/// Rebuilt by every SetLevel call and empty before the first one.
		/// </summary>
		DropTable<NameTraitDefinition>[] levelWeaponSuffixDropTables = new DropTable<NameTraitDefinition>[(int) WeaponType.NONE];
		DropTable<NameTraitDefinition>[] levelPrefixDropTables = new DropTable<NameTraitDefinition>[(int) ItemType.ALL];
		DropTable<NameTraitDefinition>[] levelWeaponPrefixDropTables = new DropTable<NameTraitDefinition>[(int) WeaponType.NONE];

		// Temporary changes storage
		TraitChangeDef[] tmpChangesAbsolute = new TraitChangeDef[(int) Trait.ALL];
		/// <summary>
		/// One slot per Trait, with trait and change type fixed in the constructor; only the values
		/// change between items.
		/// </summary>
		TraitChangeDef[] tmpChangesRelative = new TraitChangeDef[(int) Trait.ALL];


		// Total item drop
		int totalItemDrop;

		// Localisation
		Localisation locale;

		// Skill definitions
		SkillFactory skillFactory;

		// % extracting regex
		Regex percentExp = new Regex (@"([\-\+\d]+)%");

				
		/// <summary>
		/// All tables must exist before LoadData, because the loaders Add straight into them.
		/// </summary>
		ItemFactory (Localisation locale, SkillFactory skillFactory)
		{
			this.locale = locale;
			this.skillFactory = skillFactory;

			for (int i = 0; i < (int) ItemType.ALL; i++) {
				itemDropTables [i] = new DropTable<ItemDefinition> ();
				suffixDropTables [i] = new DropTable<NameTraitDefinition> ();
				prefixDropTables [i] = new DropTable<NameTraitDefinition> ();
				levelSuffixDropTables [i] = new DropTable<NameTraitDefinition> ();
				levelPrefixDropTables [i] = new DropTable<NameTraitDefinition> ();
			}

			// The array elements are written in place without construction, which works because
			// TraitChangeDef is a struct. ZeroChanges later resets only the value.
			for (int i = 0; i < (int) Trait.ALL; i++) {
				tmpChangesAbsolute [i].trait = (Trait) i;
				tmpChangesAbsolute [i].type = StatsChangeType.CHANGE_ABSOLUTE;

				tmpChangesRelative [i].trait = (Trait) i;
				tmpChangesRelative [i].type = StatsChangeType.CHANGE_RELATIVE;
			}

			for (int i = 0; i < (int) ArmorType.NONE; i++) {
				setDropTables [i] = new DropTable<EquipmentSet > ();
			}

			for (int i = 0; i < (int) WeaponType.NONE; i++) {
				weaponDropTables [i] = new DropTable<WeaponItemDefinition> ();
				weaponSuffixDropTables [i] = new DropTable<NameTraitDefinition> ();
				weaponPrefixDropTables [i] = new DropTable<NameTraitDefinition> ();
				levelWeaponSuffixDropTables [i] = new DropTable<NameTraitDefinition> ();
				levelWeaponPrefixDropTables [i] = new DropTable<NameTraitDefinition> ();
			}

			// Runs last, since loading needs every table plus the locale and skill factory already
			// stored.
			LoadData ();
		}

		/// <summary>
		/// Replaced by each Init call; GetInstance returns null until Init has run.
		/// </summary>
		static ItemFactory instance;

		public static ItemFactory Init (Localisation locale, SkillFactory skillFactory)
		{
			ItemFactory.instance = new ItemFactory (locale, skillFactory);
			return ItemFactory.instance;
		}

		public static ItemFactory GetInstance ()
		{
			return ItemFactory.instance;
		}

		// Filter nameTrait droptables per level
		void GetNameTraitsForLevel (DropTable<NameTraitDefinition> to, DropTable<NameTraitDefinition> from, int level)
		{
			// Clearing first keeps entries from the previous level out of the new table.
			to.Clear ();
			List<DropStruct<NameTraitDefinition>> list = from.GetAllDrops ();
			foreach (var p in list) {
				// The range check is inclusive at both ends. With the loader defaults of minLevel
				// 0 and maxLevel 99 a trait passes at every level from 0 to 99; a trait with range
				// 10 to 20 is left out at level 5.
				if (level >= p.obj.minLevel && level <= p.obj.maxLevel) {
					to.Add (p.obj, p.drop);
				}
			}

			// The table is built again after filling; the load-time Build covered only the source
			// tables.
			to.Build ();
		}


		/// <summary>
		/// Must be called before random prefixes or suffixes are drawn, and again whenever the
		/// level changes, because the Select methods read only these filtered tables.
		/// </summary>
		public void SetLevel (int level)
		{
			for (int i = 0; i < (int) ItemType.ALL; i++) {
				GetNameTraitsForLevel (levelSuffixDropTables [i], suffixDropTables [i], level);		
				GetNameTraitsForLevel (levelPrefixDropTables [i], prefixDropTables [i], level);		
			}

			for (int i = 0; i < (int) WeaponType.NONE; i++) {
				GetNameTraitsForLevel (levelWeaponSuffixDropTables [i], weaponSuffixDropTables [i], level);		
				GetNameTraitsForLevel (levelWeaponPrefixDropTables [i], weaponPrefixDropTables [i], level);		
			}
		}

		/// <summary>
		/// Both scratch arrays have Trait.ALL entries, so one loop clears both.
		/// </summary>
		public void ZeroChanges ()
		{
			for (int i = 0; i < tmpChangesAbsolute.Length; i++) {
				tmpChangesAbsolute [i].value = 0;
				tmpChangesRelative [i].value = 0;
			}
		}

		/// <summary>
		/// Adds each change to the scratch slot for its trait, so sources add up. An absolute +5
		/// from the base item and an absolute +3 from a suffix on the same trait give one entry of
		/// 8. Any type other than CHANGE_ABSOLUTE is summed as relative.
		/// </summary>
		public void UpdateTraitChanges (TraitChangeDef [] changes)
		{
			for (int i = 0; i < changes.Length; i++) {
				TraitChangeDef t = changes [i];
				
				// Trait.ALL is skipped; it equals the array length and would index past the end.
				if (t.trait == Trait.ALL) {
					continue;
				}

				if (t.type == StatsChangeType.CHANGE_ABSOLUTE) {
					tmpChangesAbsolute [(int) t.trait].value += t.value;				
				} else {
					tmpChangesRelative [(int) t.trait].value += t.value;				
				}
			}
		}
		
		/// <summary>
		/// Counts the non-zero values. Changes that cancel, such as +5 and -5 on one trait, count
		/// as none and so are dropped from the item.
		/// </summary>
		public int CountTraitChanges (TraitChangeDef [] changes)
		{
			int count = 0;

			for (int i = 0; i < changes.Length; i++) {
				if (changes [i].value != 0) {
					count++;
				}
			}

			return count;
		}
		
		/// <summary>
		/// Turns the scratch sums into the item's final trait list, with absolute changes first in
		/// trait order and then relative ones. Filling stops once pos reaches
		/// TraitChangeDef.MAX_TRAIT_CHANGES.
		/// </summary>
		public void CommitTraitChanges (EquipmentItem item)
		{
			int totalChanges = 0;
			int pos = 0;

			totalChanges = CountTraitChanges (tmpChangesAbsolute);
			totalChanges += CountTraitChanges (tmpChangesRelative);

			// With no non-zero sums, SetTraitChanges is never called and the item keeps whatever
			// trait changes it had.
			if (totalChanges == 0) {
				return;
			}

			TraitChange [] changes = new TraitChange[totalChanges];

			for (int i = 0; i < tmpChangesAbsolute.Length; i++) {
				if (tmpChangesAbsolute [i].value != 0) {
					changes [pos] = new TraitChange (tmpChangesAbsolute [i].trait, 
			                                tmpChangesAbsolute [i].value,
			                                StatsChangeType.CHANGE_ABSOLUTE);
					pos++;

					if (pos == TraitChangeDef.MAX_TRAIT_CHANGES) {
						break;
					}
				}
			}

			// Relative changes go in only if the absolute ones left room under the cap.
			if (pos < TraitChangeDef.MAX_TRAIT_CHANGES) {

				for (int i = 0; i < tmpChangesRelative.Length; i++) {
					if (tmpChangesRelative [i].value != 0) {
						changes [pos] = new TraitChange (tmpChangesRelative [i].trait, 
			                                tmpChangesRelative [i].value,
			                                StatsChangeType.CHANGE_RELATIVE);
						pos++;
	
						if (pos == TraitChangeDef.MAX_TRAIT_CHANGES) {
							break;
						}
					}
				}
			}

			item.SetTraitChanges (changes);
		}

		/// <summary>
		/// Resolves the level's chest names to loaded chest entries, keeping their weights. Names
		/// missing from chestTable are dropped without notice. A null list leaves no level table,
		/// and CreateRandomChestItem then falls back to chestDropTable.
		/// </summary>
		public void SetChestTable (DropTable<string> levelChests, string secret)
		{
			// The explicit null covers a null secret, where TryGetValue is skipped; an unknown
			// name also leaves no secret chest.
			if (secret == null || chestTable.TryGetValue (secret, out secretChest) == false) {
				secretChest = null;
			}

			if (levelChests == null) {
				levelChestTable = null;
				return;
			}

			DungeonObjectEnumerator<DropStruct<string>> enumerator = levelChests.GetAllDropsEnumerator ();

			if (enumerator == null) {
				levelChestTable = null;
				return;
			}

			levelChestTable = new DropTable<ChestTableEntry> ();
			
			DropStruct<string> p = enumerator.Reset ();
			ChestTableEntry chest = null;

			// Count is read once, and each Next call yields the following name and weight pair.
			for (int i = enumerator.Count(), j = 0; j < i; j++) {
				p = enumerator.Next();
				if (chestTable.TryGetValue (p.obj, out chest)) {
					levelChestTable.Add (chest, p.drop);
				}
			}
			
			levelChestTable.Build ();
		}

		/// <summary>
		/// ArmorType.NONE has no slot in setDropTables, so it yields no set.
		/// </summary>
		public EquipmentSet SelectArmorSet (ArmorTypeInfo atype)
		{
			if (atype.armorType == ArmorType.NONE) {
				return null;
			}
			return setDropTables [(int) atype.armorType].Get ();
		}
		
		/// <summary>
		/// Draws from the per-level table, which is empty before the first SetLevel call.
		/// </summary>
		public NameTraitDefinition SelectSuffix (ItemTypeInfo idef)
		{
			return levelSuffixDropTables [(int) idef.itemType].Get ();
		}

		public NameTraitDefinition SelectSuffix (Item item)
		{
			return levelSuffixDropTables [(int) item.GetItemType ()].Get ();
		}
		
		public NameTraitDefinition SelectPrefix (ItemTypeInfo idef)
		{
			return levelPrefixDropTables [(int) idef.itemType].Get ();
		}

		public NameTraitDefinition SelectPrefix (Item item)
		{
			return levelPrefixDropTables [(int) item.GetItemType ()].Get ();
		}

		/// <summary>
		/// A weapon with no subtype uses the suffix table for idef's item type directly. A subtype
		/// whose level table gives nothing falls back to that same general table.
		/// </summary>
		public NameTraitDefinition SelectWeaponSuffix (WeaponTypeInfo idef)
		{
			if (idef.weaponType == WeaponType.NONE) {
				return SelectSuffix (idef);
			}

			NameTraitDefinition result = levelWeaponSuffixDropTables [(int) idef.weaponType].Get ();

			if (result == null) {
				return SelectSuffix (idef);
			}

			return result;
		}
		
		/// <summary>
		/// Same fallback scheme as SelectWeaponSuffix, applied to prefixes.
		/// </summary>
		public NameTraitDefinition SelectWeaponPrefix (WeaponTypeInfo idef)
		{
			if (idef.weaponType == WeaponType.NONE) {
				return SelectPrefix (idef);
			}

			NameTraitDefinition result = levelWeaponPrefixDropTables [(int) idef.weaponType].Get ();

			if (result == null) {
				return SelectPrefix (idef);
			}

			return result;
		}

		/// <summary>
		/// Returns null for a name that is not a loaded suffix.
		/// </summary>
		public NameTraitDefinition GetSuffixDefinition (string name)
		{
			NameTraitDefinition nd = null;

			if (suffixDictionary.TryGetValue (name, out nd)) {
				return nd;
			}

			return null;
		}
		
		public ItemBaseDefinition GetItemDefinition (string name)
		{
			ItemBaseDefinition ibd = null;

			if (definitionsDictionary.TryGetValue (name, out ibd)) {
				return ibd;
			}

			return null;
		}

		/// <summary>
		/// Creates the item, sets its translated display name and any skill from the definition,
		/// then adds the definition's trait changes to the scratch sums without committing them.
		/// Callers must call ZeroChanges before it and CommitTraitChanges after it, as CreateItem
		/// and CreateNamedItemComplete do.
		/// </summary>
		public EquipmentItem CreateBaseItem (ItemBaseDefinition startItem)
		{
			EquipmentItem item = startItem.CreateItem ();
			string visibleName = locale.Translate (item.GetName ());
			item.SetVisibleName (visibleName);

			Skill addedSkill = startItem.GetSkill ();

			if (addedSkill != null) {
				item.SetAddedSkill (addedSkill);
			}

			UpdateTraitChanges (startItem.traitChanges);

			return item;
		}
		
		/// <summary>
		/// Draws a weighted set of the requested armor subtype, then takes that set's piece for the
		/// requested slot. A helmet request of a given subtype returns the drawn set's helmet, or
		/// null if the set has none.
		/// </summary>
		public EquipmentItem CreateArmorItem (ArmorTypeInfo itemTypeInfo)
		{
			EquipmentSet set = SelectArmorSet (itemTypeInfo);

			if (set == null) {
				return null;
			}

			ItemBaseDefinition idef = null;

			// Any item type other than these five leaves idef null, and the method returns null.
			switch (itemTypeInfo.itemType) {
				case ItemType.ARMOR:
					idef = set.armor;
					break;
				case ItemType.RING:
					idef = set.ring;
					break;
				case ItemType.AMULET:
					idef = set.amulet;
					break;
				case ItemType.HELMET:
					idef = set.helmet;
					break;
				case ItemType.BOOTS:
					idef = set.boots;
					break;
			}

			EquipmentItem item = null;

			if (idef != null) {
				item = CreateBaseItem (idef);
			}

			return item;
		}

		/// <summary>
		/// With no subtype, any weapon is drawn from the WEAPON slot. The cast holds because
		/// ProcessItemDefinition builds every WEAPON entry as a WeaponItemDefinition.
		/// </summary>
		public EquipmentItem CreateWeaponItem (WeaponTypeInfo itemTypeInfo)
		{
			WeaponItemDefinition idef = null;

			if (itemTypeInfo.weaponType == WeaponType.NONE) {
				idef = (WeaponItemDefinition) itemDropTables [(int) ItemType.WEAPON].Get ();
			} else {
				idef = weaponDropTables [(int) itemTypeInfo.weaponType].Get ();
			}

			if (idef == null) {
				return null;
			}

			return CreateBaseItem (idef);
		}
		
		/// <summary>
		/// itemTypeInfo is not read, so any shield may be drawn by weight whatever subtype was
		/// asked for.
		/// </summary>
		public EquipmentItem CreateShieldItem (ItemTypeInfo itemTypeInfo)
		{
			ShieldItemDefinition idef = (ShieldItemDefinition) itemDropTables [(int) ItemType.SHIELD].Get ();
			
			if (idef == null) {
				return null;
			}
			
			return CreateBaseItem (idef);
		}

		/// <summary>
		/// Unknown chest names return null with hidden false. When the chest is found, hidden is
		/// set from it before the item-type check, so it is set even when no item comes out.
		/// </summary>
		public Item CreateItemForChest (string chestName, out bool hidden)
		{
			ChestTableEntry chest = null;
			hidden = false;

			if (chestTable.TryGetValue (chestName, out chest) == false) {
				return null;
			}

			if (chest == null) {
				return null;
			}

			ItemTypeInfo iType = chest.SelectItem ();

			bool isSuffix = chest.IsSuffix ();
			bool isPrefix = chest.IsPrefix ();
			bool isCursed = chest.IsCursed ();
			hidden = chest.IsHidden ();

			if (iType == null) {
				return null;
			}

			return CreateItem (iType, isPrefix, isSuffix, isCursed);
		}

		/// <summary>
		/// Uses the chest chosen by SetChestTable; returns null when there is none.
		/// </summary>
		public Item CreateSecretChest (out bool hidden)
		{
			hidden = false;

			if (secretChest == null) {
				return null;
			}

			ItemTypeInfo iType = null;

			bool isSuffix = false;
			bool isPrefix = false;
			bool isCursed = false;

			iType = secretChest.SelectItem ();
			isSuffix = secretChest.IsSuffix ();
			isPrefix = secretChest.IsPrefix ();
			hidden = secretChest.IsHidden ();
			isCursed = secretChest.IsCursed ();

			if (iType == null) {
				return null;
			}

			return CreateItem (iType, isPrefix, isSuffix, isCursed);
		}
		
		/// <summary>
		/// A level chest table, when set, takes precedence. The chestDropTable fallback draws only
		/// an item type, so those items get no prefix, suffix, curse or hidden flag.
		/// </summary>
		public Item CreateRandomChestItem (out bool hidden)
		{
			ItemTypeInfo iType = null;
			
			bool isSuffix = false;
			bool isPrefix = false;
			bool isCursed = false;

			hidden = false;

			if (levelChestTable != null) {
				ChestTableEntry chest = levelChestTable.Get ();
				if (chest != null) {
					iType = chest.SelectItem ();
					isSuffix = chest.IsSuffix ();
					isPrefix = chest.IsPrefix ();
					hidden = chest.IsHidden ();
					isCursed = chest.IsCursed ();
				}
			} else if (chestDropTable != null) {
				iType = chestDropTable.Get ();
			}
			
			if (iType == null) {
				return null;
			}
			
			return CreateItem (iType, isPrefix, isSuffix, isCursed);
		}

		/// <summary>
		/// Leaves the scratch sums uncommitted; within CreateItem the caller zeroes and commits
		/// them around this call.
		/// </summary>
		public EquipmentItem CreateNamedItem (string name)
		{
			ItemBaseDefinition idef = null;

			if (definitionsDictionary.TryGetValue (name, out idef) == false) {
				return null;
			}

			return CreateBaseItem (idef);
		}

		// Create named item by it's name
		public EquipmentItem CreateNamedItemComplete (string name)
		{
			ItemBaseDefinition baseItem = null;

			if (definitionsDictionary.TryGetValue (name, out baseItem) == false) {
				return null;
			}

			// Same zero, create and commit sequence as CreateItem, but with no prefix or suffix
			// drawn.
			ZeroChanges ();
			EquipmentItem item = CreateBaseItem (baseItem);
			CommitTraitChanges (item);
			item.UpdatePrefixSuffix (locale);

			return item;
		}

		// Handle named item creation, this is after it's base item
		// [stats] was created
		public NameTraitDefinition SelectPrefixForNamed (EquipmentItem item, ItemType itemType)
		{
			// Armor, ring, amulet, helmet and boots use their type's prefix table. A weapon uses
			// its definition's subtype. Shields and every other type get no prefix here.
			switch (itemType) {
				case ItemType.ARMOR:
				case ItemType.RING:
				case ItemType.AMULET:
				case ItemType.HELMET:
				case ItemType.BOOTS:
					return SelectPrefix (item);
				case ItemType.WEAPON:
					// If the base definition is not a WeaponItemDefinition, the break below leads
					// to null.
					WeaponItemDefinition wdef = item.GetBaseItem () as WeaponItemDefinition;
					
					if (wdef != null) {
						WeaponTypeInfo stype = new WeaponTypeInfo (wdef.subtype);
						return SelectWeaponPrefix (stype);
					}

					break;	
					
			}

			return null;
		}

		public NameTraitDefinition SelectSuffixForNamed (EquipmentItem item, ItemType itemType)
		{
			// Unlike prefixes, shields can get a suffix here. Armor, helmet, boots, ring, shield
			// and amulet all use their type's suffix table.
			switch (itemType) {
				case ItemType.ARMOR:
				case ItemType.HELMET:
				case ItemType.BOOTS:
					return SelectSuffix (item);
				case ItemType.WEAPON:
					WeaponItemDefinition wdef = item.GetBaseItem () as WeaponItemDefinition;
					
					if (wdef != null) {
						WeaponTypeInfo stype = new WeaponTypeInfo (wdef.subtype);
						return SelectWeaponSuffix (stype);
					}
					
					break;	
				case ItemType.RING:
				case ItemType.SHIELD:
				case ItemType.AMULET:
					return SelectSuffix (item);
				
			}

			return null;
		}
		
		/// <summary>
		/// Gives fixed amounts: 1 for an experience ball and 10 for HP or MP balls. Other loot
		/// types return null. The cast throws if iti is not a LootTypeInfo.
		/// </summary>
		public Item CreateLoot (ItemTypeInfo iti)
		{
			LootTypeInfo ltype = (LootTypeInfo) iti;
			
			switch (ltype.lootType) {
				case LootType.EXPBALL:
					return CreateExpBall (1);

				case LootType.HPBALL:
					return CreateHPBall (10);

				case LootType.MPBALL:
					return CreateMPBall (10);
				
			}
			
			return null;
		}

		/// <summary>
		/// The main creation path. It dispatches on the item type, builds the base item, draws the
		/// requested suffix and prefix, sums all trait changes, commits them and then sets names
		/// and the curse flag.
		/// </summary>
		public Item CreateItem (ItemTypeInfo itemTypeInfo, bool isPrefix, bool isSuffix, bool isCursed)
		{
			EquipmentItem item = null;
			
			NameTraitDefinition suffix = null;
			NameTraitDefinition prefix = null;

			// Clears the previous item's sums so they do not carry into this one.
			ZeroChanges ();
	
			switch (itemTypeInfo.itemType) {
				case ItemType.ARMOR:
				case ItemType.RING:
				case ItemType.AMULET:
				case ItemType.HELMET:
				case ItemType.BOOTS:
				{
					ArmorTypeInfo atype = (ArmorTypeInfo) itemTypeInfo;
					item = CreateArmorItem (atype);

					// For armor-like items, the prefix and suffix are drawn only if a base item
					// was created.
					if (isSuffix && item != null) {
						suffix = SelectSuffix (item);
					}

					if (isPrefix && item != null) {
						prefix = SelectPrefix (item);
					}

					break;
				}

				case ItemType.WEAPON:
				{
					WeaponTypeInfo wtype = (WeaponTypeInfo) itemTypeInfo;
					item = CreateWeaponItem (wtype);

					if (isSuffix) {
						suffix = SelectWeaponSuffix (wtype);
					}
						
					if (isPrefix) {
						prefix = SelectWeaponPrefix (wtype);
					}
					break;
				}

				// Shields get neither suffix nor prefix on this path; isPrefix and isSuffix are
				// not read.
				case ItemType.SHIELD:
				{
					item = CreateShieldItem (itemTypeInfo);
					suffix = null;
					break;
				}

				// Loot and potions return at once, so they skip trait changes, naming and the
				// curse flag.
				case ItemType.LOOT:	
				{
					return CreateLoot (itemTypeInfo);
				}

				case ItemType.POTION:
				{
					return CreatePotion (itemTypeInfo);
				}

				// An ItemType.NONE request only works through a NamedItemTypeInfo. Anything else
				// leaves item null and returns null.
				case ItemType.NONE: // item by name
				{
					NamedItemTypeInfo niti = itemTypeInfo as NamedItemTypeInfo;
					if (niti != null) {
						item = CreateNamedItem (niti.itemName);

						if (item != null) {
							ItemType itemType = item.GetItemType ();

							if (isSuffix) {
								suffix = SelectSuffixForNamed (item, itemType);
							}

							if (isPrefix) {
								prefix = SelectPrefixForNamed (item, itemType);
							}
						} else {
							Logger.Log ("unknown named item: {0}", niti.itemName);
						}
					} 

					break;
				}
			}

			if (item == null) {
				return null;
			}

			// The suffix is applied before the prefix. When both carry a skill, SetAddedSkill is
			// called for the suffix's skill first and then the prefix's.
			if (suffix != null) {
				UpdateTraitChanges (suffix.traitChanges);
				item.SetSuffix (suffix.name);
				Skill s = suffix.GetSkill ();

				if (s != null) {
					item.SetAddedSkill (s);
				}
			}

			if (prefix != null) {
				UpdateTraitChanges (prefix.traitChanges);
				item.SetPrefix (prefix.name);
				Skill s = prefix.GetSkill ();

				if (s != null) {
					item.SetAddedSkill (s);
				}
			}


			// Committed only after the base, suffix and prefix changes have all been summed. The
			// display name is updated after the prefix and suffix names are set.
			CommitTraitChanges (item);
			item.UpdatePrefixSuffix (locale);

			if (isCursed) {
				item.SetFlag (ItemFlags.ITEM_CURSED);
			}
			
			return item;
		}

		/// <summary>
		/// value is the ball's amount; for HP and MP balls the same parameter is named
		/// turnsToDeath.
		/// </summary>
		public DungeonBall CreateExpBall (int value)
		{
			return new DungeonBall (value, LootType.EXPBALL);
		}
		
		public DungeonBall CreateHPBall (int turnsToDeath)
		{
			return new DungeonBall (turnsToDeath, LootType.HPBALL);
		}
		
		public DungeonBall CreateMPBall (int turnsToDeath)
		{
			return new DungeonBall (turnsToDeath, LootType.MPBALL);
		}
		
		/// <summary>
		/// Returns null when the type info is not a PotionTypeInfo; otherwise creates a potion of
		/// the requested potion type.
		/// </summary>
		public Potion CreatePotion (ItemTypeInfo itemTypeInfo)
		{
			PotionTypeInfo ptype = itemTypeInfo as PotionTypeInfo;

			if (ptype == null) {
				return null;
			}

			return new Potion (0, ptype.potionType);
		}

		public Potion CreatePotion (PotionSaveStruct pss)
		{
			return new Potion (pss);
		}

		public Item CreateLoot (LootType lootType, int value)
		{
			return new DungeonBall (value, lootType);
		}

		/// <summary>
		/// Rebuilds an item from explicit parts. It bypasses the drop tables and the scratch sums,
		/// and sets prefix, suffix and trait list directly.
		/// </summary>
		public EquipmentItem CreateEquipmentItem (ItemBaseDefinition idef, string prefix, string suffix, TraitChange [] tdef)
		{
			EquipmentItem item = idef.CreateItem ();
			string visibleName = locale.Translate (item.GetName ());
			item.SetVisibleName (visibleName);

			item.SetSuffix (suffix);
			item.SetPrefix (prefix);
			item.SetTraitChanges (tdef);
			item.UpdatePrefixSuffix (locale);
			
			return item;
		}

		/// <summary>
		/// Like the overload above, but creates the item from a save struct, takes prefix and
		/// suffix from it and restores its flags.
		/// </summary>
		public EquipmentItem CreateEquipmentItem (ItemBaseDefinition idef, ItemSaveStruct iss, TraitChange [] tdef)
		{
			EquipmentItem item = idef.CreateItem (iss);
			string visibleName = locale.Translate (item.GetName ());
			item.SetVisibleName (visibleName);
			
			item.SetSuffix (iss.suffix);
			item.SetPrefix (iss.prefix);
			item.SetTraitChanges (tdef);
			item.UpdatePrefixSuffix (locale);
			item.SetFlags (iss.flags);
			return item;
		}
		
		/// <summary>
		/// Returns null for an unknown set name, so the set must be loaded before any item that
		/// names it.
		/// </summary>
		EquipmentSet GetEquipmentSet (string name)
		{
			EquipmentSet eset = null;

			if (setDict.TryGetValue (name, out eset)) {
				return eset;
			}

			return null;
		}

		/// <summary>
		/// Fixed name per weapon subtype; any other subtype gives null.
		/// </summary>
		public static string GetProtoWeaponName (WeaponItemDefinition wdef)
		{
			switch (wdef.subtype) {
				case WeaponType.AXE:
					return "axe";

				case WeaponType.BOW:
					return "bow";

				case WeaponType.CLAVE:
					return "clave";
				
				case WeaponType.DAGGER:
					return "dagger";

				case WeaponType.STAFF:
					return "staff";

				case WeaponType.SWORD:
					return "sword";

			}

			return null;
		}

		/// <summary>
		/// Maps each armor subtype to a helmet name; any other subtype gives null. The armor and
		/// boots variants below follow the same pattern.
		/// </summary>
		public static string GetProtoHelmetName (ArmorItemDefinition adef)
		{
			switch (adef.subtype) {
				case ArmorType.CLOTH:
					return "hood";

				case ArmorType.LIGHT:
					return "helmet";
				
				case ArmorType.HEAVY:
					return "heavy_helmet";

			}

			return null;
		}

		public static string GetProtoArmorName (ArmorItemDefinition adef)
		{
			switch (adef.subtype) {
				case ArmorType.CLOTH:
					return "robe";

				case ArmorType.LIGHT:
					return "armor";
				
				case ArmorType.HEAVY:
					return "heavy_armor";

			}

			return null;
		}

		public static string GetProtoBootsName (ArmorItemDefinition adef)
		{
			switch (adef.subtype) {
				case ArmorType.CLOTH:
					return "sandals";

				case ArmorType.LIGHT:
					return "boots";
				
				case ArmorType.HEAVY:
					return "heavy_boots";

			}

			return null;
		}

		/// <summary>
		/// Fixed name per shield subtype; any other subtype gives null.
		/// </summary>
		public static string GetProtoShieldName (ShieldItemDefinition sdef)
		{
			switch (sdef.subtype) {
				case ShieldType.SHIELD:
					return "shield";

				case ShieldType.DAGA:
					return "daga";								

			}

			return null;
		}

		/// <summary>
		/// Dispatches on item type. The casts rely on ProcessItemDefinition creating
		/// ArmorItemDefinition, ShieldItemDefinition and WeaponItemDefinition for those types.
		/// Other types give null.
		/// </summary>
		public static string GetProtoItemName (ItemDefinition idef)
		{
			switch (idef.type) {
				case ItemType.AMULET:
					return "amulet";

				case ItemType.SHIELD:
					return GetProtoShieldName ((ShieldItemDefinition) idef);

				case ItemType.RING:
					return "ring";

				case ItemType.POTION:
					return "potion";

				case ItemType.BOOTS:
					return GetProtoBootsName ((ArmorItemDefinition) idef);

				case ItemType.ARMOR:
					return GetProtoArmorName ((ArmorItemDefinition) idef);

				case ItemType.HELMET:
					return GetProtoHelmetName ((ArmorItemDefinition) idef);

				case ItemType.WEAPON:
					return GetProtoWeaponName ((WeaponItemDefinition) idef);
			}

			return null;
		}

		/// <summary>
		/// Turns a type string and optional subtype string into a typed request. An unrecognised
		/// type gives null unless the type string is "name", in which case the subtype is used as
		/// an item name. For the other types, a null subtype becomes that type's NONE value, which
		/// the creation methods treat as any subtype where they support it.
		/// </summary>
		public static ItemTypeInfo GetItemTypeInfo (string strType, string strSubtype)
		{
			ItemType type = ItemTypeName.GetItemType (strType);

			if (type == ItemType.NONE) {
				
				if (strType != "name") {
					return null;
				}
				return new NamedItemTypeInfo (strSubtype);
			}

			switch (type) {
				case ItemType.WEAPON:
				{
					WeaponTypeInfo wtype = new WeaponTypeInfo ();
					if (strSubtype != null) {
						wtype.weaponType = WeaponTypeName.GetWeaponType (strSubtype);
					} else {
						wtype.weaponType = WeaponType.NONE;
					}
					return wtype;
				}

				case ItemType.SHIELD:
				{
					ShieldTypeInfo stype = new ShieldTypeInfo ();
					if (strSubtype != null) {
						stype.shieldType = ShieldTypeName.GetShieldType (strSubtype);
					} else {
						stype.shieldType = ShieldType.NONE;
					}
					return stype;
				}

				case ItemType.ARMOR:
				case ItemType.RING:
				case ItemType.AMULET:
				case ItemType.HELMET:
				case ItemType.BOOTS:
				{
					ArmorTypeInfo atype = new ArmorTypeInfo (type);
					
					if (strSubtype != null) {
						atype.armorType = ArmorTypeName.GetArmorType (strSubtype);
					} else {
						atype.armorType = ArmorType.NONE;
					}
					return atype;
				}

				case ItemType.LOOT:	
				{
					LootTypeInfo ltype = new LootTypeInfo ();
					if (strSubtype != null) {
						ltype.lootType = LootTypeName.GetLootType (strSubtype);
					} else {
						ltype.lootType = LootType.NONE;
					}
					
					return ltype;
				}
				case ItemType.POTION:	
				{
					PotionTypeInfo ptype = new PotionTypeInfo ();
					if (strSubtype != null) {
						ptype.potionType = PotionTypeName.GetPotionType (strSubtype);
					} else {
						ptype.potionType = PotionType.NONE;
					}
					return ptype;
				}
			}

			return null;
		}

		// NameTrait is suffix or prefix
		public NameTraitDefinition ProcessNameTrait (XElement definition)
		{
			// A name trait without a name is rejected, and both group loaders skip a null result.
			string nameTraitName = XMLParser.GetStringValue (definition, "name", null);

			if (nameTraitName == null) {
				return null;
			}

			// Defaults are a weight of 1 and a level range of 0 to 99.
			int drop = XMLParser.GetIntValue (definition, "drop", 1);
			NameTraitDefinition ntrait = new NameTraitDefinition (nameTraitName, drop);

			ntrait.minLevel = XMLParser.GetIntValue (definition, "minLevel", 0);
			ntrait.maxLevel = XMLParser.GetIntValue (definition, "maxLevel", 99);

			// Read trait changes
			{
				XName traitName = XName.Get ("trait");
				// Descendants picks up trait elements at any depth, unlike ProcessItemDefinition,
				// which reads only direct children.
				var traits = definition.Descendants (traitName);

				foreach (XElement trait in traits) {
					bool processed;
					TraitChangeDef tdef = ProcessTraitDefinition (trait, out processed);

					if (processed) {
						ntrait.AddTrait (tdef);
					}
				}

				XName resistanceName = XName.Get ("resistance");
				var resistances = definition.Descendants (resistanceName);

				foreach (XElement resistance in resistances) {
					bool processed;
					TraitChangeDef tdef = ProcessResistanceDefinition (resistance, out processed);

					if (processed) {
						ntrait.AddTrait (tdef);
					}
				}

				// Only the first direct skill child is read; a skill name the factory does not
				// know is ignored.
				XElement skill = definition.Element ("skill");

				if (skill != null) {

					string skillName = XMLParser.GetStringValue (skill, "name", null);

					Skill s = skillFactory.GetSkill (skillName);

					if (s != null) {
						ntrait.SetSkill (s);
					}
				}

				// The for filters decide which drop tables the trait joins. A trait with no usable
				// filter is kept only in the name dictionary and is never drawn at random.
				XName filterName = XName.Get ("for");
				var filters = definition.Descendants (filterName);

				foreach (XElement filter in filters) {
					// The type attribute is required; reading Value on a missing attribute throws.
					string type = filter.Attribute ("type").Value;
					XAttribute subtypeAttr = filter.Attribute ("subtype");
					ItemTypeInfo iti;

					if (subtypeAttr != null) {
						iti = GetItemTypeInfo (type, subtypeAttr.Value);
					} else {
						iti = GetItemTypeInfo (type, null);
					}

					if (iti != null) {
						ntrait.AddTypeFilter (iti);
					}
				}
			}

			return ntrait;
		}
		
		/// <summary>
		/// A plain integer is an absolute change and a number followed by % is a relative one. "12"
		/// gives absolute 12, "+10%" gives relative 10 after int.Parse of "+10", and text matching
		/// neither leaves processed false.
		/// </summary>
		public TraitChangeDef ProcessTraitDefinition (XElement trait, out bool processed)
		{
			TraitChangeDef trdef = new TraitChangeDef ();

			// Read trait type
			string traitName = XMLParser.GetStringValue (trait, "name");
			trdef.trait = TraitName.GetTrait (traitName);

			// Read value element
			string strValue = XMLParser.GetStringValue (trait, "value");
			
			processed = false;

			// Try absolute change type
			if (int.TryParse (strValue, out trdef.value)) {
				trdef.type = StatsChangeType.CHANGE_ABSOLUTE;
				processed = true;
			} else {
				// Try relative change type
				Match match = percentExp.Match (strValue);

				if (match.Success) {
					trdef.value = int.Parse (match.Groups [1].Value);
					trdef.type = StatsChangeType.CHANGE_RELATIVE;
					processed = true;
				}
			}

			return trdef;
		}
			
		/// <summary>
		/// A resistance without a type is rejected. Its value defaults to 1 and is always an
		/// absolute change.
		/// </summary>
		public TraitChangeDef ProcessResistanceDefinition (XElement resistance, out bool processed)
		{
			TraitChangeDef resdef = new TraitChangeDef ();
			string resType = XMLParser.GetStringValue (resistance, "type", null); // better be

			if (resType == null) {
				processed = false;
				return resdef;
			}
			
			resdef.trait = ResistanceName.GetResistance (resType);
			resdef.value = XMLParser.GetIntValue (resistance, "value", 1);
			resdef.type = StatsChangeType.CHANGE_ABSOLUTE;
			processed = true;
			return resdef;
		}

		// Base items definitions
		public ItemBaseDefinition ProcessItemDefinition (XElement definition)
		{
			// Unknown or non-equipment types fall to the default branch. The result may have type
			// NONE, and LoadItemsData then skips it.
			string strType = XMLParser.GetStringValue (definition, "type", null);

			ItemType type = ItemTypeName.GetItemType (strType);
			ItemBaseDefinition resultItem = null;

			switch (type) {
				case ItemType.WEAPON:
				{
					// For weapons, the subtype attribute is required; reading Value on a missing
					// attribute throws.
					WeaponType subtype = WeaponTypeName.GetWeaponType (definition.Attribute ("subtype").Value);
					resultItem = new WeaponItemDefinition (subtype);
				}
				break;

				case ItemType.ARMOR:
				case ItemType.RING:
				case ItemType.AMULET:
				case ItemType.HELMET:
				case ItemType.BOOTS:
				{
					string strType2 = XMLParser.GetStringValue (definition, "subtype", null);
					ArmorType subtype = ArmorTypeName.GetArmorType (strType2);
					resultItem = new ArmorItemDefinition (type, subtype);
				}
				break;

				case ItemType.SHIELD:
				{
					string strType3 = XMLParser.GetStringValue (definition, "subtype", null);
					ShieldType subtype = ShieldTypeName.GetShieldType (strType3);
					resultItem = new ShieldItemDefinition (type, subtype);
				}
				break;

				default:
					resultItem = new ItemBaseDefinition ();
					resultItem.type = type;
					break;
			}

			resultItem.name = XMLParser.GetStringValue (definition, "name", null);
			resultItem.drop = XMLParser.GetIntValue (definition, "drop", 1);			

			totalItemDrop += resultItem.drop;


			// This skill is added by item
			XElement skill = definition.Element ("skill");

			if (skill != null) {

				string name = XMLParser.GetStringValue (skill, "name", null);

				Skill s = skillFactory.GetSkill (name);

				if (s != null) {
					resultItem.SetSkill (s);
				}
			}

			resultItem.unique = XMLParser.GetBoolValue (definition, "unique", false);

			// The set must already be loaded, or the lookup returns null and the item gets no set.
			string eSetName = XMLParser.GetStringValue (definition, "set", null);

			if (eSetName != null) {
				resultItem.equipmentSet = GetEquipmentSet (eSetName);
			}

			{
				XName traitName = XName.Get ("trait");
				// Elements reads only direct children, so traits nested deeper are not counted for
				// base items.
				var traits = definition.Elements (traitName);

				foreach (XElement trait in traits) {
					bool processed;
					TraitChangeDef tdef = ProcessTraitDefinition (trait, out processed);

					if (processed) {
						resultItem.AddTrait (tdef);
					}
				}

				XName resistanceName = XName.Get ("resistance");
				var resistances = definition.Elements (resistanceName);
			
				foreach (XElement resistance in resistances) {
					bool processed;
					TraitChangeDef tdef = ProcessResistanceDefinition (resistance, out processed);

					if (processed) {
						resultItem.AddTrait (tdef);
					}
				}
			}

			return resultItem;
		}
		
		
		/// <summary>
		/// The order matters: sets come before items so set names resolve, and BuildDropTables runs
		/// after every table has been filled.
		/// </summary>
		public void LoadData ()
		{
			XDocument df = XMLParser.OpenXML ("Content/data/Items.xml");
			LoadEquipmentSets (df);
			LoadItemsData (df);
			LoadFiltersData (df);
			LoadChestsData (df);
			BuildDropTables ();
		}

		/// <summary>
		/// Builds only the load-time tables. Level prefix and suffix tables are built by SetLevel,
		/// and the level chest table by SetChestTable.
		/// </summary>
		public void BuildDropTables ()
		{
			for (int i = 0; i < (int) ItemType.ALL; i++) {
				itemDropTables [i].Build();

				suffixDropTables [i].Build ();
				prefixDropTables [i].Build ();
			}

			for (int i = 0; i < (int) ArmorType.NONE; i++) {
				setDropTables [i].Build ();
			}
			
			for (int i = 0; i < (int) WeaponType.NONE; i++) {
				weaponDropTables [i].Build ();
				weaponSuffixDropTables [i].Build ();
				weaponPrefixDropTables [i].Build ();
			}
			
			foreach (ChestTableEntry cte in chestTable.Values) {
				cte.Build ();
			}
		}

		/// <summary>
		/// Each item joins its type table, the all-items NONE slot and, for weapons, its subtype
		/// table, then the name dictionary. Set items are read as lowercase item elements in
		/// ProcessEquipmentSet; XML names are case-sensitive, so they are not matched here and
		/// reach play only through set tables or by name.
		/// </summary>
		public void LoadItemsData (XDocument doc)
		{
			XName itemName = XName.Get ("Item");
			var itemsList = doc.Document.Descendants (itemName);

			foreach (XElement item in itemsList) {

				ItemBaseDefinition idef = ProcessItemDefinition (item);

				// Items of type NONE are skipped entirely and never enter the dictionary.
				if (idef == null || idef.type == ItemType.NONE) {
					continue;
				}

				itemDropTables [(int) idef.type].Add (idef, idef.drop);
				itemDropTables [(int) ItemType.NONE].Add (idef, idef.drop);

				if (idef.type == ItemType.WEAPON) {
					WeaponItemDefinition wdef = idef as WeaponItemDefinition;
					if (wdef == null) {
						continue;
					}

					weaponDropTables [(int) wdef.subtype].Add (wdef, wdef.drop);
				}

				definitionsDictionary.Add (idef.name, idef);
			}
		}

		// Load name trait group
		public void LoadSuffixFilterGroup (XElement group)
		{
			XName ntraitName = XName.Get ("NameTrait");
			var ntraitsList = group.Descendants (ntraitName);

			foreach (XElement ntrait in ntraitsList) {

				NameTraitDefinition ndef = ProcessNameTrait (ntrait);

				if (ndef == null) {
					continue;
				}

				// Repeated suffix names make Dictionary.Add throw.
				suffixDictionary.Add (ndef.name, ndef);

				// The trait is added once per filter. A WEAPON filter with no subtype puts it in
				// the general weapon suffix table and in every weapon-subtype table. A filter for
				// one weapon subtype puts it only in that subtype's table. Every other type goes
				// into the suffix table for that type.
				for (int i = 0; i < ndef.allItemInfos; i++) {
					ItemTypeInfo iType = ndef.itemInfos [i];

					switch (iType.itemType) {

						case ItemType.WEAPON:
						{
							WeaponTypeInfo wtype = (WeaponTypeInfo) iType;

							if (wtype.weaponType == WeaponType.NONE) {
								suffixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);

								for (int j = 0; j < weaponSuffixDropTables.Length; j++) {
									weaponSuffixDropTables [j].Add (ndef, ndef.drop);
								}
							} else {
								weaponSuffixDropTables [(int) wtype.weaponType].Add (ndef, ndef.drop);
							}

							break;
						}

						case ItemType.ARMOR:
						case ItemType.RING:
						case ItemType.AMULET:
						case ItemType.HELMET:
						case ItemType.BOOTS:

							suffixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);

							break;

						default:
							suffixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);
							break;
					}
				
				}
			}
		}

		// Load name trait group
		public void LoadPrefixFilterGroup (XElement group)
		{
			XName ntraitName = XName.Get ("NameTrait");
			var ntraitsList = group.Descendants (ntraitName);
			
			foreach (XElement ntrait in ntraitsList) {
				
				NameTraitDefinition ndef = ProcessNameTrait (ntrait);
				
				if (ndef == null) {
					continue;
				}
				
				// Repeated prefix names make Dictionary.Add throw.
				prefixDictionary.Add (ndef.name, ndef);
				
				for (int i = 0; i < ndef.allItemInfos; i++) {
					ItemTypeInfo iType = ndef.itemInfos [i];
					
					switch (iType.itemType) {
						
						case ItemType.WEAPON:
						{
							WeaponTypeInfo wtype = (WeaponTypeInfo) iType;
							
							if (wtype.weaponType == WeaponType.NONE) {
								prefixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);
								
								for (int j = 0; j < weaponPrefixDropTables.Length; j++) {
									weaponPrefixDropTables [j].Add (ndef, ndef.drop);
								}
							} else {
								weaponPrefixDropTables [(int) wtype.weaponType].Add (ndef, ndef.drop);
							}
							
							break;
						}
						
						case ItemType.ARMOR:
						case ItemType.RING:
						case ItemType.AMULET:
						case ItemType.HELMET:
						case ItemType.BOOTS:
							
							prefixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);
							
							break;
						
						default:
							prefixDropTables [(int) iType.itemType].Add (ndef, ndef.drop);
							break;
					}
					
				}
			}
		}

		/// <summary>
		/// Collects trait and resistance changes at any depth below the bonus element, plus the
		/// first direct skill child if the skill factory knows it.
		/// </summary>
		public EquipmentSetBonus ProcessEquipmentSetBonus (XElement edef)
		{
			EquipmentSetBonus b = new EquipmentSetBonus ();

			{
				var traits = edef.Descendants ("trait");
				foreach (XElement t in traits) {

					bool processed;
					TraitChangeDef tdef = ProcessTraitDefinition (t, out processed);

					if (processed) {
						b.AddTrait (tdef);
					}
				}
			}

				
			{
				var resistances = edef.Descendants ("resistance");
				foreach (XElement t in resistances) {
					
					bool processed;
					TraitChangeDef tdef = ProcessResistanceDefinition (t, out processed);
					
					if (processed) {
						b.AddTrait (tdef);
					}
				}
			}

			{
				XElement skill = edef.Element ("skill");
				
				if (skill != null) {
					
					string name = XMLParser.GetStringValue (skill, "name", null);
					
					Skill s = skillFactory.GetSkill (name);
					
					if (s != null) {
						b.SetSkill (s);
					}
				}
			}
			
			return b;
		}
			
		/// <summary>
		/// Defaults are a weight of 10 and the subtype string "light". Every item element below the
		/// set is parsed, tied to this set, stored in the set and added to the name dictionary,
		/// where a repeated name throws.
		/// </summary>
		public EquipmentSet ProcessEquipmentSet (XElement edef)
		{
			EquipmentSet s = new EquipmentSet ();

			s.name = XMLParser.GetStringValue (edef, "name");
			s.drop = XMLParser.GetIntValue (edef, "drop", 10);

			string subtype = XMLParser.GetStringValue (edef, "subtype", "light");
			s.subtype = ArmorTypeName.GetArmorType (subtype);

			{
				var items = edef.Descendants ("item");
				foreach (XElement item in items) {
					
					ItemBaseDefinition idef = ProcessItemDefinition (item);
					idef.equipmentSet = s;
					s.SetItem (idef);
					definitionsDictionary.Add (idef.name, idef);
					
				}
			}

			{
				var bonuses = edef.Descendants ("bonus");
				foreach (XElement b in bonuses) {

					// The bonus slot is the item count minus 3. items=3 goes to slot 0 and items=5
					// to slot 2; the default of 3 gives slot 0.
					int itemCount = XMLParser.GetIntValue (b, "items", 3);
					
					EquipmentSetBonus bonus = ProcessEquipmentSetBonus (b);
					if (bonus != null) {

						bonus.items = itemCount;

						s.SetBonus (itemCount - 3, bonus);
					}

				}
			}

			
			return s;
		}

		public void LoadEquipmentSets (XDocument doc)
		{
			XName itemName = XName.Get ("EquipmentSet");
			var setsList = doc.Document.Descendants (itemName);
			
			foreach (XElement set in setsList) {
				
				EquipmentSet eset = ProcessEquipmentSet (set); 
				
				// Sets with subtype NONE are not drawable and cannot be found by name, though
				// their items are already in the name dictionary.
				if (eset.subtype != ArmorType.NONE) {
					
					setDropTables [(int) eset.subtype].Add (eset, eset.drop);	
					setDict.Add (eset.name, eset);
				}
			}
		}

		/// <summary>
		/// Builds a chest from weighted item-type drops plus percent chances for suffix, prefix,
		/// cursed and hidden. A chest without a name is skipped, and a repeated chest name makes
		/// Dictionary.Add throw.
		/// </summary>
		public void LoadChestData (XElement chest)
		{
			// Name
			string name = XMLParser.GetStringValue (chest, "name", null);

			if (name == null) {
				return;
			}

			DropTable<ItemTypeInfo> dt = new DropTable<ItemTypeInfo> ();

			// Suffix percent
			int suffix = XMLParser.GetIntValue (chest, "suffix", 0);
			
			// Prefix percent
			int prefix = XMLParser.GetIntValue (chest, "prefix", 0);
			
			// Cursed percent
			int cursed = XMLParser.GetIntValue (chest, "cursed", 0);
			
			// Hidden percent
			int hidden = XMLParser.GetIntValue (chest, "hidden", 0);
			
			var drops = chest.Descendants ("drop");
			
			foreach (XElement drop in drops) {
				
				string strType = XMLParser.GetStringValue (drop, "type", null);
				string strSubType = XMLParser.GetStringValue (drop, "subtype", null);
				
				// A drop needs both type and subtype, or it is skipped. Its weight defaults to 10,
				// and types GetItemTypeInfo cannot resolve are dropped.
				if (strType != null && strSubType != null) {
					int dropNum = XMLParser.GetIntValue (drop, "value", 10);
					{
						ItemTypeInfo iti = GetItemTypeInfo (strType, strSubType);
						
						if (iti != null) {
							dt.Add (iti, dropNum);
						}
					}	
				}
			}
			
			
			// The constructor takes prefix before suffix and hidden before cursed, an order
			// different from the one the values were read in.
			ChestTableEntry cte = new ChestTableEntry (dt, prefix, suffix, hidden, cursed);
			chestTable.Add (name, cte);
		}

		public void LoadChestsData (XDocument doc)
		{			
			XName itemName = XName.Get ("Chest");
			var itemsList = doc.Document.Descendants (itemName);
			
			foreach (XElement item in itemsList) {
				LoadChestData (item);
			}
		}

		/// <summary>
		/// A group's type defaults to "suffix". Any other value, including a misspelling, is loaded
		/// as a prefix group.
		/// </summary>
		public void LoadFiltersData (XDocument doc)
		{
			XName itemName = XName.Get ("Group");
			var groupsList = doc.Document.Descendants (itemName);

			foreach (XElement group in groupsList) {
				string groupType = XMLParser.GetStringValue (group, "type", "suffix");

				if (groupType == "suffix") {
					LoadSuffixFilterGroup (group);
				} else {
					LoadPrefixFilterGroup (group);
				}
			}

		}
	}
}
