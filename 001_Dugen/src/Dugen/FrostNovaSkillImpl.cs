/*
 * Hits every attackable monster on the four tiles around the user with magical freeze damage that
 * ignores evasion, and may freeze each one. Each victim gets its own SkillData copy and events.
 * Then a target-less event is queued for the whole blast. AP is not touched, and the result says
 * whether anything was hit.
 */
namespace Dugen
{
    /**
     * スキル「霜の爆発」/ FROST_NOVA 「無属性・魔法・周囲アタック」
     * ver 1.0.0
     */
    public class FrostNovaSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();

            DungeonPos pos = data.user.GetPos();
            DirectionDescriptor[] di = DirectionDescriptor.directions;
            data.SetFlag(SkillFlags.MAGIC);
            data.effect = AttackEffectType.FREEZE;
            data.SetFlag(SkillFlags.IGNORE_EVASION);

            bool attack_all = false;
            for (int i = 0; i < 4; ++i)
            {
                DungeonPos newpos = new DungeonPos(pos.X + di[i].dx, pos.Y + di[i].dy);
                DungeonTile tile = dungeon.GetTile(newpos);
                Monster think = tile.occupied;
                if ((think != null) && (data.user.CanAttack(think)))
                {
                    SkillData data2 = new SkillData(data);

                    // Damage is param[0] percent of WILL. For example, WILL 40 with param[0] 75
                    // gives 30.
                    data2.damage = data2.user.GetTrait(Trait.WILL) * data2.skill.param[0] / 100;

                    data2.UpdateTarget(think);

                    attack_all = true;
                    battleLogics.SkillAttack(data2);
                    processor.QueueHitEvent(data2.target, data.user, data2.damage);
                    processor.QueueSkillEvent(data2);

                    // 一部の確率で凍結
                    if (Dice.Occurs(data.skill.param[1]))
                    {
                        // The freeze roll comes after the attack is resolved. SetFrozen receives
                        // param[2] and 50.
                        data2.targetStats.SetFrozen(data.skill.param[2], 50);
                    }                               
                }
            }

            data.UpdateTarget(null);
            processor.QueueSkillEvent(data);

            return attack_all;
        }
    }
}
