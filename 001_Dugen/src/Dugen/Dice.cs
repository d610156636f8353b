/*
 * Static random helpers that all draw from the one shared Random in rnd, so every result depends
 * on all earlier draws. InitSeed with a fixed seed replays the same sequence. Most helpers map
 * rnd.Next onto inclusive ranges, percent chances or weighted picks.
 */
using System;

namespace Dugen
{
    /// Class handles random value generation.
    public class Dice
    {
        // `common` random number generator
        public static Random rnd = new Random();

        /// Retrieve random value between two numbers. 
        public static int IntBetween(int start, int finish)
        {
            // Both ends are inclusive: 3..5 gives dist 3 and returns 3, 4 or 5. A reversed range
            // returns start.
            if (start > finish) return start;
            int dist = finish + 1 - start;
            return start + rnd.Next(dist);
        }


        /// Return randomly valid number in the [1,max] set. 
        public static int RollDice(int max)
        {
            // RollDice(6) returns 1 to 6, and RollDice(0) always returns 1 because Next(0) is 0.
            return 1 + rnd.Next(max);
        }


        /// Return randomly valid number in the [0,max) set. 

        public static int RandomValue(int max)
        {
            return rnd.Next(max);
        }


        /// Return true if `1 of max` luck is active. 

        public static bool OneOf(int max)
        {
            return rnd.Next(max) == 0;
        }


        /// Return random value which is within `min..max` limit. 

        public static int InLimit(int value, float min, float max)
        {
            // The factor runs from min to just under max in hundredths, and the product is
            // truncated; value 200 with min 0.5 and max 1.5 yields 100 to 298.
            return (int)(value * (min + (max - min) * rnd.Next(100) / 100.0f));
        }


        /// Weighted dice. 

        public static bool Occurs(int value)
        {
            // The value is a percent: 100 or more always occurs, and 0 or less never does, because
            // RandomChoice2 then has no draw below a.
            if (value >= 100) {
                return true;
            }

            return RandomChoice2(value, 100 - value) == 0;
        }


        public static int RandomChoice(int[] probs)
        {
            int count = 0;
            for (int i = 0; i < probs.Length; i++) {
                count = count + probs[i];
            }

            // A draw below the running sum of weights up to index i selects i. For {1,3} the total
            // is 4: a draw of 0 picks 0, and draws of 1 to 3 pick 1. probs must not be empty,
            // because probs[0] is read.
            int valc = RandomValue(count);
            count = probs[0];

            for (int i = 0; i < probs.Length - 1; i++) {
                if (valc < count) return i;
                count = count + probs[i + 1];
            }

            return probs.Length - 1;
        }


        public static int RandomChoice2(int a, int b)
        {
            int wtf = a + b;
            int val = RandomValue(wtf);

            // Returns 0 with chance a/(a+b).
            if (val < a) {
                return 0;
            }
            return 1;
        }


        public static int RandomChoice3(int a, int b, int c)
        {
            int wtf = a + b + c;
            int val = RandomValue(wtf);
            if (val < a) return 0;
            if (val < a + b) return 1;
            return 2;
        }


        /// Returns random floating point number between min and max. 
        public static float FloatBetween(float min, float max)
        {
            return (float)rnd.NextDouble() * (max - min) + min;
        }


        /// Returns random position in specified range. 
        public static DungeonPos RandomPosition(int x, int y)
        {
            return new DungeonPos(rnd.Next(x), rnd.Next(y));
        }

        /// Returns random position around specified position. distance is limited by parameters rx and ry. 
        public static DungeonPos RandomPositionAround(DungeonPos pos, int rx, int ry)
        {
            int x = 0, y = 0;

            // Offsets are drawn from -rx..rx until nonzero on each axis, so the result never
            // shares a row or column with pos. An rx or ry of 0 never leaves the loop.
            while (x == 0) {
                x = rnd.Next(1 + 2 * rx) - rx;
            }

            while (y == 0) {
                y = rnd.Next(1 + 2 * ry) - ry;
            }

            return new DungeonPos(pos.X + x, pos.Y + y);
        }


        /// Returns random value around specified value. distance is limited by parameters rx. 
        public static int RandomValueAround(int x, int rx)
        {
            int dx = 0;

            while (dx == 0) {
                dx = rnd.Next(1 + 2 * rx) - rx;
            }

            return x + dx;
        }


        /// <summary>
        /// Goes below or above x with equal chance: x 10, sx 2, fx 5 gives 8 to 10 or 12 to 14. fx
        /// must not be below sx.
        /// </summary>
        public static int RandomValueAround(int x, int sx, int fx)
        {
            if (Dice.Occurs(50)) {
                return x - sx + Dice.RandomValue(fx - sx);
            } else {
                return x + sx + Dice.RandomValue(fx - sx);
            }
        }


        /// refreshing `common` random number generator 

        public static void InitSeed(int seed)
        {
            rnd = new Random(seed);
        }

        public static Trait RandomResistance()
        {
            // Only Trait values 16 to 20 can come out; the physical variant widens the range to
            // 21.
            int val = 16 + RandomValue(5);
            return (Trait)val;
        }

        public static Trait RandomResistanceWithPhysical()
        {
            int val = 16 + RandomValue(6);
            return (Trait)val;
        }
    }
}
