/*
 * Defines shared length patterns and amount bounds for the Validators partial class: each regex
 * accepts 1 to N characters, and both bounds are read once from application settings.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ExcelAddIn.Comun
{
    public static partial class Validators
    {
        /// <summary>
        /// Each pattern needs at least one character, so an empty string fails; "." skips a line
        /// feed, so multi-line text fails too; "ab" passes here, "abc" does not.
        /// </summary>
        static Regex REGEX_STRING_2 = new Regex("^.{1,2}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_3 = new Regex("^.{1,3}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_20 = new Regex("^.{1,20}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_36 = new Regex("^.{1,36}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_50 = new Regex("^.{1,50}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_100 = new Regex("^.{1,100}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_200 = new Regex("^.{1,200}$", RegexOptions.Compiled);
        static Regex REGEX_STRING_300 = new Regex("^.{1,300}$", RegexOptions.Compiled);

        /// <summary>
        /// Parsed once, during type initialization, with the current culture; an unparseable
        /// setting makes the first use of Validators throw.
        /// </summary>
        private static decimal ImporteMinimo = decimal.Parse(Properties.Settings.Default.ImporteMinimo);
        private static decimal ImporteMaximo = decimal.Parse(Properties.Settings.Default.ImporteMaximo);
    }
}
