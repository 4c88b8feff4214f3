/*
 * Cuts text into receipt lines of at most 26 characters. It does this by truncation, by a two-way
 * split, or by repeatedly splitting every string in a sequence until none is longer than the
 * limit.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions
{
    /// <summary>
    /// Методы расширения для выполнения операций с подстрокой
    /// </summary>
    internal static class SubStringExtensions
    {
        /// <summary>
        /// Максимальная длина строки
        /// </summary>
        internal const int MAX_LENGTH_STRING = 26;

        /// <summary>
        /// Обрезает строку
        /// </summary>
        internal static string SubStrMaxLength(this string str)
        {
            // A null string passes through unchanged because the null-conditional comparison is
            // false.
            if (str?.Length > MAX_LENGTH_STRING)
            {
                return str.Substring(0, MAX_LENGTH_STRING);
            }
            return str;
        }

        /// <summary>
        /// Обрезает строку по словам
        /// </summary>
        internal static void SplitWord(this string word,
            bool limitSecondWordLength,
            out string firstWord,
            out string secondWord)
        {
            firstWord = word;
            secondWord = string.Empty;

            if (firstWord.Length <= MAX_LENGTH_STRING)
            {
                return;
            }

            // The second part's length is whatever follows the first 26 characters. With
            // limitSecondWordLength it is capped at 26, so a 60-character word gives parts of 26
            // and 26 characters and the last 8 are not returned. Without the cap, the parts are 26
            // and 34 characters.
            var subFirstIndex = word.Length - MAX_LENGTH_STRING;
            if (subFirstIndex > MAX_LENGTH_STRING & limitSecondWordLength)
            {
                subFirstIndex = MAX_LENGTH_STRING;
            }
            firstWord = word.Substring(0, MAX_LENGTH_STRING);
            secondWord = word.Substring(MAX_LENGTH_STRING, subFirstIndex);
        }

        /// <summary>
        /// Обрезает строку
        /// </summary>
        internal static IEnumerable<string> Substring(this IEnumerable<string> strings)
        {
            // Order is kept: a 60-character string becomes 26 and 34 characters on the first pass,
            // then 26, 26 and 8 after the recursive pass.
            var subStrings = new List<string>();

            foreach (var text in strings)
            {
                if (text.Length > MAX_LENGTH_STRING)
                {
                    SplitWord(text, false, out string firstPart, out string secondPart);
                    subStrings.Add(firstPart);
                    subStrings.Add(secondPart);
                }
                else
                {
                    subStrings.Add(text);
                }
            }
            strings = subStrings;
            // Each pass shortens every overlong string by 26 characters, so the recursion ends.
            if (strings.Any(x => x.Length > MAX_LENGTH_STRING))
            {
                strings = Substring(strings);
            }

            return strings;
        }
    }
}
