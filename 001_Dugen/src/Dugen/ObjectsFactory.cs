/*
 * A lazily built singleton that maps object names to definitions loaded from XML and turns a
 * definition into a decoration by cloning the prototype registered for its decoration type.
 * RoomFactory looks definitions up through StaticGetObjectDefinition, which also triggers the load
 * on first use.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{
	/*
	 * Object definitions of Content/data/Objects.xml, read on first use:
	 * <Object name width(1-2) height(1-2) light flags(DecorationFlag bits)><variant name(sprite) drop/>...</Object>
	 * A created object keeps its variant, the sprite it is drawn with, as payload.
	 */
	public class ObjectsFactory
	{
		static ObjectsFactory instance;

		Dictionary<string, ObjectDefinition> objects = new Dictionary<string, ObjectDefinition>(32);

		ObjectsFactory()
		{
			LoadObjectsData();
		}

		/// <summary>
		/// The first call builds the instance, whose constructor loads every definition.
		/// </summary>
		public static ObjectsFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new ObjectsFactory();
			}
			return instance;
		}

		public static ObjectDefinition StaticGetObjectDefinition(string name)
		{
			ObjectDefinition def;
			// Exact-name lookup; an unknown name gives null, which RoomFactory uses to skip that
			// object entry.
			if (GetInstance().objects.TryGetValue(name, out def))
			{
				return def;
			}
			return null;
		}

		public static DungeonDecoration CreateObject(ObjectDefinition def, string variant)
		{
			// A decoration type without a registered prototype means nothing is created.
			DungeonDecoration prototype = DecorationTypeName.GetDecoration(def.GetDecorationType());
			if (prototype == null)
			{
				return null;
			}
			if (variant == null)
			{
				// With no variant given, a definition without variants uses its own name;
				// otherwise GetRandomVariant chooses one.
				variant = def.Empty() ? def.GetName() : def.GetRandomVariant();
			}
			// The clone gets the definition's name, flags and light, and the variant serves as
			// both name variant and payload.
			DungeonDecoration obj = prototype.Clone();
			obj.SetName(def.GetName());
			obj.SetNameVariant(variant);
			obj.SetPayload(variant);
			obj.SetFlags(def.GetFlags());
			obj.SetLight(def.GetLight());
			return obj;
		}

		public static DungeonDecoration CreateObject(DungeonObjectSaveStruct doss)
		{
			// Only the decoration type is taken from the save struct here.
			return DecorationTypeName.GetDecoration(doss.decorationType).Clone();
		}

		public void LoadObjectsData()
		{
			XDocument xmldoc = XMLParser.OpenXML("Content/data/Objects.xml");

			foreach (XElement item in xmldoc.Document.Descendants("Object"))
			{
				ObjectDefinition def = new ObjectDefinition(item.Attribute("name").Value,
					XMLParser.GetIntValue(item, "width", 1),
					XMLParser.GetIntValue(item, "height", 1),
					XMLParser.GetFloatValue(item, "light"));
				def.SetFlags(XMLParser.GetIntValue(item, "flags"));
				foreach (XElement variant in item.Elements("variant"))
				{
					// Each variant has drop weight 10 unless the attribute says otherwise.
					def.AddVariant(variant.Attribute("name").Value, XMLParser.GetIntValue(variant, "drop", 10));
				}
				// Build runs only when variants exist, matching CreateObject, which calls
				// GetRandomVariant only for non-empty definitions.
				if (!def.Empty())
				{
					def.Build();
				}
				// Dictionary.Add throws on a duplicate name, so object names in the file must be
				// unique.
				objects.Add(def.GetName(), def);
			}
		}
	}
}
