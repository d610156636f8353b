/*
 * Maps each LanguageSetting to a display name and a two-letter code, and holds the order in which
 * the settings screen steps through languages. Every lookup scans a static table from the start
 * and falls back to a default when nothing matches: the first binding, the code "en", or
 * LANGUAGE_DEFAULT. Several codes point to the same setting, so a setting-to-code lookup returns
 * the first matching row, while a code-to-setting lookup can reach every row.
 */
using Dugen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;




namespace TellaNor
{
    /// <summary>
    /// One row of the bindings table: a setting, its name and the two-letter code it answers to.
    /// </summary>
    public struct LanguageBinding
    {
        public LanguageSetting locale;
        public string name;
        public string twoLetters;

        public LanguageBinding( LanguageSetting locale, string name, string twoLetters )
        {
            this.locale = locale;
            this.name = name;
            this.twoLetters = twoLetters;
        }



        //Все биндинги языков
        //Порядок важен, так как первый - основной (во всяком случае, для сравнения с системным)
        public static LanguageBinding[] bindings =
        {
        new LanguageBinding( LanguageSetting.LANGUAGE_ENGLISH_US,   "english",      "en" ),
        new LanguageBinding( LanguageSetting.LANGUAGE_RUSSIAN,      "russian",      "ru" ),
        new LanguageBinding( LanguageSetting.LANGUAGE_RUSSIAN,      "russian",      "ua" ),
        new LanguageBinding( LanguageSetting.LANGUAGE_RUSSIAN,      "russian",      "kz" ),
        new LanguageBinding( LanguageSetting.LANGUAGE_RUSSIAN,      "russian",      "by" ),
        };

        //Порядок языков в цикле вертится в настройках
        public static LanguageSetting[] cycle =
        {
            LanguageSetting.LANGUAGE_DEFAULT,
            LanguageSetting.LANGUAGE_RUSSIAN,
            LanguageSetting.LANGUAGE_ENGLISH_US,
        };


        /// <summary>
        /// Returns the position of setting in cycle, or 0 when it is not listed, so an unknown
        /// setting restarts the cycle from its first entry.
        /// </summary>
        public static int IndexInCycle( LanguageSetting setting )
        {
            for( int i = 0; i < cycle.Length; i++ )
            {
                if( cycle[i] == setting )
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Wraps past the end: with three entries, index 2 gives (2+1)%3 = 0, which is
        /// LANGUAGE_DEFAULT. Pass it the result of IndexInCycle to move forward one step.
        /// </summary>
        public static LanguageSetting NextInCycle( int index )
        {
            int next = ( index + 1 ) % ( cycle.Length );
            return cycle[next];
        }

        /// <summary>
        /// For LANGUAGE_RUSSIAN this returns "ru", the first Russian row; "ua", "kz" and "by" are
        /// never returned here.
        /// </summary>
        public static string GetTwoLettersFor( LanguageSetting lang )
        {
            for( int i = 0; i < bindings.Length; i++ )
            {
                if( bindings[i].locale == lang )
                {
                    return bindings[i].twoLetters;
                }
            }

            return "en";
        }

        public static LanguageBinding GetBindingFor( LanguageSetting lang )
        {
            for( int i = 0; i < bindings.Length; i++ )
            {
                if( bindings[i].locale == lang )
                {
                    return bindings[i];
                }
            }

            // Settings with no row, such as LANGUAGE_DEFAULT, get the first row, the English
            // binding.
            return bindings[0];
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "RU", "ru-RU" or null all fall through to
        /// LANGUAGE_DEFAULT.
        /// </summary>
        public static LanguageSetting GetLangForTwoLetters( string langName )
        {
            for( int i = 0; i < bindings.Length; i++ )
            {
                if( bindings[i].twoLetters == langName )
                {
                    return bindings[i].locale;
                }
            }

            return LanguageSetting.LANGUAGE_DEFAULT;
        }
    }
}
