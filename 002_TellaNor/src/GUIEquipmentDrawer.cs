/*
 * Shows a player figure wearing a set of equipment, facing south at a chosen scale, with an
 * optional lock sprite drawn over its centre. The constructor loads two player graphics layers,
 * "player" and "player_l2", and builds one MonsterDrawer for each over a single shared
 * EquippedMonster. Equipment comes either from a monster definition's starting items
 * (SetMonsterClass) or from an existing Equipment paired with the "hero" definition
 * (SetEquipment). Both paths pass it to the EquipmentDrawer and refill its item graphics before
 * Draw uses it. Availability controls the tint and the enabled state together.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace TellaNor
{
    class GUIEquipmentDrawer : GUIElement
    {
        EquipmentDrawer equipmentDrawer;
        Dugen.EquippedMonster equippedMonster;

        /// <summary>
        /// Both drawers wrap the same equippedMonster, so size, facing and definition changes apply
        /// to both layers at once.
        /// </summary>
        MonsterDrawer drawer;
        MonsterDrawer drawer_l2;

        bool locked = false;
        SpriteDrawer lockDrawer; 

        public GUIEquipmentDrawer(GUIEquipmentDrawerDesc desc,
            int scale)
        {

            MonsterGraphicsFactory factory = MonsterGraphicsFactory.GetInstance();
            MonsterGraphics graphics = factory.GetGraphicsFromBase("player");
            MonsterGraphics graphics_l2 = factory.GetGraphicsFromBase("player_l2");
            // Both textures are initialised before the drawers that use them are created.
            graphics.InitTexture();
            graphics_l2.InitTexture();

            equippedMonster = new Dugen.EquippedMonster();
            equippedMonster.SetSize(scale);
            equippedMonster.StareTo(Dugen.Direction.SOUTH);
          
            drawer = new MonsterDrawer(equippedMonster,
                graphics);
            drawer_l2 = new MonsterDrawer(equippedMonster,
             graphics_l2);


            equipmentDrawer = new EquipmentDrawer();
           lockDrawer = new SpriteDrawer("lock", DrawingSettings.basicZoom)
                ;


        }
        public void SetMonsterClass(Dugen.MonsterDefinition mdef)
        {
            var equipment = equippedMonster.GetEquipment();
            // The equipment is reset before the definition adds its items, so switching class does
            // not stack the previous class's items onto the new ones.
            equipment.Reset();
            mdef.AddItems(equipment,Dugen.Items.ItemFactory.GetInstance());
            equippedMonster.SetMonsterDefinition(mdef);
            equipmentDrawer.SetEquipment(equipment);
            // Item graphics are refilled after the equipment is assigned so Draw renders the new
            // items.
            equipmentDrawer.FillItemGraphics();
        }
      
        public void SetEquipment(Dugen.Equipment equipment)
        {
            Dugen.MonsterFactory factory =
                Dugen.MonsterFactory.GetInstance();
            Dugen.MonsterDefinition mdef =
                factory.GetPlayerDefinition("hero");
            equippedMonster.SetMonsterDefinition(mdef);
            equipmentDrawer.SetEquipment(equipment);
            equipmentDrawer.FillItemGraphics();
        }


        public void SetColor(Color color)
        {
            equipmentDrawer.SetColor(color);
        }
        public void SetLocked(bool toSet)
        {
            this.locked = toSet;
        }
        public override void Draw(SpriteBatch sb)
        {
          if(equipmentDrawer != null)
            {
                equipmentDrawer.Draw(sb,
                    1, drawer,
                    drawer_l2,
                     bounds,
                false);
            }

            if(locked)
            {
                // Centre of the bounds, using integer division: bounds (10, 20, 100, 60) gives
                // (60, 50).
                var pos = new Vector2(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height/2);
                lockDrawer.Draw(sb, pos);
            }
        }
        /// <summary>
        /// Starts true, but no tint is applied until SetAvailable is first called.
        /// </summary>
        bool available = true;
        public void SetAvailable(bool toSet)
        {
            available = toSet;
            // Available elements are tinted white and unavailable ones black, and the element is
            // enabled only when available.
            if(available)
            {
                SetColor(Color.White);
            }
            else
            {
                SetColor(Color.Black);
            }
            Enable(available);
        }
        public bool IsAvailable()
        {
            return available;
        }
    }
}
