// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers (views call
// view model methods that take event args or list items through cal:Message.Attach). This part
// only reads the text; it uses no WPF type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Caliburn.Micro
{
    /// <summary>
    /// One trigger of a Message.Attach text: on the event, call the method with the parameters.
    /// </summary>
    internal sealed class ParsedMessage
    {
        public ParsedMessage(string eventName, string methodName, IReadOnlyList<MessageParameter> parameters)
        {
            EventName = eventName;
            MethodName = methodName;
            Parameters = parameters;
        }

        /// <summary>The event's name, or null for the element's default event.</summary>
        public string EventName { get; }

        public string MethodName { get; }

        public IReadOnlyList<MessageParameter> Parameters { get; }
    }

    internal enum MessageParameterKind
    {
        /// <summary>$eventArgs, $dataContext, $source, $this or $view (Text is lower case).</summary>
        Special,

        /// <summary>A quoted string, a number or true/false (Text is the value, without quotes).</summary>
        Literal,

        /// <summary>A named element, or a property of one: <c>Name</c> or <c>Name.Property</c>.</summary>
        Element,
    }

    internal sealed class MessageParameter
    {
        public MessageParameter(MessageParameterKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public MessageParameterKind Kind { get; }

        public string Text { get; }

        public override string ToString() => Kind + ":" + Text;
    }

    /// <summary>
    /// Reads Message.Attach texts. The text is one or more triggers separated by <c>;</c>, each
    /// <c>[Event EventName] = [Action Method(p1, p2)]</c>, or just <c>[Action Method(p1)]</c> or
    /// <c>Method(p1)</c> for the element's default event. The parentheses may be left out when
    /// there are no parameters. Keywords and <c>$</c> names are read without regard to case.
    /// </summary>
    internal static class MessageParser
    {
        static readonly string[] SpecialNames = { "$eventargs", "$datacontext", "$source", "$this", "$view" };

        /// <exception cref="FormatException">The text is not in that form.</exception>
        public static IReadOnlyList<ParsedMessage> Parse(string text)
        {
            var messages = new List<ParsedMessage>();
            if (string.IsNullOrWhiteSpace(text))
                return messages;

            foreach (var part in SplitOutside(text, ';'))
            {
                if (part.Trim().Length == 0)
                    continue;
                messages.Add(ParseOne(part.Trim(), text));
            }
            return messages;
        }

        static ParsedMessage ParseOne(string part, string whole)
        {
            string eventName = null;
            var action = part;

            if (StartsWithKeyword(part, "Event"))
            {
                var close = part.IndexOf(']');
                if (close < 0)
                    throw Error(whole, "[Event has no closing ]");
                eventName = part.Substring(1 + "Event".Length, close - 1 - "Event".Length).Trim();
                if (!IsIdentifier(eventName, allowDots: true))
                    throw Error(whole, $"'{eventName}' is not an event name");

                action = part.Substring(close + 1).TrimStart();
                if (!action.StartsWith("=", StringComparison.Ordinal))
                    throw Error(whole, "= expected after [Event " + eventName + "]");
                action = action.Substring(1).Trim();
            }

            if (StartsWithKeyword(action, "Action"))
            {
                if (!action.EndsWith("]", StringComparison.Ordinal))
                    throw Error(whole, "[Action has no closing ]");
                action = action.Substring(1 + "Action".Length, action.Length - 2 - "Action".Length).Trim();
            }
            else if (action.StartsWith("[", StringComparison.Ordinal))
            {
                throw Error(whole, "[Event or [Action expected");
            }

            var parameters = new List<MessageParameter>();
            var methodName = action;
            var open = action.IndexOf('(');
            if (open >= 0)
            {
                if (!action.EndsWith(")", StringComparison.Ordinal))
                    throw Error(whole, "the parameter list has no closing )");
                methodName = action.Substring(0, open).Trim();
                var inside = action.Substring(open + 1, action.Length - open - 2);
                if (inside.Trim().Length > 0)
                {
                    foreach (var parameter in SplitOutside(inside, ','))
                        parameters.Add(ParseParameter(parameter.Trim(), whole));
                }
            }

            if (!IsIdentifier(methodName, allowDots: false))
                throw Error(whole, $"'{methodName}' is not a method name");

            return new ParsedMessage(eventName, methodName, parameters);
        }

        static MessageParameter ParseParameter(string text, string whole)
        {
            if (text.Length == 0)
                throw Error(whole, "empty parameter");

            if (text[0] == '\'')
            {
                if (text.Length < 2 || text[text.Length - 1] != '\'')
                    throw Error(whole, $"the string {text} has no closing quote");
                return new MessageParameter(MessageParameterKind.Literal, text.Substring(1, text.Length - 2));
            }

            if (text[0] == '$')
            {
                var lower = text.ToLowerInvariant();
                if (!SpecialNames.Contains(lower))
                    throw Error(whole, $"unknown parameter {text} (known: $eventArgs, $dataContext, $source, $this, $view)");
                return new MessageParameter(MessageParameterKind.Special, lower);
            }

            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
                return new MessageParameter(MessageParameterKind.Literal, text.ToLowerInvariant());

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return new MessageParameter(MessageParameterKind.Literal, text);

            if (IsIdentifier(text, allowDots: true))
                return new MessageParameter(MessageParameterKind.Element, text);

            throw Error(whole, $"cannot read the parameter {text}");
        }

        /// <summary>
        /// <c>[Keyword</c> followed by white space, in any case.
        /// </summary>
        static bool StartsWithKeyword(string text, string keyword)
        {
            return text.Length > keyword.Length + 1
                && text[0] == '['
                && string.Compare(text, 1, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                && char.IsWhiteSpace(text[keyword.Length + 1]);
        }

        static bool IsIdentifier(string text, bool allowDots)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (var part in allowDots ? text.Split('.') : new[] { text })
            {
                if (part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_'))
                    return false;
                if (!part.All(c => char.IsLetterOrDigit(c) || c == '_'))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits at the separator where it is outside quotes, parentheses and brackets.
        /// </summary>
        static IEnumerable<string> SplitOutside(string text, char separator)
        {
            var current = new StringBuilder();
            var depth = 0;
            var quoted = false;
            foreach (var c in text)
            {
                if (c == '\'')
                    quoted = !quoted;
                else if (!quoted && (c == '(' || c == '['))
                    depth++;
                else if (!quoted && (c == ')' || c == ']'))
                    depth--;
                else if (!quoted && depth == 0 && c == separator)
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            yield return current.ToString();
        }

        static FormatException Error(string text, string what)
        {
            return new FormatException($"Message.Attach \"{text}\": {what}.");
        }
    }
}
