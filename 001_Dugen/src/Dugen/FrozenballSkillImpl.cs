/*
 * Throws a ranged magical freeze ball centred on the target. It hits attackable monsters on the
 * first five direction entries around that centre, with damage scaled by each entry's ratio. The
 * user's AP is zeroed only if something was hit. With no target or no victims, an event is queued
 * along the user's facing up to where GetNonPassablePos stops within 5 tiles, and the method
 * returns false.
 */
namespace Dugen
{
    /**
     * 秘術 / スキル「冷凍弾」/ FROZENBALL
     * 「無属性・魔法・範囲・凍結」
     * ver 1.0.0 
     */
    public class FrozenballSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();

            // ターゲットを起点として、凍結弾を放つ
            if (data.target != null)
            {
                data.effect = AttackEffectType.FREEZE;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.FAR);
                data.SetFlag(SkillFlags.IGNORE_EVASION);
                data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;

                DungeonPos pos = data.target.GetPos();
                DirectionDescriptor[] di = DirectionDescriptor.directions;
                int victims = 0;
                for (int i = 0; i < 5; ++i)
                {
                    DungeonPos newpos = new DungeonPos(pos.X + di[i].dx, pos.Y + di[i].dy);
                    DungeonTile tile = dungeon.GetTile(newpos);
                    if ((tile.occupied != null) && data.user.CanAttack(tile.occupied))
                    {
                        victims++;

                        SkillData data2 = new SkillData(data);
                        data2.UpdateTarget(tile.occupied);

                        // The shared damage is scaled per direction, and the cast drops any
                        // fraction: 40 with ratio 0.5 gives 20.
                        data2.damage = (int)(data2.damage * di[i].ratio);

                        // 特定の確率で凍結
                        if (Dice.Occurs(data.skill.param[1]))
                        {
                            data2.targetStats.SetFrozen(data.skill.param[2], 50);
                        }

                        battleLogics.SkillAttack(data2);
                        processor.QueueHitEvent(data2.target, data.user, data2.damage);

                        // Only index 4 queues the skill animation, and only if that tile held a
                        // victim.
                        if (i == 4)
                        {
                            // アニメは、最後の方向だけ出す
                            processor.QueueSkillEvent(data2);
                        }
                    }
                }

                if (victims > 0)
                {
                    data.user.ZeroAP();
                    return true;
                }
            }

            // ターゲットがいない場合
            DungeonPos p0 = data.user.GetPos();
            p0 = dungeon.GetNonPassablePos(p0, data.user.LookingTo(), 5);
            processor.QueueSkillEventAtPos(data, p0);
            return false;
        }
    }
}
