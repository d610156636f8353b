/*
 * Holds the per-room data that room generation works with, plus lookup tables that turn text names
 * into trigger, skill group and rage enum values. RoomLarvaSaveStruct is the part of a room that
 * is written and read as six 32-bit integers, with a flags word whose bits carry the empty, keep,
 * secret and no-delete markers. RoomLarva wraps that struct together with data that is not saved,
 * such as which of four directions can still attach and a player position. The name structs each
 * keep a static array that is scanned in order, falling back to a default enum value or "none"
 * when nothing matches.
 */
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Schema;

namespace Dugen {
    public struct RoomLarvaSaveStruct {
        public int id;
        public int area;
        public int x;
        public int y;
        public int zoneId;
        /// <summary>
        /// Bit field read and written through the accessors below: bit 1 is empty, 2 is keep, 64 is
        /// secret and 128 is no-delete.
        /// </summary>
        int flags;

        /// <summary>
        /// Writes the six fields in a fixed order, 24 bytes in all, and Load reads them back in the
        /// same order, so the two methods must change together.
        /// </summary>
        public void Save(BinaryWriter writer) {
            writer.Write(id);
            writer.Write(area);
            writer.Write(x);
            writer.Write(y);
            writer.Write(zoneId);
            writer.Write(flags);
        }

        public static RoomLarvaSaveStruct Load(BinaryReader reader) {
            // Declared without initialisation; every field, including the private flags, is
            // assigned below before the return, which the compiler requires for a struct local.
            RoomLarvaSaveStruct s;
            s.id = reader.ReadInt32();
            s.area = reader.ReadInt32();
            s.x = reader.ReadInt32();
            s.y = reader.ReadInt32();
            s.zoneId = reader.ReadInt32();
            s.flags = reader.ReadInt32();
            return s;
        }


        /// <summary>
        /// Replaces the whole bit field at once, overwriting every marker set through the
        /// individual setters.
        /// </summary>
        public void SetFlags(int flags) {
            this.flags = flags;
        }

        public int GetFlags() {
            return this.flags;
        }

        /// <summary>
        /// Only bit 1 changes; for example, flags 2 with SetEmpty(true) becomes 3, and IsEmpty then
        /// returns true.
        /// </summary>
        public void SetEmpty(bool value) {
            if (value) {
                this.flags |= 1;
            } else {
                this.flags &= 0xFFFFFE;
            }
        }
        public bool IsEmpty() {
            return (flags & 1) == 1;
        }
        public void SetKeep(bool value) {
            if (value) {
                this.flags |= 2;
            } else {
                this.flags &= 0xFFFFFD;
            }
        }
        public bool IsKeep() {
            return (this.flags & 2) == 2;
        }
        public void SetSecret(bool value) {
            if (value) {
                this.flags |= 64;
            } else {
                this.flags &= 0xFFFFFBF;
            }
        }
        /// <summary>
        /// With flags 0, SetKeep(true) then SetNoDelete(true) gives 130, after which CanDelete
        /// returns false and IsKeep returns true.
        /// </summary>
        public void SetNoDelete(bool value) {
            if (value) {
                this.flags |= 128;
            } else {
                this.flags &= 0xFFFFF7F;
            }
        }
        /// <summary>
        /// Reports the inverse of the no-delete bit, so a room is deletable unless bit 128 is set.
        /// </summary>
        public bool CanDelete() {
            return ((this.flags & 128) != 128);
        }
        public bool IsSecret() {
            return (this.flags & 64) == 64;
        }
    }

    public struct RoomLarva {

        /// <summary>
        /// Only this part is saved; mark, items, predefinedRoom, canAttach and the position are not
        /// written by Save.
        /// </summary>
        public RoomLarvaSaveStruct inner;
        public bool mark;
        public int items;
        public PredefinedRoom predefinedRoom;
        /// <summary>
        /// One entry per direction, indices 0 to 3; it must be allocated, for example by
        /// DefaultValues, before UpdateAttaches is called.
        /// </summary>
        public bool[] canAttach;
        public int px, py; //player position

        /// <summary>
        /// Can only narrow the allowed directions: an entry already false stays false, and a true
        /// entry takes the value of dirs. dirs needs at least four entries.
        /// </summary>
        public void UpdateAttaches(bool[] dirs) {
            for (int a = 0; a < 4; a++) {
                if (this.canAttach[a]) {
                    this.canAttach[a] = dirs[a];
                }
            }
        }

        /// <summary>
        /// Same narrowing as the array overload, but each direction is allowed only when its bit
        /// from RoomBounds.masks at the same index is present in mask.
        /// </summary>
        public void UpdateAttaches(int mask) {
            for (int a = 0; a < 4; a++) {
                if (this.canAttach[a]) {
                    this.canAttach[a] = (mask & RoomBounds.masks[a]) != 0;
                }
            }
        }

        /// <summary>
        /// Returns the inner struct by value, so changing the result does not change this room.
        /// </summary>
        public RoomLarvaSaveStruct GetSaveStruct() {
            return inner;
        }

        public void LoadFromSaveStruct(RoomLarvaSaveStruct rs) {
            this.inner = rs;
        }

