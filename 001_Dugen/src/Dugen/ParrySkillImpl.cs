/*
 * Gives players extra evasion while a dagger is in ARM1 or a DAGA shield is in ARM2. Whether
 * either applied is recorded in ActivatedSkills. Non-players return false at once, with no
 * activation update. Both bonuses are permanent passive changes and can add together.
 */
using Dugen.Items;

namespace Dugen
{
    /**
     * 武具技能 / スキル「受け身」/ PARRY
     * 短剣または短剣型の盾を装備している場合、回避率が上がる。
     * ver 1.0.1
     */
    public class ParrySkillImpl : SkillImpl
    {
        public override bool Process(PassiveSkillData data, int[] istats)
        {
            if (data.user.IsPlayer() == false)
            {
                return false;
            }

            // The cast relies on the user being an EquippedMonster whenever IsPlayer is true.
            EquippedMonster em = (EquippedMonster)data.user;

            ActivatedSkills sk = em.GetActivatedSkills();

            // 装備回避
            Equipment equip = em.GetEquipment();
            Item arm1 = equip.GetItemAt(EquipmentPlace.ARM1);
            Item arm2 = equip.GetItemAt(EquipmentPlace.ARM2);

            bool active = false;
            if (arm1 != null)
            {
                WeaponItemDefinition wep = arm1.GetBaseItem() as WeaponItemDefinition;
                // The ARM1 bonus is param[0] and the ARM2 bonus below is param[1], so a dagger
                // plus a DAGA shield adds both.
                if ((wep != null) && (wep.subtype == WeaponType.DAGGER))
                {
                    data.userStats.AddTraitChange(
                        Trait.EVASION, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0],
                        TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
                    active = true;
                }
            }

            if (arm2 != null)
            {
                ShieldItemDefinition shie = arm2.GetBaseItem() as ShieldItemDefinition;
                if ((shie != null) && (shie.subtype == ShieldType.DAGA))
                {
                    data.userStats.AddTraitChange(
                        Trait.EVASION, StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[1],
                        TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
                    active = true;
                }
            }

            // For players this is written on every call, so the flag clears when neither item
            // applies.
            sk.SetActivated(data.skill, active);
            return active;            
        }
    }
}
