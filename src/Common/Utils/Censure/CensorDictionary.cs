using System.Collections.Generic;

namespace Common.Utils.Censure
{
	/// <summary>
	/// Each letter class mixes Cyrillic, Latin lookalikes and digits such as 3 and 6. The " ?"
	/// after a letter lets one space sit between letters, so spaced-out spellings still match.
	/// </summary>
	public static class CensorDictionary
	{
		/// <summary>
		/// Prefixes that can come before a root. Lookaheads such as (?=[хпбмгж...]) check the next
		/// letter without consuming it, so a root pattern can still match starting at that letter.
		/// </summary>
		public static readonly List<string> Prefixes = new List<string>
		{
			// at the beginning of a word
			"[уyоoаa] ?(?=[еёeхx])",						// *уе*ать *уё*ить *ах*еть *ох*еть
			"[вvbсc] ?(?=[хпбмгжxpmgj])",					// *вх*одить *вп*латить *вм*естить *вб*ить *вг*енных *вж*аждая *св*ин*ци*
			"[вvbсc] ?[ъь] ?(?=[еёe])",						// *въе*хал
			"ё ?(?=[бb6])",									// *ёб*ля
			"[вvb] ?[ыi] ?",								// *вы*еб*ался, *вы* бл*уд*ок
			"[зz3] ?[аa] ?",								// *за*еб*ал
			"[нnh] ?[аaеeиi] ?",							// *на*еб*енить
			
			"[вvb]?[сc]?(?=[хпбмгжxpmgj])",
			"[оo] ?[тtбb6] ?(?=[хпбмгжxpmgj])",				// *от*раморить, *отб*ить, *от*жарить
			"[оo] ?[тtбb6] ?[ъь] ?(?=[еёe])",				// *отъе*б*ись
			"[иiвvb] ?[зz3] ?(?=[хпбмгжxpmgj])",			// *из*бить, *из*паскудить, *ив*рать
			"[иiвvb] ?[зz3] ?[ъь] ?(?=[еёe])",				// *из*ъе*б*усь
			"[иi] ?[сc] ?(?=[хпбмгжxpmgj])",				// ?*ис*пугать
			"[пpдdg] ?[оo] ?(?> [бb6] ?(?=[хпбмгжxpmgj])|[бb6] ?[ъь] ?(?=[еёe])|[зz3] ?[аa] ?)?",		// *до*просить, *до*подобру, *по*жарить, *по*дъедаться, *по*заниматься
			"[пp] ?[рr] ?[оoиi] ?",							// *пр*оеб*ется, *пи*здует
			"[зz3] ?[лl] ?[оo] ?",							// *зл*оеб*уч*ий
			"[нnh] ?[аa] ?[дdg] ?(?=[хпбмгжxpmgj])",		// *над*рать, *над*качать, *над*пиздывать
			"[нnh] ?[аa] ?[дdg] ?[ъь] ?(?=[еёe])",			// *надъе*б*ись
			"[пp] ?[оoаa] ?[дdg] ?(?=[хпбмгжxpmgj])",		// *под*хватить, *под*пиздывать
			"[пp] ?[оoаa] ?[дdg] ?[ъь] ?(?=[еёe])",			// *подъе*б*алось
			"[рr] ?[аa] ?[зz3сc] ?(?=[хпбмгжxpmgj])",		// *разъе*б*, *рас*пиздяйство
			"[рr] ?[аa] ?[зz3сc] ?[ъь] ?(?=[еёe])",			// *разъе*б*а
			"[вvb] ?[оo] ?[зz3сc] ?(?=[хпбмгжxpmgj])",		// *вос*пиздание
			"[вvb] ?[оo] ?[зz3сc] ?[ъь] ?(?=[еёe])",		// *воз*ебанить
			"[нnh] ?[еe] ?[дdg] ?[оo] ?",					// *недо*таранивать
			"[пp] ?[еe] ?[рr] ?[еe] ?",						// *пере*пиздец
			"[oо] ?[дdg] ?[нnh] ?[оo] ?",					// *одно*ёбств*енно
			"[кk] ?[oо] ?[нnh] ?[оo] ?",					// *контрпиздец
			"[мm] ?[уy] ?[дdg] ?[oоaа] ?",					// *муде*вит*ому
			"[oо] ?[сc] ?[тt] ?[оo] ?",						// *остоебенили
			"[дdg] ?[уy] ?[рpr] ?[оoаa] ?",					// *дурак, *долбоеб, *продуратил, *продурыкс
			"[хx] ?[уy] ?[дdg] ?[оoаa] ?",					// *худоёб
			"[мm] ?[нnh] ?[оo] ?[гg] ?[оo] ?",				// *многоёб*ий
			"[мm] ?[оo] ?[рpr] ?[дdg] ?[оoаa] ?",			// *мордоёб*
			"[мm] ?[оo] ?[зz3] ?[гg] ?[оoаa] ?",			// *могозёб*а
			"[дdg] ?[оo] ?[лl] ?[бb6] ?[оoаa] ?",			// *долбоёб*но
			"[оo] ?[сc] ?[тt] ?[рpr] ?[оo] ?"
		};

		/// <summary>
		/// Roots match anywhere in the text unless anchored. "^ёб$" matches only input that is
		/// exactly that word. In the lookahead, \x20 stands for a space.
		/// </summary>
		public static readonly List<string> Badwords = new List<string>
		{
			"[hхx] ?[уyu] ?[ийiеeёяюju]",					// huy

			"[пp] ?[иieеё] ?[зz3] ?[дd](?= ?[аеиоуыэюяёaeioyu])",	// pizda

			"[eеё] ?[бb6] ?(?=[уyиi] |[ыиiоoaаеeёуy] ?[^аеиоуыэюяёaeioyu\\x20\\d]|[лl](?:[оoаaыиiя]|ya)|[нn] ?[уy]|[кk] ?[аa]|[сc] ?[тt])",

			"[eеё] ?[бb6]",
			"^ёб$",
			"[бb6] ?[лl] ?(?:я|ya)(?: | ?[тдtd])",

			"[пp] ?[иieе] ?[дdg] ?[eеaаoо] ?[rpр]",

			"[мm] ?[уy] ?[дdg] ?[аa]",

			"[zж] ?h? ?[оo] ?[pп] ?[aаyуыiеeoо]",
			"[мm] ?[аa] ?[нnh] ?[дdg] ?[aаyуыiеeoо]",
			"[гg] ?[оo] ?[вvb] ?[нnh] ?[оoаaяеeyу]",		// govno

			"f ?u ?[cс] ?k",					            // fuck
			"л ?[оo] ?[хx]",
			"[^р] ?[scс] ?[yуu] ?[kк] ?[aаiи]",				// suka
			"[scс] ?[yуu] ?[4ч] ?[кk]",
			"[хxh] ?[еe] ?[рpr]( ?[нnh] ?(я|ya)| )",		// her
			"[зz3] ?[аa] ?[лl] ?[уy] ?[пp] ?[аa]"
		};
	}
}
