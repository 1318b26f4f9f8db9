/*
 * Checks a string against each bad word, and against each prefix joined before it, as
 * case-insensitive regular expressions, and returns true at the first match.
 */
using System.Text.RegularExpressions;

namespace Common.Utils.Censure
{
	public static class Censor 
	{
		public static bool ContainsObsceneLanguage(string str)
		{
			foreach (var word in CensorDictionary.Badwords)
			{
				// Entries are used as regex patterns, not as literal text.
				var regex = new Regex(word, RegexOptions.IgnoreCase);

				if (regex.IsMatch(str)) 
					return true;

				foreach (var prefix in CensorDictionary.Prefixes)
				{
					var prefixedRegex = new Regex(string.Format("{0}{1}", prefix, word), RegexOptions.IgnoreCase);
					if (prefixedRegex.IsMatch(str))
						return true;
				}
			}

			return false;
		}
	}
}
