/*
 * Splits template text into tokens: text outside square brackets becomes text tokens, text inside
 * becomes command tokens, and a backslash makes the next character literal. The walker position,
 * escape flag and command flag are shared by the helpers as Parse walks one character at a time,
 * and Parse resets them first, so it can run again. Nested or unbalanced brackets throw
 * TemplateException.
 */
using System.Collections.Generic;
using System.Text;
using Limilabs.Parsers;

namespace Limilabs.Mail.Templates
{
    class TemplateToken
    {
        public string Text { get; private set; }
        public bool IsCommand { get; private set; }

        public static TemplateToken CreateText(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new TemplateException("Empty text token found");

            return new TemplateToken() {Text = text, IsCommand = false};
        }

        public static TemplateToken CreateCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
                throw new TemplateException("Empty expression found '[]'");

            return new TemplateToken() { Text = command, IsCommand = true };
        }
    }

    class TemplateParser
    {
        protected readonly StringWalker _walker;
        bool _command;
        bool _escaped;
        StringBuilder _current;
        List<TemplateToken> _list;
        
        public TemplateParser(string text)
        {
            _walker = new StringWalker(text);
        }
        
        /// <summary>
        /// On a backslash it steps once more and flags the next character as escaped, so \[ yields
        /// a literal [ and \\ one backslash; a trailing backslash ends the walk and is not
        /// appended.
        /// </summary>
        bool MoveOneForward()
        {
            if (!_walker.MoveOneForward())
                return false;

            if (EscapeAtIndex())
            {
                _escaped = true;
                return _walker.MoveOneForward();
            }

            _escaped = false;
            return true;
        }

        public List<TemplateToken> Parse()
        {
            ResetParser();

            while (MoveOneForward())
            {
                if (!_escaped)
                {
                    if (CommandStart())
                    {
                        if (_command)
                            throw new TemplateException("[ inside command. E.g. '[some[command]'");
                        // Flushes the text gathered so far before switching mode: "Hi [name]!"
                        // gives text "Hi ", command "name", text "!".
                        AddToken();
                        _command = true;
                        continue;
                    }

                    if (CommandEnd())
                    {
                        if (!_command)
                            throw new TemplateException("] found without finding [ first. E.g. 'some]text'");
                        AddToken();
                        _command = false;
                        continue;
                    }
                }

                _current.Append(_walker.CharAtIndex);
            }

            // An unclosed bracket at the end throws; otherwise the trailing text is flushed.
            if (_command)
                throw new TemplateException("] was not found. E.g. '[command'");

            AddToken();

            return _list;
        }

        void ResetParser()
        {
            _list = new List<TemplateToken>();
            _current = new StringBuilder();
            _walker.Reset();
        }

        void AddToken()
        {
            var text = _current.ToString();

            // An empty buffer adds no token, so [] or a template starting with [ produces nothing
            // here.
            if (text != "")
                _list.Add(CreateTemplateToken(text, _command));

            _current.Length = 0;
        }

        static TemplateToken CreateTemplateToken(string text, bool com)
        {
            if (com)
                return TemplateToken.CreateCommand(text);
            return TemplateToken.CreateText(text);
        }

        bool EscapeAtIndex()
        {
            return IsCharAtIndex('\\');
        }

        bool CommandStart()
        {
            return IsCharAtIndex('[');
        }

        bool CommandEnd()
        {
            return IsCharAtIndex(']');
        }

        bool IsCharAtIndex(char ch)
        {
            return _walker.CharAtIndex == ch;
        }
    }
}
