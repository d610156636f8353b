/*
 * Kinds of game events, from combat outcomes such as hits, evasion and damage over time to
 * dialogs, scenes, sounds and achievements.
 */
namespace Dugen
{
    public enum GameEventID
    {
        GENERIC,
        EVADE,
        HEAL_TURN,
        POISON,
        BURNING,
        SKILL,
        TRAP,
        DEATH,
        POTION,
        HEAL,
        TELEPORT,
        HIT,
        EFFECT,
        BALL,
        DIALOG,
        SCENE,
        ACTION,
        SOUND,
        ACHIEVEMENT,
    };
}
