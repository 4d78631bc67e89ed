using System;
using System.Collections.Generic;

/// <summary>
/// The word filter behind IllegalWordsUtils: Init takes the language's list of filtered words,
/// Filter covers every letter of each listed word found in a text (any case, the longest word at
/// a place first) with the replacement, one replacement a letter, so the text keeps its length
/// where the replacement is one character (IllegalWordsUtils cuts its end markers off by place).
/// </summary>
public static class IllegalWordDetection
{
    private static List<string> _words = new List<string>();

    public static void Init(string[] words)
    {
        _words = new List<string>();
        if (words == null)
        {
            return;
        }
        foreach (string word in words)
        {
            string w = word.Trim();
            if (w.Length > 0)
            {
                _words.Add(w);
            }
        }
        _words.Sort((a, b) => b.Length.CompareTo(a.Length));
    }

    public static string Filter(string content, string replacement)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(content.Length);
        int i = 0;
        while (i < content.Length)
        {
            string hit = null;
            foreach (string w in _words)
            {
                if (i + w.Length <= content.Length && string.Compare(content, i, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    hit = w;
                    break;
                }
            }
            if (hit == null)
            {
                sb.Append(content[i]);
                i++;
                continue;
            }
            for (int k = 0; k < hit.Length; k++)
            {
                sb.Append(replacement);
            }
            i += hit.Length;
        }
        return sb.ToString();
    }
}
