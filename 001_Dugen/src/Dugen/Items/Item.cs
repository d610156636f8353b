/*
 * Holds one item instance: its base definition, display names, uniqueness and a bit set of flags,
 * and derives a value class and a save record from them. Names are built in order: SetVisibleName,
 * then SetPrefix and SetSuffix, then UpdatePrefixSuffix with a locale, which fills fullName and
 * the three-part localizedName array. GetFullName returns null until that update has run. Flags
 * live in the inner save struct, and GetSaveStruct copies them out along with the base
 * definition's name and the raw affix keys.
 */
using System;
using Dugen;
namespace Dugen.Items {
	public class Item {
		public int id;
		private ItemSaveStruct inner;
		protected string name;
		private string visibleName;
		private string suffixName;
		private string prefixName;
		private string fullName;
		protected bool unique;
		private ItemDefinition baseDefinition;
		/// <summary>
		/// Slot 0 holds the prefix text. Slot 1 holds the visible name, plus a translated " of"
		/// when there is a suffix. Slot 2 holds the translated suffix. Slots that are never set
		/// stay null.
		/// </summary>
		private string[] localizedName = new String[3];

		public Item() {
		}

		public Item(string name, ItemDefinition itemDefinition) {
			this.name = name;
			baseDefinition = itemDefinition;
		}

		public void SetVisibleName(string nameToSet) {
			// A null argument falls back to the internal name, so an item without a separate
			// visible name shows its base name.
			if (nameToSet != null) {
				visibleName = nameToSet;
				return;
			}

			visibleName = name;
		}

		public void SetSuffix(string suffix) {
			suffixName = suffix;
		}

		public void SetPrefix(string prefix) {
			prefixName = prefix;
		}

		public ItemDefinition GetBaseItem() {
			return baseDefinition;
		}

		private void UpdateSuffix() {
			fullName = visibleName;

			if (suffixName != null) {
				fullName += " of " + suffixName;
			}
		}

		public void UpdatePrefixSuffix(Localisation locale) {
			// The name is rebuilt from visibleName on every call, so repeated calls do not stack
			// affixes. For example, visibleName "Sword" with both affixes becomes the translated
			// prefix, a space, "Sword", the translated " of " and the translated suffix.
			fullName = visibleName;
			localizedName[1] = visibleName;
			string suffixText = null;

			if (suffixName != null) {
				suffixText = locale.Translate(suffixName);
				localizedName[1] += locale.Translate(" of");
				localizedName[2] = suffixText;
				fullName += locale.Translate(" of ") + suffixText;
			}

			if (prefixName != null) {
				if (name != null) {
					// The prefix translation is given the gender returned for the internal name.
					// It falls back to the plain translation when there is no name.
					var gender = locale.TranslateGetGender(name);
					localizedName[0] = locale.Translate(prefixName, gender);
				} else {
					localizedName[0] = locale.Translate(prefixName);
				}

				fullName = localizedName[0] + " " + fullName;
			}
		}

		public string[] GetLocalizedNames() {
			return localizedName;
		}

		public virtual string GetFullName() {
			return fullName;
		}

		public virtual string GetShortName() {
			return visibleName;
		}

		public string GetName() {
			return name;
		}

		public void SetUnique(bool setIt) {
			unique = setIt;
		}

		public bool IsUnique() {
			return unique;
		}

		public virtual ItemType GetItemType() {
			return baseDefinition.type;
		}

		public bool IsEquipment() {
			// An item without a base definition is never equipment. Otherwise every type except
			// NONE, LOOT and POTION counts.
			if (baseDefinition == null) {
				return false;
			}

			switch (baseDefinition.type) {
				case ItemType.NONE :
				case ItemType.LOOT :
				case ItemType.POTION:
					return false;
			}

			return true;
		}

		public bool HaveSuffix() {
			return (suffixName != null);
		}

		public bool HavePrefix() {
			return (prefixName != null);
		}

		public string GetSuffix() {
			return suffixName;
		}

		public ItemValueType GetItemValueType() {
			// The checks run in priority order: unique beats affixes, and having both affixes
			// beats having either one alone.
			if (unique) {
				return ItemValueType.ITEM_UNIQUE;
			}

			if (suffixName != null && prefixName != null) {
				return ItemValueType.ITEM_BOTH;
			}

			if (suffixName != null) {
				return ItemValueType.ITEM_MAGIC;
			}

			if (prefixName != null) {
				return ItemValueType.ITEM_SKILL;
			}

			return ItemValueType.ITEM_SIMPLE;
		}

		public ItemSaveStruct GetSaveStruct() {
			ItemSaveStruct save = new ItemSaveStruct();
			save.itemType = GetItemType();

			if (baseDefinition != null) {
				save.base_name = baseDefinition.name;
			}

			save.suffix = suffixName;
			save.prefix = prefixName;
			save.flags = inner.flags;
			return save;
		}

		public void SetFlag(ItemFlags flag) {
			inner.flags |= (int)flag;
		}

		public void SetFlags(int flags) {
			inner.flags = flags;
		}

		public void ClearFlag(ItemFlags flag) {
			// The flag is subtracted only when all of its bits are set, so other bits stay intact.
			// For a single-bit flag this is the same as clearing it.
			if ((inner.flags & (int)flag) == (int)flag) {
				inner.flags -= (int)flag;
			}
		}

		public bool IsFlagSet(ItemFlags flag) {
			// For a flag value with several bits, this is true only when every one of them is set.
			return (inner.flags & (int)flag) == (int)flag;
		}
	}
}
