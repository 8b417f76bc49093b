using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// Chat profanity filter: whole words of the list in the text resource BAD_WORDS_PATH (one a line)
// are replaced by as many '*', whatever their case.
public class TextFilter
{
	private const string BAD_WORDS_PATH = "chat/bad_words";

	private Regex _badWords;

	public TextFilter()
	{
		TextAsset asset = Resources.Load<TextAsset>(BAD_WORDS_PATH);
		if (asset == null)
		{
			return;
		}

		List<string> words = new List<string>();
		foreach (string line in asset.text.Split('\n'))
		{
			string word = line.Trim();
			if (word.Length > 0)
			{
				words.Add(Regex.Escape(word));
			}
		}

		if (words.Count > 0)
		{
			_badWords = new Regex(@"\b(" + string.Join("|", words.ToArray()) + @")\b", RegexOptions.IgnoreCase);
		}
	}

	public string replaceBadWordsIfNecesary(string text)
	{
		if (_badWords == null || string.IsNullOrEmpty(text))
		{
			return text;
		}
		return _badWords.Replace(text, match => new string('*', match.Length));
	}
}
