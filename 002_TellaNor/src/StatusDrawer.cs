/*
 * Builds and draws the row of status icons for a monster. Update clears the list and adds an icon,
 * with its turns left, for each negative status the Status reports. UpdateSkillIcons then adds an
 * icon for each bound skill that is active or has a skill-sourced trait change, plus one
 * bad-potion icon if any potion-sourced change exists. Icons go into a fixed array of 16 slots
 * that SetBounds lays out as a horizontal strip, and Draw renders each icon with its turn count
 * when one is set.
 */
using System;

using Dugen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TellaNor
{
    /// <summary>
    /// Links a skill name to its status icon; active and turns are rewritten on each
    /// UpdateSkillIcons call.
    /// </summary>
    public struct SkillIconBinding
    {
        public BaseSkillName skillName;
        public SpriteDrawer drawer;
        public string name;
        public bool active;
        public int turns;

        public SkillIconBinding(BaseSkillName skillName, string name)
        {
            this.skillName = skillName;
            this.name = name;
            this.drawer = null;
            this.active = false;
            this.turns = 0;
        }
        /// <summary>
        /// Loads the sprite at GUI zoom and clears turns; it is needed because the constructor
        /// leaves drawer null.
        /// </summary>
        public void Init()
        {
            turns = 0;
            drawer = new SpriteDrawer(name, DrawingSettings.guiZoom);
        }
    }

    public class StatusDrawer : GUIElement
    {
        /// <summary>
        /// Static, so every StatusDrawer shares these bindings, and each constructor calls Init
        /// again, replacing the drawers. Because the entries are structs, writes through
        /// iconBinding[i] change the array element itself.
        /// </summary>
        private static SkillIconBinding[] iconBinding =
        {
            new SkillIconBinding (BaseSkillName.heavy_armor, "status/heavy_armor"),
            new SkillIconBinding (BaseSkillName.light_armor, "status/light_armor"),
            new SkillIconBinding (BaseSkillName.berserk, "status/berserk"),
            new SkillIconBinding (BaseSkillName.fiery, "status/fiery"),
            new SkillIconBinding (BaseSkillName.agility, "status/agility"),
            new SkillIconBinding (BaseSkillName.shadow, "status/shadow"),
            new SkillIconBinding (BaseSkillName.defense_break, "status/defense_break"),
            new SkillIconBinding (BaseSkillName.attached_defense_break, "status/defense_break"),
            new SkillIconBinding (BaseSkillName.acceleration, "status/acceleration"),
            new SkillIconBinding (BaseSkillName.resistance_aura, "status/resistance_aura"),
            new SkillIconBinding (BaseSkillName.charmer, "status/charmer"),
            new SkillIconBinding (BaseSkillName.death_blow, "status/death_blow")
        };

        /// <summary>
        /// Fixed at the twelve bindings above.
        /// </summary>
        private static int allBinds = iconBinding.Length;
        
        private SpriteDrawer poisoned;
        private SpriteDrawer stunned;
        private SpriteDrawer fired;
        private SpriteDrawer frozen;
        private SpriteDrawer weakened;
        private SpriteDrawer madness;
        private SpriteDrawer shackled;
        private SpriteDrawer bad_potion;

        private SpriteFont font;
        private SpriteFontWrapper fontWrapper;

        /// <summary>
        /// Holds up to 16 icons per update; allStates counts the filled slots.
        /// </summary>
        StatePos[] states = new StatePos[16];
        int allStates;

        public override void ReloadResources()
        {
            if (fontWrapper != null)
            {
                font = fontWrapper.GetFont();
            }
        }

        /// <summary>
        /// Starts disabled and loads the icons but no font.
        /// </summary>
        public StatusDrawer()
        {
            Disable();
            InitSkillIcons();
        }

        public StatusDrawer(GUIStatusDrawerDesc desc)
        {
            InitSkillIcons();
            fontWrapper = ContentProxy.GetBaseFont();
            ReloadResources();
        }

        private void InitSkillIcons()
        {
            poisoned = new SpriteDrawer("status/poisoned", DrawingSettings.guiZoom);
            stunned = new SpriteDrawer("status/stunned", DrawingSettings.guiZoom);
            fired = new SpriteDrawer("status/fired", DrawingSettings.guiZoom);
            frozen = new SpriteDrawer("status/frozen", DrawingSettings.guiZoom);
            weakened = new SpriteDrawer("status/weakened", DrawingSettings.guiZoom);
            madness = new SpriteDrawer("status/madness", DrawingSettings.guiZoom);
            shackled = new SpriteDrawer("status/shackled", DrawingSettings.guiZoom);
            bad_potion = new SpriteDrawer("status/bad_potion", DrawingSettings.guiZoom);

            for (int i = 0; i < allBinds; i++)
            {
                iconBinding[i].Init();
            }
        }

        /// <summary>
        /// Fills the next free slot and drops the icon without notice once all 16 are used; a
        /// positive value is shown as text, while zero or a negative value shows no number.
        /// </summary>
        public void AddStateIcon(SpriteDrawer drawer, int value)
        {
            if (allStates >= states.Length)
            {
                return;
            }
            states[allStates].drawer = drawer;
            if (value > 0)
            {
                states[allStates].msg = value.ToString();
            }
            else
            {
                states[allStates].msg = null;
            }
            allStates++;
        }

        /// <summary>
        /// Linear search by the skill's impl that returns null when no binding matches; skill
        /// itself must not be null.
        /// </summary>
        public SpriteDrawer GetDrawerForSkill( Skill skill )
        {
            for (int i = 0; i < allBinds; i++)
            {
                if (iconBinding[i].skillName.impl == skill.impl)
                {
                    return iconBinding[i].drawer;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetDrawerForSkill, but returns the binding index, or -1 when none
        /// matches.
        /// </summary>
        public int GetSkillIndex(Skill skill)
        {
            for (int i = 0; i < allBinds; i++)
            {
                if (iconBinding[i].skillName.impl == skill.impl)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends after the status icons, so it must run after them in the same update.
        /// </summary>
        public void UpdateSkillIcons(Monster monster)
        {
            ActivatedSkills k = monster.GetActivatedSkills();

            for (int i = 0; i < allBinds; i++)
            {
                // Bindings are first marked active from the activated skills, with no turn count.
                iconBinding[i].active = k.IsActive(iconBinding[i].skillName.type);
                iconBinding[i].turns = 0;
            }

            Stats stats = monster.GetStats();
            ObjectPool<TraitChangeStruct> pool = stats.GetTraitPool();
            int maxTraits = pool.Count();
            TraitChangeStruct cStruct = null;
            bool isBadPotion = false;

            // The trait-change pool is then walked. A skill-sourced change activates its binding
            // and records turnsLeft, with the last change for a skill winning, and any
            // potion-sourced change sets the bad-potion flag.
            for (int i = 0; i < maxTraits; i++)
            {
                if (pool.GetIfValid(i, out cStruct))
                {
                    if (cStruct.source == StatsChangeSource.SOURCE_SKILL)
                    {
                        Skill s = (Skill)cStruct.obj;
                        int index = GetSkillIndex(s);

                        if (index != -1)
                        {
                            iconBinding[index].active = true;
                            iconBinding[index].turns = cStruct.turnsLeft;
                        }
                    }
                    else if (cStruct.source == StatsChangeSource.SOURCE_POTION)
                    {
                        isBadPotion = true;
                    }
                }
            }

            for (int i = 0; i < allBinds; i++)
            {
                if (iconBinding[i].active == true)
                {
                    // An infinite duration is passed as 0 so it shows no number.
                    AddStateIcon(iconBinding[i].drawer, iconBinding[i].turns == TraitChangeStruct.INFINITE ? 0 : iconBinding[i].turns);
                }
            }

            if (isBadPotion)
            {
                AddStateIcon(bad_potion, 0);
            }
        }

        /// <summary>
        /// Resetting allStates first makes each call rebuild the list from scratch. Status icons
        /// come in a fixed order (fired, poisoned, frozen, stunned, weakened, madness, shackled),
        /// then skills, then the bad potion.
        /// </summary>
        public void Update(Status status, Monster monster)
        {
            allStates = 0;
            if (status.GetFired() != 0)
            {
                AddStateIcon(fired, status.GetStatusTurnsLeft(StateFlag.FIRED));
            }
            if (status.IsPoisoned())
            {
                AddStateIcon(poisoned, status.GetStatusTurnsLeft(StateFlag.POISONED));
            }
            if (status.IsFrozen())
            {
                AddStateIcon(frozen, status.GetStatusTurnsLeft(StateFlag.FROZEN));
            }
            if (status.IsStunned())
            {
                AddStateIcon(stunned, status.GetStatusTurnsLeft(StateFlag.STUNNED));
            }
            if (status.IsWeak())
            {
                AddStateIcon(weakened, status.GetStatusTurnsLeft(StateFlag.WEAKNESS));
            }

            if (status.IsMad())
            {
                AddStateIcon(madness, status.GetStatusTurnsLeft(StateFlag.MADNESS));
            }

            if (status.IsShackled())
            {
                AddStateIcon(shackled, status.GetStatusTurnsLeft(StateFlag.SHACKLED));
            }

            UpdateSkillIcons(monster);
            monster.GetSaveStruct();
        }

        /// <summary>
        /// Draws only the slots filled by the last Update, at the positions set by SetBounds, with
        /// turn text in yellow.
        /// </summary>
        public override void Draw(SpriteBatch batch)
        {
            for (int i = 0; i < allStates; i++)
            {
                states[i].drawer.Draw(batch, states[i].pos);
                if (states[i].msg != null)
                {
                    batch.DrawString(font, states[i].msg, states[i].textPos, Microsoft.Xna.Framework.Color.Yellow);
                }
            }
        }

        /// <summary>
        /// Places all 16 slots one icon width apart from the bound's corner, with the text TEXT
        /// pixels lower; at zoom 1, slot 3 sits at r.X+96 and its text at r.Y+15.
        /// </summary>
        public override void SetBounds(Microsoft.Xna.Framework.Rectangle r)
        {
            base.SetBounds(r);

            int WIDTH = (int)(32.0f * DrawingSettings.guiZoom);
            int TEXT = (int)(15.0f * DrawingSettings.guiZoom);

            for (int i = 0; i < 16; i++)
            {
                states[i].pos = new Vector2(r.X + i * WIDTH, r.Y);
                states[i].textPos = new Vector2(r.X + i * WIDTH, r.Y + TEXT);
            }
        }
    }
}
