/*
 * Defines the event objects that carry what happened in a turn between game logic and its
 * consumers. Each subclass constructor sets eventID, which the base class exposes so a consumer
 * can branch on it and cast to the matching subclass. The base class also holds the end turn that
 * EventProcessor compares when pruning, plus a processed flag. Subclasses are mostly immutable
 * bundles of a monster, a value and sometimes a position.
 */
using Dugen.Items;

namespace Dugen
{
    public class GameEvent
    {
	/// <summary>
	/// Defaults to 0, which EventProcessor treats as expired on its next clearing pass.
	/// </summary>
	private int endTurn = 0;
	private bool processed = false;
	/// <summary>
	/// Left at the enum's default unless a subclass constructor assigns it; every subclass here
	/// does.
	/// </summary>
	protected GameEventID eventID;

	/// <summary>
	/// Setting a new end turn also clears the processed flag, so a rescheduled event is treated as
	/// unhandled again.
	/// </summary>
	public void SetEndTurn(int turn)
	{
	  endTurn = turn;
	  processed = false;
	}

	public int GetEndTurn()
	{
	  return endTurn;
	}

	public GameEventID GetID()
	{
	  return eventID;
	}

	public bool IsProcessed()
	{
	  return processed;
	}

	public void SetProcessed()
	{
	  processed = true;
	}
    }

    /// <summary>
    /// Pairs an attacker with the victim of an evade; damage, critical and range keep their initial
    /// values unless a subclass changes them.
    /// </summary>
    public class EvadeEvent : GameEvent
    {
	protected Monster attaker;
	protected Monster victim;
	protected int damage;
	protected bool critical = false;
	protected bool range = false;

	public EvadeEvent(Monster attaker, Monster victim)
	{
	  this.attaker = attaker;
	  this.victim = victim;
	  this.eventID = GameEventID.EVADE;
	}

	public bool IsRange()
	{
	  return range;
	}

	public Monster GetVictim()
	{
	  return victim;
	}

	public Monster GetAttacker()
	{
	  return attaker;
	}
    }

    public class DeathEvent : GameEvent
    {
	protected Monster victim;

	public DeathEvent(Monster victim)
	{
	  this.victim = victim;
	  eventID = GameEventID.DEATH;
	}

	public Monster GetVictim()
	{
	  return victim;
	}
    }

    /// <summary>
    /// Wraps a SkillData and reads user, skill, target, data and damage from it on each call
    /// instead of copying them.
    /// </summary>
    public class SkillEvent : GameEvent
    {
	private SkillData skillData;
	private DungeonPos toPos;
	private Direction dir = Direction.NONE;

	/// <summary>
	/// No target position is given, so toPos keeps its default value.
	/// </summary>
	public SkillEvent(SkillData data)
	{
	  skillData = data;

	  eventID = GameEventID.SKILL;
	}

	public SkillEvent(SkillData data, DungeonPos to)
	{
	  skillData = data;
	  toPos = to;

	  eventID = GameEventID.SKILL;
	  this.dir = Direction.NONE;
	}

	public SkillEvent(SkillData data, DungeonPos to, Direction dir)
	{
	  skillData = data;
	  toPos = to;

	  eventID = GameEventID.SKILL;
	  this.dir = dir;
	}

	public Direction GetDirection()
	{
	  return dir;
	}

	public DungeonPos GetToPos()
	{
	  return toPos;
	}

	public Monster GetUser()
	{
	  return skillData.user;
	}

	public Skill GetSkill()
	{
	  return skillData.skill;
	}

	public Monster GetTargetMonster()
	{
	  return skillData.target;
	}

	/// <summary>
	/// A target monster takes precedence: its valid position is returned, and toPos is used only
	/// when there is no target.
	/// </summary>
	public DungeonPos GetTargetPos()
	{
	  if(skillData.target == null)
	    return toPos;

	  return skillData.target.GetValidPos();
	}

	public int GetData()
	{
	  return skillData.data;
	}

	public SkillData GetSkillData()
	{
	  return skillData;
	}

	public int GetDamage()
	{
	  return skillData.damage;
	}
    }

