/*
 * The minotaur boss becomes enraged once its HP drops to 150 or less. Each Think runs the shared
 * chase first and then CheckRage. On its first trigger, CheckRage applies the rage trait changes
 * and queues the dialogue; on every later turn it queues a red smoke effect. KillBoss grants its
 * rewards on every call, with no boss count check.
 */
namespace Dugen
{
    class Minotaur : Boss
    {
        /// <summary>
        /// Set once by CheckRage and never cleared, so the trait changes below are applied only a
        /// single time.
        /// </summary>
        private bool inRage = false;

        public Minotaur (MonsterDefinition mdef) :
            base (mdef)
        {
        }

        public Minotaur (MonsterDefinition mdef, MonsterSaveStruct ms) :
            base (mdef, ms)
        {
        }

        public void CheckRage (DungeonProcessor processor)
        {
            if (inRage) {
                // Smoke marks where the minotaur will be after its planned steps; if that position
                // is invalid, GetValidPos supplies the fallback spot.
                DungeonPos nextPos = CalculatePositionAfterSteps ();
                EffectEvent evt = new EffectEvent (nextPos.IsInvalid () ? GetValidPos () : nextPos,
                                                  "smoke:red", 
                                                  false, 
                                                  false);
                processor.QueueEvent (evt);
                return;
            }

            Stats stats = GetStats ();
            // This is an absolute threshold, not a share of max HP: 151 HP keeps the minotaur
            // calm, while 150 triggers rage.
            if (stats.GetHP () > 150) {
                return;
            }
            // Set before the trait changes and dialogue so that later calls take the smoke branch
            // instead of repeating them.
            inRage = true;
            // Defence and speed are set outright to 0 and 10, and each resistance receives an
            // absolute change of -1. Every change carries the boss source and this monster.
            stats.AddTraitChange (Trait.DEFENSE,
                                 StatsChangeType.CHANGE_SET,
                                 0,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.SPEED,
                                 StatsChangeType.CHANGE_SET,
                                 10,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.RESISTANCE_FIRE,
                                 StatsChangeType.CHANGE_ABSOLUTE,
                                 -1,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.RESISTANCE_FREEZE,
                                 StatsChangeType.CHANGE_ABSOLUTE,
                                 -1,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.RESISTANCE_LIGHTNING,
                                 StatsChangeType.CHANGE_ABSOLUTE,
                                 -1,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.RESISTANCE_POISON,
                                 StatsChangeType.CHANGE_ABSOLUTE,
                                 -1,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            stats.AddTraitChange (Trait.RESISTANCE_CHARM,
                                 StatsChangeType.CHANGE_ABSOLUTE,
                                 -1,
                                 TraitChangeStruct.INFINITE,
                                 StatsChangeSource.SOURCE_BOSS,
                                 this);
            processor.QueueDialogEvent ("dlg:minotaur_battle");
        }

        public override void Think (DungeonProcessor dungeonProcessor, PathFinder pf, int needAP)
        {
            base.Think (dungeonProcessor, pf, needAP);
            // Rage is checked after acting, so the trait changes first affect the next turn's
            // move.
            CheckRage (dungeonProcessor);
        }

        public override void KillBoss (DungeonProcessor processor)
        {
            base.KillBoss (processor);
            // Unlike the hydra, the minotaur grants rewards on every kill, with no boss count
            // check.
            GrantContinues (processor, 3);

            Dungeon dungeon = processor.GetDungeon ();
            dungeon.ShowLadderUp ();

            processor.QueueEvent (new AchievementEvent (Achievement.MinotaurDefeat));
            processor.QueueDialogEvent ("dlg:minotaur_victory");
        }
    }
}
