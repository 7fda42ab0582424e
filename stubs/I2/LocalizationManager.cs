// Stand-in for the I2 Localization asset (I2.Loc): languages and terms from Resources/I2Languages.csv (Key,Lang1,Lang2,...),
// the current language, and {[NAME]} parameters filled from ParamManagers.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public static class LocalizationManager
	{
		public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
		public static bool IsRight2Left = false;

		static List<string> languages;
		static Dictionary<string, List<string>> terms;
		static string current;

		public static string CurrentLanguage
		{
			get { Load(); return current; }
			set { int i = IndexOf(value); if (i >= 0) current = languages[i]; Debug.Log("Language: " + current); }
		}

		public static bool HasLanguage(string Language)
		{
			return IndexOf(Language) >= 0;
		}

		// Parameters are applied on every call (the game never passes applyParameters, yet its terms carry them).
		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
		{
			// FixForRTL, maxLineLengthForRTL and ignoreRTLnumbers are ignored, so right-to-left
			// text comes back unfixed even when IsRight2Left is set, whereas I2 fixes it for
			// right-to-left display.
			int li = IndexOf(CurrentLanguage);
			List<string> row;
			if (li < 0 || !terms.TryGetValue(Term, out row) || li >= row.Count) return null;
			return Regex.Replace(row[li], @"\{\[(.*?)\]\}", m => {
				foreach (ILocalizationParamsManager pm in ParamManagers) {
					string v = pm.GetParameterValue(m.Groups[1].Value);
					if (v != null) return v;
				}
				return m.Value;
			});
		}

		/// <summary>
		/// Only logs the current language and updates no text, whereas I2's LocalizeAll
		/// re-localizes the scene's Localize components.
		/// </summary>
		public static void LocalizeAll(bool Force = false) { Debug.Log("LocalizeAll " + CurrentLanguage); }

		static int IndexOf(string language)
		{
			Load();
			return languages.FindIndex(l => string.Equals(l, language, System.StringComparison.OrdinalIgnoreCase));
		}

		static void Load()
		{
			if (languages != null) return;
			TextAsset csv = Resources.Load("I2Languages") as TextAsset;
			List<List<string>> rows = ParseCsv(csv != null ? csv.text : "Key");
			languages = rows[0].GetRange(1, rows[0].Count - 1);
			terms = new Dictionary<string, List<string>>();
			for (int r = 1; r < rows.Count; r++)
				if (rows[r][0].Length > 0) terms[rows[r][0]] = rows[r].GetRange(1, rows[r].Count - 1);
			current = languages.Count > 0 ? languages[0] : null;
		}

		// Fields split on commas; a quoted field may hold commas, newlines and "" for a quote.
		static List<List<string>> ParseCsv(string text)
		{
			List<List<string>> rows = new List<List<string>>();
			List<string> row = new List<string>();
			StringBuilder f = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (quoted) {
					if (c != '"') f.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"') { f.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(f.ToString()); f.Clear(); }
				else if (c == '\n') { row.Add(f.ToString()); f.Clear(); rows.Add(row); row = new List<string>(); }
				else if (c != '\r') f.Append(c);
			}
			if (f.Length > 0 || row.Count > 0) { row.Add(f.ToString()); rows.Add(row); }
			return rows;
		}
	}
}