    /// <summary>
    /// Carries a heal that recurs over turns, tagged HEAL_TURN; HealEvent below is the single heal
    /// on a target.
    /// </summary>
    public class TurnHealEvent : GameEvent
    {
	protected Monster user;
	protected int heal;

	public TurnHealEvent(Monster user, int heal)
	{
	  this.user = user;
	  this.heal = heal;

	  eventID = GameEventID.HEAL_TURN;
	}

	public int GetHealValue()
	{
	  return heal;
	}

	public Monster GetUser()
	{
	  return user;
	}
    }

    public class HealEvent : GameEvent
    {
	protected Monster target;
	protected int heal;

	public HealEvent(Monster target, int heal)
	{
	  this.target = target;
	  this.heal = heal;

	  eventID = GameEventID.HEAL;
	}

	public int GetHealValue()
	{
	  return heal;
	}

	public Monster GetTarget()
	{
	  return target;
	}
    }

    public class HitEvent : GameEvent
    {
	protected Monster target;
	protected int damage;

	public HitEvent(Monster target, int damage)
	{
	  this.target = target;
	  this.damage = damage;

	  eventID = GameEventID.HIT;
	}

	public int GetDamageValue()
	{
	  return damage;
	}

	public Monster GetTarget()
	{
	  return target;
	}
    }


    /// <summary>
    /// Poison and burning events share the same shape: the affected monster and a signed change
    /// value.
    /// </summary>
    public class PoisonEvent : GameEvent
    {
	protected Monster user;
	protected int change;

	public PoisonEvent(Monster user, int change)
	{
	  this.user = user;
	  this.change = change;

	  eventID = GameEventID.POISON;
	}

	public int GetChangeValue()
	{
	  return change;
	}

	public Monster GetUser()
	{
	  return user;
	}
    }

    public class BurningEvent : GameEvent
    {
	protected Monster user;
	protected int change;

	public BurningEvent(Monster user, int change)
	{
	  this.user = user;
	  this.change = change;

	  eventID = GameEventID.BURNING;
	}

	public int GetChangeValue()
	{
	  return change;
	}

	public Monster GetUser()
	{
	  return user;
	}
    }

    /// <summary>
    /// The damage is not a constructor argument; it stays 0 until SetDamage is called.
    /// </summary>
    public class TrapEvent : GameEvent
    {
	protected Monster user;
	protected Trap trap;
	protected int damage;

	public TrapEvent(Monster user, Trap trap)
	{
	  this.user = user;
	  this.trap = trap;

	  eventID = GameEventID.TRAP;
	}

	public Monster GetUser()
	{
	  return user;
	}

	public Trap GetTrap()
	{
	  return trap;
	}

	public void SetDamage(int damage)
	{
	  this.damage = damage;
	}

	public int GetDamage()
	{
	  return damage;
	}
    }

    public class PotionEvent : GameEvent
    {
	protected Monster user;
	protected int val;
	protected PotionType potionType = PotionType.NONE;

	public PotionEvent(Monster user, PotionType potionType, int val)
	{
	  this.user = user;
	  this.potionType = potionType;
	  this.val = val;
	  this.eventID = GameEventID.POTION;
	}

	public Monster GetUser()
	{
	  return user;
	}

	public int GetValue()
	{
	  return val;
	}

	public PotionType GetPotionType()
	{
	  return potionType;
	}
    }

    /// <summary>
    /// Bundles the ball, a value and the ItemContainer so a consumer can find where the ball lay.
    /// </summary>
    public class BallEvent : GameEvent
    {
	protected Monster user;
	protected DungeonBall ball;
	protected int val;
	protected ItemContainer itemContainer;

	public BallEvent(Monster user, DungeonBall ball, int val, ItemContainer ic)
	{
	  this.user = user;
	  this.ball = ball;
	  this.val = val;
	  this.itemContainer = ic;
	  this.eventID = GameEventID.BALL;
	}

	public Monster GetUser()
	{
	  return user;
	}

	public ItemContainer GetItemContainer()
	{
	  return itemContainer;
	}

	public int GetValue()
	{
	  return val;
	}

