using Microsoft.Xna.Framework;
using Dugen;
using Dugen.Items;

namespace TellaNor
{
	public class ItemContainerBind
	{
		// light of a crystal lying on the floor
		const float BALL_LIGHT = 0.7f;

		public ItemContainer itemContainer;
		public Item item;
		public ItemType itemType;
		public LootType lootType;
		public int colorIndex;
		public bool isHidden;
		public float light;
		// drawer of items that are neither crystals nor potions
		public SpriteDrawer drawer;
		public Vector2 visualPos;

		public ItemContainerBind(ItemContainer itemContainer, SpriteDrawer drawer)
		{
			this.itemContainer = itemContainer;
			this.drawer = drawer;

			DungeonPos pos = itemContainer.GetPos();
			visualPos = new Vector2(pos.X * DrawingSettings.spriteWidth,
			                        pos.Y * DrawingSettings.spriteHeight);
			Update();
		}

		// the item inside changes when the player swaps items, a hidden one may be found
		public void Update()
		{
			item = itemContainer.GetItem();
			isHidden = itemContainer.IsHidden();
			itemType = item != null ? item.GetItemType() : ItemType.NONE;
			lootType = LootType.NONE;
			colorIndex = 0;
			light = 0.0f;

			DungeonBall ball = item as DungeonBall;
			if (ball != null)
			{
				lootType = ball.GetLootType();
				light = BALL_LIGHT;
			}
			Potion potion = item as Potion;
			if (potion != null)
			{
				colorIndex = PotionTable.GetInstance().GetColorIndexForPotion(potion.GetPotionType());
			}
		}
	}
}
