/*
 * Shows a sliding panel that compares the player's stats before and after equipping a chosen item.
 * SetDungeon must run first to fetch the player. SetItem, or UpdateItem, then simulates the swap
 * and builds up to twenty DrawableString rows through FillStrings, BubbleSortStrings and
 * AddResistanceStrings, and PrepareStatsPanel lays them out past the right screen edge. Update is
 * called each frame to advance the ShowingState machine, sliding rows in with MoveToScreen, while
 * Draw renders the panel, text, icons and affected-markers. ClearFromItem hides everything by
 * returning the state to NONE.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

using Dugen;
using Dugen.Items;

namespace TellaNor
{
    public class GUIItemStats : GUIElement
    {
        /// <summary>
        /// Indexed by (int)Trait; the constructor reads one entry for each Trait value below
        /// Trait.ALL, and a null entry leaves that trait without an icon.
        /// </summary>
        public static string[] traitSpriteNames = { "smstats/defense",
                                                    "smstats/power",
                                                     "smstats/speed",
                                                     "smstats/magic",
                                                     "smstats/critical",
                                                     "smstats/stun",              
                                                     "smstats/evasion",
                                                     null,
                                                     null,
                                                     "smstats/hp",
                                                     "smstats/mp",
                                                     null,
                                                     null,
                                                     null,
                                                     null,
                                                     "smstats/view_range",
                                                     "smstats/poison_resistance",
                                                     "smstats/cold_resistance",
                                                     "smstats/fire_resistance",
                                                     "smstats/lightning_resistance",
                                                     "smstats/charm_resistance",
                                                     null,
                                                     null,
                                                     null,
                                                     null,
                                                     null,
                                                     null,
                                                     null};

        private Microsoft.Xna.Framework.Graphics.SpriteFont statsFont;

        private SpriteFontWrapper statsFontWrapper;

        private GUIPanel statsPanel;

        private EquippedMonster monster;
        private Stats stats;

        private int totalStrings;

        private Item curItem;

        private ShowingState state = ShowingState.NONE;

        private SpriteDrawer dotDrawer;

        /// <summary>
        /// One slot per trait, filled in the constructor from traitSpriteNames; rows that show a
        /// trait point at the same drawer.
        /// </summary>
        private SpriteDrawer[] icons = new SpriteDrawer[(int)Dugen.Trait.ALL];

        /// <summary>
        /// Simulated stats with curItem equipped, rebuilt by SetItem and cleared by ClearFromItem.
        /// </summary>
        private Stats itemStats;
        private Equipment equipment;

        /// <summary>
        /// Rewritten whenever rows are laid out or moved, so these starting values only matter
        /// before the first item is shown.
        /// </summary>
        private Rectangle statsPanelDst = new Rectangle(655, 405, 100, 100);

        /// <summary>
        /// Fixed row buffer: totalStrings counts the live rows at the front, and every builder
        /// writes its new row at index totalStrings.
        /// </summary>
        private DrawableString[] drawableStrings = new DrawableString[20];
        
        /// <summary>
        /// Gap between an icon and its text, and the height of one row, both scaled by the GUI
        /// zoom; at zoom 1 they are 24 and 28 pixels.
        /// </summary>
        private int TEXT_OFFSET = (int)(24.0f * DrawingSettings.guiZoom);
        private int TEXT_LINE = (int)(28.0f * DrawingSettings.guiZoom);

        /// <summary>
        /// X position where sliding rows stop, set by PrepareStatsPanel from the widest row.
        /// </summary>
        int statTextPos;

        /// <summary>
        /// Re-fetches the font from its wrapper so the cached SpriteFont follows a content reload;
        /// the constructor also calls it to load the first font.
        /// </summary>
        public override void ReloadResources()
        {
            if (statsPanel != null)
            {
                statsPanel.ReloadResources();
            }

            if (statsFontWrapper != null)
            {
                statsFont = statsFontWrapper.GetFont();
            }
        }

        public GUIItemStats(GUIItemStatsDesc desc)
        {
            statsFontWrapper = ContentProxy.GetBaseFont();
            dotDrawer = new SpriteDrawer("gui/dot");
            dotDrawer.SetColor(Microsoft.Xna.Framework.Color.LightBlue);
            statsPanel = new GUIPanel(statsPanelDst, "gui/base_gui",
                                       PanelType.WINDOW);

            for (int i = 0; i < ((int)Dugen.Trait.ALL); i++ )
            {
                if (traitSpriteNames[i] != null)
                {
                    icons[i] = new SpriteDrawer(traitSpriteNames[i]);
                    icons[i].SetScale(0.8f * DrawingSettings.guiZoom);
                }
                else
                {
                    icons[i] = null;
                }
            }

            ReloadResources();
        }

        public Item GetItem()
        {
            return curItem;
        }

        /// <summary>
        /// Passing the item already shown does nothing; null hides the panel, and any other item
        /// rebuilds the rows.
        /// </summary>
        public void UpdateItem( EquipmentItem item,
                                ItemGraphicsFactory itemGraphicsFactory)
        {
            if (curItem == item)
                return;
            if (item == null )
            {
                ClearFromItem();
            }
            else
            {
                SetItem(item, itemGraphicsFactory);
            }
        }

        /// <summary>
        /// Nothing is drawn in the NONE state. The panel appears only when rows exist, and without
        /// a loaded font only the panel is drawn.
        /// </summary>
        public override void Draw(SpriteBatch batch)
        {
            if (state == ShowingState.NONE)
            {
                return;
            }

            if (totalStrings > 0)
            {
                statsPanel.Draw(batch);
            }

            if (statsFont == null)
            {
                return;
            }
            for (int i = 0; i < totalStrings; i++)
            {
                batch.DrawString(statsFont,
                                  drawableStrings[i].str,
                                  drawableStrings[i].pos,
                                  drawableStrings[i].color);
                // Rows whose trait is affected get a light-blue dot 27 zoomed pixels left of the
                // text origin and 13 below it.
                if (drawableStrings[i].affected)
                {
                    dotDrawer.SetPosition(drawableStrings[i].pos.X - 27.0f * DrawingSettings.guiZoom,
                                           drawableStrings[i].pos.Y + 13.0f * DrawingSettings.guiZoom);
                    dotDrawer.Draw( batch );
                }
                if (drawableStrings[i].drawer != null)
                {
                    drawableStrings[i].drawer.Draw(batch,
                                                    drawableStrings[i].color);
                }
            }
        }

        public void SetDungeon(Dugen.Dungeon dungeon)
        {
            if (dungeon == null)
            {
                return;
            }
            monster = dungeon.GetPlayer();
            if (monster != null)
            {
                equipment = monster.GetEquipment();
                stats = monster.GetStats();
            }
        }

        /// <summary>
        /// Stacks rows from Y 65, one TEXT_LINE apart (rows 0, 1 and 2 at 65, 93 and 121 at zoom
        /// 1), parks the icons at the right screen edge and measures the widest string; statsFont
        /// must be loaded because MeasureString is called on it.
        /// </summary>
        private void PrepareStatsPanel()
        {
            int maxWidth = 0;

            for (int i = 0; i < totalStrings; i++)
            {
                Vector2 curSize = statsFont.MeasureString(drawableStrings[i].str);

                drawableStrings[i].pos.Y = 65 + TEXT_LINE * i;

                if (drawableStrings[i].drawer != null)
                {
                    drawableStrings[i].drawer.SetPosition(DrawingSettings.targetWidth,
                                                           65 + TEXT_LINE * i);
                }

                if (curSize.X > maxWidth)
                {
                    maxWidth = (int)curSize.X;
                }

            }
            // Leaves the widest row 10 pixels from the right edge; with a target width of 800 and
            // a widest row of 90 pixels, rows stop at X 700.
            statTextPos = DrawingSettings.targetWidth - maxWidth - 10;

            // The panel is anchored to the first row: two TEXT_OFFSETs to its left, 320 wide, and
            // tall enough for every row plus 36 pixels.
            if (totalStrings > 0)
            {
                statsPanelDst.X = ((int)drawableStrings[0].pos.X -
                                    TEXT_OFFSET * 2);
                statsPanelDst.Y = ((int)drawableStrings[0].pos.Y - 192);
                statsPanelDst.Width = 320;
                statsPanelDst.Height = totalStrings * TEXT_LINE + 36;
                statsPanel.UpdatePosition(statsPanelDst);
            }
        }

        /// <summary>
        /// Rebuilds the comparison rows for a new item. It needs SetDungeon to have set monster,
        /// because the player's stats and equipment are read directly; a non-equipment item leaves
        /// zero rows and keeps the current state.
        /// </summary>
        public void SetItem(Item itemToSet, ItemGraphicsFactory itemGraphicsFactory)
        {
            if (curItem == itemToSet)
            {
                return;
            }
            totalStrings = 0;
            curItem = itemToSet;

            if (itemToSet.IsEquipment())
            {
                EquipmentItem item = itemToSet as EquipmentItem;
                Stats monsterStats = monster.GetStats();
                ActivatedSkills activatedSkills = monster.GetActivatedSkills();

                // Activated skills are ignored while the simulated stats are calculated and
                // switched back on afterwards, so both stat sets are computed with them off.
                if (activatedSkills != null)
                {
                    activatedSkills.SetIgnore(true);
                }

                if (item != null)
                {
                    Equipment monsterEquipment = monster.GetEquipment();
                    // Both Stats objects are built from the monster's current stats; monsterStats
                    // is then recalculated as the baseline without passives, and itemStats as the
                    // result with the item.
                    itemStats = new Stats(monsterStats);
                    monsterStats = new Stats(monsterStats);

                    monsterEquipment.CheckEquipmentSetBonus();

                    monsterStats.CalculateTraitsWithoutPassive(monster);
                    // Guess, the set-bonus check and GuessOver run in this order, so setBonus is
                    // the value read between Guess and GuessOver; the bonus is checked once more
                    // after GuessOver.
                    EquipmentItem guessedItem = monsterEquipment.Guess(item);

                    EquipmentSetBonus setBonus =
                        monsterEquipment.CheckEquipmentSetBonus();

                    itemStats.CalculateTraitsAfterEquipmentChange(
                                                                   setBonus,
                                                                   guessedItem,
                                                                   item,
                                                                   monster);
                    monsterEquipment.GuessOver();
                    monsterEquipment.CheckEquipmentSetBonus();
                }

                if (activatedSkills != null)
                {
                    activatedSkills.SetIgnore(false);
                }

                // Trait rows are filled and sorted first, and resistance rows are appended
                // afterwards, so resistances always come after the sorted block.
                FillStrings(item, monsterStats, itemStats);

                BubbleSortStrings();

                AddResistanceStrings(item, monsterStats, itemStats);

                // APPEARANCE starts the slide-in on the next Update call.
                state = ShowingState.APPEARANCE;
            }

            // With zero rows this only resets statTextPos to 10 pixels inside the right edge and
            // leaves the panel where it was.
            PrepareStatsPanel();
        }

        public void ClearFromItem()
        {
            itemStats = null;
            curItem = null;
            totalStrings = 0;
            state = ShowingState.NONE;
        }

        /// <summary>
        /// Each call moves every row still right of statTextPos 10 pixels left and keeps its icon
        /// TEXT_OFFSET to the left of its text. With rows starting at 824 and statTextPos 700, rows
        /// move on 13 calls to reach 694, and the 14th call, where nothing moves, returns SHOWING.
        /// </summary>
        public ShowingState MoveToScreen()
        {
            int totalDone = 0;
            int i;

            for (i = 0; i < totalStrings; i++)
            {
                if (drawableStrings[i].pos.X > statTextPos)
                {
                    drawableStrings[i].pos.X -= 10;

                    if (drawableStrings[i].drawer != null)
                    {
                        drawableStrings[i].drawer.SetPosition((int)drawableStrings[i].pos.X - TEXT_OFFSET,
                                                               (int)drawableStrings[i].pos.Y);
                    }

                    totalDone++;
                }
            }

            // The panel follows the first row on every step, 20 pixels above it.
            if (totalStrings > 0)
            {
                statsPanelDst.X = ((int)drawableStrings[0].pos.X -
                                    TEXT_OFFSET * 2);
                statsPanelDst.Y = ((int)drawableStrings[0].pos.Y - 20);
                statsPanel.UpdatePosition(statsPanelDst);
            }

            if (totalDone == 0)
            {
                return ShowingState.SHOWING;
            }
            return ShowingState.APPEARANCE;
        }

        /// <summary>
        /// Pushes each row still at or left of the screen width 40 pixels right per call and
        /// returns NONE once every row is past the edge; the panel keeps tracking the first row.
        /// </summary>
        public ShowingState MoveOutOfScreen()
        {
            int totalDone = 0;
            int i;

            for (i = 0; i < totalStrings; i++)
            {
                if (drawableStrings[i].pos.X <= DrawingSettings.targetWidth)
                {
                    drawableStrings[i].pos.X += 40;
                    totalDone++;
                }
            }

            if (totalStrings > 0)
            {
                statsPanelDst.X = ((int)drawableStrings[0].pos.X - 16);
                statsPanelDst.Y = ((int)drawableStrings[0].pos.Y - 96);
                statsPanel.UpdatePosition(statsPanelDst);
            }

            if (totalDone == 0)
            {
                return ShowingState.NONE;
            }

            return ShowingState.DISAPPEARANCE;
        }

        /// <summary>
        /// Per-frame driver: with no rows or in NONE nothing moves, APPEARANCE and DISAPPEARANCE
        /// advance one step and store the returned state, and SHOWING stays as it is.
        /// </summary>
        public void Update()
        {
            if (totalStrings == 0)
            {
                return;
            }
            if (state == ShowingState.NONE)
            {
                return;
            }


            switch (state)
            {
                case ShowingState.APPEARANCE:
                    state = MoveToScreen();
                    break;
                case ShowingState.SHOWING:
                    break;
                case ShowingState.DISAPPEARANCE:
                    state = MoveOutOfScreen();
                    break;
            }
        }

        /// <summary>
        /// Merges one trait change from the item. If a row for that trait exists, its value and
        /// type are replaced and its text is emptied, while realValue is kept; otherwise a new
        /// off-screen row is appended with realValue 0 and the trait's icon.
        /// </summary>
        public void AddTraitChange(TraitChange change)
        {
            for (int i = 0; i < totalStrings; i++)
            {
                if (drawableStrings[i].trait == change.trait)
                {
                    drawableStrings[i].value = change.value;
                    drawableStrings[i].type = change.type;
                    drawableStrings[i].str = "";

                    return;
                }
            }
            drawableStrings[totalStrings].str = "";
            drawableStrings[totalStrings].value = change.value;
            drawableStrings[totalStrings].realValue = 0;
            drawableStrings[totalStrings].type = change.type;
            drawableStrings[totalStrings].trait = change.trait;
            drawableStrings[totalStrings].pos.X =
                DrawingSettings.targetWidth + TEXT_OFFSET;
            drawableStrings[totalStrings].drawer =
                icons[(int)drawableStrings[totalStrings].trait];
            totalStrings++;
        }

        /// <summary>
        /// Signed text: 5 gives "+5", -3 gives "-3", and zero gives "0", or " 0" when zeroSpace is
        /// set.
        /// </summary>
        public string ValueToString(int value, bool zeroSpace)
        {
            if (value > 0)
            {
                return "+" + value.ToString();
            }
            else if (value < 0)
            {
                return value.ToString();
            }

            if (!zeroSpace)
            {
                return "0";
            }
            return " 0";
        }

        /// <summary>
        /// Pads instead of adding a plus sign so columns line up: 5 gives "  5", -3 gives " -3",
        /// and zero gives "0", or "  0" with zeroSpace.
        /// </summary>
        public string ItemValueToString(int value, bool zeroSpace)
        {
            if (value > 0)
            {
                return "  " + value.ToString();
            }
            else if (value < 0)
            {
                return " " + value.ToString();
            }
            if (!zeroSpace)
            {
                return "0";
            }
            return "  0";
        }

        /// <summary>
        /// Same padding with a percent sign: 12 gives "  12%", -4 gives " -4%", and zero gives
        /// "0%", or " 0%" with zeroSpace.
        /// </summary>
        public string ValueToStringRelative(int value, bool zeroSpace)
        {
            if (value > 0)
            {
                return "  " + value.ToString() + "%";
            }
            else if (value < 0)
            {
                return " " + value.ToString() + "%";
            }

            if (!zeroSpace)
            {
                return "0%";
            }
            return " 0%";
        }

        /// <summary>
        /// Orders the live rows by ascending Trait value. Two rows are swapped directly if needed;
        /// more rows use passes that move the largest remaining trait to the end of the unsorted
        /// part, so traits [5,1,3] become [3,1,5] and then [1,3,5].
        /// </summary>
        public void BubbleSortStrings()
        {
            if (totalStrings < 2)
            {
                return;
            }

            if (totalStrings == 2)
            {
                if (drawableStrings[0].trait > drawableStrings[1].trait)
                {
                    DrawableString swap = drawableStrings[0];
                    drawableStrings[0] = drawableStrings[1];
                    drawableStrings[1] = swap;
                }
                return;
            }

            for (int i = totalStrings - 1; i >= 0; i--)
            {
                Trait traitLargest = drawableStrings[i].trait;
                int indexLargest = i;
                for (int j = 0; j < i; j++)
                {
                    if (drawableStrings[j].trait > traitLargest)
                    {
                        traitLargest = drawableStrings[j].trait;
                        indexLargest = j;
                    }
                }
                if (indexLargest != i)
                {
                    DrawableString swap = drawableStrings[i];
                    drawableStrings[i] = drawableStrings[indexLargest];
                    drawableStrings[indexLargest] = swap;
                }
            }
        }

        /// <summary>
        /// Moves every row after index one slot down, overwriting index; the caller must decrement
        /// totalStrings, and the old last slot keeps a duplicate.
        /// </summary>
        public void ShiftStrings(int index)
        {
            for (int i = index; i < (totalStrings - 1); i++)
            {
                drawableStrings[i] = drawableStrings[i + 1];
            }
        }

        /// <summary>
        /// Appends a row for each compared trait whose value differs between the baseline and the
        /// simulated stats, with realValue set to after minus before. It then merges the item's own
        /// trait changes, and finally colours, filters and formats every row.
        /// </summary>
        public void FillStrings(EquipmentItem eItem, Stats stats, Stats itemStats)
        {
            for (int i = 0; i < TraitName.traitNames.Length; i++)
            {
                switch (TraitName.traitNames[i].type)
                {
                    // These traits get no row here; the resistance traits among them are compared
                    // by AddResistanceStrings instead.
                    case Dugen.Trait.REGENERATION_HP:
                    case Dugen.Trait.REGENERATION_MP:
                    case Dugen.Trait.HP:
                    case Dugen.Trait.MP:
                    case Dugen.Trait.RAGE:
                    case Dugen.Trait.RAGE_GROWTH:
                    case Dugen.Trait.VIEW_RANGE:
                    case Dugen.Trait.RESISTANCE_POISON:
                    case Dugen.Trait.RESISTANCE_FREEZE:
                    case Dugen.Trait.RESISTANCE_FIRE:
                    case Dugen.Trait.RESISTANCE_LIGHTNING:
                    case Dugen.Trait.RESISTANCE_CHARM:
                    case Dugen.Trait.RESISTANCE_PHYSICAL:
                    case Dugen.Trait.POTION_BONUS_HP:
                    case Dugen.Trait.BALL_BONUS_MP:
                    case Dugen.Trait.RESISTANCE_STUN:
                    case Dugen.Trait.POTION_BONUS_MP:
                    case Dugen.Trait.BALL_BONUS_HP:
                        continue;
                }

                int preValue = stats.GetTrait(TraitName.traitNames[i].type);

                int afterValue =
                    itemStats.GetTrait(TraitName.traitNames[i].type);

                // A baseline value of 10 that becomes 14 with the item gives realValue 4, shown
                // later in green as "  4".
                if (preValue != afterValue)
                {
                    drawableStrings[totalStrings].str = "";
                    drawableStrings[totalStrings].realValue = afterValue -
                                                                preValue;
                    drawableStrings[totalStrings].value = 0;
                    drawableStrings[totalStrings].type =
                                             StatsChangeType.CHANGE_SET;
                    drawableStrings[totalStrings].trait =
                                                TraitName.traitNames[i].type;
                    drawableStrings[totalStrings].pos.X =
                        DrawingSettings.targetWidth + TEXT_OFFSET;
                    drawableStrings[totalStrings].affected = false;
                    drawableStrings[totalStrings].drawer =
                      icons[(int)TraitName.traitNames[i].type];
                    totalStrings++;
                }
            }

            int totalChanges = eItem.GetTraitChangesNumber();

            for (int i = 0; i < totalChanges; i++)
            {
                TraitChange change = eItem.GetTraitChange(i);

                AddTraitChange(change);
            }

            // Negative rows turn red and positive rows light green. A row whose realValue is 0 is
            // removed by shifting the rest down, shrinking the count and stepping i back so the
            // shifted row is checked too.
            for (int i = 0; i < totalStrings; i++)
            {
                if (drawableStrings[i].realValue < 0)
                {
                    drawableStrings[i].color = Microsoft.Xna.Framework.Color.Red;
                }
                else if (drawableStrings[i].realValue > 0)
                {
                    drawableStrings[i].color = Microsoft.Xna.Framework.Color.LightGreen;
                }
                else
                {
                    ShiftStrings(i);
                    totalStrings--;
                    i--;
                    continue;
                }

                drawableStrings[i].affected = itemStats.IsAffected(
                                               drawableStrings[i].trait);

                // Relative traits get a percent suffix; str was emptied when the row was built, so
                // += leaves only the formatted value.
                if (TraitName.traitNames[
                    (int)drawableStrings[i].trait].relative)
                {
                    drawableStrings[i].str += ValueToStringRelative(
                                                    drawableStrings[i].realValue,
                                                    true);
                }
                else
                {
                    drawableStrings[i].str += ItemValueToString(
                                                drawableStrings[i].realValue,
                                                true);
                }

            }
        }

        /// <summary>
        /// Appends a row for each resistance except stun whose value in StaticData.resDesc changes
        /// with the item; resistance levels are offset by 3 to index that table, so level -3 reads
        /// entry 0.
        /// </summary>
        public void AddResistanceStrings(EquipmentItem eItem, Stats stats, Stats itemStats)
        {
            for (int i = 0; i < ResistanceName.resistanceNames.Length; i++)
            {
                if (ResistanceName.resistanceNames[i].type == Dugen.Trait.RESISTANCE_STUN)
                {
                    continue;
                }

                int preValue = stats.GetResistance(
                                ResistanceName.resistanceNames[i].type) + 3;
                int afterValue = itemStats.GetResistance(
                                ResistanceName.resistanceNames[i].type) + 3;

                if (StaticData.resDesc[preValue].value !=
                    StaticData.resDesc[afterValue].value)
                {
                    drawableStrings[totalStrings].str = "";
                    drawableStrings[totalStrings].realValue =
                        StaticData.resDesc[afterValue].value -
                            StaticData.resDesc[preValue].value;
                    // A negative difference in the table value is marked " ▲" and coloured light
                    // green, and a positive one " ▼" in red; the text holds only the marker, with
                    // no number.
                    drawableStrings[totalStrings].str +=
                        drawableStrings[totalStrings].realValue < 0
                            ? " ▲" : " ▼";
                    drawableStrings[totalStrings].value = 0;
                    drawableStrings[totalStrings].type =
                                               StatsChangeType.CHANGE_ABSOLUTE;
                    // Trait.ALL is stored as the row's trait, while its icon is taken from the
                    // resistance type.
                    drawableStrings[totalStrings].trait =
                           Dugen.Trait.ALL;
                    drawableStrings[totalStrings].pos.X =
                        DrawingSettings.targetWidth + TEXT_OFFSET;
                    drawableStrings[totalStrings].affected = false;
                    drawableStrings[totalStrings].color = drawableStrings[totalStrings].realValue < 0 ?
                                                          Microsoft.Xna.Framework.Color.LightGreen : Microsoft.Xna.Framework.Color.Red;
                    drawableStrings[totalStrings].drawer =
                                 icons[(int)ResistanceName.resistanceNames[i].type];
                    totalStrings++;
                }
            }
        }
    }
}