        /// <summary>
        /// Resets area, zone, the keep, empty and no-delete bits, the predefined room, all four
        /// attach directions to true and the position to -1. It leaves id, x, y, the secret bit,
        /// mark and items as they were.
        /// </summary>
        public void DefaultValues() {
            this.inner.area = 1;
            this.inner.SetKeep(false);
            this.inner.SetEmpty(false);
            this.inner.SetNoDelete(false);
            this.inner.zoneId = 0;
            this.predefinedRoom = null;
            this.canAttach = new bool[4];
            for (int a = 0; a < 4; a++) {
                this.canAttach[a] = true;
            }
            this.px = -1;
            this.py = -1;
        }

    }

    public struct TriggerName {
        public TriggerType type;
        public string name;

        public TriggerName(TriggerType pClass, string name) {
            type = pClass;
            this.name = name;
        }

        /// <summary>
        /// Scans triggerNames by exact, case-sensitive name and returns TriggerType.ALL when no
        /// entry matches, so an unknown name cannot be told apart from a deliberate ALL.
        /// </summary>
        public static TriggerType GetTriggerType(string str) {
            for (int a = 0; a < TriggerName.triggerNames.Length; a++) {
                if (TriggerName.triggerNames[a].name == str)
                    return TriggerName.triggerNames[a].type;
            }
            return TriggerType.ALL;
        }

        public static TriggerName usage = new TriggerName(TriggerType.USAGE, "usage");
        public static TriggerName attack = new TriggerName(TriggerType.ATTACK, "attack");
        public static TriggerName under_attack = new TriggerName(TriggerType.UNDER_ATTACK, "under_attack");
        public static TriggerName hit = new TriggerName(TriggerType.HIT, "hit");
        public static TriggerName got_hit = new TriggerName(TriggerType.GOT_HIT, "got_hit");
        public static TriggerName kill = new TriggerName(TriggerType.KILL, "kill");
        public static TriggerName death = new TriggerName(TriggerType.DEATH, "death");
        public static TriggerName turn_start = new TriggerName(TriggerType.TURN_START, "turn_start");
        public static TriggerName turn_finish = new TriggerName(TriggerType.TURN_FINISH, "turn_finish");
        public static TriggerName stats_mod = new TriggerName(TriggerType.STATS_MOD, "stats_mod");

        /// <summary>
        /// Lookup order follows this array rather than the field order above; each name appears
        /// once, so the first match is the only match.
        /// </summary>
        public static TriggerName[] triggerNames = {
                                                       usage,
                                                       attack,
                                                       under_attack,
                                                       hit,
                                                       got_hit,
                                                       kill,
                                                       death,
                                                       turn_start,
                                                       stats_mod,
                                                       turn_finish
                                                   };
    }

    public struct SkillGroupName {
        public SkillGroup type;
        public string name;

        public SkillGroupName(SkillGroup rType, string name) {
            this.type = rType;
            this.name = name;
        }

        /// <summary>
        /// Returns SKILL_NONE for an unknown name, the same value that the "none" entry maps to.
        /// </summary>
        public static SkillGroup GetGroupType(string str) {
            for (int a = 0; a < backNames.Length; a++) {
                if (backNames[a].name == str)
                    return backNames[a].type;
            }
            return SkillGroup.SKILL_NONE;
        }

        /// <summary>
        /// Returns "none" for a group missing from backNames, the same text that SKILL_NONE maps to
        /// through its own entry.
        /// </summary>
        public static string GetGroupName(SkillGroup gType) {
            for (int a = 0; a < backNames.Length; a++) {
                if (backNames[a].type == gType)
                    return backNames[a].name;
            }
            return "none";
        }

        public static SkillGroupName passive = new SkillGroupName(SkillGroup.SKILL_PASSIVE, "passive");
        public static SkillGroupName rage = new SkillGroupName(SkillGroup.SKILL_RAGE, "rage");
        public static SkillGroupName magic = new SkillGroupName(SkillGroup.SKILL_MAGIC, "magic");
        public static SkillGroupName curse = new SkillGroupName(SkillGroup.SKILL_CURSE, "curse");
        public static SkillGroupName none = new SkillGroupName(SkillGroup.SKILL_NONE, "none");

        public static SkillGroupName[] backNames = {
                                                       passive,
                                                       rage,
                                                       magic,
                                                       curse,
                                                       none
                                                   };

 

    }

    public struct RageName {
        public RageType type;
        public string name;

        public RageName(RageType rType, string name) {
            this.type = rType;
            this.name = name;
        }

        /// <summary>
        /// An unknown string yields RageType.NONE, the same as the string "none".
        /// </summary>
        public static RageType GetRageType(string str) {
            for (int a = 0; a < rageNames.Length; a++) {
                if (rageNames[a].name == str)
                    return rageNames[a].type;
            }
            return RageType.NONE;
        }

        /// <summary>
        /// Looks the name up from the enum value; for example, RageType.KEEP_RAGE gives "keep",
        /// which differs from the enum's own name.
        /// </summary>
        public static string GetRageName(RageType rageType) {
            for (int a = 0; a < rageNames.Length; a++) {
                if (rageNames[a].type == rageType)
                    return rageNames[a].name;
            }
            return "none";
        }

        public static RageName none = new RageName(RageType.NONE, "none");
        public static RageName half = new RageName(RageType.HALF, "half");
        public static RageName full = new RageName(RageType.FULL, "full");
        public static RageName keep = new RageName(RageType.KEEP_RAGE, "keep");

        public static RageName[] rageNames = {
                                                none,
                                                full,
                                                half,
                                                keep
                                             };        
    }

}
