/*
 * Models one dungeon creature. Its persistent state (position, flags, AP, sleep, inactivity,
 * crystalls, rage bonus and last action) lives in the save record inner, while live combat values
 * live in stats, which the RecalcStates methods rebuild from baseStats. Each turn AddAP grants
 * action points. A planner (ProcessAgressive or ProgressAgressiveWithPath, picked by
 * ProcessMonsterBehavior) then spends them and fills a two-slot step buffer through AddMoveStep,
 * AddSkillStep and AddOpenDoorStep; ResetSteps must run before planning because the buffer index
 * persists between calls. Target finders filter by activeAlignment through AreEnemies, and the
 * madness variants drop that filter. Movement is two-phase: Move reserves the destination tile and
 * FinishMove commits the position.
 */
using System;
using System.Linq;
namespace Dugen
	{
	public class Monster
		{
		/// <summary>
		/// Number of leading entries of the path array passed to ProgressAgressiveWithPath that are
		/// followed before the planner falls back to pursuing targetMonster directly.
		/// </summary>
		public int pathCount;
		/// <summary>
		/// Sized by MAX_PATH_POINTS, the same constant that bounds FindEnemy's offset scan and
		/// SelectRunFrom's distance test.
		/// </summary>
		public DungeonPos[] monsterPath = new DungeonPos[Monster.MAX_PATH_POINTS];

		/// <summary>
		/// Number of slots in the step buffer, and the most loop iterations a planner runs per
		/// call.
		/// </summary>
		private const int MAX_STEPS = 2;
		public const int MAX_PATH_POINTS = 25;

		/// <summary>
		/// Index of the next free slot in steps, which also counts the steps queued since the last
		/// ResetSteps; both planners report success by testing it above zero.
		/// </summary>
		private int nextStep = 0;

		/// <summary>
		/// Persistent record. GetSaveStruct refreshes its hp, mp and rage from stats before handing
		/// it out, and the loading constructor copies those fields back into stats.
		/// </summary>
		protected MonsterSaveStruct inner;
		public int deadOffsetX = 0;
		public int deadOffsetY = 0;
		public int baseExperience;
		public object payload;
		private MonsterActionState actionState;
		private MonsterDefinition monsterDefinition;

		/// <summary>
		/// Destination of a move in progress, and invalid while the monster stands still. Move sets
		/// it; FinishMove and Stop invalidate it.
		/// </summary>
		protected DungeonPos movingTo = new DungeonPos(DungeonPos.Invalid);
		/// <summary>
		/// baseStats keeps unmodified values, and stats keeps the live values that every combat and
		/// AP query reads. The RecalcStates methods rebuild stats from baseStats.
		/// </summary>
		private Stats baseStats=new Stats();
		private Stats stats=new Stats();
		protected SkillSet skillSet = new SkillSet();

		/// <summary>
		/// Gets the light level emitted from monster.
		/// </summary>
		/// <returns>The light.</returns>
		public float GetLight()
			{
			// A monster built with the parameterless constructor has no definition, so zero light
			// is returned instead of reading a null definition.
			if (monsterDefinition == null)
				return 0.0f;

			return monsterDefinition.light;
			}

		// This is a read-only  reference to the character that  
		// defines how the monster is going to draw itself

		public PlayerCharacter GetCharacter()
			{
			return monsterDefinition.character;
			}
		
		public Monster targetMonster;
		
		public void SetTargetMonster( Monster monsterToSet) {
			targetMonster = monsterToSet;
			}
		public bool IsAfraidThisTurn()
			{
			// Rolls anew on each call, so two calls in one turn can disagree; ChooseBehavior rolls
			// at most once per decision.
			return Dice.Occurs( monsterDefinition.afraidChance);
			}
		public int GetSize() {
			return inner.size;
			}
		public void SetSize(int size) {
			inner.size = size;
			}

		public DropTable<Skill> GetActiveSkills()
			{
			return monsterDefinition.activeSkillsTable;
			}
		
		public virtual ActivatedSkills GetActivatedSkills()
			{
			
			return null;
			}

		//status
		public Status GetStatus()
			{
			return stats.GetStatus();
			}
		
		// view
		public float GetViewRange()
			{
			// Scales the trait by 0.2, so a VIEW_RANGE trait of 25 gives 5.0.
			return 0.2f * stats.GetTrait(Trait.VIEW_RANGE);
			}

		public void SetAnimationState(MonsterActionState actionState) 
			{
			this.actionState = actionState;
			}
		//last action
		public void SetLastAction(LastAction action)
			{
			inner.lastAction=action;
			}

		public LastAction GetLastAction()
			{
			return inner.lastAction;
			}
		public int GetLastAttacked ()
			{
			return lastAttacked;
			}

		public MonsterActionState GetActionState()
			{
			return actionState;
			}

		public MonsterSaveStruct GetSaveStruct()
			{
			// Copies the live hp, mp and rage into the record first, so a save taken mid-fight
			// holds current values rather than those from loading.
			inner.hp = stats.GetHP ();
			inner.mp = stats.GetMP ();
			inner.rage = stats.GetTrait (Trait.RAGE);
			return inner;
			}

		public bool IsUndead()
			{
			return (inner.flags & (int)MonsterFlag.MONSTER_UNDEAD) == (int)MonsterFlag.MONSTER_UNDEAD;
			}

		public bool IsBoss()
			{
			return (inner.flags & (int)MonsterFlag.MONSTER_BOSS) == (int)MonsterFlag.MONSTER_BOSS;
			}

		public bool IsBossOrMiniboss()
			{
			return (inner.flags & (int)MonsterFlag.MONSTER_BOSS) == (int)MonsterFlag.MONSTER_BOSS || 
				((inner.flags & (int)MonsterFlag.MONSTER_MINIBOSS) == (int)MonsterFlag.MONSTER_MINIBOSS);
			}

		public bool NoSkillAcceptable()
			{
			return (inner.flags & (int)MonsterFlag.MONSTER_NOSKILL) == (int)MonsterFlag.MONSTER_NOSKILL;
			}

		public bool CanRessurect()
			{
			return (inner.flags & (int)MonsterFlag.MONSTER_CANNOT_RESSURECT)!=(int)MonsterFlag.MONSTER_CANNOT_RESSURECT;
			}

		public void SetFlag(MonsterFlag flag)
			{
			inner.flags|=(int)flag;
			}

		public void SetMonsterFlags(int flags)
			{
			inner.flags=flags;
			}

		public bool IsFlagSet(MonsterFlag flag)
			{
			return (inner.flags & (int)flag) == (int)flag;
			}

		/// <summary>
		/// IsFlagSet needs every bit of the flag, but this is true when any bit of the mask is set.
		/// CanSee relies on that to accept any one of three flags.
		/// </summary>
		public bool AreFlagsSet (int flagSet) {
			return (inner.flags & flagSet) !=0;
		}

		public int GetFlags()
			{
			return inner.flags;
			}

		public void ClearFlag(MonsterFlag flag)
			{
			// Nothing is subtracted when no bit of the flag is set, so clearing an absent
			// single-bit flag leaves the other flags untouched.
			if ((inner.flags & (int)flag) == 0)
				return;

			inner.flags-=(int)flag;
			}

		public bool Moved()
			{
			return (inner.lastAction==LastAction.MOVE);
			}

		public MonsterDefinition GetMonsterDefinition()
			{
			return monsterDefinition;
			}

		public void SetMonsterDefinition(MonsterDefinition mdef)
			{
			monsterDefinition=mdef;
			}
		
		public void SetBehavior( MonsterBehavior behavior) {
			inner.behavior = behavior;
			}
		
		public MonsterBehavior GetBehavior() {
			return inner.behavior;
			}
		
		public int GetHealTurnValue()
			{
			// Heals REGENERATION_HP percent of max HP plus one point, truncated. A trait of 3 with
			// max HP 50 gives (int)(1 + 150/100f) = 2, and a trait of 0 still heals 1.
			return (int) (1f+ (stats.GetTrait(Trait.REGENERATION_HP)*stats.GetMaxHP())/100f);
			}

		public int GetHealTurnValueZero()
			{
			// Uses the same percentage without the extra point: a trait of 3 with max HP 50 gives
			// (int)1.5 = 1, and a trait of 0 gives 0.
			return (int) ((stats.GetTrait(Trait.REGENERATION_HP)*stats.GetMaxHP())/100f);
			}

		public int GetHealTurnManaValue()
			{
			// Mana counterpart of GetHealTurnValue, using REGENERATION_MP and max MP.
			return (int) (1f+ (stats.GetTrait(Trait.REGENERATION_MP)*stats.GetMaxMP())/100f);
			}

		public int GetHealTurnManaValueZero()
			{
			return (int) ((stats.GetTrait(Trait.REGENERATION_MP)*stats.GetMaxMP())/100f);
			}

		public void UpdateInactive()
			{
			inner.inactivity++;
			}

		public void DecreaseInactive()
			{
			inner.inactivity--;
			}

		public void ResetInactive()
			{
			inner.inactivity=0;
			}

		public void UpdateInactiveBySteps()
			{
			// Scans both slots of steps, whether or not they were filled this turn. Any ATTACK or
			// SKILL entry resets the counter; otherwise it grows by one. ResetSteps must run
			// before planning, or an old skill entry keeps the counter at zero.
			for(int i=0;i<steps.Length;i++)
				{
				if(steps[i].action==LastAction.ATTACK || steps[i].action==LastAction.SKILL)
					{
					inner.inactivity=0;
					return;
					}
				}
			inner.inactivity++;
			}

		public bool WasInactive()
			{
			// Fires only once the counter passes 10, that is on the eleventh consecutive idle
			// turn. It resets the counter, so the next report needs another eleven idle turns.
			if (inner.inactivity > 10)
				{
				ResetInactive();
				return true;
				}

			return false;
			}

		public int Inactive()
			{
			return inner.inactivity;
			}

		//position
		public int GetPosX()
			{
			return inner.pos.X;
			}
		
		public int GetPosY()
			{
			return inner.pos.Y;
			}
		
		public DungeonPos GetPos()
			{
			return inner.pos;
			}

		public DungeonPos GetMovingPos() {
			return movingTo;
			}

		public DungeonPos GetValidPos() {
			// While a move is in progress the destination counts as the position, because Move has
			// already marked that tile as occupied.
			if ( !movingTo.IsInvalid()) {
				return movingTo;
				}

			return inner.pos;
			}

		public bool IsMoving() {

			return !movingTo.IsInvalid();
			}

		public void SetXY(DungeonPos posToSet, DungeonTile[,] map)
			{
			map[inner.pos.X,inner.pos.Y].occupied=null;
			inner.pos=posToSet;
			map[posToSet.X,posToSet.Y].occupied=this;
			}

		public void SetPos(DungeonPos newPos)
			{
			inner.pos = newPos;
			}

		public void SetPos(int x, int y)
			{
			inner.pos.X= x;
			inner.pos.Y = y;
			}

		public SkillSet GetSkillSet() {
			return skillSet;
			}

		public Stats GetStats()
			{
			return stats;
			}

		public Stats GetBaseStats()
			{
			return baseStats;
			}

		//colors
		
		public int[] color = new int[3];
		public void SetColor(int r, int g, int b)
			{
			color[0]=r;
			color[1]=g;
			color[2]=b;
			}

		public virtual bool IsPlayer() {
			return false;
			}

		public void AddCrystalls(int goldToAdd)
			{
			inner.crystalls+=goldToAdd;
			}

		/// <summary>
		/// Works all or nothing. With fewer crystalls than asked, nothing is taken and false is
		/// returned; an exact balance is spent down to zero.
		/// </summary>
		public bool UseGoldIfHave(int gold)
			{
			if (inner.crystalls < gold)
				return false;

			inner.crystalls-=gold;
			return true;

			}

		public int GetCrystalls()
			{
			return inner.crystalls;
			}

		protected int experienceLeft=1000;
		//alignment
		public void SetAlignment(Alignment alignmentToSet)
			{
			inner.alignment=alignmentToSet;
			}

		/// <summary>
		/// Sets the base and active alignments independently, bypassing the control check that
		/// UpdateActiveAlignment applies.
		/// </summary>
		public void SetAlignment(Alignment alignmentToSet, Alignment activeAlignmentToSet)
			{
			inner.alignment=alignmentToSet;
			activeAlignment=activeAlignmentToSet;
			}

		public Alignment GetBaseAlignment()
			{
			return inner.alignment;
			}

		/// <summary>
		/// Without control the base alignment is copied. Under control, ENEMY and PLAYER swap
		/// sides, and NEUTRAL or any other alignment becomes NEUTRAL.
		/// </summary>
		public void UpdateActiveAlignment()
			{
			var controlled = stats.IsControlled();

			if(!controlled)
				{
				activeAlignment=inner.alignment;
				}
			else
				{
				switch(inner.alignment)
					{
					case Alignment.ENEMY:
						activeAlignment=Alignment.PLAYER;
						break;
					case Alignment.PLAYER:
						activeAlignment=Alignment.ENEMY;
						break;
					case Alignment.NEUTRAL:
					default:
						activeAlignment=Alignment.NEUTRAL;
						break;
					}
				}
			}

		public Alignment GetActiveAlignment()
			{
			return activeAlignment;
			}

		/// <summary>
		/// Stays NEUTRAL until UpdateActiveAlignment or the two-argument SetAlignment runs, since
		/// no constructor sets it. A NEUTRAL side is hostile to nobody in AreEnemies.
		/// </summary>
		private Alignment activeAlignment = Alignment.NEUTRAL;

		/// <summary>
		/// The result is not symmetric: ENEMY is hostile to PLAYER and NEUTRAL, PLAYER only to
		/// ENEMY, and NEUTRAL to nobody. So AreEnemies(ENEMY, NEUTRAL) is true while
		/// AreEnemies(NEUTRAL, ENEMY) is false.
		/// </summary>
		public static bool AreEnemies(Alignment one, Alignment two)
			{
			switch(one)
				{
				case Alignment.ENEMY:
					if(two==Alignment.PLAYER)
						return true;
					if(two==Alignment.NEUTRAL)
						return true;
					break;

				case Alignment.PLAYER:
					if(two==Alignment.ENEMY)
						return true;
					break;
				}

			return false;
			}

		//name
		public string GetName() {
			return monsterDefinition.monsterName;
			}

		public Monster ()
			{
			inner.lastAction=LastAction.IDLE;
			inner.turnsToDie=-1;//-1 not used
			}

		/// <summary>
		/// Counts turns since the monster was last hit: Hit sets it to 0 and each AddAP adds one.
		/// Starting at 100 makes a fresh monster count as long unhurt.
		/// </summary>
		private int lastAttacked = 100;

		/// <summary>
		/// Starts with a rage bonus of 20, above the cap of 10 that AddAP refills to. The bonus
		/// only climbs again after UseRageBonus has brought it below 10.
		/// </summary>
		public Monster(MonsterDefinition def)
			{
			monsterDefinition = def;
			inner.turnsToDie = def.turnsToDie;
			inner.rageBonus = 20;
			inner.lastAction = LastAction.IDLE;

			inner.base_monster = monsterDefinition.monsterName;
			}

		/// <summary>
		/// Restores a monster from a save record. MAX_HP and HP both take the saved hp, and
		/// likewise MAX_MP and MP take the saved mp, so the maximums equal the saved current values
		/// until stats are recalculated.
		/// </summary>
		public Monster(MonsterDefinition def, MonsterSaveStruct ms)
			{
			inner = ms;
			inner.base_monster =  def.monsterName;
			monsterDefinition = def;
			SetPos(ms.pos);
			stats.SetTrait(Trait.MAX_HP, ms.hp);
			stats.SetTrait(Trait.HP, ms.hp);
			stats.SetTrait(Trait.MAX_MP, ms.mp);
			stats.SetTrait(Trait.MP, ms.mp);
			stats.SetTrait(Trait.RAGE, ms.rage);
			}
		
		public void SetBaseStats(Stats baseStats)
			{
			this.baseStats=baseStats;
			}
		public void SetStats(Stats stats)
			{
			this.stats=stats;
			}

		public bool CanSee(Monster monster)
			{
			// Bosses, minibosses and sleeping monsters always count as seeing the target.
			// Otherwise only a target at Manhattan distance 1 or less is seen.
			if(AreFlagsSet((int)MonsterFlag.MONSTER_BOSS | (int) MonsterFlag.MONSTER_MINIBOSS) || stats.IsSleepy())
				return true;

			if (DistanceTo(monster) <= 1)
				return true;
			else
				return false;
			}

		/// <summary>
		/// Each direction first checks the map edge, using GetLength(0) as the width and
		/// GetLength(1) as the height, so the neighbour index stays inside the array. The neighbour
		/// must then be empty and passable.
		/// </summary>
		public bool CanMoveFromPos(DungeonPos from, Direction dir, DungeonTile[,] map)
			{
			DungeonTile tile=map[0,0];

			switch(dir)
				{	
				case Direction.NORTH:
					if(from.Y==0)
						return false;

					tile=map[from.X, from.Y-1];
					break;

				case Direction.SOUTH:
					if(from.Y>=map.GetLength(1)-1)
						return false;

					tile=map[from.X,from.Y+1];
					break;

				case Direction.EAST:
					if(from.X>=map.GetLength(0)-1)
						return false;

					tile=map[from.X+1,from.Y];
					break;

				case Direction.WEST:
					if(from.X==0)
						return false;

					tile=map[from.X-1,from.Y];
					break;
				}

			return CanMoveToTile(tile);

			}

		public bool CanMove(Direction dir, DungeonTile[,] map)
		{
			return CanMoveFromPos(inner.pos, dir, map);
		}
		//clicking
		public Monster CanHit(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			// Returns the occupant of the neighbouring tile only if it is hostile under the active
			// alignments. Unlike the Safe variants, no edge check is made here.
			DungeonTile tile = dungeon.GetTile(newPos, dir);
			Monster monster = tile.occupied;
			if (monster == null)
				return null;

			if(!AreEnemies(activeAlignment, monster.GetActiveAlignment()))
				return null;

			return monster;
			}

		public Monster CanPlayerHit(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			// This player version skips the alignment test and returns any occupant, friend or
			// not.
			DungeonTile tile = dungeon.GetTile(newPos, dir);
			Monster monster = tile.occupied;
			if (monster == null)
				return null;

			return monster;
			}

		public Monster CanPlayerHitSafe(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			DungeonTile tile;
			// Returns null when the neighbouring tile cannot be fetched, for example past the map
			// edge.
			if ( !dungeon.GetTileSafe (newPos, dir, out tile))
				return null;

			Monster monster = tile.occupied;
			if (monster == null)
				return null;

			return monster;
			}

		public DungeonDecoration CanPlayerHitDecoration(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			DungeonTile tile;
			if ( !dungeon.GetTileSafe (newPos, dir, out tile))
				return null;

			return tile.GetDecoration();
			}

		// For madness we can attack anyone, allied or friend
		public Monster CanHitInMadness(DungeonPos newPos, Direction dir, Dungeon dungeon)
		{
			DungeonTile tile = dungeon.GetTile(newPos, dir);
			return tile.occupied;
		}

		//cross target selection
		public Monster CanHitCross(DungeonPos newPos, Dungeon dungeon)
			{
			DungeonPos pos;
			// Checks the four neighbours in DirectionDescriptor.directions order and returns the
			// first hostile occupant. With two enemies adjacent, the one in the earlier direction
			// wins.
			for(int i=0;i<4;i++)
				{
				pos= new DungeonPos(newPos.X+DirectionDescriptor.directions[i].dx,
					newPos.Y+DirectionDescriptor.directions[i].dy);
				DungeonTile tile=dungeon.GetTile(pos);
				if( tile.occupied!=null)
					{
					Monster monster=tile.occupied;	
					if(AreEnemies(activeAlignment, monster.GetActiveAlignment()))
						return tile.occupied;				
					}
				}
			return null;
			}

		// For madness we can attack with cross targeting even allies or friends
		public Monster CanHitCrossInMadness(DungeonPos newPos, Dungeon dungeon)
		{
			DungeonPos pos;
			for(int i=0;i<4;i++)
			{
				pos= new DungeonPos(newPos.X + DirectionDescriptor.directions[i].dx,
					newPos.Y + DirectionDescriptor.directions[i].dy);
				DungeonTile tile = dungeon.GetTile(pos);
				if( tile.occupied!=null)
				{
					return tile.occupied;				
				}
			}
			return null;
		}

		///ranged attack target selection
		public Monster CanHitFromRange(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			// The origin tile is skipped because the position moves before the first check.
			// Non-hostile monsters are looked past without counting. The walk ends at the map
			// edge, at a tile that is not room area or blocks attacks, or on the fifth empty tile.
			// So an enemy behind four empty tiles is returned, but one behind five is not.
			var currPos = newPos;
			var passThroughCount = 0;
			while ( !currPos.IsInvalid())
				{
				currPos.Move(dir);
				DungeonTile tile;
				if(!dungeon.GetTileSafe(currPos, out tile))
					break;

				Monster monster=tile.occupied;
				if( monster!=null)
					{
					//found a monster, is it an enemy?
					if(AreEnemies(activeAlignment, monster.GetActiveAlignment()))
						{
						//yes, ranged attack it
						return monster;
						}
					else
						{
						//don't break, maybe there is an enemy behind the current monster
						}
					}
				else
					{
					//if the tile is empty, and the tile can be passed - attack through it
					if( tile.IsRoomArea() && tile.CanAttackThroughIt())
						{
						passThroughCount++;
						if(passThroughCount>4)
							break;
						}
					else
						break;
					}
				}
			return null;
			}

		/// <summary>
		/// Same walk as CanHitFromRange, except that any monster other than this one is a valid
		/// target.
		/// </summary>
		public Monster CanPlayerHitFromRange(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			var currPos = newPos;
			var passThroughCount = 0;
			while ( !currPos.IsInvalid())
				{
				currPos.Move(dir);
				DungeonTile tile;
				if(!dungeon.GetTileSafe(currPos, out tile))
					break;

				if( tile.occupied!=null)
					{
					//found a monster, can it be attacked?
					if(CanPlayerAttack(tile.occupied))
						{
						//yes, ranged attack it
						return tile.occupied;
						}
					else
						{
						//don't break, maybe there is an enemy behind the current monster
						}
					}
				else
					{
					//if the tile is empty, and the tile can be passed - attack through it
					if( tile.IsRoomArea() && tile.CanAttackThroughIt())
						{
						passThroughCount++;
						if(passThroughCount>4)
							break;
						}
					else
						break;
					}
				}
			return null;
			}

		// For madness ranged attack can be executed even on friends or allies
		public Monster CanHitFromRangeInMadness(DungeonPos newPos, Direction dir, Dungeon dungeon)
		{
			// Same walk again, returning the first monster met whatever its side.
			var currPos = newPos;
			var passThroughCount = 0;
			while ( !currPos.IsInvalid())
			{
				currPos.Move(dir);
				DungeonTile tile;
				if(!dungeon.GetTileSafe(currPos, out tile))
					break;

				if( tile.occupied!=null)
				{
					return tile.occupied;
				}
				else
				{
					//if the tile is empty, and the tile can be passed - attack through it
					if( tile.IsRoomArea() && tile.CanAttackThroughIt())
					{
						passThroughCount++;
						if(passThroughCount>4)
							break;
					}
					else
						break;
				}
			}
			return null;
		}

		/// Door stuff
		///
		public Door CanOpenDoor(DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			// Only a closed, unlocked door is returned. Locked doors and open doors give null, so
			// the planners fall through to their move attempt.
			DungeonTile tile=dungeon.GetTile(newPos, dir);
			Door door=tile.GetDoor();
			if(door==null)
				return null;

			if(door.IsFlagSet(DoorFlags.DOOR_LOCKED))
				return null;

			if( !door.IsOpen())
				return door;
			
			return null;
			}

		/// <summary>
		/// Looks from the stored position rather than a planned one. Returns a closed secret door
		/// whether or not it is locked.
		/// </summary>
		public Door CanOpenSecretDoor(Direction dir, Dungeon dungeon)
			{
			DungeonTile tile=dungeon.GetTile(inner.pos,dir);
			Door door=tile.GetDoor();

			if(door==null)
				return null;

			if(door.IsOpen())
				return null;
			
			if(door.IsSecret())
				return door;
			
			return null;
			}
				// ------------- can move?
		public bool CanMoveToTile(DungeonTile tile)
			{				
			// A tile can be entered only when it is empty and passable. Because Move marks its
			// destination occupied at once, a tile reserved by another moving monster is refused
			// as well.
			if(tile.occupied != null)
				return false;
			
			if( !tile.IsPassable())
				return false;

			return true;
			}

		public bool CanMoveToTile(int x, int y, DungeonTile[,] map)
			{
			return CanMoveToTile(map[x,y]);
			}

		public bool CanUseOnScreen(Dungeon dungeon)
			{
			// True as soon as one monster in the rectangle around the stored position is hostile.
			// SCREEN skills use this as their target test.
			DungeonObjectEnumerator<Monster> monstersInScreen = dungeon.GetMonstersInRectangle(inner.pos);

			Monster monster=monstersInScreen.Reset();
			while (( monster=monstersInScreen.Next())!=null)
				{
				if(AreEnemies(activeAlignment, monster.GetActiveAlignment()))
					return true;
				}

			return false;
			}

		public bool CanUseOnScreenInMadness(Dungeon dungeon)
		{
			// Here any monster in the rectangle is enough, with no alignment test.
			DungeonObjectEnumerator<Monster> monstersInScreen = dungeon.GetMonstersInRectangle(inner.pos);
			if (monstersInScreen.Count() > 0)
				return true;

			return false;
		}

		public Direction DirectionTo(Monster m)
			{
			var mpos = m.GetPos ();
			return DirectionTo (mpos);
			}

		/// <summary>
		/// Picks a horizontal direction only when the horizontal gap is strictly larger; ties go
		/// vertical. A target 3 east and 3 north gives NORTH, 4 east and 3 north gives EAST, and
		/// the same tile gives NONE.
		/// </summary>
		public Direction DirectionTo(DungeonPos mpos)
			{
			int diffX=mpos.X - inner.pos.X;
			int diffY=mpos.Y - inner.pos.Y;
			int absDiffX=Math.Abs(diffX);
			int absDiffY=Math.Abs(diffY);
			if (absDiffY<absDiffX)
				{
				if (diffX>0)
					return Direction.EAST;
				else if (diffX<0)
					return Direction.WEST;
				}
			if (diffY < 0)
				return Direction.NORTH;
			else if (diffY > 0)
				return Direction.SOUTH;
			return Direction.NONE;
			}

		/// <summary>
		/// Compares the destinations of moves in progress and always prefers the horizontal axis:
		/// any horizontal gap gives EAST or WEST before the vertical gap is examined.
		/// </summary>
		public Direction ValidDirectionTo(Monster m)
			{
			var mpos = m.GetValidPos ();
			var p = GetValidPos ();

			int diffX=mpos.X - p.X;
			int diffY=mpos.Y - p.Y;
			if (diffX>0)
				return Direction.EAST;
			else if (diffX<0)
				return Direction.WEST;
			else if (diffY<0)
				return Direction.NORTH;
			else if (diffY>0)
				return Direction.SOUTH;
			return Direction.NONE;
			}

		public Direction LookingTo()
			{
			return inner.lookingTo;
			}

		public int LookingToIndex()
			{
			return (int)inner.lookingTo;
			}
		
		public void StareTo(Direction dir)
			{
			inner.lookingTo=dir;
			}
	
		public void StareTo(Monster monster)
			{
			StareTo(DirectionTo(monster));
			}

		/// <summary>
		/// Manhattan distance between stored positions, ignoring any moves in progress.
		/// </summary>
		public int DistanceTo(Monster monster)
			{
			DungeonPos pos = monster.GetPos ();
			return Math.Abs ((pos.X - inner.pos.X)) + Math.Abs ((pos.Y - inner.pos.Y));
			}
	
		public bool InRect(DungeonRectangle rect)
			{
			return inner.pos.InRect(rect);
			}
			
		/// <summary>
		/// A coin roll picks which axis to close first, and the other axis is used only when the
		/// first is already aligned. Comparisons use the stored position. The result is never NONE:
		/// on the target's own tile, roll 0 gives SOUTH and roll 1 gives EAST, and NORTH stays if
		/// the roll is neither.
		/// </summary>
		public Direction SelectMoveTo(DungeonPos targetPos, DungeonPos currentPos)
			{
			int x=targetPos.X;
			int y=targetPos.Y;
			//Scenario: diffX<0 or diffY<0 = player is on the left side or above monster
			Direction moveWhere=Direction.NORTH;
			switch(Dice.RandomValue(2))
				{
				case 0: //x movement
					if(x<inner.pos.X)		//player is on the left side
						moveWhere=Direction.WEST;
					else if(x>inner.pos.X)	//player is on the right side
						moveWhere=Direction.EAST;
					else					//same horizontal position
						if(y<inner.pos.Y)	//player is above
							moveWhere=Direction.NORTH;
						else				//player is below
							moveWhere=Direction.SOUTH;
					break;				//end of scenario1
				case 1:
					if(y<inner.pos.Y)		
						moveWhere=Direction.NORTH;
					else if(y>inner.pos.Y)	
						moveWhere=Direction.SOUTH;
							//same vertical position
					else if(x<inner.pos.X)	//player is on the left side
						moveWhere=Direction.WEST;
					else					//player is on the right side
						moveWhere=Direction.EAST;
					break;					//end of scenario2
				}

			return moveWhere;
			}

		/// <summary>
		/// Flees only from a target within squared distance MAX_PATH_POINTS (25). A target 4 across
		/// and 3 down gives 25 and a direction; one 5 across and 1 down gives 26 and NONE. The
		/// horizontal axis decides first, moving the opposite way, and the same tile gives NORTH.
		/// </summary>
		public Direction SelectRunFrom(DungeonPos targetPos, DungeonPos currentPos)
			{
			int x=targetPos.X;
			int y=targetPos.Y;

			int diff =((x-inner.pos.X)*(x-inner.pos.X)+(y-inner.pos.Y)*(y-inner.pos.Y));

			if(diff>MAX_PATH_POINTS)
				return Direction.NONE;

			//Scenario: diffX<0 or diffY<0 = player is on the left side or above monster
			Direction moveWhere=Direction.NORTH;

			if(x<inner.pos.X)		//player is on the left side
				moveWhere=Direction.EAST;
			else if(x>inner.pos.X)	//player is on the right side
				moveWhere=Direction.WEST;
			else					//same horizontal position
				if(y<inner.pos.Y)	//player is above
				moveWhere=Direction.SOUTH;
			else				//player is below
				moveWhere=Direction.NORTH;

			return moveWhere;
			}

		/// <summary>
		/// Returns a direction only when both positions share a column or row, pointing away along
		/// that line. Positions off the line give NONE, and equal positions give NORTH.
		/// </summary>
		public Direction SelectLineToRunFrom(DungeonPos targetPos, DungeonPos currentPos)
            {
            if(targetPos.X==currentPos.X)	//monster is on line x
				{
				if(targetPos.Y<currentPos.Y) 
					return Direction.SOUTH;
				else						//next - else if(targetPos.Y>currentPos.Y)	
					return Direction.NORTH;
				}

			if(targetPos.Y==currentPos.Y)	//monster is on line y
				{
				if(targetPos.X<currentPos.X)
					return Direction.EAST;
				else
					return Direction.WEST;
				}

			return Direction.NONE;
            }

		/// <summary>
		/// Mirror of SelectLineToRunFrom, pointing toward the target instead. Equal positions give
		/// SOUTH.
		/// </summary>
		public Direction SelectLineToMoveTo(DungeonPos targetPos, DungeonPos currentPos)
			{
			if(targetPos.X==currentPos.X)	//monster is on line x
				{
				if(targetPos.Y<currentPos.Y) 
					return Direction.NORTH;
				else						//next - else if(targetPos.Y>currentPos.Y)	
					return Direction.SOUTH;
				}

			if(targetPos.Y==currentPos.Y)	//monster is on line y
				{
				if(targetPos.X<currentPos.X)
					return Direction.WEST;
				else						//next - else if(targetPos.X>currentPos.X)
					return Direction.EAST;			
				}

			return Direction.NONE;
			}

		//kill
		public void Kill()
			{
			deadOffsetX = 0;
			deadOffsetY = 0;
			}

		public bool CanAttack(Monster attacked)
			{
			// Self is excluded first. Otherwise hostility follows AreEnemies with this monster's
			// side as the first argument, which matters because AreEnemies is not symmetric.
			if (attacked == this)
				return false;
			
			return AreEnemies(activeAlignment, attacked.GetActiveAlignment());
			}

		public bool CanPlayerAttack(Monster attacked)
			{
			if (attacked == this)
				return false;

			return true;
			}

		//hit and death
		public void Hit(int damage) 
			{			
			// Any hit wakes the monster at once, cancelling the remaining sleep count, and
			// restarts the lastAttacked count.
			stats.ModifyHP(-damage);
			WakeNow ();
			lastAttacked = 0;
			}

		public bool Ressurect (int baseHP, Monster byUser) {

			// Resurrection strength grows with the resurrector, using integer division. With WILL
			// 20 and POWER 10, the monster's POWER rises by (20+10)/5 = 6, SPEED by 20/10 = 2 and
			// DEFENSE by 20/5 = 4. These values are read from the current traits before
			// RecalcStates and Clear run, then reapplied as SET changes afterwards.
			int will = byUser.GetTrait (Trait.WILL);
			int psr = byUser.GetTrait(Trait.POWER);

			int baseMaxHP = baseHP;
			int basePower = GetTrait(Trait.POWER) + ((will + psr)/5);
			int baseSpeed = GetTrait(Trait.SPEED) + (will)/10;
			int baseDefense = GetTrait(Trait.DEFENSE) + (will)/5;
		
			baseStats.SetMaxHP(baseMaxHP);
			baseStats.SetHP(baseMaxHP);

			RecalcStates(true);

			stats.Clear();

			// MONSTER_CANNOT_RESSURECT makes CanRessurect false from now on.
			SetFlag(MonsterFlag.MONSTER_RESSURECTED);
			SetFlag(MonsterFlag.MONSTER_CANNOT_RESSURECT);
			stats.SetActive(true);
			// Here we re-set the monster stats that can be passed through ressurection 
			stats.AddTraitChange(Trait.POWER, StatsChangeType.CHANGE_SET, basePower, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_SKILL, null);
			stats.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_SET, baseSpeed, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_SKILL, null);
			stats.AddTraitChange(Trait.DEFENSE, StatsChangeType.CHANGE_SET, baseDefense, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_SKILL, null);
			// Here we take into account stats that are set up
			stats.AddTraitChange(Trait.MAX_HP, StatsChangeType.CHANGE_SET, baseMaxHP, TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_SKILL, null);

			return true;
		}

		public bool HaveAPToMove(int needAP)
			{
			// Strictly more than needAP is required: a monster with 10 AP cannot pay a cost of 10.
			return (inner.ap>needAP);
			}

		public int CalculateAPBonus(int speed)
			{
			int bonus;

			// Speeds below 6 give twice the speed, and faster ones give 5 plus the speed: speed 4
			// gives 8, 5 gives 10, and 6 gives 11. A successful moveChance roll then doubles the
			// bonus; a moveChance of 0 skips the roll.
			if(speed<6)
				bonus=speed*2;
			else
				bonus=5+speed;

			if(monsterDefinition.moveChance !=0 && Dice.Occurs(monsterDefinition.moveChance))
				bonus*=2;

			return bonus;
			}

		public int GetRageBonus()
			{
			return inner.rageBonus;
			}

		public bool UseRageBonus()
			{
			// Never drops below 1: each use consumes one point only while more than one remains.
			if(inner.rageBonus>1)
				{
				inner.rageBonus--;
				return true;
				}

			return false;
			}

		public virtual void AddAP()
			{
			lastAttacked++;
			int speed=stats.GetSpeed();
			inner.ap += CalculateAPBonus(speed);

			// Only player-side monsters regain rage bonus, at one point per AddAP, up to 10.
			if (activeAlignment == Alignment.PLAYER && inner.rageBonus < 10) {
				inner.rageBonus++;
			}
			}

		public void ZeroAP()
			{
			inner.ap=0;
			}

		public void DecreaseAP(int value)
			{
			inner.ap-=value;
			// Clamped at zero, so a cost larger than the remaining AP leaves zero rather than a
			// negative balance.
			if(inner.ap<0)
				inner.ap=0;
			}

		public int GetAP()
			{
			return inner.ap;
			}

		public void Wake()
			{
			// Sleep counts down one step per call. After Sleep(3), the first three calls only
			// decrement, and the fourth finds zero and wakes the monster.
			if(inner.sleepLeft>0)
				{
				inner.sleepLeft--;
				return;
				}

			WakeNow();
			}

		public void WakeNow()
			{
			inner.sleepLeft=0;
			stats.SetSleepy(false);
			}
		
		public bool DeathTime()
			{
			// Only exactly 0 counts. A value of -1 means no timed death, and DeathTimeDecrease
			// moves 0 to -1, so this stays true only until the next decrease.
			return inner.turnsToDie==0;
			}
	
		public void DeathTimeDecrease()
			{
			if(inner.turnsToDie>=0)
				inner.turnsToDie--;
			}

		public void Sleep(int turns)
			{
			stats.SetSleepy(true);
			inner.sleepLeft=turns;
			}

		public virtual void RecalcStatesAgain()
			{
			// The status is captured before the rebuild, so CalculateStats receives the state as
			// it was before recalculation.
			Status prevStatus = stats.GetStatus ();
			RecalcStates (false);
			stats.CalculateStats (prevStatus, null, this);
			}

		public virtual void RecalcStates(bool init)
			{
			// On initialization the base stats overwrite the live stats outright; later
			// recalculations use SetStatsPreserving instead.
			if(init)
				{
				stats.SetStats(baseStats);
				return;
				}

			stats.SetStatsPreserving(baseStats);
			}

		public virtual void RecalcStatesAfterLoading()
			{
           
			stats.SetStatsPreserving(baseStats);
			stats.CalculateTraits(baseStats);
			UpdateActiveAlignment();
			}

		public virtual void RecalcMinorStatesChanges()
			{
			stats.CalculateTraits(baseStats);
			}

		public void Stop()
			{
			movingTo.MakeInvalid ();
			}

		public void FinishMove(DungeonTile[,] map)
			{
			// Commits the reserved destination to the stored position and returns the animation to
			// idle. Without a move in progress it does nothing.
			if ( !movingTo.IsInvalid())
				{
				inner.pos.Set(movingTo);
				movingTo.MakeInvalid();
				SetAnimationState(MonsterActionState.ACTION_IDLE);
				}
			}

		/// <summary>
		/// First half of a move. Occupancy switches to the new tile immediately, but the stored
		/// position stays put until FinishMove, so GetValidPos and IsMoving report the destination
		/// in the meantime.
		/// </summary>
		public void Move(DungeonPos newPos, DungeonTile[,] map)
			{
			inner.lastAction = LastAction.MOVE;
			map[inner.pos.X,inner.pos.Y].occupied=null;
			map[newPos.X,newPos.Y].occupied=this;
			movingTo.Set(newPos);
			}

		public int GetTrait (Trait charType)
			{
			return stats.GetTrait(charType);
			}

		public Monster TargetForSkill (Skill skill, Direction dir, Dungeon dungeon) {
			return TargetForSkill (skill, inner.pos, dir, dungeon);
		}

		public bool IsPossibleToUse (Skill skill) {
			// A rage skill needs only that some rage is present and ignores need_mp; any other
			// skill needs its MP cost.
			if (skill.rage != RageType.NONE) {
				return stats.HaveRage ();
			}
			return stats.HaveMP (skill.need_mp);
			
		}

		public Monster TargetForSkill (Skill skill, DungeonPos from, Direction dir, Dungeon dungeon) {

			Monster target = null;

			// Each target type maps to one finder. SELF always targets this monster, SCREEN
			// returns this monster as a marker when an enemy is on screen, and an unlisted type
			// gives null.
			switch (skill.targetType) {
			case TargetType.DIRECTION:
				target = CanHitFromRange (from, dir, dungeon);
				break;
			case TargetType.DIRECTION_NEAR:
				target = CanHit (from, dir, dungeon);
				break;
			case TargetType.CROSS:
				target = CanHitCross (from, dungeon);
				break;
			case TargetType.SELF:
				target = this;
				break;
			case TargetType.SCREEN:
				target = CanUseOnScreen (dungeon) ? this : null;
				break;
			}
			return target;
		}

		// For madness we can use skills  over anyone that is inside attack range
		public Monster TargetForSkillInMadness(Skill skill, DungeonPos from, Direction dir, Dungeon dungeon)
		{
			Monster target = null;

			// Same mapping through the madness finders, which accept any occupant.
			switch (skill.targetType) {
			case TargetType.DIRECTION:
				target = CanHitFromRangeInMadness (from, dir, dungeon);
				break;
			case TargetType.DIRECTION_NEAR:
				target = CanHitInMadness (from, dir, dungeon);
				break;
			case TargetType.CROSS:
				target = CanHitCrossInMadness (from, dungeon);
				break;
			case TargetType.SELF:
				target = this;
				break;
			case TargetType.SCREEN:
				target = CanUseOnScreenInMadness (dungeon) ? this : null;
				break;
			}
			return target;
		}

		public bool CanUseAnyActiveSkill (DungeonPos newPos, Direction dir, Dungeon dungeon)
			{
			// Queues the first usable skill that has a target, trying three tiers in turn. First
			// comes the definition's firstSkill, then one skill drawn from the table by Get. Last
			// comes every drop except the drawn one, unless MONSTER_NO_SKILL_ACCEPTABLE is set.
			// SELF and SCREEN targets are accepted directly, since their target is this monster
			// and CanAttack would refuse it; other targets must pass CanAttack.
			var skillsTable = GetActiveSkills ();
			Skill skill = monsterDefinition.firstSkill;

			Monster target = null;

			if (skill != null && IsPossibleToUse (skill))
				{
				target = TargetForSkill (skill, newPos, dir, dungeon);
				if (target != null)
					{
					if ((skill.targetType == TargetType.SCREEN)||(skill.targetType == TargetType.SELF))
						{
						AddSkillStep (skill, target, dir);
						return true;
						}
					
					if (CanAttack (target))
						{
						AddSkillStep (skill, target, dir);
						return true;
						}
					}
				}

			// Without a table, only the definition's firstSkill could have been tried.
			if (skillsTable == null)
				return false;

			skill = null;
			if ((skill = skillsTable.Get ()) != null && IsPossibleToUse (skill))
				{
				target = TargetForSkill (skill, newPos, dir, dungeon);
				if (target != null)
					{
					if ((skill.targetType == TargetType.SCREEN)||(skill.targetType == TargetType.SELF))
						{
						AddSkillStep (skill, target, dir);
						return true;
						}
					
					if (CanAttack (target))
						{
						AddSkillStep (skill, target, dir);
						return true;
						}
					}
				}

			if (NoSkillAcceptable ())
				return false;
			
			// Holds the skill drawn from the table, not the definition's firstSkill, so only the
			// drawn skill is skipped in the scan below.
			Skill firstSkill = skill;
			skill = null;
			var skillDrops = skillsTable.GetAllDrops ();
			foreach (DropStruct<Skill> sk in skillDrops)
				{
				skill = sk.obj;
				if (skill != firstSkill && skill != null && IsPossibleToUse (skill))
					{
					target = TargetForSkill (skill, newPos, dir, dungeon);
					if (target != null)
						{
						if ((skill.targetType == TargetType.SCREEN)||(skill.targetType == TargetType.SELF))
							{
							AddSkillStep (skill, target, dir);
							return true;
							}
						
						if (CanAttack (target))
							{
							AddSkillStep (skill, target, dir);
							return true;
							}
						}
					}
				}

			return false;
			}

		// For madness we can use any  skills anyone
		public bool CanUseAnyActiveSkillInMadness(DungeonPos newPos, Direction dir, Dungeon dungeon)
		{
			// Madness version of the skill search. It looks from the stored position, has no
			// firstSkill tier, skips the MONSTER_NO_SKILL_ACCEPTABLE check, and accepts any found
			// target without CanAttack.
			var skillsTable = GetActiveSkills ();
			Skill skill;

			Monster target = null;

			if (skillsTable == null)
				return false;

			if ((skill = skillsTable.Get ()) != null && IsPossibleToUse (skill))
			{
				target = TargetForSkillInMadness (skill, inner.pos, dir, dungeon);
				if (target != null)
				{
					AddSkillStep (skill, target, dir);
					return true;
				}
				if ((skill.targetType == TargetType.SCREEN)||(skill.targetType == TargetType.SELF))
				{
					AddSkillStep (skill, target, dir);
					return true;
				}
			}

			Skill firstSkill = skill;
			skill = null;
			var skillDrops = skillsTable.GetAllDrops ();
			foreach (DropStruct<Skill> sk in skillDrops)
			{
				skill = sk.obj;
				if (skill != firstSkill && skill != null && IsPossibleToUse (skill))
				{
					target = TargetForSkillInMadness (skill, inner.pos, dir, dungeon);
					if (target != null)
					{
						AddSkillStep (skill, target, dir);
						return true;
					}
					if ((skill.targetType == TargetType.SCREEN)||(skill.targetType == TargetType.SELF))
					{
						AddSkillStep (skill, target, dir);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Runs at most MAX_STEPS iterations, each needing more than decAP AP. The move direction
		/// comes from the first pathCount entries of p, then from pursuing targetMonster, and
		/// skills are aimed at the target. A usable skill zeroes AP and ends planning; a closed
		/// door queues an open step and ends it. Otherwise a move is queued when the monster is not
		/// shackled and the tile is free, and AP is spent even when the move is blocked.
		/// </summary>
		public bool ProgressAgressiveWithPath(int decAP, Dungeon dungeon, DungeonProcessor processor, PathPoint[] p)
			{
			var dir = Direction.NONE;
			var dirToMove = Direction.NONE;
			// Working copy of the position, advanced by each queued move, so the second iteration
			// checks tiles from where the first step leaves the monster.
			var monsterPosition = new DungeonPos (inner.pos);
			int pathIt = 0;

			int i;
			for (i=0; i<MAX_STEPS; i++)//MAX_STEPS=2, more iterations = monster speed bonus
				{
				if ( !HaveAPToMove (decAP))
					break;

				if(targetMonster!=null)
					dirToMove= SelectMoveTo(targetMonster.GetPos (), monsterPosition);
								
				if (pathIt < this.pathCount)
					{
					dir = p [pathIt].dir;
					pathIt++;
					}
				else {
					dir = dirToMove;
					}

				if(dir==Direction.NONE)
					break;

				// Without a target monster, skills are aimed along the path direction.
				if(dirToMove==Direction.NONE)
					dirToMove=dir;

				if (CanUseAnyActiveSkill(monsterPosition, dirToMove, dungeon))
					{
					ZeroAP ();
					return true;
					}

				var door = CanOpenDoor (monsterPosition,dir,dungeon);
				if (door != null)
					{
					AddOpenDoorStep(door,dir);
					DecreaseAP (decAP);
					return true;
					}

				Status monsterStatus=stats.GetStatus();
				if (!monsterStatus.IsShackled () && CanMoveFromPos (monsterPosition, dir, dungeon.GetMap ()))
					{
					AddMoveStep(dir);
					monsterPosition.Move(dir);
					}

				DecreaseAP (decAP);
				}

			// With decAP 5, a monster with 12 AP runs two iterations (12 to 7 to 2) and then loses
			// the rest here. One with 8 AP runs a single iteration (8 to 3) and keeps 3, because
			// the second check fails.
			if (i == MAX_STEPS) {
				ZeroAP ();
				}
			// Reports whether anything was queued, which depends on ResetSteps having cleared
			// nextStep before planning.
			if (nextStep > 0) return true;
			return false;
			}

		/// <summary>
		/// Same loop as the path planner, but always heads for the player via SelectMoveTo. With
		/// allowMove false, a skill is tried once and the loop ends without spending AP.
		/// </summary>
		public bool ProcessAgressive(int decAP, Dungeon dungeon, DungeonProcessor processor, bool allowMove)
			{
			var player = dungeon.GetPlayer ();
			var dir=Direction.NONE;
		
			var monsterPosition=new DungeonPos(inner.pos);

			int i;
			for(i=0;i<MAX_STEPS;i++)//MAX_STEPS=2
				{
				if(!HaveAPToMove(decAP))
					break;

				dir=SelectMoveTo(player.GetPos(),monsterPosition);

				if(dir==Direction.NONE)
					break;

				if (CanUseAnyActiveSkill(monsterPosition, dir, dungeon))
					{
					ZeroAP ();
					return true;
					}

				if (allowMove == false)
					break;

				var door = CanOpenDoor (monsterPosition, dir, dungeon);
				if (door != null)
					{
					AddOpenDoorStep (door, dir);
					DecreaseAP (decAP);
					return true;
					}
				
				Status monsterStatus = stats.GetStatus ();
				if (allowMove && !monsterStatus.IsShackled () && CanMoveFromPos (monsterPosition, dir, dungeon.GetMap ()))
					{
					AddMoveStep (dir);
					monsterPosition.Move (dir);
					}
				
				DecreaseAP(decAP);
				}

			if(i==MAX_STEPS)
				{
				ZeroAP();
				}
			if (nextStep > 0) return true;
			return false;
			}

        /// <summary>
        /// Returns the first attackable occupant in the order of the Dungeon.px/py offsets, not the
        /// closest by distance. Offsets that fall off the map are skipped.
        /// </summary>
        public Monster FindEnemy(DungeonTile[,] map, int mapWidth, int mapHeight)
            {
            Monster findMonster = null;
            for (int i = 0; i < MAX_PATH_POINTS; i++)
                {
                int mdx = inner.pos.X + Dungeon.px[i];
                int mdy = inner.pos.Y + Dungeon.py[i];
    
                if (mdx >= 0 && mdx < mapWidth && mdy >= 0 && mdy < mapHeight)
                    {
					Monster enemyMonster = map [mdx, mdy].occupied;
					if (enemyMonster != null && CanAttack(enemyMonster))
                            {
							findMonster = enemyMonster;
							break;
                            }
                    }
                }
            return findMonster;
            }

        /// <summary>
        /// Same scan, limited to the first 12 entries of Dungeon.cpx/cpy.
        /// </summary>
        public Monster FindNearestEnemy(DungeonTile[,] map, int mapWidth, int mapHeight)
            {
            Monster findMonster = null;
            for (int i = 0; i < 12; i++)//close points are in first 12 (it is not 24!!!) points in array 
                {
                int mdx = inner.pos.X + Dungeon.cpx[i];
                int mdy = inner.pos.Y + Dungeon.cpy[i];

                if (mdx >= 0 && mdx < mapWidth && mdy >= 0 && mdy < mapHeight)
                    {
                    Monster enemyMonster = map[mdx,mdy].occupied;
                        if (enemyMonster!=null && CanAttack(enemyMonster))
                            {
                            findMonster = enemyMonster;
                            break;
                            }
                        }
                    }
            return findMonster;
            }

		/// <summary>
		/// A path selects the path planner, which ignores allowMove; without a path, the direct
		/// planner receives it.
		/// </summary>
		public void ProcessMonsterBehavior(Dungeon dungeon, DungeonProcessor processor, int decAP, PathPoint[] path, bool allowMove)
			{
			if(path!=null)
				ProgressAgressiveWithPath(decAP, dungeon, processor, path);
			else
				ProcessAgressive(decAP, dungeon, processor, allowMove);
			}

		/// <summary>
		/// Checks in priority order: MONSTER_STAY, then horror (AFRAID), madness (MAD), and mind
		/// control or player alignment (CONTROLLED). Otherwise the stored behavior is used, and it
		/// is not changed here. Only an AGRESSIVE result is refined further.
		/// </summary>
		public MonsterBehavior ChooseBehavior(Monster player, bool invisiblePlayer)
			{
			// If we have Stay flag - we always stay
			if (IsFlagSet(MonsterFlag.MONSTER_STAY))
				return MonsterBehavior.BEHAVIOR_STAY;

			var status = stats.GetStatus ();

			var compBehavior = GetBehavior ();

			if (status.IsHorrored ())
				compBehavior = MonsterBehavior.BEHAVIOR_AFRAID;
			else if (status.IsMad ())
				compBehavior = MonsterBehavior.BEHAVIOR_MAD;
			else if (status.IsMindControlled () || activeAlignment == Alignment.PLAYER)
				compBehavior = MonsterBehavior.BEHAVIOR_CONTROLLED;

			// Set the chaos for invisibility if we are not in madness, horror or mind control
			if (compBehavior == MonsterBehavior.BEHAVIOR_BRAVE)
				{
				// When the player is invisible the afraid roll is never made, and a player this
				// monster cannot see turns it to CHAOS.
				if(invisiblePlayer)	// Do I see the player here ??
					{
					if(!CanSee(player))
						compBehavior=MonsterBehavior.BEHAVIOR_CHAOS;
					}
				else if (IsAfraidThisTurn ())
					{
					// Set ranger behavior - monster run away from the target
					var targetPos = player.GetPos ();
					// RANGER is chosen only when SameLine holds and the Manhattan length to the
					// player is under 3; otherwise AGRESSIVE stays.
					if (inner.pos.SameLine (targetPos) && inner.pos.ManhattanLength (targetPos) < 3)
						compBehavior = MonsterBehavior.BEHAVIOR_RANGER;
					}
				}

			return compBehavior;
			}

		/// <summary>
		/// Writes both directions and marks MOVE for each one that is movable from the current
		/// stored position. Both are tested from the same tile, and an action is never cleared
		/// here, so ResetSteps should come first. nextStep is not changed.
		/// </summary>
		public void SetSteps(Direction step1, Direction step2, Dungeon dungeon)
			{
			var map = dungeon.GetMap ();

			var from = inner.pos;

			var dirs = new Direction[] { step1, step2 };
			for (int i = 0; i < 2; i++)
				{
				steps [i].dir = dirs [i];
				if ((dirs [i] != Direction.NONE) && CanMoveFromPos (from, dirs [i], map))
					{
					steps [i].action = LastAction.MOVE;
					}
				}

			}

		public MonsterAction[] GetSteps()
			{
			return steps;
			}

		/// <summary>
		/// Clears the direction and action of both slots and the slot index. Target, skill and door
		/// references left in the slots stay as they were.
		/// </summary>
		public void ResetSteps()
			{
			for (int i = 0; i < 2; i++)
				{
				steps [i].dir = Direction.NONE;
				steps [i].action = LastAction.IDLE;
				}

			nextStep = 0;
			}
			/// <summary>
			/// Two-slot plan filled in order by the Add*Step methods; callers read it through
			/// GetSteps and GetStepsCount.
			/// </summary>
			private MonsterAction[] steps=new MonsterAction[2];

		public void AddMoveStep(Direction dir)
			{
			// Steps beyond MAX_STEPS are dropped silently, so at most two can ever be queued.
			if (nextStep == MAX_STEPS)
				return;

			steps [nextStep].action = LastAction.MOVE;
			steps [nextStep].dir = dir;
			nextStep++;
			}

		public void AddSkillStep(Skill skill, Monster target, Direction dir)
			{
			if (nextStep == MAX_STEPS)
				return;

			steps [nextStep].action = LastAction.SKILL;
			steps [nextStep].dir = dir;
			steps [nextStep].target = target;
			steps [nextStep].skill = skill;
			nextStep++;
			}

		public void AddOpenDoorStep(Door door, Direction dir)
			{
			if (nextStep == MAX_STEPS)
				return;

			steps [nextStep].action = LastAction.OPEN_DOOR;
			steps [nextStep].dir = dir;
			steps [nextStep].door = door;
			nextStep++;
			}

		public int GetStepsCount()
			{
			return nextStep;
			}

		/// <summary>
		/// Replays the queued MOVE steps from the stored position. A result equal to the start is
		/// returned invalid, for example when there are no moves or a north step is followed by a
		/// south step.
		/// </summary>
		public DungeonPos CalculatePositionAfterSteps()
			{
			var position = new DungeonPos (inner.pos);
			for (int i = 0; i < nextStep; i++)
				{
				if (steps [i].action == LastAction.MOVE)
					position.Move (steps [i].dir);
				}

			if (position.SameAs (inner.pos))
				position.MakeInvalid ();

			return position;
			}

		public void ProcessSkills(TriggerType trigger, Monster target, SkillData originalData, BattleLogics battleLogics)
			{
			// Delegates to the skill set, passing this monster as the source.
			skillSet.ProcessSkills (trigger, this, target, originalData, battleLogics);
			}

		public bool IsDead()
			{
			return stats.IsDead();
			}
		}
	}
