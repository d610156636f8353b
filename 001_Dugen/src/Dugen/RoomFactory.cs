/*
 * Loads every room template once into a name-keyed singleton table; ProcessDefinition is public,
 * so a single Room element can also be parsed on its own. Parsing builds the room from its
 * attributes, then fills bounds, decorations, objects, chests, monsters and events in that order.
 * Object entries are resolved through ObjectsFactory, so object definitions get loaded by the
 * first room that names one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dugen
{
	/*
	 * Predefined rooms of Content/data/Rooms.xml, read on first use:
	 * <Room name w h monsters exit items delete unite>
	 *   <bound x y mask must/> (room cell and RoomBounds side masks)
	 *   <decor|object|chest|monster|event .../> as in a schema level of Levels.xml, positions relative to the room
	 * </Room>
	 */
	public class RoomFactory
	{
		static RoomFactory instance;

		Dictionary<string, PredefinedRoom> rooms = new Dictionary<string, PredefinedRoom>(16);

		RoomFactory()
		{
			LoadRoomsData();
		}

		public static RoomFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new RoomFactory();
			}
			return instance;
		}

		public PredefinedRoom GetRoomDefinition(string name)
		{
			PredefinedRoom room;
			if (rooms.TryGetValue(name, out room))
			{
				return room;
			}
			return null;
		}

		public PredefinedRoom ProcessDefinition(XElement definition)
		{
			// Defaults: size 1x1, monsters off, exit off, items on, delete on, unite off. A Room
			// without a name attribute throws here, because Attribute returns null.
			PredefinedRoom room = new PredefinedRoom(
				XMLParser.GetIntValue(definition, "w", 1),
				XMLParser.GetIntValue(definition, "h", 1),
				definition.Attribute("name").Value,
				XMLParser.GetBoolValue(definition, "monsters", false),
				XMLParser.GetBoolValue(definition, "exit", false),
				XMLParser.GetBoolValue(definition, "items", true),
				XMLParser.GetBoolValue(definition, "delete", true),
				XMLParser.GetBoolValue(definition, "unite", false));

			// Bounds are sized by InitBounds and then stored by index in document order; mask
			// defaults to 15, all four low bits set.
			XElement[] bounds = definition.Elements("bound").ToArray();
			room.InitBounds(bounds.Length);
			for (int i = 0; i < bounds.Length; i++)
			{
				room.AddBounds(i, XMLParser.GetIntValue(bounds[i], "x"), XMLParser.GetIntValue(bounds[i], "y"),
					XMLParser.GetIntValue(bounds[i], "mask", 15), XMLParser.GetIntValue(bounds[i], "must"));
			}

			// Descendants, not Elements, so matching entries nested deeper in the room are read
			// too; chance defaults to 100 for decor, object and monster entries.
			foreach (XElement item in definition.Descendants("decor"))
			{
				room.AddDecor(item.Attribute("name").Value, XMLParser.GetIntValue(item, "x"),
					XMLParser.GetIntValue(item, "y"), XMLParser.GetIntValue(item, "chance", 100));
			}

			foreach (XElement item in definition.Descendants("object"))
			{
				// An object whose name has no definition is dropped without a message.
				ObjectDefinition def = ObjectsFactory.StaticGetObjectDefinition(item.Attribute("name").Value);
				if (def == null)
				{
					continue;
				}
				room.AddObject(def, XMLParser.GetStringValue(item, "variant"), XMLParser.GetIntValue(item, "x"),
					XMLParser.GetIntValue(item, "y"), XMLParser.GetIntValue(item, "chance", 100));
			}

			foreach (XElement item in definition.Descendants("chest"))
			{
				// The item attribute defaults to false.
				room.AddChest(item.Attribute("name").Value, XMLParser.GetIntValue(item, "x"),
					XMLParser.GetIntValue(item, "y"), XMLParser.GetBoolValue(item, "item", false));
			}

			foreach (XElement item in definition.Descendants("monster"))
			{
				room.AddMonster(item.Attribute("name").Value,
					XMLParser.GetBoolValue(item, "strong", false), XMLParser.GetBoolValue(item, "sleepy", false),
					XMLParser.GetIntValue(item, "x"), XMLParser.GetIntValue(item, "y"),
					XMLParser.GetIntValue(item, "chance", 100));
			}

			foreach (XElement item in definition.Descendants("event"))
			{
				EventHandler hdr = new EventHandler();
				// An event is kept only if both its type and its action name resolve to something
				// other than NONE; ex/ey fill pos and ax/ay fill actionPos.
				hdr.eventType = DungeonEventTypeName.GetEventType(XMLParser.GetStringValue(item, "type"));
				hdr.action = DungeonActionName.GetAction(XMLParser.GetStringValue(item, "action"));
				if (hdr.eventType == DungeonEventType.NONE || hdr.action == DungeonAction.NONE)
				{
					continue;
				}
				hdr.pos = new DungeonPos(XMLParser.GetIntValue(item, "ex"), XMLParser.GetIntValue(item, "ey"));
				hdr.actionPos = new DungeonPos(XMLParser.GetIntValue(item, "ax"), XMLParser.GetIntValue(item, "ay"));
				hdr.actionParam = XMLParser.GetStringValue(item, "param");
				// Event storage is created only when the first valid event arrives, so rooms
				// without one have none.
				if (room.GetEventStorage() == null)
				{
					room.InitEventStorage();
				}
				room.AddEvent(hdr);
			}

			return room;
		}

		public void LoadRoomsData()
		{
			XDocument xmldoc = XMLParser.OpenXML("Content/data/Rooms.xml");

			foreach (XElement item in xmldoc.Document.Descendants("Room"))
			{
				PredefinedRoom room = ProcessDefinition(item);
				// Dictionary.Add throws on a duplicate room name.
				rooms.Add(room.GetName(), room);
			}
		}
	}
}
