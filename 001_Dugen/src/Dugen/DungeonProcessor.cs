/*
 * Runs one dungeon's turn cycle: the player's moves, attacks, skills, potions, equipment and loot,
 * the monsters' AI phase, and a queue of game events that callers read through GetEvents.
 * SetDungeon must come first, because it caches the player, map, monster enumerator, size and
 * event storage that most other methods use without null checks. StartPlayerTurn advances
 * currentTurn and sets the player phase, and EndPlayerTurn moves the phase to AI.
 * StartMonstersTurn then grants AP and runs every monster's behaviour, and EndMonstersTurn
 * finishes moves, applies the player's status and resets the phase. Every queued event is stamped
 * with an end turn taken from currentTurn, which ClearForTurn uses to drop events once their turn
 * is over.
 */
using System;
using System.Collections.Generic;
using Dugen.Items;

namespace Dugen
{
	/// <summary>
	/// Holds cached references into the current dungeon plus the battle logic, path finder and
	/// basic attack skills shared by player and monster actions.
	/// </summary>
	public class DungeonProcessor
	{
		private Dungeon dungeon;
		/// <summary>
		/// Walked with the Reset/Next pattern: Reset is called first, then Next is called until it
		/// returns null.
		/// </summary>
		private DungeonObjectEnumerator<Monster> dungeonMonsterEnumerator;
		private EquippedMonster player;
		private DungeonTile[,] map;
		private BattleLogics battle;
		private GameFactories gameFactories;
		/// <summary>
		/// Starts at 1 and is raised only in StartPlayerTurn; heal turns are chosen with
		/// currentTurn % healTurn, and event end turns are stamped from it.
		/// </summary>
		private int currentTurn = 1;
		/// <summary>
		/// Set to PHASE_NONE by SetDungeon and EndMonstersTurn, to PHASE_PLAYER by StartPlayerTurn,
		/// and to PHASE_AI by EndPlayerTurn and StartMonstersTurn.
		/// </summary>
		private TurnPhase turnPhase;
		private PathFinder pathFinder;
		private int mapWidth;
		private int mapHeight;
		/// <summary>
		/// Cleared on every SetDungeon; EndMonstersTurn calls ClearForTurn with the current turn.
		/// </summary>
		private EventProcessor eventProcessor = new EventProcessor();
		private EventStorage eventStorage;
		private int[] potionTrashPorbs = new int[]{ 10, 20, 80};
		/// <summary>
		/// The three basic attacks are looked up by name in InitBasicAttacks and stay null when no
		/// skill factory exists; CanUseSkill then refuses them.
		/// </summary>
		private Skill nearAttack;
		private Skill farAttack;
		private Skill staffAttack;
		
		/// <summary>
		/// No dungeon is attached here, so SetDungeon has to be called before any turn or player
		/// method.
		/// </summary>
		public DungeonProcessor(GameFactories factories){
			this.gameFactories = factories;
			battle = new BattleLogics();
			pathFinder = new PathFinder(PathFinder.PATH_LENGTH);
			this.InitBasicAttacks();
		}
		
		public BattleLogics GetBattleLogics(){
			return battle;
		}
		
		public Dungeon GetDungeon(){
			return dungeon;
		}
		
		/// <summary>
		/// When the factory is null this returns early and the previous attack skills stay as they
		/// were.
		/// </summary>
		public void InitBasicAttacks(){
			SkillFactory factory = gameFactories.GetSkillFactory();
			if (factory == null)
				return;
			nearAttack = factory.GetSkill("near");
			farAttack = factory.GetSkill("far");
			staffAttack = factory.GetSkill("staff");
		}
		
		/// <summary>
		/// A null dungeon zeroes every cached reference and size; in both cases pending events are
		/// cleared, the battle logic is pointed at the new dungeon and the phase goes back to none.
		/// </summary>
		public void SetDungeon(Dungeon newDungeon){
			dungeon = newDungeon;
			if (newDungeon != null){
				pathFinder.SetDungeon(newDungeon);
				player = newDungeon.GetPlayer();
				map = newDungeon.GetMap();
				dungeonMonsterEnumerator = newDungeon.GetMonstersEnumerator();
				mapWidth = newDungeon.GetWidth();
				mapHeight = newDungeon.GetHeight();
				eventStorage = newDungeon.GetEventStorage();
			}
			else{
				player = null;
				map = null;
				dungeonMonsterEnumerator = null;
				mapWidth = 0;
				mapHeight = 0;
				eventStorage = null;
			}
			eventProcessor.Clear();
			battle.SetDungeonProcessor(this, newDungeon, null);
			turnPhase = TurnPhase.PHASE_NONE;
		}
		
		/// <summary>
		/// Dead or sleepy monsters are skipped; for the rest, finish-turn skills run before
		/// FinishMove, and stats are recalculated only when the status asks for it.
		/// </summary>
		public void MoveMonstersFinish(){
			Monster monster = this.dungeonMonsterEnumerator.Reset();
			while((monster = dungeonMonsterEnumerator.Next()) != null){
				Stats monsterStats = monster.GetStats();
				if (monsterStats.IsDeadOrSleepy())
					continue;
				ProcessFinishTurnSkills(monster);
				monster.FinishMove(map);
				Status monsterStatus = monster.GetStatus();
				if (monsterStatus.NeedStatsRecalc()){
					monster.RecalcMinorStatesChanges();
				}
			}
		}
		
		/// <summary>
		/// Ignored monsters get no AP; the player always gets AP too, so a dungeon with a player
		/// must be set.
		/// </summary>
		public void AddAPToMonsters(){
			Monster monster = dungeonMonsterEnumerator.Reset();
			while((monster = dungeonMonsterEnumerator.Next()) != null){
				Stats monsterStats = monster.GetStats();
				if (monsterStats.IsIgnored())
					continue;
				monster.AddAP();
			}
			player.AddAP();
		}
		
		/// <summary>
		/// The monster turns to the direction even when the skill is refused. The cost is paid only
		/// when the skill's Process returns true: rage skills spend rage, and other skills spend
		/// need_mp.
		/// </summary>
		public bool ProcessSkillStep(Monster monster, Monster target, Skill skill, Direction dir){
			monster.StareTo(dir);
			Stats monsterStats = monster.GetStats();
			if (!this.CanUseSkill(monsterStats, skill))
				return false;
			SkillData data = new SkillData(monster, target, skill);
			bool ret = skill.impl.Process(data, battle, this);
			if (ret){
				if (skill.rage != RageType.NONE)
					data.userStats.UseRage(skill.rage);
				else
					data.userStats.ModifyCharacteristic(Trait.MP, -skill.need_mp);
			}
			return ret;
		}
		
		/// <summary>
		/// Same as the overload above, but the flags are set on the SkillData before Process runs;
		/// the player attack methods pass 4 while the player is invisible.
		/// </summary>
		public bool ProcessSkillStep(Monster monster, Monster target, Skill skill, Direction dir, int flags){
			monster.StareTo(dir);
			Stats monsterStats = monster.GetStats();
			if (!this.CanUseSkill(monsterStats, skill))
				return false;
			SkillData data = new SkillData(monster, target, skill);
			data.SetAllFlags(flags);
			bool ret = skill.impl.Process(data, battle, this);
			if (ret){
				if (skill.rage != RageType.NONE)
					data.userStats.UseRage(skill.rage);
				else
					data.userStats.ModifyCharacteristic(Trait.MP, -skill.need_mp);
			}
			return ret;
			
		}
		
		/// <summary>
		/// Steps are cleared and the state is set to idle first. With a path the monster follows
		/// it; otherwise ProcessAgressive decides, and allowMove is passed on. The position reached
		/// after the planned steps is applied at once, and ProcessMonsterSteps then runs the
		/// non-move actions. Returns true on every path.
		/// </summary>
		public bool ProcessMonsterBehavior(Monster monster, int decAP, PathPoint[] p, bool allowMove){
			monster.ResetSteps();
			monster.SetAnimationState(MonsterActionState.ACTION_IDLE);
			monster.SetLastAction(LastAction.IDLE);
			if (p != null){
				monster.ProgressAgressiveWithPath(decAP, dungeon, this, p);
			} else {
				monster.ProcessAgressive(decAP, dungeon, this, allowMove);
			}
			DungeonPos newPos = monster.CalculatePositionAfterSteps();
			if (!newPos.IsInvalid()){
				monster.Move(newPos, map);
				monster.SetAnimationState(MonsterActionState.ACTION_MOVE);
				monster.SetLastAction(LastAction.MOVE);
			}
			this.ProcessMonsterSteps(monster);
			return true;
		}
		
