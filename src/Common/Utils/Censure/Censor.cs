using System.Text.RegularExpressions;

namespace Common.Utils.Censure
{
	public static class Censor 
	{
		public static bool ContainsObsceneLanguage(string str)
		{
			foreach (var word in CensorDictionary.Badwords)
			{
				var regex = new Regex(word, RegexOptions.IgnoreCase);

				if (regex.IsMatch(str)) 
					return true;

				foreach (var pretex in CensorDictionary.Pretex)
				{
					var regeNext = new Regex(string.Format("{0}{1}", pretex, word), RegexOptions.IgnoreCase);
					if (regeNext.IsMatch(str))
						return true;
				}
			}

			return false;
		}
	}
}
