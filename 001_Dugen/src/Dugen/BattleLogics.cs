/*
 * Resolves a single attack between two monsters. It rolls evasion, applies the critical bonus,
 * reduces damage by piercing, defence and resistance, applies the hit, fires the fighters'
 * triggered skills at each stage, adds rage, and finally rolls a stun. One family of methods reads
 * the user, target and stats from a SkillData. The other takes the monsters as explicit
 * parameters. The processor, dungeon and cache start null and must be supplied through
 * SetDungeonProcessor before any evasion check, because a successful dodge queues an event on the
 * processor.
 */

namespace Dugen
{
    public class BattleLogics
    {
        DungeonProcessor processor;
        Dungeon dungeon;
        DungeonObjectsCache cache;

        /// <summary>
        /// Indexed by resistance level plus three: level -3 gives 3.0 (triple damage), level 0
        /// gives 1.0, and level 3 gives 0.0 (immune).
        /// </summary>
        public static float[] resistanceValues = new float[7] {3.0f, 2.0f, 1.5f, 1.0f, 0.5f, 0.25f, 0.0f};

        public BattleLogics()
        {
            processor = null;
            dungeon = null;
            cache = null;
        }

        public static float GetResistanceValue(int i)
        {
            // Levels outside -3..3 are not clamped but fall back to 1.0, so level 4 deals normal
            // damage rather than none.
            if(i >= 4 || i <= -4)
                return 1.0f;
            return resistanceValues[i + 3];
        }

        public DungeonProcessor GetDungeonProcessor()
        {
            return processor;
        }

        /// <summary>
        /// Must run before Evaded, which dereferences processor, since the constructor leaves all
        /// three references null.
        /// </summary>
        public void SetDungeonProcessor(DungeonProcessor processor, Dungeon dungeon, DungeonObjectsCache cache)
        {
            this.processor = processor;
            this.dungeon = dungeon;
            this.cache = cache;
        }

        public Dungeon GetDungeon()
        {
            return dungeon;
        }

        public DungeonObjectsCache GetCache()
        {
            return cache;
        }

        public bool Evaded(SkillData data)
        {
            // The flag skips the roll entirely, so no EvadeEvent is queued either.
            if(data.IsFlagSet(SkillFlags.IGNORE_EVASION))
                return false;
            if(Dice.Occurs(data.target.GetTrait(Trait.EVASION)))
            {
                var skillev = new EvadeEvent(data.user, data.target);
                // The event is only queued here; the processor handles it later, while the caller
                // sees true at once.
                processor.QueueEvent(skillev);
                return true;
            }

            return false;
        }

        public bool Evaded(SkillData data, Monster user, Monster target)
        {
            if(data.IsFlagSet(SkillFlags.IGNORE_EVASION))
                return false;
            if(Dice.Occurs(target.GetTrait(Trait.EVASION)))
            {
                var skillev = new EvadeEvent(user, target);
                processor.QueueEvent(skillev);
                return true;
            }

            return false;
        }

        public void CheckStun(SkillData data)
        {
            // Magic skills can never stun, whatever the user's STUN trait.
            if(data.IsFlagSet(SkillFlags.MAGIC))
                return;
            if(Dice.Occurs(data.user.GetTrait(Trait.STUN)))
            {
                // The target's stats get a stun of 3, and the STUNNED flag lets callers see that
                // it happened.
                data.targetStats.SetStunned(3, Stun.STUN);
                data.SetFlag(SkillFlags.STUNNED);
            }
        }

        public bool CheckStun(SkillData data, Monster user, Monster target)
        {
            if(data.IsFlagSet(SkillFlags.MAGIC))
                return false;
            if(Dice.Occurs(user.GetTrait(Trait.STUN)))
            {
                var stats = target.GetStats();
                stats.SetStunned(3, Stun.STUN);
                return true;
            }

            return false;
        }

