/*
 * Hands out graphics effects by type, reusing finished instances from one GraphicsEffectCache per
 * effect type before constructing new ones, and queues every effect it returns with the shared
 * GraphicsEffectsProcessor. Init must run before any Get method, since the processor and caches
 * are static fields that start out null. The processor later hands finished effects back through
 * Store, so each returned object cycles between active use and its type's cache. Each Get method
 * follows the same shape: take a cached instance, reinitialise it with Init or construct one, then
 * add it to the processor.
 */
using Microsoft.Xna.Framework;
using Dugen;


namespace TellaNor
{
    class GraphicsEffectFactory
    {
        #region private data

        /// <summary>
        /// Created once by the private constructor and shared by every particle system effect built
        /// here.
        /// </summary>
        private static ParticleSettingsFactory settingsFactory;
        private static GraphicsEffectsProcessor processor;
        private static GraphicsEffectFactory instance;
        /// <summary>
        /// Stays null until SetRenderState is called, and is then passed unchanged to particle
        /// system effects.
        /// </summary>
        private static RenderState renderState;
        #endregion

        #region private routines
        /// <summary>
        /// Indexed by the integer value of GraphicsEffectType; GEFFECT_ALL is the length, so it is
        /// not a valid index itself.
        /// </summary>
        static private GraphicsEffectCache[] effectCache;
        /// <summary>
        /// Only Init calls this, so the settings factory is built once, on the first Init.
        /// </summary>
        private GraphicsEffectFactory(GraphicsEffectsProcessor processorToSet)
        {
            settingsFactory = new ParticleSettingsFactory();
            processor = processorToSet;
        }
        #endregion

        #region public routines

        /// <summary>
        /// Returns quietly before Init, because the cache array does not exist yet.
        /// </summary>
        static public void Stats()
        {
            if (effectCache == null)
            {
                return;
            }
            for (int i = 0; i < (int)GraphicsEffectType.GEFFECT_ALL; i++)
            {
                effectCache[i].Stat();
            }

        }

        /// <summary>
        /// Clears only the instance; processor, caches and render state stay as they are, and a
        /// later Init builds a new instance and a new settings factory.
        /// </summary>
        static public void Destroy()
        {
            instance = null;
        }

        static public void SetRenderState(RenderState renderStateToSet)
        {
            renderState = renderStateToSet;
        }
        /// <summary>
        /// Each call replaces every cache, so effects pooled before it are dropped and later
        /// requests construct fresh ones.
        /// </summary>
        static public void Init(GraphicsEffectsProcessor processorToSet)
        {
            if (instance == null)
            {
                instance = new GraphicsEffectFactory(processorToSet);
            }
            else
            {
                // With an instance already present, only the processor is swapped; the settings
                // factory is kept.
                processor = processorToSet;
            }
            effectCache = new GraphicsEffectCache[(int)GraphicsEffectType.GEFFECT_ALL];
            for (int i = 0; i < (int)GraphicsEffectType.GEFFECT_ALL; i++)
            {
                effectCache[i] = new GraphicsEffectCache();
            }
        }

        /// <summary>
        /// Returns null for the GEFFECT_ALL value or before Init; otherwise the most recently
        /// stored instance of that type, or null when its cache is empty.
        /// </summary>
        static public GraphicsEffect GetCachedEffect(GraphicsEffectType effectType)
        {
            if (effectType == GraphicsEffectType.GEFFECT_ALL)
            {
                return null;
            }
            if (effectCache == null)
            {
                return null;
            }
            return effectCache[(int)effectType].Get();
        }

        /// <summary>
        /// Called by the processor for each finished effect; before Init the effect is simply
        /// dropped.
        /// </summary>
        static public void Store(GraphicsEffect effect)
        {
            if (effectCache == null)
            {
                return;
            }
            // An effect tagged GEFFECT_ALL would index past the cache array, so it is logged and
            // not pooled.
            if (effect.effectType == GraphicsEffectType.GEFFECT_ALL)
            {
                Logger.Log("WARNING: effect has incorrect type");
                return;
            }
            // A cache already holding 32 entries discards the effect and counts it as aborted.
            effectCache[(int)effect.effectType].Store(effect);
        }

