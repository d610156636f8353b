/*
 * Keeps a character's gear in an eight-slot array indexed by casting EquipmentPlace to int, and
 * uses EquipmentPlace.ALL as the "no slot" value. A preview set by Guess replaces one slot in
 * every read through GetItemAt until GuessOver clears it, so counts and set checks made during a
 * preview see the candidate item. CheckEquipmentSetBonus caches the bonus it finds and that
 * bonus's set, which HaveBonus, GetBonus, GetBonusSet and IsPartOfSet only read, so it must run
 * again after gear changes.
 */
using Dugen.Items;

using Dugen;

namespace Dugen
{
	public class Equipment
	{
		
		/// <summary>
		/// The loops below assume exactly eight entries.
		/// </summary>
		protected EquipmentItem[] items;
		protected EquipmentPlace guessChangePlace;
		protected EquipmentItem guessChangeToItem;

		protected EquipmentSetBonus bonus;
		protected EquipmentSet bonusSet;

		public Equipment()
		{
			Init();
		}

		public Equipment( EquipmentItem[] toSet )
		{
			this.guessChangePlace = EquipmentPlace.ALL;
			this.guessChangeToItem = null;
			// Clone copies only the array, so both arrays refer to the same item objects, and the
			// length follows the passed array.
			items = (EquipmentItem[])toSet.Clone();
		}

		public void Init()
		{
			items = new EquipmentItem[8];
			this.guessChangePlace = EquipmentPlace.ALL;
			this.guessChangeToItem = null;
		}
		
		public void ClearCursed()
		{
			for(int i=0; i<8; i++) {
				EquipmentItem ei = GetItemAt(i);
				if((ei != null)&&(ei.IsFlagSet(ItemFlags.ITEM_CURSED))) {
					ei.ClearFlag(ItemFlags.ITEM_CURSED);
				}
			}
		}
		
		/// <summary>
		/// Reads the slot before recording the preview, so the caller gets the item the candidate
		/// would replace.
		/// </summary>
		public EquipmentItem Guess( EquipmentItem itemToGuess )
		{
			EquipmentPlace place = EquipmentItem.GetPlaceFor(itemToGuess.GetItemType());
			EquipmentItem ret = this.GetItemAt(place);
			this.guessChangeToItem = itemToGuess;
			this.guessChangePlace = place;
			
			return ret;
		}
		
		public void GuessOver()
		{
			this.guessChangeToItem = null;
			this.guessChangePlace = EquipmentPlace.ALL;
		}
		
		public void Equip( EquipmentItem toEquip, EquipmentPlace place )
		{
			if(toEquip == null)
				return;
			
			items[(int)place] = toEquip;
		}

		public void Equip( EquipmentItem toEquip )
		{
			if(toEquip == null)
				return;

			EquipmentPlace place = EquipmentItem.GetPlaceFor( toEquip.GetItemType() );
			if(place == EquipmentPlace.ALL)
				return;

			this.Equip( toEquip, place );
		}
		
		public void UnEquip( EquipmentPlace itemPlace )
		{
			if(itemPlace == EquipmentPlace.ALL)
				return;
			
			items[(int)itemPlace] = null;
		}
		
		public EquipmentItem UnEquipGetItem( EquipmentPlace itemPlace )
		{
			if(itemPlace == EquipmentPlace.ALL)
				return null;
			
			int i = (int)itemPlace;
			EquipmentItem ret = items[i];
			items[i] = null;
			return ret;
		}
		
		public EquipmentItem GetItemAt( EquipmentPlace itemPlace )
		{
			// While a preview is active, its slot reports the candidate item instead of the stored
			// one.
			if(itemPlace == this.guessChangePlace) {
				return guessChangeToItem;
			}
			return items[(int)itemPlace];
		}
		
		public EquipmentItem GetItemAt( int itemPlace )
		{
			if(itemPlace == (int)this.guessChangePlace) {
				return guessChangeToItem;
			}
			return items[itemPlace];
		}
		
		public int GetPlacesNumber()
		{
			return 8;
		}
		
		public Weapon GetWeapon()
		{
			return (Weapon)GetItemAt(EquipmentPlace.ARM1);
		}
		
		/// <summary>
		/// Clears only the stored slots; the preview and the cached bonus stay.
		/// </summary>
		public void Reset()
		{
			for(int i=0; i<8; i++)
			{
				items[i] = null;
			}
		}

		public int GetItemCountFor(EquipmentSet eset)
		{
			int count = 0;
			for(int i=0; i<8; i++)
			{
				// Goes through GetItemAt, so a previewed candidate is counted in place of the
				// stored item.
				EquipmentItem itm = this.GetItemAt( i );
				if(itm != null)
				{
					ItemBaseDefinition ibd = itm.GetBaseItem() as ItemBaseDefinition;
					if(ibd != null)
					{
						if(ibd.equipmentSet == eset)
							count++;
					}
				}
			}
			return count;
		}

		public EquipmentSetBonus CheckEquipmentSetBonus()
		{
			// A count must exceed this, so a bonus needs three or more worn pieces of one set;
			// with three pieces, GetBonus(3) is asked.
			const int noBonus = 2;
			
			for(int i=0; i<8; i++)
			{
				EquipmentItem itm = this.GetItemAt( i );
				if(itm != null)
				{
					ItemBaseDefinition ibd = itm.GetBaseItem() as ItemBaseDefinition;
					if(ibd != null)
					{
						if(ibd.equipmentSet != null)
						{
							int count = GetItemCountFor(ibd.equipmentSet);
							// The first slot in index order whose set qualifies decides the bonus,
							// and later sets are not checked.
							if(count > noBonus)
							{
								bonus = ibd.equipmentSet.GetBonus( count );
								bonusSet = ibd.equipmentSet;
								return bonus;
							}
						}
					}
				}
			}
			bonus = null;
			bonusSet = null;
			return null;
		}

		public bool HaveBonus()
		{
			return (bonus != null);
		}

		public EquipmentSetBonus GetBonus()
		{
			return bonus;
		}

		public EquipmentSet GetBonusSet()
		{
			return bonusSet;
		}

		public bool IsPartOfSet(EquipmentPlace place)
		{
			// Relies on the bonusSet cached by the last CheckEquipmentSetBonus call.
			if(bonusSet == null)
				return false;

			if(place == EquipmentPlace.SECOND_WEAPON) // 2nd weapons may not be part of sets
				return false;

			EquipmentItem ei = GetItemAt( place );
			if(ei == null)
				return false;
			
			ItemBaseDefinition ibd = ei.GetBaseItem() as ItemBaseDefinition;
			if(ibd == null)
				return false;
			
			return (ibd.equipmentSet == bonusSet);
		}

		public bool IsPartOfSet(int index)
		{
			return IsPartOfSet((EquipmentPlace)index);
		}

	}

}
