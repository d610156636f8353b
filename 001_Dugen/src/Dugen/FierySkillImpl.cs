/*
 * Passive fire skill: while the user has rage, it hits every attackable occupant of the four
 * adjacent tiles with a magic fire attack that ignores evasion. It queues a hit event and a skill
 * event for each target.
 */
namespace Dugen
{
    public class FierySkillImpl : SkillImpl
    {
        public override bool Process(PassiveSkillData data, DungeonProcessor processor)
        {
            // 怒り状態
            bool active = data.userStats.HaveRage();
            // The activation flag is set before the rage check, so it is also cleared when rage
            // ends. A null result skips this step.
            ActivatedSkills ps = data.user.GetActivatedSkills();
            if (ps != null )
            {
                ps.SetActivated(data.skill, active);
            }

            if (active == false)
            {
                return false;
            }

            BattleLogics battleLogics = processor.GetBattleLogics();
            Dungeon dungeon = processor.GetDungeon();

            DungeonPos pos = data.user.GetValidPos();
            // Only the first four direction entries are read.
            DirectionDescriptor[] di = DirectionDescriptor.directions;
            int victims = 0;
            // 自分を起点として、四方攻撃
            for (int i = 0; i < 4; ++i)
            {
                DungeonPos newpos = new DungeonPos(pos.X + di[i].dx, pos.Y + di[i].dy);
                DungeonTile tile = dungeon.GetTile(newpos);
                if ((tile.occupied != null) && data.user.CanAttack(tile.occupied))
                {
                    SkillData data2 = new SkillData(data);
                    data2.SetFlag(SkillFlags.MAGIC);
                    data2.SetFlag(SkillFlags.IGNORE_EVASION);
                    data2.effect = AttackEffectType.FIRE;
                    // Each term truncates separately; e.g. WILL 50 with param[0] 120 adds
                    // 50*120/100 = 60.
                    data2.damage = 
                        data2.user.GetTrait(Trait.WILL) * data2.skill.param[0] / 100
                        + data2.user.GetTrait(Trait.POWER) * data2.skill.param[1] / 100;                    
                    data2.UpdateTarget(tile.occupied);
                    battleLogics.SkillAttack(data2);
                    processor.QueueHitEvent(data2.target, data.user, data2.damage);
                    processor.QueueSkillEvent(data2);
                    victims++;
                }
            }


            // True only when at least one neighbour was attacked.
            return victims > 0;
        }
    }
}
