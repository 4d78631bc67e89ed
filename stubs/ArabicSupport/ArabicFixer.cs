// Stand-in for the ArabicSupport plugin (ArabicSupport.ArabicFixer): Fix shapes Arabic (and Persian) letters
// into their joined presentation forms (isolated, final, initial, medial; lam-alef ligatures) and lays each line
// out right to left for a renderer that draws left to right, keeping runs of Latin letters and digits in their
// own order. Tashkeel is dropped unless showTashkeel; digits become Arabic-Indic digits when useHinduNumbers.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Letter -> (isolated form, number of forms: 1 none joining, 2 joins the letter before only, 4 both sides).
        private static readonly Dictionary<char, (char form, int count)> Forms = new Dictionary<char, (char, int)>
        {
            { '\u0621', ('\uFE80', 1) }, { '\u0622', ('\uFE81', 2) }, { '\u0623', ('\uFE83', 2) }, { '\u0624', ('\uFE85', 2) },
            { '\u0625', ('\uFE87', 2) }, { '\u0626', ('\uFE89', 4) }, { '\u0627', ('\uFE8D', 2) }, { '\u0628', ('\uFE8F', 4) },
            { '\u0629', ('\uFE93', 2) }, { '\u062A', ('\uFE95', 4) }, { '\u062B', ('\uFE99', 4) }, { '\u062C', ('\uFE9D', 4) },
            { '\u062D', ('\uFEA1', 4) }, { '\u062E', ('\uFEA5', 4) }, { '\u062F', ('\uFEA9', 2) }, { '\u0630', ('\uFEAB', 2) },
            { '\u0631', ('\uFEAD', 2) }, { '\u0632', ('\uFEAF', 2) }, { '\u0633', ('\uFEB1', 4) }, { '\u0634', ('\uFEB5', 4) },
            { '\u0635', ('\uFEB9', 4) }, { '\u0636', ('\uFEBD', 4) }, { '\u0637', ('\uFEC1', 4) }, { '\u0638', ('\uFEC5', 4) },
            { '\u0639', ('\uFEC9', 4) }, { '\u063A', ('\uFECD', 4) }, { '\u0641', ('\uFED1', 4) }, { '\u0642', ('\uFED5', 4) },
            { '\u0643', ('\uFED9', 4) }, { '\u0644', ('\uFEDD', 4) }, { '\u0645', ('\uFEE1', 4) }, { '\u0646', ('\uFEE5', 4) },
            { '\u0647', ('\uFEE9', 4) }, { '\u0648', ('\uFEED', 2) }, { '\u0649', ('\uFEEF', 2) }, { '\u064A', ('\uFEF1', 4) },
            { '\u067E', ('\uFB56', 4) }, { '\u0686', ('\uFB7A', 4) }, { '\u0698', ('\uFB8A', 2) }, { '\u06A9', ('\uFB8E', 4) },
            { '\u06AF', ('\uFB92', 4) }, { '\u06CC', ('\uFBFC', 4) },
        };

        // Alef variant -> isolated lam-alef ligature (the final form is the next code point).
        private static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
        };

        private const char Lam = '\u0644';
        private const char Tatweel = '\u0640';

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = FixLine(lines[i], showTashkeel, useHinduNumbers);
            return string.Join("\n", lines);
        }

        private static bool IsTashkeel(char c)
        {
            return (c >= '\u064B' && c <= '\u0652') || c == '\u0670';
        }

        private static bool JoinsBoth(char c)
        {
            return c == Tatweel || (Forms.TryGetValue(c, out var f) && f.count == 4);
        }

        private static bool JoinsBefore(char c)
        {
            return c == Tatweel || (Forms.TryGetValue(c, out var f) && f.count >= 2);
        }

        private static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
        {
            var letters = new List<char>();
            foreach (char c in line)
            {
                if (IsTashkeel(c) && !showTashkeel)
                    continue;
                if (useHinduNumbers && c >= '0' && c <= '9')
                    letters.Add((char)('\u0660' + (c - '0')));
                else
                    letters.Add(c);
            }

            var shaped = new List<char>();
            for (int i = 0; i < letters.Count; i++)
            {
                char c = letters[i];
                if (!Forms.TryGetValue(c, out var f))
                {
                    shaped.Add(c);
                    continue;
                }
                char prev = Neighbour(letters, i, -1);
                char next = Neighbour(letters, i, +1);
                bool joinPrev = JoinsBoth(prev) && JoinsBefore(c);
                int nextIndex = NeighbourIndex(letters, i, +1);

                if (c == Lam && LamAlef.TryGetValue(next, out char ligature))
                {
                    shaped.Add(joinPrev ? (char)(ligature + 1) : ligature);
                    for (int k = i + 1; k < nextIndex; k++)
                        shaped.Add(letters[k]);
                    i = nextIndex;
                    continue;
                }

                bool joinNext = f.count == 4 && JoinsBefore(next);
                int offset = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                shaped.Add((char)(f.form + offset));
            }

            // Right to left: reverse the line, then put runs of left-to-right text back in their order.
            shaped.Reverse();
            var result = new StringBuilder(shaped.Count);
            int start = 0;
            while (start < shaped.Count)
            {
                if (!IsLeftToRight(shaped[start]))
                {
                    result.Append(Mirror(shaped[start]));
                    start++;
                    continue;
                }
                int end = start;
                while (end + 1 < shaped.Count && (IsLeftToRight(shaped[end + 1]) ||
                       (shaped[end + 1] == ' ' && end + 2 < shaped.Count && IsLeftToRight(shaped[end + 2]))))
                    end++;
                for (int k = end; k >= start; k--)
                    result.Append(shaped[k]);
                start = end + 1;
            }
            return result.ToString();
        }

        private static int NeighbourIndex(List<char> letters, int i, int step)
        {
            int j = i + step;
            while (j >= 0 && j < letters.Count && IsTashkeel(letters[j]))
                j += step;
            return j;
        }

        private static char Neighbour(List<char> letters, int i, int step)
        {
            int j = NeighbourIndex(letters, i, step);
            return j >= 0 && j < letters.Count ? letters[j] : '\0';
        }

        private static bool IsLeftToRight(char c)
        {
            return char.IsDigit(c) || (char.IsLetter(c) && c < '\u0590');
        }

        private static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }
    }
}
