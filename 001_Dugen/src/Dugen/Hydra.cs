/*
 * The hydra boss flees instead of fighting when it is badly hurt, or afraid with the player close
 * in line. Think chooses between the shared chase logic and ThinkInPanic. KillBoss gives out
 * rewards only when the dungeon's boss count is zero.
 */
namespace Dugen
{
    class Hydra : Boss
    {
        public Hydra (MonsterDefinition mdef) :
            base (mdef)
        {
        }

        public Hydra (MonsterDefinition mdef, MonsterSaveStruct ms) :
            base (mdef, ms)
        {
        }

        public void ThinkInPanic (Dungeon dungeon, DungeonProcessor processor, PathFinder pf, int needAP)
        {
            PathPoint[] path = null;

            DungeonPos playerPos = dungeon.GetPlayerPos ();
            EquippedMonster player = dungeon.GetPlayer ();
            // A flee path is sought only while the player is within 3 tiles; farther away, the
            // path is passed on as null.
            if (playerPos.InRange (inner.pos, 3)) {
                path = pf.FindMonsterPathFrom (this, player);
            }
            // No target.
            SetTargetMonster (null);
            ProcessMonsterBehavior (dungeon, processor, needAP, path, true);
        }

        public override void Think (DungeonProcessor dungeonProcessor, PathFinder pf, int needAP)
        {
            Stats stats = GetStats ();
            
            Dungeon dungeon = dungeonProcessor.GetDungeon ();
            if (IsAfraidThisTurn ()) {
                DungeonPos playerPos = dungeon.GetPlayerPos ();
                SetTargetMonster (null);
                // Fear alone is not enough: the player must also share a row or column and be
                // fewer than 3 steps away. Otherwise Think goes on to the health check.
                if (inner.pos.SameLine (playerPos) && inner.pos.ManhattanLength (playerPos) < 3) {
                    ThinkInPanic (dungeon, dungeonProcessor, pf, needAP);
                    return;
                }
            }
            // The float casts avoid integer division. At 60 of 100 HP the ratio is 0.6 and the
            // hydra chases; at exactly 50 of 100 it is 0.5 and it panics.
            float hpPercentage = (float)stats.GetHP () / (float)stats.GetMaxHP ();
            if (hpPercentage > 0.5f) {
                base.Think (dungeonProcessor, pf, needAP);
            } else {
                ThinkInPanic (dungeon, dungeonProcessor, pf, needAP);
            }
        }

        public override void KillBoss (DungeonProcessor processor)
        {
            base.KillBoss (processor);

            Dungeon dungeon = processor.GetDungeon ();
            int bossCount = dungeon.GetBossCount ();
            // With several hydras, only a kill made when the boss count is zero grants continues,
            // dialogue, the ladder and the achievement.
            if (bossCount == 0) {
                GrantContinues (processor, 3);
                processor.QueueDialogEvent ("dlg:hydra_defeat");
                dungeon.ShowLadderUp ();
                processor.QueueEvent (new AchievementEvent (Achievement.HydraDefeat));
            }

        }
    }

}
