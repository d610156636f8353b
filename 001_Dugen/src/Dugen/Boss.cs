/*
 * Shared boss behaviour: each AddAP call raises a rage bonus, and Think picks a target, asks the
 * path finder for a route and hands it to the common monster behaviour. Subclasses override Think
 * and KillBoss, and call GrantContinues to reward the player.
 */
namespace Dugen
{
    class Boss : Monster
    {
        public Boss (MonsterDefinition mdef) :
            base (mdef)
        {
        }

        public Boss (MonsterDefinition mdef, MonsterSaveStruct ms) :
            base (mdef, ms)
        {
        }

        public override void AddAP ()
        {
            base.AddAP ();
            // Grows by 10 per call while below 100, so a bonus starting at 0 reaches 100 after ten
            // calls and then stays there.
            if (inner.rageBonus < 100) {
                inner.rageBonus = inner.rageBonus + 10;
            }
        }

        public virtual void Think (DungeonProcessor dungeonProcessor, PathFinder pf, int needAP)
        {
            PathPoint[] path = null;

            Dungeon dungeon = dungeonProcessor.GetDungeon ();
            dungeon.GetPlayerPos ();
            DungeonTile[,] map = dungeon.GetMap ();
            int width = map.GetLength (0);
            int height = map.GetLength (1);
            Monster player = dungeon.GetPlayer ();
            int maxLen = pf.GetLength ();
            int playerDistance = DistanceTo (player);
            Monster nearestMonster = FindNearestEnemy (map, width, height);
            // A nearby enemy monster outranks the player, and the player is chased only when
            // closer than the path finder's length. With neither, path stays null and the previous
            // target is kept.
            if (nearestMonster != null) {
                SetTargetMonster (nearestMonster);
                path = pf.FindMonsterPathTo (this, nearestMonster);
            } else if (playerDistance < maxLen) {
                SetTargetMonster (player);
                path = pf.FindMonsterPathTo (this, player);
            }

            ProcessMonsterBehavior (dungeon, dungeonProcessor, needAP, path, true);
        }

        public virtual void KillBoss (DungeonProcessor processor)
        {
        }

        public void GrantContinues (DungeonProcessor processor, int continues)
        {
            Dungeon dungeon = processor.GetDungeon ();
            // Game modes 0 and 1 receive the continues; mode 2 and above get none.
            if (dungeon.GetGameMode () < 2) {
                dungeon.AddContinues (continues);
            }
        }

    }

}
