/*
 * One chest loot row: a drop table of item types, plus chances for prefix, suffix, hidden and
 * cursed rolls. Each roll is tested separately through Dice.Occurs.
 */
namespace Dugen.Items {
	public class ChestTableEntry {
		private DropTable<ItemTypeInfo> chestItems;
		private int prefixChance;
		private int suffixChance;
		private int invisibleChance;
		private int cursedChance;

		public ChestTableEntry(DropTable<ItemTypeInfo> chestItems, int prefixChance, int suffixChance, int invisible,
			int cursed) {
			this.chestItems = chestItems;
			this.prefixChance = prefixChance;
			this.suffixChance = suffixChance;
			invisibleChance = invisible;
			cursedChance = cursed;
		}

		/// <summary>
		/// Passes through to the drop table's Build; SelectItem draws from that same table.
		/// </summary>
		public void Build() {
			chestItems.Build();
		}

		public ItemTypeInfo SelectItem() {
			return chestItems.Get();
		}

		public bool IsPrefix() {
			// Each call rolls anew, so two calls for the same item can disagree.
			return Dice.Occurs(prefixChance);
		}

		public bool IsSuffix() {
			return Dice.Occurs(suffixChance);
		}

		public bool IsHidden() {
			return Dice.Occurs(invisibleChance);
		}

		public bool IsCursed() {
			return Dice.Occurs(cursedChance);
		}
	}
}
