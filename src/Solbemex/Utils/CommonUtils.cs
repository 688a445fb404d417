using System.Linq;

namespace Solbemex.Utils
{
    /// <summary>
    /// Checks of what the agent types as a number to dial.
    /// </summary>
    public class CommonUtils
    {
        private const string DialChars = "0123456789*#+";

        private static CommonUtils _instance;

        public static CommonUtils Instance => _instance ?? (_instance = new CommonUtils());

        /// <summary>
        /// True when every character is one that a dialled number holds: digits, *, # and +.
        /// </summary>
        public bool IsValidInput(string text)
        {
            return text.All(c => DialChars.IndexOf(c) >= 0);
        }

        /// <summary>
        /// Drops every character that IsValidInput refuses.
        /// </summary>
        public string EpurateValue(string text)
        {
            return new string(text.Where(c => DialChars.IndexOf(c) >= 0).ToArray());
        }
    }
}
