using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;
using Dugen.Items;

namespace TellaNor
{
	// draws a figure with its worn items: body, items under the second body layer, the layer, items over it
	public class EquipmentDrawer
	{
		private static EquipmentPlace[] underLayer2 = { EquipmentPlace.LEG, EquipmentPlace.BODY };
		private static EquipmentPlace[] overLayer2 = { EquipmentPlace.NECK, EquipmentPlace.HEAD, EquipmentPlace.ARM2, EquipmentPlace.ARM1 };

		private Equipment equipment;
		private ItemGraphics[] graphics = new ItemGraphics[StaticData.allEquipmentPlaces];
		private Color color = Color.White;

		public void SetEquipment(Equipment equipment)
		{
			this.equipment = equipment;
		}

		public void FillItemGraphics()
		{
			for (int i = 0; i < graphics.Length; i++)
			{
				FillItemGraphics(i);
			}
		}

		public void FillItemGraphics(int place)
		{
			graphics[place] = equipment != null ? ItemGraphicsFactory.GetInstance().GetGraphicsForItem(equipment.GetItemAt(place)) : null;
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		// the figure stands on the middle of the bottom of bounds; scale multiplies its size
		public void Draw(SpriteBatch sb, int scale, MonsterDrawer body, MonsterDrawer bodyLayer2, Rectangle bounds, bool moving)
		{
			Monster monster = body.GetMonster();
			Rectangle dest = new Rectangle(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height, 0, 0);
			Draw(sb, dest, monster.LookingToIndex(), scale * DrawingSettings.monsterSize[monster.GetSize()], body, bodyLayer2, moving);
		}

		// dest is the feet point as MonsterDrawer.Draw takes it, dir the index of the direction
		public void Draw(SpriteBatch sb, Rectangle dest, int dir, float scale, MonsterDrawer body, MonsterDrawer bodyLayer2, bool moving)
		{
			Vector2 pos = new Vector2(dest.X, dest.Y - 20);
			body.Draw(sb, dest, moving, dir, color);
			DrawItems(sb, underLayer2, pos, dir, scale);
			bodyLayer2.Draw(sb, dest, moving, dir, color);
			DrawItems(sb, overLayer2, pos, dir, scale);
		}

		private void DrawItems(SpriteBatch sb, EquipmentPlace[] places, Vector2 pos, int dir, float scale)
		{
			foreach (EquipmentPlace place in places)
			{
				ItemGraphics g = graphics[(int)place];
				if (g == null || g.texture == null || g.sprites == null)
				{
					continue;
				}
				// the frame's offset is the point of the frame that lies on the figure's anchor
				ItemFrame frame = g.sprites.frames[dir];
				Color c = new Color(g.color.ToVector4() * color.ToVector4());
				sb.Draw(g.texture, pos, frame.source, c, 0.0f, frame.offset, scale, frame.effect, 0.0f);
			}
		}
	}
}
