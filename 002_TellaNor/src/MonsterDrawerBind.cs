/*
 * Keeps a per-frame snapshot of a monster for rendering. The constructor reads its stats, status
 * flags, light level and pixel position into plain fields, and Update repeats the same reads so
 * the drawer can use those fields directly.
 */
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
    public class MonsterDrawerBind
    {
        public Monster monster;
        public MonsterDrawer drawer;

        public Stats stats;
        public bool isDead;
        public bool isSleepy;
        public bool isStunned;
        public bool isFrozen;
        public bool isShackled;
        public bool isRage;
        public float light;

        public Vector2 visualPos;

        public MonsterDrawerBind(Monster monster, MonsterDrawer drawer)
        {
            this.monster = monster;
            this.drawer = drawer;
            this.stats = monster.GetStats();
            this.isDead = stats.IsDead();
            this.isSleepy = stats.IsSleepy();
            this.isStunned = stats.IsStunned();
            Status status = stats.GetStatus();
            this.isFrozen = status.IsFrozen();
            this.isShackled = status.IsShackled();
            this.isRage = stats.HaveRage();
            light = monster.GetLight();

            // A monster with a positive fired status glows brighter: 0.8 is added to its own
            // light.
            if (status.GetFired() > 0)
            {
                light += 0.8f;
            }

            // The position from GetValidPos is converted to pixels; tile (3,5) with 32-pixel
            // sprites becomes (96,160).
            DungeonPos d = monster.GetValidPos();

            visualPos = new Vector2(d.X * DrawingSettings.spriteWidth,
                                     d.Y * DrawingSettings.spriteHeight);
        }

        /// <summary>
        /// Must be called whenever the monster may have changed, because each field here is a copy
        /// that otherwise keeps its last value.
        /// </summary>
        public void Update()
        {
            this.stats = monster.GetStats();
            this.isDead = stats.IsDead();
            this.isSleepy = stats.IsSleepy();
            this.isStunned = stats.IsStunned();

            Status status = stats.GetStatus();
            this.isFrozen = status.IsFrozen();
            this.isShackled = status.IsShackled();
            this.isRage = stats.HaveRage();
            this.light = monster.GetLight();

            if (status.GetFired() > 0)
            {
                light += 0.8f;
            }

            DungeonPos d = monster.GetValidPos();

            visualPos = new Vector2(d.X * DrawingSettings.spriteWidth, 
                                     d.Y * DrawingSettings.spriteHeight);
        }
    }
}
