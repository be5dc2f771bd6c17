using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>A message's text in each language it is written in, by two-letter language code.</summary>
    public class MessageText : Dictionary<string, string>
    {
        private const string DefaultLanguage = "en";

        /// <summary>The text in the player's language, else in English, else in the first language given.</summary>
        public string GetText()
        {
            if (TryGetValue(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out string text) || TryGetValue(DefaultLanguage, out text))
            {
                return text;
            }
            return Values.FirstOrDefault() ?? string.Empty;
        }
    }
}
