/*
 * Loads translations from a locale XML file into one shared Localisation instance and looks
 * strings up by key, optionally in a grammatical form. Each entry holds a main value, optional
 * female, middle and multi forms, and a gender. LocalizedItemTypeName maps the gender attribute
 * text to a LocalizedItemType. Lookups fall back to the key itself, so a non-null key always gives
 * a non-null string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{
	public struct LocalizedItemTypeName
	{
		public LocalizedItemType type;
		public string name;
		
		public LocalizedItemTypeName(LocalizedItemType type, string name)
		{
			this.type = type;
			this.name = name;
		}
		
		/// <summary>
		/// Linear scan by exact text; any unmatched string, null included, yields MALE.
		/// </summary>
		public static LocalizedItemType GetLocalizedType(string str)
		{
			for (int i = 0; i < localeTypeNames.Length; i++)
			{
				if (localeTypeNames[i].name == str)
				{
					return localeTypeNames[i].type;
				}
			}
			return LocalizedItemType.MALE;
		}
		
		public static LocalizedItemTypeName male = new LocalizedItemTypeName(LocalizedItemType.MALE, "male");
		public static LocalizedItemTypeName female = new LocalizedItemTypeName(LocalizedItemType.FEMALE, "female");
		public static LocalizedItemTypeName middle = new LocalizedItemTypeName(LocalizedItemType.MIDDLE, "middle");
		public static LocalizedItemTypeName multiple = new LocalizedItemTypeName(LocalizedItemType.MULTIPLE, "multi");

		/// <summary>
		/// Declared after the four entries it lists because static initializers run in text order;
		/// if it were placed earlier, the array would hold default values with null names.
		/// </summary>
		public static LocalizedItemTypeName[] localeTypeNames = new LocalizedItemTypeName[] {male, female, middle, multiple};
	}

	public class Localisation
	{
		private static Localisation localisation;
		private Dictionary<string, LocalizedItem> translation = new Dictionary<string, LocalizedItem>(1600);

		private Localisation()
		{
			LoadLocalisation("en");
		}

		private Localisation(string name)
		{
			LoadLocalisation(name);
		}

		/// <summary>
		/// Creates the instance with the en locale on the first call; later calls return it
		/// unchanged.
		/// </summary>
		public static Localisation GetInstance()
		{
			if (localisation == null)
				localisation = new Localisation();

			return localisation;
		}
		
		/// <summary>
		/// The locale code is used only if no instance exists yet; otherwise it is ignored, and
		/// ReloadLocale is the way to switch.
		/// </summary>
		public static Localisation GetInstance( string localeCode )
		{
			if (localisation == null)
				localisation = new Localisation(localeCode);

			return localisation;
		}

		/// <summary>
		/// Returns the main form for a known key, and the key itself for an unknown, null or empty
		/// one, without logging.
		/// </summary>
		public string Translate(string key)
		{
			LocalizedItem item;
			
			if ( key == "" || key == null ) return key;
			
			if (translation.TryGetValue(key, out item))
			{
				return item.male;
			}
			
			return key;
		}
		
		/// <summary>
		/// Picks the requested form, falls back to the main form when that form is missing, and
		/// logs and returns the key when the key is unknown.
		/// </summary>
		public string Translate(string key, LocalizedItemType gender)
		{
			LocalizedItem item;

			if ( key == "" || key == null ) return key;

			if (translation.TryGetValue(key, out item))
			{
				string result = null;

				switch (gender)
				{
					case LocalizedItemType.MALE: result = item.male; break;
					case LocalizedItemType.FEMALE: result = item.female; break;
					case LocalizedItemType.MIDDLE: result = item.middle; break;
					case LocalizedItemType.MULTIPLE: result = item.multiple; break;
				}

				if (result != null)
				{
					return result;
				}
				
				result = item.male;

				if (result != null)
				{
					return result;
				}

				return key;
			}
			
			Logger.Log("no localisation for: " + key);
			
			return key;
		}
		
		public LocalizedItemType TranslateGetGender(string key)
		{
			LocalizedItem item;

			if (key == "" || key == null) return LocalizedItemType.MALE;

			if (translation.TryGetValue(key, out item))
			{
				return item.gender;
			}
			
			Logger.Log("no localisation for: " + key);

			return LocalizedItemType.MALE;
		}

		
		public static string StaticTranslate( string key )
		{
			if (localisation == null)
				localisation = GetInstance();

			return localisation.Translate(key);
		}

		public void ReloadLocale( string localeFileName )
		{
			Logger.Log("Applying localization: {0}", localeFileName);
			// Cleared first because LoadLocalisation uses Dictionary.Add, which throws on a key
			// already present.
			translation.Clear();
			
			LoadLocalisation( localeFileName );
		}

		/// <summary>
		/// Entries without a key or value are skipped. A literal backslash-n in the main value
		/// becomes a newline, and a key repeated within one file throws.
		/// </summary>
		private void LoadLocalisation( string localeFileName )
		{
			XDocument doc = XMLParser.OpenXML(@"Content/data/Localisation/" + localeFileName + ".xml");

			XName stringName = XName.Get("string");

			var stringItems = doc.Document.Descendants(stringName);

			foreach (XElement strDef in stringItems)
			{
				string key = XMLParser.GetStringValue(strDef, "key", null);
				
				if (key != null)
				{
					string val = XMLParser.GetStringValue(strDef, "value", null);
					string femaleVal = XMLParser.GetStringValue(strDef, "female", null);
					string middle = XMLParser.GetStringValue(strDef, "middle", null);
					string multiple = XMLParser.GetStringValue(strDef, "multi", null);
					string gender_str = XMLParser.GetStringValue(strDef, "gender", "male");
					LocalizedItemType gender = LocalizedItemTypeName.GetLocalizedType(gender_str);
					
					if (val != null)
					{
						val = val.Replace("\\n", "\n");
						LocalizedItem item = new LocalizedItem();
						item.male = val;
						item.middle = middle;
						item.female = femaleVal;
						item.gender = gender;
						item.multiple = multiple;
						translation.Add(key, item);
					}
				}
			}
		}
	}
} // namespace Dugen
