/*
 * Hits every attackable monster that GetMonstersInRectangle returns for a range of 5 tiles around
 * the user. The damage is WILL-scaled magical freeze that ignores evasion, and AP is zeroed first.
 * Each victim gets its own SkillData copy, a chance to freeze and its own events. A final
 * target-less event shows the whole storm, and the result is true only when something was hit.
 */
namespace Dugen
{
    /**
     * 秘術 / スキル「氷の嵐」/ ICE_STORM
     * 「無属性・魔法・範囲攻撃・凍結」
     * ver 1.0.0 
     */
    public class IceStormSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();
            DungeonPos pos = data.user.GetPos();
            DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle(
                                                pos.X - 5, pos.Y - 5, pos.X + 5,  pos.Y + 5);
            data.effect = AttackEffectType.FREEZE;
            data.SetFlag(SkillFlags.MAGIC);
            data.SetFlag(SkillFlags.FAR);
            data.SetFlag(SkillFlags.IGNORE_EVASION);
            
            data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;
            data.user.ZeroAP();

            Monster think = monsters.Reset();

            int victims = 0;

            while ((think = monsters.Next()) != null)
            {
                if (data.user.CanAttack(think))
                {
                    SkillData data2 = new SkillData(data);
                    data2.UpdateTarget(think);

                    // 特定の確率で凍結
                    if (Dice.Occurs(data.skill.param[1]))
                    {
                        data2.targetStats.SetFrozen(data.skill.param[2], 50);
                    }
                    
                    battleLogics.SkillAttack(data2);
                    processor.QueueHitEvent(data2.target, data2.user, data2.damage);
                    processor.QueueSkillEvent(data2);

                    victims++;
                }
            }

            data.UpdateTarget(null);
            processor.QueueSkillEvent(data);

            return victims > 0;
        }
    }
}