		/// <summary>
		/// The target is dropped, and a random direction is taken from Dice.RandomValue(4). A free,
		/// unshackled monster steps that way and pays decAP. Otherwise, if a madness skill fits,
		/// the first planned step is run as a skill; that branch reads actions[0], which relies on
		/// CanUseAnyActiveSkillInMadness having filled the steps, and it spends no decAP here.
		/// Returns false only when the monster did nothing.
		/// </summary>
		public bool ProcessMadMonster(Monster monster, int decAP){
			monster.SetTargetMonster(null);
			Direction moveDir = (Direction)Dice.RandomValue(4);
			monster.ResetSteps();
			Status monsterStatus = monster.GetStatus();
			if (!monsterStatus.IsShackled() && monster.CanMove(moveDir, map)){
				DungeonPos newPos = new DungeonPos(monster.GetPos());
				newPos.Move(moveDir);
				monster.Move(newPos, map);
				monster.StareTo(moveDir);
				monster.DecreaseAP(decAP);
				monster.UpdateInactive();
				return true;
			}
			else if (monster.CanUseAnyActiveSkillInMadness(monster.GetPos(), moveDir, this.dungeon)){
				monster.StareTo(moveDir);
				MonsterAction[] actions = monster.GetSteps();
				this.ProcessSkillStep(monster, actions[0].target, actions[0].skill, actions[0].dir);
				monster.ResetInactive();
				return true;
			}
			else{
				monster.UpdateInactive();
				return false;
			}
		}
		
		/// <summary>
		/// Same flow as ProcessMadMonster, but the current target is kept and the skill test is
		/// CanUseAnyActiveSkill.
		/// </summary>
		public bool ProcessChaoticMonster(Monster monster, int decAP){
			Direction randomDir = (Direction)Dice.RandomValue(4);
			monster.ResetSteps();
			Status monsterStatus = monster.GetStatus();
			if (!monsterStatus.IsShackled() && monster.CanMove(randomDir, map)){
				DungeonPos newPos = new DungeonPos(monster.GetPos());
				newPos.Move(randomDir);
				monster.Move(newPos, map);
				monster.StareTo(randomDir);
				monster.DecreaseAP(decAP);
				monster.UpdateInactive();
				return true;
			}
			else if (monster.CanUseAnyActiveSkill(monster.GetPos(), randomDir, this.dungeon)){
				monster.StareTo(randomDir);
				MonsterAction[] actions = monster.GetSteps();
				this.ProcessSkillStep(monster, actions[0].target, actions[0].skill, actions[0].dir);
				monster.ResetInactive();
				return true;
			}
			else{
				monster.UpdateInactive();
				return false;
			}
		}
		
		/// <summary>
		/// A null monster is ignored. On a heal turn, non-zero HP and mana regeneration are
		/// applied. Inactive monsters lose rage, and poison and burning each cost HP and queue an
		/// event. Temporary status and trait changes are then advanced, and a pending recalculation
		/// is done and its flag cleared.
		/// </summary>
		public void ProcessMonsterStatus(Monster monster, bool healTurn){
			if (monster == null)
				return;
			Stats stats = monster.GetStats();
			Status status = stats.GetStatus();
			if (healTurn){
				int heal = 0;
				int healMana = 0;
				heal = monster.GetHealTurnValueZero();
				healMana = monster.GetHealTurnManaValueZero();
				
				if (heal != 0){
					stats.HealRageIntact(heal);
				}
				if (healMana != 0){
					stats.AddMana(healMana);
				}
			}
			if (monster.WasInactive()){
				stats.RageDown();
			}
			int poison = status.PoisonValue();
			// Poison hurts only while the status is poisoned and the value is positive; a poisoned
			// status with value 0 does nothing.
			if (status.IsPoisoned() && poison > 0){
				stats.ModifyHP(-poison);
				PoisonEvent pEvent = new PoisonEvent(monster, poison);
				this.QueueEvent(pEvent);
			}
			int fired = status.GetFired();
			if (fired > 0){
				BurningEvent bEvent = new BurningEvent(monster, fired);
				this.QueueEvent(bEvent);
				stats.ModifyHP(-fired);
			}
			status.UpdateStatusChanges();
			stats.UpdateTraitChanges();
			if (status.NeedStatsRecalc()){
				monster.RecalcMinorStatesChanges();
				status.SetRecalc(false);
			}
		}
		
		/// <summary>
		/// Move entries only set the facing, because the position was already applied by the
		/// caller. The first door or skill entry ends the loop, so at most one door or skill runs
		/// per call. An opened door also zeroes the monster's AP.
		/// </summary>
		public void ProcessMonsterSteps(Monster monster){
			MonsterAction[] actions = monster.GetSteps();
			monster.UpdateInactiveBySteps();
			for(int i = 0; i < actions.Length; i++){
				switch(actions[i].action){
				case LastAction.MOVE:
					monster.StareTo(actions[i].dir);
					break;
				case LastAction.OPEN_DOOR:
					this.OpenDoor(actions[i].door, true);
					monster.ZeroAP();
					monster.StareTo(actions[i].dir);
					return;
				case LastAction.SKILL:
					monster.SetAnimationState(MonsterActionState.ACTION_SKILL1);
					monster.SetLastAction(LastAction.SKILL);
					this.ProcessSkillStep(monster, actions[i].target, actions[i].skill, actions[i].dir);
					return;
				}
			}
		}
		
		/// <summary>
		/// Non-boss monsters are ignored. A boss always targets the player, plans its steps in
		/// Think, and then moves and acts in the same way as ProcessMonsterBehavior.
		/// </summary>
		public void ProcessBoss(Monster monster, int needAP){
			Boss boss = monster as Boss;
			if (boss == null)
				return;
			boss.SetTargetMonster(player);
			boss.ResetSteps();
			boss.SetAnimationState(MonsterActionState.ACTION_IDLE);
			boss.SetLastAction(LastAction.IDLE);
			boss.Think(this, pathFinder, needAP);
			DungeonPos newPos = monster.CalculatePositionAfterSteps();
			if (!newPos.IsInvalid()){
				monster.Move(newPos, map);
				monster.SetAnimationState(MonsterActionState.ACTION_MOVE);
				monster.SetLastAction(LastAction.MOVE);
			}
			this.ProcessMonsterSteps(monster);
		}
		
		/// <summary>
		/// The monster has no target; it plans a path away from the player only when the player is
		/// within range, and with no path it falls back to ProcessAgressive with movement allowed.
		/// </summary>
		public bool ProcessBehaviorAfraid(DungeonPos playerPos, Monster monster, int range, int needAP){
			PathPoint[] path = null;
			monster.SetTargetMonster(null);
			if (playerPos.InRange(monster.GetPos(), range)){
				path = pathFinder.FindMonsterPathFrom(monster, player);
			}
			return ProcessMonsterBehavior(monster, needAP, path, true);		
		}
		
		/// <summary>
		/// The ranger path is tried first; when it is null the monster behaves as brave, which sets
		/// its own target.
		/// </summary>
		public bool ProcessBehaviorRanger(DungeonPos playerPos, Monster monster, int range, int needAP){
			PathPoint[] path = null;
			path = pathFinder.RunRangerFrom(monster, player);
			monster.SetTargetMonster(null);
			if (path == null)
				return ProcessBehaviorBrave(playerPos, monster, range, needAP);
			return ProcessMonsterBehavior(monster, needAP, path, true);	
		}
		
		/// <summary>
		/// The nearest enemy monster takes priority. Failing that, the player is chased only when
		/// closer than PATH_LENGTH. When neither applies, the target is left as it was and no path
		/// is given.
		/// </summary>
		public bool ProcessBehaviorBrave(DungeonPos playerPos, Monster monster, int range, int needAP){
			PathPoint[] path = null;
			int playerDst = monster.DistanceTo(player);
			Monster enemy = monster.FindNearestEnemy(map, mapWidth, mapHeight);
			if (enemy != null){
				monster.SetTargetMonster(enemy);
				path = pathFinder.FindMonsterPathTo(monster, enemy);
			} else if (playerDst < PathFinder.PATH_LENGTH){
				monster.SetTargetMonster(player);
				path = pathFinder.FindMonsterPathTo(monster, player);
			}
			return ProcessMonsterBehavior(monster, needAP, path, true);
		}
		
