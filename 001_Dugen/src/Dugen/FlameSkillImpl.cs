/*
 * Sends magical fire two tiles straight ahead in the user's facing direction. An enemy on either
 * tile takes WILL-scaled damage that ignores evasion and may be burned. Tiles without an enemy
 * still get a positioned skill event, so the flame is shown. AP is not touched, and the result
 * says whether any enemy was hit.
 */
namespace Dugen
{
    /**
     * 秘術 / スキル「炎」/ FLAME
     * 「火属性・魔法・一直線・焼き」
     * ver 1.0.0 
     */
    public class FlameSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = battleLogics.GetDungeon();
            
            // A fresh DungeonPos is built because the loop moves it forward tile by tile.
            DungeonPos pos = new DungeonPos(data.user.GetPos());
            Direction direction = data.user.LookingTo();
            data.effect = AttackEffectType.FIRE;
            data.SetFlag(SkillFlags.MAGIC);
            data.SetFlag(SkillFlags.IGNORE_EVASION);
                        
            data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;
            // 2マス効果
            int width = dungeon.GetWidth();
            int height = dungeon.GetHeight();
            int victims = 0;
            var alignment = data.user.GetActiveAlignment();
            for (int i = 0; i < 2; ++i)
            {
                // When Move reports failure, that step is skipped without an event.
                if (pos.Move(direction, width, height) == false)
                {
                    continue;
                }

                DungeonTile tile = dungeon.GetTile(pos);

                SkillData data2 = new SkillData(data);                                                                       
                data2.UpdateTarget(tile.occupied);

                // Alignment decides the outcome: an occupant that is not an enemy is only shown,
                // not attacked.
                if ((tile.occupied == null) || Monster.AreEnemies(tile.occupied.GetActiveAlignment(), alignment) == false)
                {
                    processor.QueueSkillEventAtPos(data2, pos);
                    continue;
                }
                
                battleLogics.SkillAttack(data2);
                processor.QueueHitEvent(data2.target, data.user, data2.damage);
                processor.QueueSkillEvent(data2);
                
                // 焼き
                if (data.skill.param[2] != 0)
                {
                    // Burn strength is the damage after SkillAttack divided by param[2]. A burn is
                    // set only if param[2] is nonzero, the quotient is positive and the param[1]
                    // roll passes.
                    int dot = data2.damage / data.skill.param[2];
                    if (dot > 0)
                    {
                        if (Dice.Occurs(data.skill.param[1]) == true)
                        {
                            data2.targetStats.SetFired(data.skill.param[2], dot);
                        }
                    }
                }

                victims++;
            }
            
            return victims > 0;
        }
    }
}