        public void ModifyIfCritical(SkillData data)
        {
            if(data.IsFlagSet(SkillFlags.MAGIC))
                return;
            // If a triggered skill has already set CRITICAL, the bonus is applied without a roll.
            // Either way damage becomes 3/2 in integer math, so 7 becomes 21 / 2 = 10.
            if(!data.IsFlagSet(SkillFlags.CRITICAL))
            {
                if(Dice.Occurs(data.user.GetTrait(Trait.CRITICAL)))
                {
                    data.SetFlag(SkillFlags.CRITICAL);
                    data.damage = 3 * data.damage / 2;
                }
            }
            else
            {
                data.damage = 3 * data.damage / 2;
            }
        }

        public int CalculateDamage(SkillData data)
        {
            // Triggers run before the critical check and the formula, so skills can still change
            // damage, piercing or flags before they are read.
            data.target.ProcessSkills(TriggerType.UNDER_ATTACK, data.user, data, this);
            data.user.ProcessSkills(TriggerType.ATTACK, data.target, data, this);
            if(!data.IsFlagSet(SkillFlags.IGNORE_CRITICAL))
                ModifyIfCritical(data);
            // The pierced share bypasses defence, and defence can only zero the unpierced share.
            // Example: damage 20, piercing 0.25, defence 10 gives 15 - 10 = 5, plus 5 pierced,
            // which is 10; resistance level 1 (0.5) leaves 5.
            var dmgtemp = (1 - data.piercing) * data.damage - data.targetStats.GetTrait(Trait.DEFENSE);
            float dmgt = (dmgtemp > 0.0f) ? dmgtemp : 0.0f;
            float dmgp = data.damage * data.piercing;
            float resistValue = BattleLogics.GetResistanceValue(data.targetStats.GetResistance(data.effect));
            // The cast truncates toward zero, so 4.9 becomes 4.
            var dmgfin = (int) ((dmgt + dmgp) * resistValue);  
            data.damage = dmgfin;

            // A hit that is fully absorbed fires no HIT, GOT_HIT, KILL or DEATH triggers and gives
            // no rage.
            if(data.damage > 0)
            {
                data.user.ProcessSkills(TriggerType.HIT, data.target, data, this);
                data.target.Hit(data.damage);
                data.target.ProcessSkills(TriggerType.GOT_HIT, data.user, data, this);
                // Death is checked after GOT_HIT, so those skills act before KILL and DEATH see
                // the final state.
                if(data.targetStats.IsDead())
                {
                    data.user.ProcessSkills(TriggerType.KILL, data.target, data, this);
                    data.target.ProcessSkills(TriggerType.DEATH, data.user, data, this);
                }
                // The target gains rage on every damaging hit; the user gains rage only when the
                // two alignments are enemies.
                data.targetStats.RageUp(data.user);
                if(Monster.AreEnemies(data.user.GetActiveAlignment(), data.target.GetActiveAlignment()))
                    data.userStats.RageUp(data, data.target);
            }

            return data.damage;
        }

        /// <summary>
        /// Mitigation runs before the triggers and the critical roll here, so the critical bonus
        /// multiplies damage that has already been reduced. data.damage is overwritten with that
        /// mitigated value.
        /// </summary>
        public int CalculateDamage(SkillData data, Monster user, Monster target)
        {
            var targetStats = target.GetStats();
            var userStats = user.GetStats();

            var dmgtemp = (1 - data.piercing) * data.damage - targetStats.GetTrait(Trait.DEFENSE);
            float dmgt = (dmgtemp > 0.0f) ? dmgtemp : 0.0f;
            float dmgp = data.damage * data.piercing;
            float resistValue = BattleLogics.GetResistanceValue(targetStats.GetResistance(data.effect));
            var dmgfin = (int) ((dmgt + dmgp) * resistValue);  
            data.damage = dmgfin;

            // The triggers and the critical bonus act on this copy, which is retargeted to target,
            // so the caller's data keeps the pre-critical figure while the returned value is the
            // final one.
            var newdata = new SkillData(data);
            newdata.UpdateTarget(target);
            target.ProcessSkills(TriggerType.UNDER_ATTACK, user, newdata, this);
            user.ProcessSkills(TriggerType.ATTACK, target, newdata, this);
            if(!newdata.IsFlagSet(SkillFlags.IGNORE_CRITICAL))
                ModifyIfCritical(newdata);

            if(newdata.damage > 0)
            {
                user.ProcessSkills(TriggerType.HIT, target, newdata, this);
                target.Hit(newdata.damage);
                target.ProcessSkills(TriggerType.GOT_HIT, user, newdata, this);
                if(targetStats.IsDead())
                {
                    user.ProcessSkills(TriggerType.KILL, target, newdata, this);
                    target.ProcessSkills(TriggerType.DEATH, user, newdata, this);
                }
                targetStats.RageUp(user);
                if(Monster.AreEnemies(user.GetActiveAlignment(), target.GetActiveAlignment()))
                    userStats.RageUp(data, target);
            }

            return newdata.damage;
        }