		/// <summary>
		/// No path and no free movement, so only ProcessAgressive's non-moving actions can happen.
		/// </summary>
		public bool ProcessBehaviorStay(DungeonPos playerPos, Monster monster, int range, int needAP){
			PathPoint[] path = null;
			return ProcessMonsterBehavior(monster, needAP, path, false);
		}
		
		/// <summary>
		/// An enemy is chased when a path with steps exists. If the path is null or empty,
		/// haveEnemy is set and the monster follows the player instead. At a distance above 3 it
		/// paths toward the player while in range. At distance 0 or 1 it tries to step away. At
		/// distance 2 or 3, or when stepping away finds no path, it acts without moving.
		/// </summary>
		public bool ProcessBehaviorControlled(DungeonPos playerPos, Monster monster, int range, int needAP){
			PathPoint[] path = null;
			Monster enemy = monster.FindEnemy(map, mapWidth, mapHeight);
			bool haveEnemy = false;
			if (enemy != null){
				monster.SetTargetMonster(enemy);
				path = pathFinder.FindMonsterPathTo(monster, enemy);
				if ((path == null) || (monster.pathCount == 0)){
					haveEnemy = true;
				}
			}
			if ((enemy == null) || haveEnemy ){
				monster.SetTargetMonster(null);
				int playerDst = monster.DistanceTo(player);
				if (playerDst > 3){
					if (playerPos.InRange(monster.GetPos(), range)){
						path = pathFinder.FindMonsterPathTo(monster, player);
					}
				}
				else{
					if (playerDst < 2){
						path = pathFinder.FindMonsterPathFrom(monster, player);
					}
					if (path == null)
						return ProcessMonsterBehavior(monster, needAP, path, false);
				}
			}
			return ProcessMonsterBehavior(monster, needAP, path, true);
		}
		
		/// <summary>
		/// Runs finish-turn skills for living, active monsters only; unlike MoveMonstersFinish it
		/// does not finish their moves.
		/// </summary>
		public void ProcessMonstersEndOfTurn(){
			Monster monster = dungeonMonsterEnumerator.Reset();
			while((monster = dungeonMonsterEnumerator.Next()) != null){
				Stats monsterStats = monster.GetStats();
				if (monsterStats.IsDead() || !monsterStats.IsActive())
					continue;
				this.ProcessFinishTurnSkills(monster);
			}
		}
		
