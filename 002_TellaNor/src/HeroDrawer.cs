/*
 * Draws the player from three parts: the body, its second layer and the worn items, all handed to
 * one EquipmentDrawer that layers them. Item graphics are cached per place and must be refreshed
 * through UpdateEquipmentGraphics when an item changes, while Update refreshes the tint. The
 * position comes either from the render state, which keeps the player at a fixed screen spot, or
 * from a given tile corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dugen;

namespace TellaNor
{
	// the player: body, its second layer and the worn equipment
	public class HeroDrawer
	{
		private EquippedMonster player;
		private MonsterDrawer body;
		private MonsterDrawer bodyLayer2;
		private EquipmentDrawer equipmentDrawer = new EquipmentDrawer();
		private Rectangle dest;

		public static void ReportRequiredAssets()
		{
			MonsterGraphicsFactory factory = MonsterGraphicsFactory.GetInstance();
			// "player" and "player_l2" are the bases of the body and its second layer.
			factory.GetGraphicsFromBase("player").ReportRequireAssets();
			factory.GetGraphicsFromBase("player_l2").ReportRequireAssets();
		}

		public HeroDrawer(EquippedMonster player, MonsterGraphics body, MonsterGraphics bodyLayer2)
		{
			this.player = player;
			this.body = new MonsterDrawer(player, body);
			this.bodyLayer2 = new MonsterDrawer(player, bodyLayer2);
			// -1 binds the equipment and fills every place, so graphics exist before the first
			// Draw.
			UpdateEquipmentGraphics(-1);
		}

		// place is an EquipmentPlace, -1 for all places
		public void UpdateEquipmentGraphics(int place)
		{
			if (place < 0)
			{
				// The equipment object is rebound only on the -1 path; a single place refreshes
				// just that slot of the equipment already bound.
				equipmentDrawer.SetEquipment(player.GetEquipment());
				equipmentDrawer.FillItemGraphics();
			}
			else
			{
				equipmentDrawer.FillItemGraphics(place);
			}
		}

		public void Update(int ms)
		{
			equipmentDrawer.SetColor(StaticData.GetColorForMonster(player));
		}

		// the view keeps the player's tile at playerScreenPos, also while it scrolls
		public void Draw(SpriteBatch sb, RenderState renderState, bool moving)
		{
			DrawAt(sb, renderState.windowsPos + DrawingSettings.playerScreenPos, player.LookingToIndex(), moving);
		}

		public void DrawDead(SpriteBatch sb, RenderState renderState, bool moving)
		{
			// When dead, only the body is drawn, with no second layer and no items.
			body.DrawDead(sb, renderState.windowsPos + DrawingSettings.playerScreenPos);
		}

		// pos is the top left corner of the hero's tile
		public void DrawAtPos(SpriteBatch sb, Vector2 pos, Direction dir)
		{
			DrawAt(sb, pos, (int)dir, false);
		}

		private void DrawAt(SpriteBatch sb, Vector2 pos, int dir, bool moving)
		{
			// dest is the feet point: half a sprite to the right of the tile corner and a full
			// sprite height down.
			dest.X = (int)pos.X + DrawingSettings.spriteWidth_2;
			dest.Y = (int)pos.Y + DrawingSettings.spriteHeightFull;
			// The size comes only from monsterSize for the player's size, with no extra scale
			// factor.
			equipmentDrawer.Draw(sb, dest, dir, DrawingSettings.monsterSize[player.GetSize()], body, bodyLayer2, moving);
		}
	}
}
