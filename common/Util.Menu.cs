/*
 * Formats save slot timestamps and turns formula text into tokens and then into reverse Polish
 * notation. ParseFormula splits and lowercases the text and rewrites unary minus as binary
 * operations. SortToRPN reorders those tokens with a shunting-yard pass and keeps function names
 * and commas for whatever evaluates the result. The calls go in that order, since SortToRPN
 * expects tokens already rewritten by ParseFormula.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mellero.Common.GameData;

namespace Mellero.Common
{
    public static partial class Util
    {
        /// <summary>
        /// Names that SortToRPN treats as functions; they match because ParseFormula lowercases
        /// every word.
        /// </summary>
        private static readonly string[] FUNCTIONS = { "min", "max", "rand" };

        // "<date> <time>" of the save in that slot, empty when the slot is unused
        public static string getSaveDate(int index, bool withSeconds)
        {
            // Uses the file's last write time, not the saveDate stored inside the save.
            var path = GameDataManager.GetSavePath(index);
            if (!File.Exists(path))
            {
                return "";
            }
            // Local time formatted with the invariant culture, so the result keeps the yyyy/MM/dd
            // HH:mm form whatever the system locale is.
            var time = File.GetLastWriteTime(path);
            return time.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + " " +
                time.ToString(withSeconds ? "HH:mm:ss" : "HH:mm", CultureInfo.InvariantCulture);
        }

        public static bool TryParse(string text, ref float result)
        {
            float value;
            // With the invariant culture, "1.5" parses and "1,5" fails; on failure result is left
            // unchanged.
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                result = value;
                return true;
            }
            return false;
        }

        private static bool isOperator(string word)
        {
            return word == "+" || word == "-" || word == "*" || word == "/" || word == "%";
        }

        private static int precedence(string op)
        {
            // Only called with operators: + and - get 1 and the rest get 2, so *, / and % bind
            // tighter.
            return op == "+" || op == "-" ? 1 : 2;
        }

        // splits a formula into numbers, names (a.hp, b.mhp...), functions (min, max, rand), operators, parentheses and commas
        public static List<string> ParseFormula(string formula)
        {
            var words = new List<string>();
            if (string.IsNullOrEmpty(formula))
            {
                return words;
            }
            var current = new StringBuilder();
            Action flush = () =>
            {
                if (current.Length > 0)
                {
                    // Lowercasing makes "A.HP" and "a.hp" the same token.
                    words.Add(current.ToString().ToLowerInvariant());
                    current.Clear();
                }
            };
            foreach (char c in formula)
            {
                if (char.IsWhiteSpace(c))
                {
                    flush();
                }
                else if ("+-*/%(),".IndexOf(c) >= 0)
                {
                    flush();
                    var prev = words.Count == 0 ? null : words[words.Count - 1];
                    // A minus right after *, / or % is a sign. "a*-b" becomes a * ( 0 - 1 ) * b,
                    // while "a%-b" simply drops the minus and becomes a % b.
                    if (c == '-' && (prev == "*" || prev == "/" || prev == "%"))
                    {
                        // a sign after *, /: apply (0 - 1) with the same operator; the sign of a divisor does not change a remainder
                        if (prev != "%")
                        {
                            words.AddRange(new[] { "(", "0", "-", "1", ")", prev });
                        }
                        continue;
                    }
                    // A minus at the start, after an operator, after "(" or after "," becomes 0
                    // minus the operand: "-a" gives 0 - a.
                    if (c == '-' && (prev == null || isOperator(prev) || prev == "(" || prev == ","))
                    {
                        // a sign: subtract from 0
                        words.Add("0");
                    }
                    words.Add(c.ToString());
                }
                else
                {
                    // Anything that is neither whitespace nor a listed symbol builds up the
                    // current word, so a.hp stays one token, dot included.
                    current.Append(c);
                }
            }
            // Emits the last word, which has no following separator to flush it.
            flush();
            return words;
        }

        // reorders the words of ParseFormula into reverse Polish notation (shunting-yard); commas stay as delimiters
        public static List<string> SortToRPN(List<string> words)
        {
            var output = new List<string>();
            var stack = new Stack<string>();
            foreach (var word in words)
            {
                // Function names and "(" wait on the stack until their closing parenthesis.
                if (Array.IndexOf(FUNCTIONS, word) >= 0 || word == "(")
                {
                    stack.Push(word);
                }
                else if (word == ",")
                {
                    // Pops the operators of the finished argument, then writes the comma itself so
                    // argument boundaries stay in the output.
                    while (stack.Count > 0 && stack.Peek() != "(")
                    {
                        output.Add(stack.Pop());
                    }
                    output.Add(word);
                }
                else if (word == ")")
                {
                    // Pops up to the matching "(" and drops it; a function beneath then follows
                    // its arguments. For example, min ( a , b + 1 ) gives a , b 1 + min.
                    while (stack.Count > 0 && stack.Peek() != "(")
                    {
                        output.Add(stack.Pop());
                    }
                    // A ")" without a matching "(" pops nothing more and is dropped.
                    if (stack.Count > 0)
                    {
                        stack.Pop();
                    }
                    if (stack.Count > 0 && Array.IndexOf(FUNCTIONS, stack.Peek()) >= 0)
                    {
                        output.Add(stack.Pop());
                    }
                }
                else if (isOperator(word))
                {
                    // Using >= makes equal precedence left-associative: a - b - c gives a b - c -.
                    // With the sign rewrite, 2 * ( 0 - 1 ) * 3 gives 2 0 1 - * 3 *, which is -6.
                    while (stack.Count > 0 && isOperator(stack.Peek()) && precedence(stack.Peek()) >= precedence(word))
                    {
                        output.Add(stack.Pop());
                    }
                    stack.Push(word);
                }
                else
                {
                    output.Add(word);
                }
            }
            // Remaining operators and function names are appended, and an unmatched "(" is
            // dropped.
            while (stack.Count > 0)
            {
                var word = stack.Pop();
                if (word != "(")
                {
                    output.Add(word);
                }
            }
            return output;
        }
    }
}
