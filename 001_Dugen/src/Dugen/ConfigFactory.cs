/*
 * Reads every Config element from Content/data/Config.xml when constructed and keeps the results
 * in a dictionary keyed by their name attribute. ProcessDefinition turns one element into a
 * Config. It reads counts from the element's dungeon child, naming chances from its naming child
 * and the heal turn from the element itself, passing a default value with each read. GetConfig
 * then serves lookups by name.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dugen
{
    class ConfigFactory
    {
        Dictionary<string, Config> configsDic;

        public ConfigFactory()
        {
            configsDic = new Dictionary<string, Config>();
            LoadConfigData();
        }

        /**
        * Retrieve config by name.
        */
        public Config GetConfig(string name)
        {
            Config config;
            bool found = configsDic.TryGetValue(name, out config);

            if (found) {
                return config;
            }
            // Unknown names yield null, so callers must check the result before use.
            return null;
        }

        public Config ProcessDefinition(XElement definition)
        {
            Config config = new Config();
            // The name attribute is read directly, so an element without one throws a
            // NullReferenceException.
            config.name = definition.Attribute("name").Value;

            XElement def = definition.Element("dungeon");
            config.level = XMLParser.GetIntValue(def, "level", 1);
            config.monsters = XMLParser.GetIntValue(def, "monsters", 30);
            config.items = XMLParser.GetIntValue(def, "items", 30);

            def = definition.Element("naming");
            config.prefixProbability = XMLParser.GetIntValue(def, "prefix", 20);
            config.suffixProbability = XMLParser.GetIntValue(def, "suffix", 20);

            config.healTurn = XMLParser.GetIntParamValue(definition, "healturn", 10);
            return config;
        }

        /**
        * Load info about config and store it for later use.
        */
        public void LoadConfigData()
        {
            XDocument xmldoc = XMLParser.OpenXML("Content/data/Config.xml");

            XName configName = XName.Get("Config");
            var elements = xmldoc.Document.Descendants(configName);

            foreach (XElement item in elements) {
                Config config = ProcessDefinition(item);
                // A second element with the same name makes Add throw an ArgumentException, and
                // the remaining elements are not loaded.
                configsDic.Add(config.name, config);
            }
        }
    }
}
