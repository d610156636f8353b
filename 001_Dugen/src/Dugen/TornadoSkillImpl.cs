/*
 * Hits every attackable monster that GetMonstersInRectangle returns for a range of 5 tiles around
 * the user. The damage is WILL-scaled magical fire that ignores stun and evasion, and each victim
 * may burn. AP is zeroed first, and each victim gets its own SkillData copy and events. The method
 * returns true whether or not anything was hit.
 */
namespace Dugen
{
    /**
     * 技能 / スキル「竜巻」/ TORNADO「無属性・魔法防御・燃焼・超攻撃力」
     * ver 1.0.0
     */
    public class TornadoSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();
            DungeonPos pos = data.user.GetPos();
            DungeonObjectEnumerator<Monster> monsters = dungeon.GetMonstersInRectangle(
                                                pos.X - 5, pos.Y - 5, pos.X + 5, pos.Y + 5);
            data.effect = AttackEffectType.FIRE;
            data.SetFlag(SkillFlags.MAGIC);
            data.SetFlag(SkillFlags.FAR);
            data.SetFlag(SkillFlags.IGNORE_STUN);
            data.SetFlag(SkillFlags.IGNORE_EVASION);

            data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;

            data.user.ZeroAP();

            Monster think = monsters.Reset();

          

            while ((think = monsters.Next()) != null)
            {
                if (data.user.CanAttack(think))
                {
                    SkillData data2 = new SkillData(data);
                    data2.UpdateTarget(think);
                    battleLogics.SkillAttack(data2);

                    // Burning comes after SkillAttack, so its strength is the resolved damage
                    // divided by param[2]: 30 with param[2] 3 gives 10. A param[2] of 0 skips
                    // burning, and the param[1] roll decides the rest.
                    if (data.skill.param[2] != 0)
                    {
                        int dot = data2.damage / data.skill.param[2];
                        if (dot > 0)
                        {
                            if (Dice.Occurs(data.skill.param[1]) == true)
                            {
                                data2.targetStats.SetFired(data.skill.param[2], dot);
                            }
                        }
                    }

                    processor.QueueHitEvent(data2.target, data2.user, data2.damage);
                    processor.QueueSkillEvent(data2);
                }
            }

            return true;
         
        }
    }
}