        static public SparkleFlowEffect GetSparkleFlow(Color color, Vector2 from, Vector2 to, int particleNumber)
        {
            // The as cast yields null when the cache holds nothing usable, which falls through to
            // constructing a new effect.
            SparkleFlowEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_SPARKLE_FLOW) as SparkleFlowEffect;
            if (data == null)
            {
                data = new SparkleFlowEffect(color, from, to, particleNumber);
            }
            else
            {
                data.Init(color, from, to, particleNumber);
            }
            // Effects join the active list only on the processor's next Update, so callers can
            // still adjust the returned object first. A caller that keeps this reference after the
            // effect finishes may see it reinitialised for another use, since finished effects go
            // back into the cache.
            processor.Add(data, null);
            return data;
        }

        static public ShockEffect GetShockEfffect(Color color, Vector2 at, int particleNumber)
        {
            ShockEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_SHOCK) as ShockEffect;
            if (data == null)
            {
                data = new ShockEffect(color, at, particleNumber);
            }
            else
            {
                data.Init(color, at, particleNumber);
            }
            processor.Add(data, null);
            return data;
        }

        static public VerticalMovingTextEffect GetVerticalMovingText(Color color, Vector2 pos, string message)
        {
            // Shares the GEFFECT_VTEXT pool with GetVerticalMovingTextWithSprite; passing null as
            // the sprite name through Init clears any sprite a reused instance had.
            VerticalMovingTextEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_VTEXT) as VerticalMovingTextEffect;
            if (data == null)
            {
                data = new VerticalMovingTextEffect(color, pos, message, null);
            }
            else
            {
                data.Init(color, pos, message, null);
            }
            processor.Add(data, null);
            return data;
        }

        static public HealEffect GetHealEffect(Color color, Vector2 pos)
        {
            HealEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_HEAL) as HealEffect;
            if (data == null)
            {
                data = new HealEffect(color,pos);
            }
            else
            {
                data.Init(color, pos);
            }
            processor.Add(data, null);
            return data;
        }

        static public VerticalMovingTextEffect GetVerticalMovingTextWithSprite(Color color, Vector2 pos, string message, string spriteName)
        {
            VerticalMovingTextEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_VTEXT) as VerticalMovingTextEffect;
            if (data == null)
            {
                data = new VerticalMovingTextEffect(color, pos, message, spriteName);
            }
            else
            {
                data.Init(color, pos, message, spriteName);
            }
            processor.Add(data, null);
            return data;
        }

        static public BloodSpill GetBloodSpill(Color color, Vector2 pos, Dugen.Direction dir)
        {
            BloodSpill data = GetCachedEffect(GraphicsEffectType.GEFFECT_BLOOD_SPILL) as BloodSpill;
            if (data == null)
            {
                data = new BloodSpill(color,pos,dir);
            }
            else
            {
                data.Init(color, pos, dir);
            }
            processor.Add(data, null);
            return data;
        }

        /// <summary>
        /// Every boom uses the same fixed color and numeric arguments; only the position varies.
        /// </summary>
        static public BoomEffect2 GetBoomEffect(Vector2 pos)
        {
            BoomEffect2 data = GetCachedEffect(GraphicsEffectType.GEFFECT_BOOM_EFFECT2) as BoomEffect2;
            if (data == null)
            {
                data = new BoomEffect2(Color.White, pos, 30, 90f);
            }
            else
            {
                data.Init(Color.White,pos,30,90f);
            }
            processor.Add(data, null);
            return data;
        }

        /// <summary>
        /// The named settings come from the shared settings factory, and the render state is
        /// whatever SetRenderState last stored, possibly null.
        /// </summary>
        static public ParticleSystemEffect GetParticleEffect(Vector2 pos, string name)
        {
            ParticleSystemEffect data = GetCachedEffect(GraphicsEffectType.GEFFECT_PARTICLE_SYSTEM) as ParticleSystemEffect;
            if (data == null)
            {
                data = new ParticleSystemEffect (pos, name, settingsFactory, renderState);
            }
            else
            {
               data.Init (pos, name, settingsFactory, renderState);
            }
            processor.Add(data, null);
            return data;
        }

        #region flying effects


        static public FireballAttackEffect2 GetFireballAttack(Dugen.Direction dir, Vector2 from, Vector2 to)
        {
            FireballAttackEffect2 flying = GetCachedEffect(GraphicsEffectType.GEFFECT_FIREBALL) as FireballAttackEffect2;
            if (flying == null)
            {
                flying = new FireballAttackEffect2(from, to);
            }
            else
            {
                flying.Init(from,to);
            }
            processor.Add(flying, null);
            return flying;
        }

        static public FlyingSpriteEffect GetFlyingSpriteEffect(Dugen.Direction dir, Vector2 from, Vector2 to, string spriteName)
        {
            FlyingSpriteEffect flying = GetCachedEffect(GraphicsEffectType.GEFFECT_FLYING_SPRITE) as FlyingSpriteEffect;
            if (flying == null)
            {
                flying = new FlyingSpriteEffect(dir, from, to, spriteName);
            }
            else
            {
                flying.Init(dir, from, to, spriteName);
            }
            processor.Add(flying, null);
            return flying;
        }

        #region static sprite
        static public StaticSpriteEffect GetStaticSpriteEffect(Vector2 pos, string spriteName)
        {
            StaticSpriteEffect staticSprite = GetCachedEffect(GraphicsEffectType.GEFFECT_STATIC_SPRITE) as StaticSpriteEffect;
            if (staticSprite == null)
            {
                staticSprite = new StaticSpriteEffect(pos, spriteName);
            }
            else
            {
                staticSprite.Init(pos, spriteName);
            }
            processor.Add(staticSprite, null);
            return staticSprite;
        }
        #endregion

        #region crystal take
        static public CrystalTakeEffect GetCrystalTakeEffect(Vector2 from)
        {
            CrystalTakeEffect crystals = GetCachedEffect(GraphicsEffectType.GEFFECT_CRYSTALL_TAKE) as CrystalTakeEffect;
            if (crystals == null)
            {
                crystals = new CrystalTakeEffect(Color.Aqua, from);
            }
            else
            {
                crystals.Init(Color.Aqua, from);
            }
            processor.Add(crystals, null);
            return crystals;
        }
        #endregion

        #region static light
        static public StaticLightEffect GetStaticLightEffect(Vector2 pos, float intensity, int time)
          {
            StaticLightEffect light = GetCachedEffect(GraphicsEffectType.GEFFECT_STATIC_LIGHT) as StaticLightEffect;
            if (light == null)
            {
                  light = new StaticLightEffect(pos, intensity, time);
              }
            else
            {
                light.Init(pos, intensity, time);
            }
            processor.Add(light, null);
            return light;
        }
        #endregion
        #region circle particle effect
        static public CircleParticleEffect GetCircleParticlesEffect(Vector2 pos, string spriteName, int particles, Color color, int frames, float radius)
        {
            // When the sprite cannot be found the method returns null before touching the cache or
            // processor, so nothing is queued and callers must handle null; the field, rotating
            // and shrinking sprite methods below do the same.
            Sprite sprite = SpriteFactory.GetSprite(spriteName);
            if (sprite == null)
            {
                return null;
            }
            CircleParticleEffect circleEffect = GetCachedEffect(GraphicsEffectType.GEFFECT_CIRCLE) as CircleParticleEffect;
            if (circleEffect == null)
            {
                circleEffect = new CircleParticleEffect(color, pos, particles, sprite, frames, radius);
            }
            else
            {
                circleEffect.Init(color, pos, particles, sprite, frames, radius);
            }
            processor.Add(circleEffect, null);
            return circleEffect;
        }
        static public FieldParticleEffect GetFieldParticleEffect(Vector2 pos, Vector2 to, string spriteName, int particles, int radius, Color color)
        {
            Sprite sprite = SpriteFactory.GetSprite(spriteName);
            if (sprite == null)
            {
                return null;
            }
            FieldParticleEffect fieldEffect = GetCachedEffect(GraphicsEffectType.GEFFECT_FIELD_PARTICLES) as FieldParticleEffect;
            if (fieldEffect == null)
            {
                fieldEffect = new FieldParticleEffect(color, pos,to, particles, radius, sprite);
            }
            else
            {
                fieldEffect.Init(color, pos, to, particles, radius,sprite);
            }
            processor.Add(fieldEffect, null);
            return fieldEffect;
        }
        #endregion

        static public RotatingSpriteEffect GetRotatedSpriteEffect(Vector2 pos, string spriteName)
        {
            Sprite sprite = SpriteFactory.GetSprite(spriteName);
            if (sprite == null)
            {
                return null;
            }
            RotatingSpriteEffect spriteEffect = GetCachedEffect (GraphicsEffectType.GEFFECT_ROTATING_SPRITE) as RotatingSpriteEffect;
            if (spriteEffect == null)
            {
                spriteEffect = new RotatingSpriteEffect(pos, sprite);
            }
            else
            {
                spriteEffect.Init(pos, sprite);
            }
            processor.Add(spriteEffect, null);
            return spriteEffect;
        }
        static public ShrinkingSpriteEffect GetShrinkingSpriteEffect(Vector2 pos, string spriteName, float startScale, float speed, Color color)
        {
            Sprite sprite = SpriteFactory.GetSprite(spriteName);
            if (sprite == null)
            {
                return null;
            }
            ShrinkingSpriteEffect spriteEffect = GetCachedEffect (GraphicsEffectType.GEFFECT_SHRINKING_SPRITE) as ShrinkingSpriteEffect;
            if (spriteEffect == null)
            {
                spriteEffect = new ShrinkingSpriteEffect(pos, sprite, startScale, speed, color);
            }
            else
            {
                spriteEffect.Init(pos, sprite, startScale, speed, color);
            }
            processor.Add(spriteEffect, null);
            return spriteEffect;
        }

        static public SparksToCenterEffect GetSparksToCenterEffect(Vector2 from, Color color)
        {
            SparksToCenterEffect sparkToCenter = GetCachedEffect(GraphicsEffectType.GEFFECT_SPARKS_TO_CENTER) as SparksToCenterEffect;
            if (sparkToCenter == null)
            {
                sparkToCenter = new SparksToCenterEffect(color, from);
            }
            else
            {
                sparkToCenter.Init(color, from);
            }
            processor.Add(sparkToCenter, null);
            return sparkToCenter;
        }

        /// <summary>
        /// max is in 33 ms steps, converted to milliseconds by DarkCloudEffect.Init; 0 lets the
        /// sprite animation decide when the effect ends.
        /// </summary>
        static public DarkCloudEffect GetDarkCloudEffect(Vector2 from, string spriteName, int max)
        {
            DarkCloudEffect darkCloudEffect = GetCachedEffect(GraphicsEffectType.GEFFECT_DARK_CLOUD) as DarkCloudEffect;
            if (darkCloudEffect == null)
            {
                darkCloudEffect = new DarkCloudEffect(from, spriteName, max);
            }
            else
            {
                darkCloudEffect.Init(from,spriteName, max);
            }
            processor.Add(darkCloudEffect, null);
            return darkCloudEffect;
        }
        #endregion
        #endregion

    }
}
