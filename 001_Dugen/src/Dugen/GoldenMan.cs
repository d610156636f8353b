/*
 * The golden man boss summons a single companion named goldenboy once its HP falls to half or
 * below. Think runs the shared chase and then CheckClone. The cloned field links the two, so
 * KillBoss can remove the companion along with every non-boss monster whose definition name ends
 * in _gold.
 */
using System;

namespace Dugen
{
    class GoldenMan : Boss
    {
        /// <summary>
        /// Once this is non-null, CheckClone returns at once, so summoning succeeds at most once
        /// per object.
        /// </summary>
        private Monster cloned;

        public GoldenMan (MonsterDefinition mdef) :
            base (mdef)
        {
        }

        public GoldenMan (MonsterDefinition mdef, MonsterSaveStruct ms) :
            base (mdef, ms)
        {
        }

        public void CheckClone (DungeonProcessor processor)
        {
            if (cloned != null) {
                return;
            }
            Stats stats = GetStats ();
            // This uses integer division: with 101 max HP the limit is 50, so 51 HP returns here
            // and 50 HP goes on.
            if (stats.GetHP () > stats.GetMaxHP () / 2) {
                return;
            }
            Dungeon dungeon = processor.GetDungeon ();
            // An existing goldenboy is adopted instead of creating a second one, and no smoke is
            // shown for it.
            cloned = dungeon.GetMonsterByName ("goldenboy");
            if (cloned != null) {
                return;
            }
            cloned = dungeon.CreateMonster ("goldenboy", false, false);
            if (cloned == null) {
                return;
            }
            // The clone is placed at the boss's own position; its stats are activated and smoke is
            // queued only when this drop succeeds.
            if (!dungeon.DropMonster (cloned, GetPos ())) {
                return;
            }
            Stats newStats = cloned.GetStats ();
            newStats.SetActive (true);
            EffectEvent evt = new EffectEvent (cloned.GetPos (), "smoke:white", false, false);
            processor.QueueEvent (evt);
        }

        public override void Think (DungeonProcessor dungeonProcessor, PathFinder pf, int needAP)
        {
            base.Think (dungeonProcessor, pf, needAP);
            CheckClone (dungeonProcessor);
        }

        public override void KillBoss (DungeonProcessor processor)
        {
            base.KillBoss (processor);

            Dungeon dungeon = processor.GetDungeon ();
            dungeon.ShowLadderUp ();

            // Kill clone.
            if (cloned != null) {
                // Hitting the clone for its full HP brings it down before KillMonster removes it.
                int hp = cloned.GetTrait (Trait.HP);
                cloned.Hit (hp);
                dungeon.KillMonster (cloned, false);
                EffectEvent evt1 = new EffectEvent (cloned.GetPos (), "smoke:white", false, false);
                processor.QueueEvent (evt1);
            }
            DungeonObjectEnumerator<Monster> goldMonstersEnumerator = dungeon.GetMonstersEnumerator ();
            if (goldMonstersEnumerator != null) {
                Monster monster = goldMonstersEnumerator.Reset ();
                while ((monster = goldMonstersEnumerator.Next ()) != null) {
                    if (!monster.IsBoss ()) {
                        MonsterDefinition mdef = monster.GetMonsterDefinition ();
                        // Monsters are matched by the suffix of their definition name, so a
                        // definition named bat_gold would be removed here.
                        if (mdef.monsterName.EndsWith ("_gold")) {
                            int hp = monster.GetTrait (Trait.HP);
                            monster.Hit (hp);
                            dungeon.KillMonster (monster, true);
                            EffectEvent evt2 = new EffectEvent (monster.GetPos (), "smoke:white", false, false);
                            processor.QueueEvent (evt2);
                        }
                    }
                }
            }

            processor.QueueDialogEvent ("dlg:goldenman_defeat");
        }
    }
}
