/*
 * Word-wraps text in two steps. ParseWords cuts a string into tokens: runs of word characters,
 * single break marks, single spaces or tabs, and line breaks. It does this by asking each strategy
 * in list order whether it can handle the current character. BuildLines then packs those tokens
 * greedily into lines no wider than a given width. ParseWords leaves every Width at zero, so the
 * caller must set each word's Width between the two calls for any wrapping to happen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace NORLETEC.Framework.Utilities
{
    class TextParser
    {
        /// <summary>
        /// One token from ParseWords; the properties below read Text.Length directly, so Text must
        /// be set.
        /// </summary>
        [DebuggerDisplay("{Width}: '{Text}'")]
        public class Word
        {
            public string Text { get; set; }
            public double Width { get; set; }

            /// <summary>
            /// Out-of-range indexes, negative or past the end, yield '\0' instead of throwing.
            /// </summary>
            public char this[int index] {
                get
                {
                    if (0 > index)
                    {
                        return '\0';
                    }
                    if(index >= Text.Length)
                    {
                        return '\0';
                    }
                    return Text[index];
                }
            }

            public bool IsNewLine
            {
                get 
                {
                    // Only a '\n' token counts as a line break; NewLineStrategy folds "\r\n" into
                    // "\n" but leaves a lone '\r' as "\r", which this does not treat as a new
                    // line.
                    return (Text.Length > 0 && '\n' == Text[0]);
                }
            }

            public bool IsWhitespace
            {
                get
                {
                    return (Text.Length>0 && (' ' == Text[0] || '\t' == Text[0]));
                }
            }

            public int CharacterCount
            {
                get { return Text.Length; }
            }
        }        
        
        #region Strategies

        
        /// <summary>
        /// Together the four CanHandle tests cover every character, since WordStrategy takes
        /// whatever the other three reject, so ParseWords always finds a strategy for this list.
        /// </summary>
        private IList<Strategy> _strategies = new List<Strategy>() { new WordStrategy(), new WordBreakStrategy(), new WhitespaceStrategy(), new NewLineStrategy()};

        abstract class Strategy
        {
            public abstract bool CanHandle(char chr);
            /// <summary>
            /// Handle must advance currentPos by at least one character, or ParseWords would never
            /// move past the current position.
            /// </summary>
            public abstract string Handle(string text, ref int currentPos);

            protected static bool IsWhiteSpace(char chr)
            {
                return ' ' == chr || '\t' == chr;
            }

            private static bool IsCarriageReturn(char chr)
            {
                return '\r' == chr;
            }

            private static bool IsLineFeed(char chr)
            {
                return '\n' == chr;
            }

            protected static bool IsCarriageReturnOrLineFeed(char chr)
            {
                return IsCarriageReturn(chr) || IsLineFeed(chr);
            }

            protected static bool IsWordBreaking(char chr)
            {
                return ('-' == chr || ',' == chr || '.' == chr);
            }
        }

        class WordStrategy : Strategy
        {

            public override bool CanHandle(char chr)
            {
                return !IsWhiteSpace(chr) && !IsCarriageReturnOrLineFeed(chr) && !IsWordBreaking(chr);
            }

            /// <summary>
            /// The first character is taken unconditionally, then the token grows until a space,
            /// tab, line break or break mark; e.g. "well-known" becomes "well", "-", "known".
            /// </summary>
            public override string Handle(string text, ref int currentPos)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(text[currentPos++]);
                while(currentPos < text.Length)
                {
                    char currentChar = text[currentPos];
                    if(IsWhiteSpace(currentChar) || IsCarriageReturnOrLineFeed(currentChar) || IsWordBreaking(currentChar))
                    {
                        break;
                    }
                    sb.Append(currentChar);
                    currentPos++;
                }

                return sb.ToString();
            }
        }

        class WordBreakStrategy : Strategy
        {
            public override bool CanHandle(char chr)
            {
                return IsWordBreaking(chr);
            }

            /// <summary>
            /// Each break mark is its own one-character token, so a line may end right after it.
            /// </summary>
            public override string Handle(string text, ref int currentPos)
            {
                return text[currentPos++].ToString();
            }
        }

        class WhitespaceStrategy : Strategy
        {
            public override bool CanHandle(char chr)
            {
                return IsWhiteSpace(chr);
            }

            public override string Handle(string text, ref int currentPos)
            {
                // Each space or tab is its own token, which lets GetNextLine drop them one at a
                // time at the start of a line.
                return text[currentPos++].ToString();
            }
        }

        class NewLineStrategy : Strategy
        {
            public override bool CanHandle(char chr)
            {
                return IsCarriageReturnOrLineFeed(chr);
            }

            public override string Handle(string text, ref int currentPos)
            {
                string word = text[currentPos++].ToString();
                // A "\r\n" pair becomes one "\n" token, so "a\r\nb" yields "a", "\n", "b" rather
                // than two breaks.
                if('\r' == word[0] && currentPos < text.Length && '\n' == text[currentPos])
                {
                    word = '\n'.ToString();
                    currentPos++;
                }
                return word;
            }
        }


        #endregion



        /// <summary>
        /// Returns the tokens in input order with Width left at 0; an empty string gives an empty
        /// list.
        /// </summary>
        public IList<Word> ParseWords(string text)
        {
            IList<Word> words = new List<Word>();

            int pos = 0;
            while (pos < text.Length)
            {
                string word = string.Empty;
                char chr = text[pos];
                bool handled = false;
                // The first strategy that accepts the character consumes the token and advances
                // pos.
                foreach (var strategy in _strategies)
                {
                    if (strategy.CanHandle(chr))
                    {
                        word = strategy.Handle(text, ref pos);
                        handled = true;

                        break;
                    }
                }

                if(!handled)
                {
                    throw new InvalidOperationException(string.Format("Unable to parse words for text: '{0}'", text));
                }

                words.Add(new Word() { Text = word });
            }

            return words;
        }

        /// <summary>
        /// With a positive lineWidth each GetNextLine call consumes at least one word, so the loop
        /// ends; e.g. tokens of "a\n\nb" give the lines "a", "" and "b".
        /// </summary>
        public IEnumerable<string> BuildLines(IList<Word> words, int lineWidth)
        {
            List<string> lines = new List<string>();

            int wordIndex = 0;
            while(wordIndex < words.Count)
            {
                string line = GetNextLine(words, lineWidth, ref wordIndex);
                lines.Add(line);
            }

            return lines;
        }

        /// <summary>
        /// Example with lineWidth 10 and widths "ab"=4, " "=1, "cd"=4, " "=1, "ef"=4: the first
        /// four reach exactly 10, since only going over stops a word, and give "ab cd "; the next
        /// call returns "ef".
        /// </summary>
        private string GetNextLine(IList<Word> words, int lineWidth, ref int wordIndex)
        {

            string nextLine = string.Empty;
            double lineWidthSoFar = 0.0d;

            // Quit if our line index is out-of-bound
            if (wordIndex >= words.Count)
            {
                return string.Empty;
            }

            // A new line at the start gives an empty line
            if (words[wordIndex].IsNewLine)
            {
                // The break is consumed here, so two breaks in a row produce one empty line.
                wordIndex++;
                return string.Empty;
            }

            // Add as many words as can fit on the line
            while (wordIndex < words.Count && lineWidthSoFar < lineWidth)
            {
                Word word = words[wordIndex++];

                // Stop at new line
                if (word.IsNewLine)
                {
                    // The break was already consumed by the increment above, so the next line
                    // starts after it.
                    break;
                }

                // Ignore spaces at the beginning of a line
                else if (string.IsNullOrEmpty(nextLine) && word.IsWhitespace)
                {
                    // Skipped leading spaces add no width to the line.
                    continue;
                }

                // If this word exceeds the line size, it starts the next line,
                // unless it is alone on the line; then just return it
                else if (lineWidthSoFar + word.Width > lineWidth)
                {
                    // A word wider than the whole line is returned on its own, and it is not
                    // repeated because wordIndex has already moved past it.
                    if (string.IsNullOrEmpty(nextLine))
                    {
                        nextLine = word.Text;
                        break;
                    }
                    // Steps back so the word that did not fit begins the next line.
                    wordIndex--;
                    break;
                }

                // Otherwise, add the word to the list
                nextLine += word.Text;
                lineWidthSoFar += word.Width;
            }
            return nextLine;
        }

    }
}
