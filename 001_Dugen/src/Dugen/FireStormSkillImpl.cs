/*
 * Drops four 3x3 fire bursts around the user. Each burst hits every visible, attackable monster
 * inside it with WILL-scaled magic that ignores stun and evasion, and may burn it. AP is zeroed
 * first, and each burst queues its own positioned event. The method always returns true.
 */
namespace Dugen
{
    /**
     * 技能 / スキル「火炎嵐」/ FIRE_STORM
     * 「無属性・魔法防御・燃焼・周囲を攻撃」
     * ver 1.1.0
     */
    public class FireStormSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();
            DungeonTile[,] map = dungeon.GetMap();
            
            DungeonPos p = data.user.GetPos();

            int width = dungeon.GetWidth();
            int height = dungeon.GetHeight();

            data.effect = AttackEffectType.FIRE;
            data.SetFlag(SkillFlags.MAGIC);
            data.SetFlag(SkillFlags.FAR);
            data.SetFlag(SkillFlags.IGNORE_STUN);
            data.SetFlag(SkillFlags.IGNORE_EVASION);

            data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;

            data.user.ZeroAP();

            for (int i = 0; i < 4; ++i)
            {
                DungeonPos p3 = p;
                // For i = 0, 1 and 2 the X offset is -3, 0 and +3. For i = 3 it is 3 *
                // RandomValue(3) - 3. Y is randomised around the user's row.
                p3.X = p3.X + (i < 3 ? i * 3 - 3 : i * Dice.RandomValue(3) - 3);
                p3.Y = Dice.RandomValueAround(p3.Y, 3);

                SkillData data2 = new SkillData(data);
                data2.SetPos(p3);
                processor.QueueSkillEvent(data2);

                for (int x = p3.X - 1; x < p3.X + 2; ++x)
                {
                    // Each axis is bounds-checked, so a burst near the map edge covers only its
                    // cells inside the map.
                    if ((x < 0) || (x >= width))
                    {
                        continue;
                    }

                    for (int y = p3.Y - 1; y < p3.Y + 2; ++y)
                    {
                        if ((y < 0) || (y >= height))
                        {
                            continue;
                        }

                        DungeonTile tile = map[x, y];
                        // Invisible tiles, empty tiles and monsters the user cannot attack are
                        // skipped. A monster inside two overlapping bursts is hit once per burst.
                        if (!tile.visible)
                        {
                            continue;
                        }

                        Monster think = tile.occupied;
                        if ((think == null) || (data.user.CanAttack(think) == false))
                        {
                            continue;
                        }

                        int damage = battleLogics.SkillAttack(data2, data.user, think);

                        processor.QueueHitEvent(think, data.user, damage);

                        if (data.skill.param[2] != 0)
                        {
                            // Burn strength comes from data2.damage, not from the value
                            // SkillAttack returns. A param[2] of 0 turns burning off, and a
                            // quotient of 0 sets no burn.
                            int dot = data2.damage / data.skill.param[2];
                            if (dot > 0)
                            {
                                if (Dice.Occurs(data.skill.param[1]) == true)
                                {
                                    Stats st = think.GetStats();
                                    st.SetFired(data.skill.param[2], dot);
                                }
                            }
                        }
                    }
                }
            }

            // Clearing the target makes the last event a position-only effect at the user's tile.
            data.target = null;
            processor.QueueSkillEventAtPos(data, p);

            return true;
        }
    }
}
