/*
 * Fires a magical lightning bolt from the user toward the target. It walks up to 5 tiles and hits
 * each attackable monster on the way with WILL-scaled damage that ignores evasion. The walk stops
 * at the map edge or at a tile that cannot be attacked through. AP is zeroed whenever a target
 * exists, even if the bolt hits nothing. The result is true only when a monster was hit.
 */
namespace Dugen
{
    /**
     * 秘術 / スキル「雷撃弾」/ LIGHTNINGBALL
     * 「無属性・魔法・一直線」
     * ver 1.0.0 
     */
    public class LightningballSkillImpl : SkillImpl
    {
        public override bool Process(SkillData data, BattleLogics battleLogics, DungeonProcessor processor)
        {
            Dungeon dungeon = processor.GetDungeon();
            
            // 使用者を起点として、ターゲット方向へ一直線に雷撃を放つ
            if (data.target != null)
            {
                data.effect = AttackEffectType.LIGHTNING;
                data.SetFlag(SkillFlags.MAGIC);
                data.SetFlag(SkillFlags.IGNORE_EVASION);
                data.SetFlag(SkillFlags.FAR);
                data.damage = data.user.GetTrait(Trait.WILL) * data.skill.param[0] / 100;

                // The direction runs from the user to the target, so it need not match the user's
                // facing. Its value indexes DirectionDescriptor.directions.
                Direction lookat = data.user.DirectionTo(data.target);
                DungeonPos pos = data.user.GetPos();
                DirectionDescriptor di = DirectionDescriptor.directions[(int)lookat];
                int victims = 0;
                for (int i = 0; i < 5; ++i)
                {
                    pos.X = pos.X + di.dx;
                    pos.Y = pos.Y + di.dy;
                    DungeonTile tile;
                    if (dungeon.GetTileSafe(pos, out tile) == false)
                    {
                        break;
                    }

                    if (tile.CanAttackThroughIt() == false)
                    {
                        break;
                    }
                    
                    if ((tile.occupied != null) && (data.user.CanAttack(tile.occupied)))
                    {
                        SkillData data2 = new SkillData(data);
                        data2.UpdateTarget(tile.occupied);

                        battleLogics.SkillAttack(data2);
                        processor.QueueHitEvent(data2.target, data2.user, data2.damage);
                        processor.QueueSkillEvent(data2);
                        victims++;
                    }
                }

                data.user.ZeroAP();

                // A target-less copy carries the bolt animation from the user's tile in the same
                // direction, apart from the per-victim events.
                SkillData normalEventData = new SkillData(data);
                normalEventData.UpdateTarget(null);

                processor.QueueSkillEventAtPos(normalEventData, normalEventData.user.GetPos(), lookat);

                if (victims > 0)
                {
                    return true;
                }
                return false;
            }

            // ターゲットがいない場合
            processor.QueueSkillEventAtPos(data, data.user.GetPos(), data.user.LookingTo());
            return false;
        }
    }
}