		/// <summary>
		/// Returns at once without a player. Search skill, heal turn, player AP and invisibility
		/// are computed once per call; with healTurn 5, turns 5 and 10 heal. Each living, active
		/// monster then goes through traps (only when the player has search), status, start skills,
		/// alignment and a death check. A sleepy monster wakes and loses its turn. A monster whose
		/// death timer expires teleports out and is killed. Stunned monsters, monsters at an
		/// invalid position and monsters without enough AP are skipped.
		/// </summary>
		public void ProcessMonsters(){
			if (player == null)
				return;
			SkillSet playerSkillSet = player.GetSkillSet();
			bool haveSearch = playerSkillSet.HaveBaseSkill(SkillType.SEARCH);
			bool doHealTurn = (currentTurn % dungeon.config.healTurn == 0);
			Stats playerStats = player.GetStats();
			DungeonPos playerPos = player.GetPos();
			int playerSpeed = playerStats.GetSpeed();
			playerSpeed = player.CalculateAPBonus(playerSpeed);
			Status playerStatus = playerStats.GetStatus();
			bool playerInvisible = playerStatus.IsInvisible();
			Monster monster = dungeonMonsterEnumerator.Reset();
			int pathLength = pathFinder.GetLength();
			while((monster = dungeonMonsterEnumerator.Next()) != null){
				Stats monsterStats = monster.GetStats();
				if (monsterStats.IsDead() || !monsterStats.IsActive()){
					continue;
				}
				if (haveSearch){
					this.CheckIfMonsterOnTrap(monster, monster.GetPos());
				}
				this.ProcessMonsterStatus(monster, doHealTurn);
				this.ProcessStartTurnSkills(monster);
				monster.UpdateActiveAlignment();
				if (this.CheckIfDead(monster, monsterStats)){
					continue;
				}
				if (monsterStats.IsSleepy()){
					monster.Wake();
					continue;
				}
				monster.DeathTimeDecrease();
				if (monster.DeathTime()){
					this.QueueTeleportEvent(monster.GetPos());
					this.dungeon.KillMonster(monster, true);
					continue;
				}
				if (monsterStats.IsStunned()){
					monster.SetLastAction(LastAction.IDLE);
					continue;
				}
				if (monster.GetPos().IsInvalid())
					continue;
				if (!monster.HaveAPToMove(playerSpeed))
					continue;
				// The AP a monster must hold and pay per action equals the player's speed plus AP
				// bonus, so monster actions are paced against the player.
				int needAP = playerSpeed;
				// Each behaviour has its own handler, which falls back to chaotic movement when it
				// returns false; mad monsters and unknown behaviours use their own random
				// handlers.
				MonsterBehavior behavior = monster.ChooseBehavior(this.player, playerInvisible);
				switch(behavior){
				case MonsterBehavior.BEHAVIOR_BOSS:
					ProcessBoss(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_AFRAID:
					if (ProcessBehaviorAfraid(playerPos, monster, pathLength, needAP)){
						break;
					}
					ProcessChaoticMonster(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_BRAVE:
					if (ProcessBehaviorBrave(playerPos, monster, pathLength, needAP)){
						break;
					}
					ProcessChaoticMonster(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_STAY:
					if (ProcessBehaviorStay(playerPos, monster, pathLength, needAP)){
						break;
					}
					ProcessChaoticMonster(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_RANGER:
					if (ProcessBehaviorRanger(playerPos, monster, pathLength, needAP)){
						break;
					}
					ProcessChaoticMonster(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_CONTROLLED:
					if (ProcessBehaviorControlled(playerPos, monster, pathLength, needAP)){
						break;
					}
					ProcessChaoticMonster(monster, needAP);
					break;
				case MonsterBehavior.BEHAVIOR_MAD:
					ProcessMadMonster(monster, needAP);
					break;
				default:
					ProcessChaoticMonster(monster, needAP);
					break;
				}
			}
			// Monsters killed during the loop are removed here, after the enumeration has
			// finished.
			dungeon.PurgeDeadMonsters();
		}
		
		/// <summary>
		/// Only an existing, hittable and not yet destroyed decoration takes a one-point hit and
		/// shows the swing. When that hit destroys it, RandomChoice3(5,5,90) picks case 0 for a
		/// health potion, case 1 for a mana potion or case 2 for nothing. Returns true whenever a
		/// hit landed.
		/// </summary>
		public bool CheckDecorationAttack(DungeonPos pos, Direction dir){
			DungeonDecoration target = player.CanPlayerHitDecoration(pos, dir, dungeon);
			if (target == null)
				return false;
			if (!target.CanHit())
				return false;
			if (target.IsDestroyed())
				return false;
			target.Hit(1);
			this.QueueSkillEvent(new SkillData(player, null, nearAttack));
			if (!target.IsDestroyed())
				return true;
			Potion potion = null;
			switch(Dice.RandomChoice3(5,5,90)){
			case 0:
				potion = dungeon.CreatePotion(PotionType.HEALTH);
				break;
			case 1:
				potion = dungeon.CreatePotion(PotionType.MANA);
				break;
			case 2:
				break;
			}
			if (potion != null){
				dungeon.DropItem(potion, target.GetPosition(), false);
			}
			return true;
		}
		
		/// <summary>
		/// Flag 4 marks an invisible attacker. If no monster is hit, or the skill is refused, a
		/// decoration is tried; failing both, a skill event with no target is queued so the swing
		/// is still shown.
		/// </summary>
		public void ProcessNearAttack(){
			Direction dir = player.LookingTo();
			DungeonPos pos = player.GetPos();
			Monster target = this.player.CanPlayerHit(pos, dir, dungeon);
			if (target != null){
				Status playerStatus = player.GetStatus();
				bool invisible = playerStatus.IsInvisible();
				if (this.ProcessSkillStep(player, target, this.nearAttack, dir, invisible ? 4 : 0)){
					player.StareTo(dir);
					player.SetLastAction(LastAction.ATTACK);
					return;
				}
			}
			if (this.CheckDecorationAttack(pos, dir))
				return;
			this.QueueSkillEvent(new SkillData(player, null, nearAttack));
		}
		
		/// <summary>
		/// Targets farther than one tile get the far attack and adjacent ones the near attack. Once
		/// a monster is in line the method returns even if the skill was refused, so decorations
		/// and the empty swing are only handled when no monster is found.
		/// </summary>
		public void ProcessBowAttack(){
			Direction dir = player.LookingTo();
			DungeonPos pos = player.GetPos();
			Monster target2 = this.player.CanPlayerHitFromRange(pos, dir, dungeon);
			if (target2 != null){
				Status playerStatus = player.GetStatus();
				int invisible = playerStatus.IsInvisible() ? 4 : 0;
				bool result = false;
				if (player.DistanceTo(target2) > 1){
					result = this.ProcessSkillStep(player, target2, this.farAttack, dir, invisible);
				}
				else{
					result = this.ProcessSkillStep(player, target2, this.nearAttack, dir, invisible);
				}
				if (result){
					player.StareTo(dir);
					player.SetLastAction(LastAction.ATTACK);
				}
				return;
			}
			if (this.CheckDecorationAttack(pos, dir))
				return;
			this.QueueSkillEvent(new SkillData(player, null, nearAttack));
		}
		
		/// <summary>
		/// No invisibility flag is passed here, and nothing is queued when there is no target.
		/// </summary>
		public void ProcessStaffAttack(){
			Direction dir = player.LookingTo();
			Monster target2 = this.player.CanHitFromRange(player.GetPos(), dir, dungeon);
			if (target2 != null){
				bool ret = false;
				if (player.DistanceTo(target2) > 1){
					ret = this.ProcessSkillStep(player, target2, this.staffAttack, dir);
				}
				else{
					ret = this.ProcessSkillStep(player, target2, this.nearAttack, dir);
				}
				if (ret){
					player.SetLastAction(LastAction.ATTACK);
					player.StareTo(dir);
				}
			}
		}
		
		/// <summary>
		/// Only a Weapon in ARM1 leads to an attack: melee types use the near attack and bows use
		/// the bow attack. Any other weapon type still resets inactivity without attacking.
		/// </summary>
		public void PlayerAttacks(){
			Equipment playerEquipment = player.GetEquipment();
			EquipmentItem weapon = playerEquipment.GetItemAt(EquipmentPlace.ARM1);
			if (weapon == null)
				return;
			Weapon w = weapon as Weapon;
			if (w == null)
				return;
			switch(w.GetWeaponType()){
			case WeaponType.SWORD:
			case WeaponType.DAGGER:
			case WeaponType.AXE:
			case WeaponType.STAFF:
			case WeaponType.CLAVE:
				ProcessNearAttack();
				break;
			case WeaponType.BOW:
				ProcessBowAttack();
				break;
			}
			player.ResetInactive();
		}
		
		/**
		 * Move player at new position if posible or attack target monster.
		 * Return true if player moved.
		 */
		public bool MovePlayer(Direction dir){
			// Inactivity is updated first and reset only on an attack. The tried order is move,
			// secret door, normal door, melee attack, then idle. Only a completed move returns
			// true.
			if (player == null)
				return false;
			player.UpdateInactive();
			int playerX = player.GetPosX();
			int playerY = player.GetPosY();
			if (player.CanMove(dir, map)){
				DungeonPos newPos = new DungeonPos(player.GetPos());
				newPos.Move(dir);
				player.Move(newPos, map);
				// The tile is read from the old coordinates plus the direction, which is the tile
				// just entered; an unseen tile makes the area around it visible.
				DungeonTile toTile = dungeon.GetTile(playerX, playerY, dir);
				if (!toTile.visible){
					this.dungeon.MakeVisible(playerX, playerY, dir, this);
				}
				player.StareTo(dir);
				player.SetAnimationState(MonsterActionState.ACTION_MOVE);
				player.SetLastAction(LastAction.MOVE);
				// The flag is cleared and the tile stored back, so the position event fires only
				// the first time the player steps there.
				if (toTile.IsFlagSet(TILE_FLAGS.PLAYER_HERE_EVENT)){
					toTile.ClearFlag(TILE_FLAGS.PLAYER_HERE_EVENT);
					this.QueueDungeonEvent(DungeonEventType.PLAYER_AT_POSITION, null, newPos);
					this.dungeon.SetTile(newPos, toTile);
				}
				return true;
			}
			Door door = player.CanOpenSecretDoor(dir, dungeon);
			if (door != null && this.OpenSecretDoor(playerX, playerY, dir, door)){
				player.StareTo(dir);
				player.SetLastAction(LastAction.OPEN_DOOR);
				return false;
			}
			door = player.CanOpenDoor(player.GetPos(), dir, dungeon);
			if ((door != null) &&
				this.OpenDoor(door, true)){
				player.StareTo(dir);
				player.SetLastAction(LastAction.OPEN_DOOR);
				return false;
			}
			Monster target = player.CanHit(player.GetPos(), dir, dungeon);
			if (target != null){
				// Attacked monster
				this.ProcessSkillStep(player, target, this.nearAttack, dir);
				player.StareTo(dir);
				player.ResetInactive();
				player.SetAnimationState(MonsterActionState.ACTION_SKILL1);
				player.SetLastAction(LastAction.ATTACK);
				return false;
			}
			player.SetAnimationState(MonsterActionState.ACTION_IDLE);
			player.SetLastAction(LastAction.IDLE);
			return false;
		}


		/// <summary>
		/// Player's turn-start skills; a missing skill set is skipped.
		/// </summary>
		public void ProcessStartTurnSkills(){
			SkillSet playerSkillSet = player.GetSkillSet();
			if (playerSkillSet != null)
				playerSkillSet.ProcessTurnStartSkills(player, this, false);
		}
		
		public void ProcessStartTurnSkills(Monster monster){
			SkillSet skillSet = monster.GetSkillSet();
			if (skillSet != null)
				skillSet.ProcessTurnStartSkills(monster, this, false);
		}

		/// <summary>
		/// Player's turn-finish skills, called from EndPlayerTurn.
		/// </summary>
		public void ProcessFinishTurnSkills(){
			SkillSet playerSkillSet = player.GetSkillSet();
			if (playerSkillSet != null)
				playerSkillSet.ProcessTurnFinishSkills(player, this, false);
		}
		
		public void ProcessFinishTurnSkills(Monster monster){
			SkillSet skillSet = monster.GetSkillSet();
			if (skillSet != null)
				skillSet.ProcessTurnFinishSkills(monster, this, false);
		}

		/// <summary>
		/// The turn number rises before the heal check, so the heal event is tested against the new
		/// turn. The event is added without an end turn and only announces the heal; the HP itself
		/// is restored by ProcessMonsterStatus in EndMonstersTurn of the same turn.
		/// </summary>
		public void StartPlayerTurn(){
			currentTurn++;
			dungeon.NextTurn();
			turnPhase = TurnPhase.PHASE_PLAYER;
			bool doHealTurn = (currentTurn % dungeon.config.healTurn == 0);
			if (doHealTurn){
				int heal = player.GetHealTurnValueZero();
				if (heal != 0){
					TurnHealEvent healEvent = new TurnHealEvent(player, heal);
					this.eventProcessor.Add(healEvent);
				}
			}
			player.SetLastAction(LastAction.IDLE);
		}

		/// <summary>
		/// Finish skills run before FinishMove.
		/// </summary>
		public void EndPlayerTurn(){
			this.ProcessFinishTurnSkills();
			turnPhase = TurnPhase.PHASE_AI;
			if (player != null){
				player.FinishMove(map);
			}
		}

		/// <summary>
		/// AP is added before the monsters run, so HaveAPToMove sees this turn's gain.
		/// </summary>
		public void StartMonstersTurn(){
			turnPhase = TurnPhase.PHASE_AI;
			this.AddAPToMonsters();
			ProcessMonsters();
		}
		
		public List<GameEvent> GetEvents(){
			return this.eventProcessor.GetList();
		}
		
		/// <summary>
		/// Only containers holding LOOT items are checked, and each LOOT item is cast to
		/// DungeonBall, which throws for any other type. A ball whose Update returns true queues an
		/// event for the next turn with no user and a value of -1.
		/// </summary>
		public void ProcessItems(){
			DungeonObjectEnumerator<ItemContainer> icEnumerator = dungeon.GetItemContainersEnumerator();
			ItemContainer container = icEnumerator.Reset();
			while((container = icEnumerator.Next()) != null){
				Item item = container.GetItem();
				if (item == null || item.GetItemType() != ItemType.LOOT)
					continue;
				DungeonBall ball = (DungeonBall)item;
				if (ball.Update()){
					this.QueueEventNextTurn(new BallEvent(null, ball, -1, container));
				}
			}
		}
		
		/// <summary>
		/// Loot is updated, monster moves are finished and the player's status is applied, and
		/// events of the ending turn are cleared before the death check so the death and game-over
		/// events survive. A dead player skips the start-turn skills.
		/// </summary>
		public void EndMonstersTurn(){
			this.ProcessItems();
			MoveMonstersFinish();
			bool doHealTurn = (currentTurn % dungeon.config.healTurn == 0);
			this.ProcessMonsterStatus(player, doHealTurn);
			this.eventProcessor.ClearForTurn(currentTurn);
			if (this.CheckIfPlayerDead(player, player.GetStats())){
				turnPhase = TurnPhase.PHASE_NONE;
				return;
			}
			this.ProcessStartTurnSkills();
			turnPhase = TurnPhase.PHASE_NONE;
			Status playerStatus = player.GetStatus();
			if (playerStatus.NeedStatsRecalc()){
				player.RecalcMinorStatesChanges();
			}
		}
		
		public void RemoveEvent(GameEvent e){
			this.eventProcessor.Remove(e);
		}
		
		public TurnPhase GetTurnPhase(){
			return turnPhase;
		}
		
		/// <summary>
		/// The target defaults to the user. NONE clears it, DIRECTION takes a ranged hit in the
		/// player's facing and DIRECTION_NEAR an adjacent one; CROSS, POINT and SCREEN keep the
		/// user. HALF and FULL rage skills spend rage and every other skill spends MP, paid before
		/// Process and whatever it returns. Always returns true.
		/// </summary>
		public bool ProcessPlayerSkill(Monster user, Skill skill){
			Monster target = user;
			switch(skill.targetType){
			case TargetType.NONE:
				target = null;
				break;
			case TargetType.DIRECTION:
				target = player.CanHitFromRange(player.GetPos(), player.LookingTo(), dungeon);
				break;
			case TargetType.DIRECTION_NEAR:
				target = player.CanHit(player.GetPos(), player.LookingTo(), dungeon);
				break;
			case TargetType.CROSS:
				break;
			case TargetType.POINT:
				break;
			case TargetType.SCREEN:
				break;
			}
			SkillData data = new SkillData(user, target, skill);
			switch(skill.rage){
			case RageType.HALF:
			case RageType.FULL:
				data.userStats.UseRage(skill.rage);
				break;
			default:
				data.userStats.ModifyCharacteristic(Trait.MP, -skill.need_mp);
				break;
			}
			// With no target, a new SkillData is built and processed instead of the one used for
			// payment.
			if (target == null){
				SkillData fakeData = new SkillData(user, target, skill);
				skill.impl.Process(fakeData, battle, this);
				return true;
			}
			skill.impl.Process(data, battle, this);
			return true;
		}
		
		/// <summary>
		/// After queuing, a target that died is removed through CheckIfDead.
		/// </summary>
		public void QueueSkillEvent(SkillData data){
			SkillEvent se = new SkillEvent(data);
			se.SetEndTurn(currentTurn);
			this.eventProcessor.Add(se);
			if (data.target != null){
				this.CheckIfDead(data.target, data.targetStats);
			}
		}
		
		/// <summary>
		/// Same as QueueSkillEvent, with the effect placed at a position.
		/// </summary>
		public void QueueSkillEventAtPos(SkillData data, DungeonPos pos){
			SkillEvent se = new SkillEvent(data, pos);
			se.SetEndTurn(currentTurn);
			this.eventProcessor.Add(se);
			if (data.target != null){
				this.CheckIfDead(data.target, data.targetStats);
			}
		}
		
		/// <summary>
		/// Same as QueueSkillEvent, with a position and a direction for the effect.
		/// </summary>
		public void QueueSkillEventAtPos(SkillData data, DungeonPos pos, Direction dir){
			SkillEvent se = new SkillEvent(data, pos, dir);
			se.SetEndTurn(currentTurn);
			this.eventProcessor.Add(se);
			if (data.target != null){
				this.CheckIfDead(data.target, data.targetStats);
			}
		}
		
		public void QueueTeleportEvent(DungeonPos pos){
			TeleportEvent te = new TeleportEvent(pos);
			te.SetEndTurn(currentTurn);
			this.eventProcessor.Add(te);
		}
		
		public void QueueHealEvent(Monster monster, int hp){
			HealEvent he = new HealEvent(monster, hp);
			he.SetEndTurn(this.currentTurn);
			this.eventProcessor.Add(he);
		}
		
		/// <summary>
		/// Zero damage queues nothing; the death check runs only when an attacker is given.
		/// </summary>
		public void QueueHitEvent(Monster monster, Monster attacker, int damage){
			if (damage == 0)
				return;
			HitEvent he = new HitEvent(monster, damage);
			he.SetEndTurn(this.currentTurn);
			this.eventProcessor.Add(he);
			if (attacker != null){
				this.CheckIfDead(monster, monster.GetStats());
			}
		}
		
		/// <summary>
		/// The event ends with the current turn.
		/// </summary>
		public void QueueEvent(GameEvent gameEvent){
			gameEvent.SetEndTurn(this.currentTurn);
			this.eventProcessor.Add(gameEvent);
		}
		
		/// <summary>
		/// The event lasts one turn longer than QueueEvent's, so ClearForTurn of the current turn
		/// keeps it.
		/// </summary>
		public void QueueEventNextTurn(GameEvent gameEvent){
			gameEvent.SetEndTurn(this.currentTurn + 1);
			this.eventProcessor.Add(gameEvent);
		}
		
		/// <summary>
		/// The name is a dialog key such as "dlg:item_cursed".
		/// </summary>
		public void QueueDialogEvent(string name){
			DialogEvent de = new DialogEvent(name);
			this.QueueEvent(de);
		}
		
		public void QueueSceneEvent(SceneType sType, SceneEventType eventType, Object obj){
			SceneEvent se = new SceneEvent(sType, eventType, obj);
			this.QueueEvent(se);
		}
		
		public void QueueDungeonEvent(DungeonEventType action, Object obj, DungeonPos pos){
			DungeonEvent de = new DungeonEvent(action, obj, pos);
			this.QueueEvent(de);
		}
		
		/// <summary>
		/// A null skill is refused. Rage skills need only some rage (HaveRage), not a given amount,
		/// while others need MP of at least need_mp: need_mp 5 with MP 5 passes, with MP 4 fails.
		/// </summary>
		public bool CanUseSkill(Stats monsterStats, Skill skill){
			if (skill == null)
				return false;
			if (skill.rage != RageType.NONE){
				if (!monsterStats.HaveRage())
					return false;
			}
			else{
				if (monsterStats.GetMP() < skill.need_mp)
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// A missing active skill fails in CanUseSkill, and a skill with no impl is refused;
		/// inactivity and the last action change only on success.
		/// </summary>
		public bool ProcessPlayerActiveSkill(int number){
			SkillSet playerSkillSet = player.GetSkillSet();
			Skill skill = playerSkillSet.GetActiveSkill(number);
			Stats playerStats = player.GetStats();
			if (!CanUseSkill(playerStats, skill))
				return false;
			if (skill.impl == null)
				return false;
			bool ret = this.ProcessPlayerSkill(player, skill);
			if (ret){
				player.ResetInactive();
				player.SetLastAction(LastAction.SKILL);
			}
			return ret;
		}
		
		/// <summary>
		/// The player is never removed here; CheckIfPlayerDead handles that. Events are queued only
		/// when KillMonster returns true: a death event this turn, the boss's own kill handling,
		/// and a dungeon event when the monster carries the kill-event flag.
		/// </summary>
		public bool CheckIfDead(Monster monster, Stats stats){
			if (!stats.IsDead())
				return false;
			if (monster.IsPlayer())
				return false;
			if (this.dungeon.KillMonster(monster, true)){
				this.eventProcessor.QueueThisTurn(new DeathEvent(monster));
				if (monster.IsBoss()){
					Boss boss = monster as Boss;
					if (boss != null){
						boss.KillBoss(this);
					}
				}
				if (monster.IsFlagSet(MonsterFlag.MONSTER_KILL_EVENT)){
					this.QueueDungeonEvent(DungeonEventType.MONSTER_KILLED, monster, monster.GetPos());
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// On a successful kill, a death event and a game-over scene command are queued for this
		/// turn.
		/// </summary>
		public bool CheckIfPlayerDead(EquippedMonster monster, Stats stats){
			if (!stats.IsDead())
				return false;
			if (this.dungeon.KillMonster(monster, true)){
				this.eventProcessor.QueueThisTurn(new DeathEvent(monster));
				SceneEvent se = new SceneEvent(SceneType.SCENE_GAME_OVER, SceneEventType.SCENE_CMD_START, null);
				se.SetEndTurn(currentTurn);
				this.QueueEvent(se);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Only traps already found are sprung here. The monster's evasion value is the chance to
		/// disarm instead of trigger, and the last action is set only when the trap produced an
		/// event.
		/// </summary>
		public bool CheckIfMonsterOnTrap(Monster monster, DungeonPos pos){
			Trap trap = dungeon.IsMonsterOnTrap(monster, pos);
			if (trap == null)
				return false;
			if (!trap.IsFound())
				return false;
			int evasionProb = monster.GetTrait(Trait.EVASION);
			GameEvent trapEvent = null;
			if (Dice.Occurs(evasionProb)){
				trapEvent = trap.Disactivate(monster);
			} else {
				trapEvent = trap.Activate(monster, this);
			}
			if (trapEvent != null){
				trapEvent.SetEndTurn(currentTurn);
				eventProcessor.Add(trapEvent);
				monster.SetLastAction(LastAction.ACTIVATED_TRAP);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Unlike the monster version, the trap does not need to have been found.
		/// </summary>
		public bool CheckIfPlayerOnTrap(){
			Trap trap = dungeon.IsMonsterOnTrap(player);
			if (trap == null)
				return false;
			int evasionProb = player.GetTrait(Trait.EVASION);
			GameEvent trapEvent = null;
			if (Dice.Occurs(evasionProb)){
				trapEvent = trap.Disactivate(player);
			} else {
				trapEvent = trap.Activate(player, this);
			}
			if (trapEvent != null){
				trapEvent.SetEndTurn(currentTurn);
				eventProcessor.Add(trapEvent);
				player.SetLastAction(LastAction.ACTIVATED_TRAP);
				Stats stats = player.GetStats();
				CheckIfDead(player, stats);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// An occupied far end is only logged; the player is still placed there, and the tiles
		/// around it are marked visible.
		/// </summary>
		public bool CheckIfPlayerOnTeleport(){
			Teleport teleport = dungeon.IsPlayerOnTeleport();
			if (teleport == null)
				return false;
			DungeonPos playerPos = player.GetPos();
			DungeonPos otherEnd = teleport.OtherEnd(playerPos);
			Monster monstAtPos = map[otherEnd.X, otherEnd.Y].occupied;
			if (monstAtPos != null){
				Logger.Log("teleport occupied by monster {0}", monstAtPos.GetName());
			}
			player.Move(otherEnd, map);
			player.SetXY(otherEnd, map);
			dungeon.MarkVisible(otherEnd.X, otherEnd.Y, this);
			return true;
		}
		
		/// <summary>
		/// Locked or already open doors are refused; a successful open queues DOOR_OPENED, which
		/// event handlers can match.
		/// </summary>
		public bool OpenDoor(Door door, bool makeVisible){
			if (door.IsFlagSet (DoorFlags.DOOR_LOCKED))
				return false;
			if (door.IsOpen())
				return false;
			door.Open(this, makeVisible);
			this.QueueDungeonEvent(DungeonEventType.DOOR_OPENED, door, door.GetPos());
			return true;
		}
		
		/// <summary>
		/// Returns false for a door that is not locked; otherwise clears the lock and queues a
		/// sound event.
		/// </summary>
		public bool UnlockDoor(Door door){
			if (!door.IsFlagSet(DoorFlags.DOOR_LOCKED))
				return false;
			door.ClearFlag(DoorFlags.DOOR_LOCKED);
			this.QueueEvent(new SoundEvent("trap"));
			return true;
		}
		
		/// <summary>
		/// Same checks as OpenDoor, always opening with visibility.
		/// </summary>
		public bool OpenSecretDoor(int posX, int posY, Direction dir, Door door){
			if (door.IsFlagSet(DoorFlags.DOOR_LOCKED))
				return false;
			if (door.IsOpen())
				return false;
			door.Open(this, true);
			this.QueueDungeonEvent(DungeonEventType.DOOR_OPENED, door, door.GetPos());
			return true;
		}
		
		/// <summary>
		/// An empty container found here is removed from the tile and the dungeon as a side effect,
		/// and null is returned.
		/// </summary>
		public Item GetItemAtPlayerPos(){
			DungeonPos pos = player.GetPos();
			if (pos.IsInvalid())
				return null;
			DungeonTile tile = dungeon.GetTile(pos);
			ItemContainer itemCont = tile.GetItemContainer ();
			if (itemCont == null)
				return null;
			Item item = itemCont.GetItem();
			if (item == null){
				tile.SetItemContainer(null);
				dungeon.SetTile(pos, tile);
				dungeon.RemoveItemContainer(itemCont);
				return null;
			}
			return item;
		}
		
		/// <summary>
		/// Looks at the tile the player is moving onto. Empty containers are cleaned up. Non-LOOT
		/// items are left in place and their container is returned. A LOOT item is removed from the
		/// tile, the container and the dungeon before its ball effect applies, with the level's
		/// ball bonus defaulting to 1.0.
		/// </summary>
		public ItemContainer PlayerTakeLootMoving(out Item item){
			DungeonPos pos = player.GetMovingPos();
			item = null;
			if (pos.IsInvalid())
				return null;
			DungeonTile tile = dungeon.GetTile(pos);
			ItemContainer itemCont = tile.GetItemContainer ();
			if (itemCont == null)
				return null;
			item = itemCont.GetItem();
			if (item == null){
				tile.SetItemContainer(null);
				dungeon.SetTile(pos, tile);
				dungeon.RemoveItemContainer(itemCont);
				return null;
			}
			if (item.GetItemType() == ItemType.LOOT){
				tile.SetItemContainer(null);
				dungeon.SetTile(pos, tile);
				dungeon.RemoveItemContainer(itemCont);
				itemCont.RemoveItem();
				DungeonBall ball = item as DungeonBall;
				LevelDefinition def = dungeon.GetLevelDefinition();
				float lootBonus = (def != null) ? def.ballBonus : 1.0f;
				if (ball != null){
					switch(ball.GetLootType()){
					case LootType.EXPBALL:
						player.AddCrystalls(ball.GetValue());
						break;
					case LootType.HPBALL:
						// Math.Round rounds halves to even: MAX_HP 50 with bonus 0.25 gives 12.5,
						// which becomes 12. The event then shows what Heal actually restored.
						int hpball = (int)Math.Round(player.GetTrait(Trait.MAX_HP) * lootBonus);
						Stats playerStats = player.GetStats();
						hpball += playerStats.BallBonusHP(hpball);
						hpball = playerStats.Heal(hpball);
						BallEvent ballEvent = new BallEvent(player, ball, hpball, itemCont);
						this.QueueEvent(ballEvent);
						break;
					case LootType.MPBALL:
						// The mana event carries the computed amount, not AddMana's return value.
						int mpball = (int)Math.Round((double)(player.GetTrait(Trait.MAX_MP) * lootBonus));
						Stats playerStats2 = player.GetStats();
						mpball += playerStats2.BallBonusMP(mpball);
						playerStats2.AddMana(mpball);
						BallEvent ballEvent2 = new BallEvent(player, ball, mpball, itemCont);
						this.QueueEvent(ballEvent2);
						break;
					}

					dungeon.RemoveItem(item);
					player.SetLastAction(LastAction.TAKE_ITEM);
					return itemCont;
				}
			}
			return itemCont;
		}

		/// <summary>
		/// Returns whatever item the tile holds, or null.
		/// </summary>
		public Item HaveItemAtTile(DungeonTile tile, DungeonPos pos){
			return tile.GetItem();
		}
		
		/// <summary>
		/// The event is queued while the item is still in the container. The emptied container is
		/// detached from the tile and returned so PutItemToContainer can refill it.
		/// </summary>
		public ItemContainer TakeItemFromContainer(DungeonTile tile, DungeonPos pos){
			ItemContainer itemCont = tile.GetItemContainer ();
			if (itemCont == null)
				return null;
			this.QueueDungeonEvent(DungeonEventType.ITEM_TAKEN, itemCont.GetItem(), itemCont.GetPos());
			tile.SetItemContainer(null);
			dungeon.SetTile(pos, tile);
			itemCont.RemoveItem();
			return itemCont;
		}
		
		/// <summary>
		/// A null item leaves both the tile and the container unchanged.
		/// </summary>
		public void PutItemToContainer(DungeonTile tile, DungeonPos pos, ItemContainer ic, Item item){
			if (item != null){
				ic.SetItem(item);
				tile.SetItemContainer(ic);
				dungeon.SetTile(pos, tile);
			}
		}
		
		/// <summary>
		/// The old set-bonus skill and the item's skill are removed. The bonus is then rechecked
		/// and its skill added, and a set dialog is queued when the bonus changed. Stats are
		/// recalculated last. No cursed check is made and the item is not dropped here.
		/// </summary>
		public void UnequipWrap(EquippedMonster monster, Equipment equipment, EquipmentPlace place, EquipmentItem item){
			equipment.UnEquip(place);
			SkillSet skills = monster.GetSkillSet();
			EquipmentSetBonus bonus = equipment.GetBonus();
			if (bonus != null){
				Skill skill = bonus.GetSkill();
				skills.RemoveSkill(skill);
			}
			skills.RemoveSkill(item.GetAddedSkill());
			EquipmentSetBonus newBonus = equipment.CheckEquipmentSetBonus();
			if (newBonus != null){
				Skill skill = newBonus.GetSkill();
				skills.AddSkill(skill);
				if ((bonus == null) || (bonus != newBonus)){
					EquipmentSet eset = equipment.GetBonusSet();
					string dlgEvent = String.Format("dlg:set:{0}:{1}", eset.name, newBonus.items);
					this.QueueDialogEvent(dlgEvent);
				}
			}
			monster.RecalcAfterEquipmentChanges(newBonus, item, null);
		}

		/// <summary>
		/// A null potion is refused without an event.
		/// </summary>
		public bool TakePotion(EquippedMonster monster, Potion potion){
			if (potion == null)
				return false;
			return this.TakePotion(monster, potion.GetPotionType());
		}
		
		/// <summary>
		/// change stays -1 for unknown types, which return false with no event. drop stays true for
		/// potions that alter base or lasting stats, forcing a recalculation and reporting change
		/// 0. Every handled potion queues an event and becomes known.
		/// </summary>
		public bool TakePotion(EquippedMonster monster, PotionType potionType){
			Stats stats = monster.GetStats();
			Stats charPoints = monster.GetBaseStats();
			bool drop = true;
			int change = -1;
			PotionTable pt = PotionTable.GetInstance();
			LevelDefinition def = this.dungeon.GetLevelDefinition();
			float potionPercentage = (def != null) ? def.potionBonus : 1.0f;
			switch(potionType){
			case PotionType.HEALTH:
				int heal = 20;
				// With potionBonus 1.5: 20 * 1.5 = 30, then the HP potion bonus is added, and the
				// event reports what Heal actually restored.
				heal = (int)(heal * potionPercentage);
				heal += stats.PotionBonusHP(heal);
				change = stats.Heal(heal);
				drop = false;
				break;
			case PotionType.MANA:
				int mana = 20;
				mana = (int)(mana * potionPercentage);
				mana += stats.PotionBonusMP(mana);
				change = stats.AddMana(mana);
				drop = false;
				break;
			case PotionType.POWER:
				charPoints.ModifyTrait(Trait.POWER, 1);
				charPoints.Validate(Trait.POWER);
				break;
			case PotionType.MAGIC:
				charPoints.ModifyTrait(Trait.WILL, 1);
				charPoints.Validate(Trait.WILL);
				break;
			case PotionType.SPEED:
				charPoints.ModifyTrait(Trait.SPEED, 1);
				charPoints.Validate(Trait.SPEED);
				break;
			case PotionType.STONE_SKIN:
				charPoints.ModifyTrait(Trait.DEFENSE, 1);
				charPoints.Validate(Trait.DEFENSE);
				break;
			case PotionType.WARRIOR:
				charPoints.ModifyTrait(Trait.MAX_HP, 5);
				break;
			case PotionType.MAGE:
				charPoints.ModifyTrait(Trait.MAX_MP, 5);
				break;
			case PotionType.WEAKNESS:
				stats.AddTraitChange(Trait.POWER, StatsChangeType.CHANGE_RELATIVE, -20, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_POTION, PotionType.WEAKNESS);
				break;
			case PotionType.WEAKMIND:
				stats.AddTraitChange(Trait.WILL, StatsChangeType.CHANGE_RELATIVE, -20, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_POTION, PotionType.WEAKMIND);
				break;
			case PotionType.SLOW:
				stats.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, -20, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_POTION, PotionType.SLOW);
				break;
			case PotionType.RAGE:
				stats.RageUp(10);
				change = 0;
				drop = false;
				break;
			case PotionType.CURE:
				stats.RemoveTraitChangesWithSource(StatsChangeSource.SOURCE_POTION);
				stats.ClearBadAll();
				Equipment equip = monster.GetEquipment();
				equip.ClearCursed();
				break;
			case PotionType.PAIN:
				stats.SetHP(1);
				change = 0;
				drop = false;
				break;
			case PotionType.SICKNESS:
				stats.SetMP(1);
				change = 0;
				drop = false;
				break;
			case PotionType.BLIND:
				stats.AddTraitChange(Trait.VIEW_RANGE, StatsChangeType.CHANGE_ABSOLUTE, -12, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_POTION, PotionType.BLIND);
				break;
			case PotionType.KNOWLEDGE:
				pt.LearnRandom(2);
				change = 0;
				break;
			case PotionType.RECOVERY:
				stats.Heal(stats.GetMaxHP());
				stats.AddMana(stats.GetMaxMP());
				change = 0;
				break;
			case PotionType.RECOVERY_HP:
				// Integer math truncates: max HP 45 gives 45 * 60 / 100 = 27.
				change = stats.Heal(stats.GetMaxHP() * 60 / 100);
				drop = false;
				break;
			case PotionType.RECOVERY_MP:
				change = stats.AddMana(stats.GetMaxMP() * 60 / 100);
				drop = false;
				break;
			case PotionType.OBLIVION:
				pt.ForgetRandom(10);
				change = 0;
				break;
			case PotionType.VULNERABILITY:
				stats.AddRandomVulnerability(StatsChangeSource.SOURCE_POTION);
				stats.AddRandomVulnerability(StatsChangeSource.SOURCE_POTION);
				break;
			case PotionType.MADNESS:
				stats.SetMadness(20);
				break;
			case PotionType.PERFECTION:
				charPoints.ModifyTrait(Trait.POWER, 1);
				charPoints.ModifyTrait(Trait.WILL, 1);
				charPoints.ModifyTrait(Trait.SPEED, 1);
				break;
			case PotionType.BIGHEAD:
				stats.SetBighead();
				Equipment playerEquip = monster.GetEquipment();
				// An equipped hat is dropped on the ground first and then unequipped, so its skill
				// and set bonus are removed.
				EquipmentItem hat = (playerEquip != null) ? playerEquip.GetItemAt(EquipmentPlace.HEAD) : null;
				if (hat != null){
					dungeon.DropItem(hat, monster.GetPos(), false);
					this.UnequipWrap(monster, playerEquip, EquipmentPlace.HEAD, hat);
				}
				break;
			default:
				drop = false;
				break;
			}
			if (drop){
				change = 0;
				monster.RecalcMinorStatesChanges();
			}
			if (change != -1){
				PotionEvent p = new PotionEvent(monster, potionType, change);
				this.QueueEvent(p);
				pt.SetKnown(potionType, true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// An empty slot returns false; a cursed item queues a dialog and stays on. Otherwise it
		/// runs the same skill and set-bonus steps as UnequipWrap and drops the item at the
		/// monster's position.
		/// </summary>
		public bool DropEquipmentItem(EquippedMonster monster, EquipmentPlace place){
			Equipment eq = monster.GetEquipment();
			SkillSet sset = monster.GetSkillSet();
			EquipmentSetBonus bonus = eq.GetBonus();
			EquipmentItem item = eq.GetItemAt(place);
			if (item == null)
				return false;
			if (item.IsFlagSet(ItemFlags.ITEM_CURSED)){
				this.QueueDialogEvent("dlg:item_cursed");
				return false;
			}
			eq.UnEquip(place);
			if (bonus != null){
				Skill skill = bonus.GetSkill();
				sset.RemoveSkill(skill);
			}
			sset.RemoveSkill(item.GetAddedSkill());
			EquipmentSetBonus newBonus = eq.CheckEquipmentSetBonus();
			if (newBonus != null){
				Skill skill = newBonus.GetSkill();
				sset.AddSkill(skill);
				if ((bonus == null) || (bonus != newBonus)){
					EquipmentSet eset = eq.GetBonusSet();
					String dlgEvent = String.Format ("dlg:set:{0}:{1}", eset.name, newBonus.items);
					this.QueueDialogEvent(dlgEvent);
				}
			}
			monster.RecalcAfterEquipmentChanges(newBonus, item, null);
			this.dungeon.DropItem(item, monster.GetPos(), false);
			return true;
		}
		
		/// <summary>
		/// Swaps the main and second weapons: armItem moves to SECOND_WEAPON and secondWeapon to
		/// ARM1. The old bonus skill and armItem's skill are removed only when armItem exists, and
		/// only the weapon entering ARM1 adds its skill.
		/// </summary>
		public void ChangeWeapons(EquippedMonster monster, EquipmentItem armItem, EquipmentItem secondWeapon){
			Equipment eq = monster.GetEquipment();
			SkillSet sset = monster.GetSkillSet();
			EquipmentSetBonus bonus = eq.GetBonus();
			eq.UnEquip(EquipmentPlace.ARM1);
			eq.UnEquip(EquipmentPlace.SECOND_WEAPON);
			if (armItem != null){
				if (bonus != null){
					Skill skill = bonus.GetSkill();
					sset.RemoveSkill(skill);
				}
				sset.RemoveSkill(armItem.GetAddedSkill());
			}
			if (armItem != null)
				eq.Equip(armItem, EquipmentPlace.SECOND_WEAPON);
			if (secondWeapon != null)
			{
				eq.Equip(secondWeapon, EquipmentPlace.ARM1);
				Skill skill = secondWeapon.GetAddedSkill();
				if (skill != null){
					sset.AddSkill(skill);
				}
			}
			EquipmentSetBonus newBonus = eq.CheckEquipmentSetBonus();
			if (newBonus != null){
				Skill skill = newBonus.GetSkill();
				sset.AddSkill(skill);
				if ((bonus == null) || (bonus != newBonus)){
					EquipmentSet eset = eq.GetBonusSet();
					String dlgEvent = String.Format ("dlg:set:{0}:{1}", eset.name, newBonus.items);
					this.QueueDialogEvent(dlgEvent);
				}
			}
			monster.RecalcAfterEquipmentChanges(newBonus, armItem, secondWeapon);
		}

		/// <summary>
		/// Non-equipment, a helmet while the wearer has a big head, or a cursed item already in the
		/// slot return ALL, meaning nothing was equipped. The replaced item is handed back through
		/// oldItem, not dropped.
		/// </summary>
		public EquipmentPlace TakeEquipmentItem(EquippedMonster monster, Item item, out EquipmentItem oldItem){
			oldItem = null;
			if (item.IsEquipment()){
				Equipment eq = monster.GetEquipment();
				ItemType iType = item.GetItemType();
				EquipmentPlace place = EquipmentItem.GetPlaceFor(iType);
				oldItem = eq.GetItemAt(place);
				SkillSet sset = monster.GetSkillSet();
				EquipmentSetBonus bonus = eq.GetBonus();
				if (item.GetItemType() == ItemType.HELMET){
					Status playerStatus = monster.GetStatus();
					if (playerStatus.IsBighead()){
						this.QueueDialogEvent("dlg:bighead");
						return EquipmentPlace.ALL;
					}
				}
				if (oldItem != null){
					if (oldItem.IsFlagSet(ItemFlags.ITEM_CURSED)){
						this.QueueDialogEvent("dlg:item_cursed");
						return EquipmentPlace.ALL;
					}
					if (bonus != null){
						Skill skill = bonus.GetSkill();
						sset.RemoveSkill(skill);
					}
					sset.RemoveSkill(oldItem.GetAddedSkill());
				}
				EquipmentItem eItem = (EquipmentItem)item;
				eq.Equip(eItem, place);
				Skill newSkill = eItem.GetAddedSkill();
				if (newSkill != null){
					sset.AddSkill(newSkill);
				}
				EquipmentSetBonus newBonus = eq.CheckEquipmentSetBonus();
				if (newBonus != null){
					Skill skill = newBonus.GetSkill();
					sset.AddSkill(skill);
					if ((bonus == null) || (bonus != newBonus)){
						EquipmentSet eset = eq.GetBonusSet();
						String dlgEvent = String.Format ("dlg:set:{0}:{1}", eset.name, newBonus.items);
						this.QueueDialogEvent(dlgEvent);
					}
				}
				monster.RecalcAfterEquipmentChanges(newBonus, oldItem, eItem);
				return place;
			}
			return EquipmentPlace.ALL;
		}

		/// <summary>
		/// Uses a fresh enumerator from the dungeon rather than the cached one.
		/// </summary>
		public void StopMonsters(){
			DungeonObjectEnumerator<Monster> monstersEnumerator = dungeon.GetMonstersEnumerator();
			Monster monster = monstersEnumerator.Reset();
			while((monster = monstersEnumerator.Next()) != null){
				monster.Stop();
			}
		}
		
		/// <summary>
		/// OPEN_DOOR clears the lock before opening. REMOVE_MONSTER removes by name when param is
		/// set, else by position. SET_QUEST_FLAG passes actionPos.X as the flag. START_SCENE always
		/// starts the ending selection scene.
		/// </summary>
		public void ProcessDungeonAction(DungeonPos eventPos, DungeonAction action, DungeonPos actionPos, string param){
			switch(action){
			case DungeonAction.OPEN_DOOR:
				Door door = dungeon.GetDoorAtPos(actionPos);
				if (door != null){
					door.ClearFlag(DoorFlags.DOOR_LOCKED);
					this.OpenDoor(door, true);
				}
				break;
			case DungeonAction.UNLOCK_DOOR:
				Door door2 = dungeon.GetDoorAtPos(actionPos);
				if (door2 != null){
					this.UnlockDoor(door2);
				}
				break;
			case DungeonAction.START_DIALOG:
				this.QueueDialogEvent(param);
				break;
			case DungeonAction.SET_HELPER:
				this.QueueSceneEvent(SceneType.SCENE_ALL, SceneEventType.SCENE_SET_HELPER, param);
				break;
			case DungeonAction.LIGHT_OBJECT:
				DungeonDecoration decor = dungeon.GetObjectAtPos(actionPos);
				if (decor != null){
					decor.SetLight(1.0f);
				}
				break;
			case DungeonAction.REMOVE_MONSTER:
			{
				if (param == null){
					this.dungeon.RemoveMonster(actionPos);
				} else {
					this.dungeon.RemoveMonster(param);
				}
			}
				break;
            case DungeonAction.SET_QUEST_FLAG:
                dungeon.SetQuestFlag(actionPos.X);
                break;
            case DungeonAction.START_SCENE:
                QueueSceneEvent(SceneType.SCENE_SELECT_ENDING, SceneEventType.SCENE_CMD_START, null);
                break;
			}
		}
		
		/// <summary>
		/// Without event storage nothing happens. A handler matching the event's type, position and
		/// object runs its action. For PLAYER_AT_POSITION, a gears effect is also queued at the
		/// handler's position, raised 40 units.
		/// </summary>
		public void CheckEventHandlerFor(DungeonEvent de){
			if (eventStorage == null)
				return;
			EventHandler eh = eventStorage.HaveHandlerFor(de.GetDungeonEventType(), de.GetPos(), de.GetObjectData());
			if (eh != null){
				this.ProcessDungeonAction(eh.pos, eh.action, eh.actionPos, eh.actionParam);
				if (de.GetDungeonEventType() == DungeonEventType.PLAYER_AT_POSITION){
					EffectEvent ee = new EffectEvent(eh.pos, "gears", true, true);
					ee.SetOffest(0, -40);
					this.QueueEvent(ee);
				}
			}
		}
		
	}
}
