/*
 * Keeps the list of active graphics effects and drives them each frame: new effects wait in toAdd
 * until the start of Update, running effects are updated, and finished ones are returned to the
 * factory's cache and removed. Drawing is split into three passes, bottom effects, ordinary
 * effects and particle effects, so the caller can order them against other layers.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Dugen;

namespace TellaNor
{
    public class GraphicsEffectsProcessor
    {
        public void Add(GraphicsEffect effect, GameEvent reason)
        {
            // Queued instead of added directly, so an effect created during iteration does not
            // change the list being enumerated.
            toAdd.Add(effect);
        }
            public void ReloadResources()
        {
            foreach (GraphicsEffect effect in effects)
            {
                effect.ReloadResources();
            }
        }
        #region routines
        public void Clear()
        {
            // Drops everything without returning effects to the factory cache.
            effects.Clear();
            toDelete.Clear();
            toAdd.Clear();
        }
        public void Update(int ms)
        {
            if (toAdd.Count > 0)
            {
                foreach (GraphicsEffect effect in toAdd)
                {
                    effects.Add(effect);
                }
                toAdd.Clear();
            }
            foreach (GraphicsEffect effect in effects)
            {
                // A finished effect is not updated again; it is removed on the first Update after
                // it reports finished, so it still gets drawn in between.
                if (effect.IsFinished())
                {
                    toDelete.Add(effect);
                }
                else
                {
                    effect.Update(ms);
                }
            }
            // Removal happens after the loop because removing from a List inside its own foreach
            // throws InvalidOperationException.
            foreach (GraphicsEffect effect in toDelete)
            {
                GraphicsEffectFactory.Store (effect);
                effects.Remove(effect);
            }
            toDelete.Clear();
        }

        public void UpdateLightMap(LightMap lightMap, int ms)
        {
            foreach (GraphicsEffect effect in effects)
            {
                if (!effect.IsFinished())
                {
                    effect.UpdateLightMap(lightMap, ms);
                }
            }

        }

        public void Draw(SpriteBatch sb)
        {
            foreach (GraphicsEffect effect in effects)
            {
                if (!effect.IsBottom() && !effect.IsParticles ())
                {
                    effect.Draw(sb);
                }
            }
        }
        public void DrawBottomEffects(SpriteBatch sb)
        {
             foreach (GraphicsEffect effect in effects)
            {
                if (effect.IsBottom() && !effect.IsParticles ())
                {
                    effect.Draw(sb);
                }
            }
        }

        public void DrawParticleEffects ()
        {
            foreach (GraphicsEffect effect in effects)
            {
                if (effect.IsParticles ())
                {
                    // Particle effects get a null SpriteBatch, so their Draw must not use it.
                    effect.Draw (null);
                }
            }
       }
        private List<GraphicsEffect> effects = new List<GraphicsEffect>();
        private List<GraphicsEffect> toDelete = new List<GraphicsEffect>();
        private List<GraphicsEffect> toAdd = new List<GraphicsEffect>();
        #endregion
    }
}