	public DungeonBall GetBall()
	{
	  return ball;
	}
    }
    public class TeleportEvent : GameEvent
    {
	protected DungeonPos pos;

	public TeleportEvent(DungeonPos pos)
	{
	  this.pos = pos;
	  eventID = GameEventID.TELEPORT;
	}

	public DungeonPos GetPos()
	{
	  return pos;
	}
    }

    /// <summary>
    /// The offsets start at 0 and change only through SetOffest.
    /// </summary>
    public class EffectEvent : GameEvent
    {
	protected DungeonPos pos;
	protected string effect;
	protected bool isSprite;
	protected bool isRotating;
	protected int xOff = 0;
	protected int yOff = 0;

	public EffectEvent(DungeonPos pos, string effect, bool isSprite, bool isRotating)
	{
	  this.pos = pos;
	  this.effect = effect;
	  this.eventID = GameEventID.EFFECT;
	  this.isSprite = isSprite;
	  this.isRotating = isRotating;
	}

	public DungeonPos GetPos()
	{
	  return pos;
	}

	public string GetEffectName()
	{
	  return effect;
	}

	public bool IsSprite()
	{
	  return isSprite;
	}

	public bool IsRotating()
	{
	  return isRotating;
	}

	public int GetXOff()
	{
	  return xOff;
	}

	public int GetYOff()
	{
	  return yOff;
	}

	/// <summary>
	/// Sets both offsets together; the name is used as spelled by callers.
	/// </summary>
	public void SetOffest(int x, int y)
	{
	  xOff = x;
	  yOff = y;
	}
    }

    public class DialogEvent : GameEvent
    {
	protected string dialog;

	public DialogEvent(string dialog)
	{
	  eventID = GameEventID.DIALOG;
	  this.dialog = dialog;
	}

	public string GetDialogName()
	{
	  return dialog;
	}
    }

    /// <summary>
    /// Scene events are the only kind ClearForTurn skips, so they survive until
    /// ClearForMonstersTurn or Clear.
    /// </summary>
    public class SceneEvent : GameEvent
    {
	protected SceneType sceneType;
	protected SceneEventType eventType;
	/// <summary>
	/// Stored as object; consumers cast both data and exdata according to the scene event type.
	/// </summary>
	protected object data;
	protected object exdata;

	public SceneEvent(SceneType sceneType, SceneEventType eType, object data)
	{
	  eventID = GameEventID.SCENE;
	  eventType = eType;
	  this.sceneType = sceneType;
	  this.data = data;
	}

	public void SetExtData(object exdata)
	{
	  this.exdata = exdata;
	}

	public object GetExtData()
	{
	  return exdata;
	}

	public SceneType GetSceneType()
	{
	  return sceneType;
	}

	public SceneEventType GetSceneEventType()
	{
	  return eventType;
	}

	public object GetObjectData()
	{
	  return data;
	}
    }

    public class DungeonEvent : GameEvent
    {
	protected DungeonEventType eventType;
	protected object data;
	protected DungeonPos pos;

	/// <summary>
	/// Tagged ACTION instead of a dungeon-specific id; the finer kind is in eventType.
	/// </summary>
	public DungeonEvent(DungeonEventType eventType, object data, DungeonPos pos)
	{
	  eventID = GameEventID.ACTION;
	  this.eventType = eventType;
	  this.data = data;
	  this.pos = pos;
	}

	public DungeonEventType GetDungeonEventType()
	{
	  return eventType;
	}

	public object GetObjectData()
	{
	  return data;
	}

	public DungeonPos GetPos()
	{
	  return pos;
	}
    }

    public class SoundEvent : GameEvent 
    {
	protected string soundName;
	public SoundEvent(string name)
	{
	  this.eventID = GameEventID.SOUND;
	  soundName = name;
	}

	public string GetSoundName()
	{
	  return soundName;
	}
    }
    public class AchievementEvent : GameEvent
    {
	protected Achievement achievementType;
	public AchievementEvent(Achievement achievementType)
	{
	  this.eventID = GameEventID.ACHIEVEMENT;
	  this.achievementType = achievementType;
	}

	public Achievement GetAchievement()
	{
	  return achievementType;
	}
    }
}
