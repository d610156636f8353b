/*
 * Plain data holder for one named level setting, filled by ConfigFactory from the level data file.
 */
namespace Dugen
{
    public class Config
    {
        public string name;
        public int level;
        public int monsters;
        public int items;
        public int prefixProbability;
        public int suffixProbability;
        public int healTurn;
    }
}
