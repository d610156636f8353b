/*
 * Keeps a list of event handlers, finds the first one matching a fired event, and adds copies of
 * handlers shifted by a position offset.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dugen
{
    public class EventStorage
    {
        private List<EventHandler> eventHandlers;


        public EventStorage()
        {
            eventHandlers = new List<EventHandler>(8);
        }

        /// <summary>
        /// Uses the given list itself, not a copy, so later changes through either reference are
        /// shared.
        /// </summary>
        public EventStorage(List<EventHandler> eh)
        {
            eventHandlers = eh;
        }

        public void Add(EventHandler handler)
        {
            eventHandlers.Add(handler);
        }

        /// <summary>
        /// Copies the list but not the handlers, so both storages hold the same EventHandler
        /// objects.
        /// </summary>
        public EventStorage Clone()
        {
            return new EventStorage(eventHandlers.ToList());
        }

        /// <summary>
        /// Returns the first handler of the given type that matches. For the position types, its
        /// pos must equal pos; for MONSTER_KILLED, its rtObject must be the same reference as obj;
        /// any other type matches on type alone. Returns null when nothing matches.
        /// </summary>
        public EventHandler HaveHandlerFor(DungeonEventType eventType, DungeonPos pos, object obj)
        {
            int count = eventHandlers.Count;

            for (int i = 0; i < count; i++)
            {
                if (eventHandlers[i].eventType == eventType)
                {
                    switch (eventType)
                    {
                        case DungeonEventType.DOOR_OPENED:
                        case DungeonEventType.ITEM_TAKEN:
                        case DungeonEventType.PLAYER_AT_POSITION:
                            if (!eventHandlers[i].pos.SameAs(pos))
                                continue;
                            break;

                        case DungeonEventType.MONSTER_KILLED:
                            if (eventHandlers[i].rtObject != obj)
                                continue;
                            break;
                    }

                    return eventHandlers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this storage.
        /// </summary>
        public List<EventHandler> GetEventHandlers()
        {
            return eventHandlers;
        }

        /// <summary>
        /// Adds a clone shifted by (ox, oy) on both cells. For example, pos (2,3) and actionPos
        /// (4,3) with offset (10,5) become (12,8) and (14,8).
        /// </summary>
        public void CopyEventHandler(EventHandler eh, int ox, int oy)
        {
            EventHandler eo = eh.Clone();
            eo.pos.X += ox;
            eo.pos.Y += oy;
            eo.actionPos.X += ox;
            eo.actionPos.Y += oy;

            eventHandlers.Add(eo);
        }
    }
}