        /// <summary>
        /// With no piercing the whole amount meets defence: damage 12 against defence 5 at
        /// resistance 0 gives 7.
        /// </summary>
        public int CalculateDamage(AttackEffectType effect, Monster target, int damage)
        {
            var targetStats = target.GetStats();

            var dmgtemp = damage - targetStats.GetTrait(Trait.DEFENSE);
            float dmgt = (dmgtemp > 0.0f) ? dmgtemp : 0.0f;
            float resistValue = BattleLogics.GetResistanceValue(targetStats.GetResistance(effect));

            return (int) (dmgt * resistValue);
        }

        /// <summary>
        /// Uses the same formula as the SkillData overloads, but only computes the figure, without
        /// triggers, critical, hit or rage.
        /// </summary>
        public int CalculateDamage(AttackEffectType effect, Monster target, float piercing, int damage)
        {
            var targetStats = target.GetStats();

            var dmgtemp = (1 - piercing) * damage - targetStats.GetTrait(Trait.DEFENSE);
            float dmgt = (dmgtemp > 0.0f) ? dmgtemp : 0.0f;
            float dmgp = damage * piercing;
            float resistValue = BattleLogics.GetResistanceValue(targetStats.GetResistance(effect));

            return (int) ((dmgt + dmgp) * resistValue);
        }

        public void SkillAttack(SkillData data)
        {
            // An evaded attack leaves damage at 0 with EVADED set, and no triggers run.
            if(Evaded(data))
            {
                data.damage = 0;
                data.SetFlag(SkillFlags.EVADED);
                return;
            }            
            int cdamage = CalculateDamage(data);
            // A stun is rolled only when damage actually landed.
            if(cdamage > 0 && !data.IsFlagSet(SkillFlags.IGNORE_STUN))
                CheckStun(data);
        }

        public int SkillAttack(SkillData data, Monster user, Monster target)
        {
            // On evasion this returns 0 without changing data or setting any flag.
            if(Evaded(data, user, target))
            {
                return 0;
            }        
            int cdamage = CalculateDamage(data, user, target);
            if(cdamage > 0 && !data.IsFlagSet(SkillFlags.IGNORE_STUN))
                CheckStun(data, user, target);

            return cdamage;
        }

        /// <summary>
        /// Applies data.damage as given, with no mitigation, triggers or critical. Zero damage
        /// returns before the evasion roll, so no EvadeEvent is queued.
        /// </summary>
        public void MakeDamage(SkillData data)
        {
            if(data.damage == 0)
                return;

            if(Evaded(data))
            {
                data.damage = 0;
                data.SetFlag(SkillFlags.EVADED);
                return;
            }            
            data.target.Hit(data.damage);
            if(data.damage > 0 && !data.IsFlagSet(SkillFlags.IGNORE_STUN))
                CheckStun(data);
        }

        public int MakeDamage(AttackEffectType effect, Monster target, float piercing, int damage)
        {
            // Zero damage returns early, and the target is hit only when the mitigated figure is
            // positive; the caller gets that figure back.
            if(damage == 0)
                return 0;
            var dmg = CalculateDamage(effect, target, piercing, damage);
            if(dmg > 0)
                target.Hit(dmg);

            return dmg;
        }
    }
}
