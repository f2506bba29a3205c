using System;
using System.Collections.Generic;

namespace Common.Server.Web
{
    public class Response
    {
        /// <summary>
        /// Each Parser access, including Int and GetList, starts a new Parser over Text.
        /// </summary>
        public int Int => Parser.Int;
        public bool IsEmpty => Text.Length == 0;
        /// <summary>
        /// The substring can match anywhere, so "false" inside a longer reply also counts.
        /// </summary>
        public bool IsFalse => Text.Contains("false");
        public Parser Parser => new Parser(Text);
        public string Text { get; }

        public Response(string text) => Text = text;

        public List<T> GetList<T>(Func<Parser, T> func) => GetList(func, Parser);

        public List<T> GetList<T>(Func<Parser, T> func, Parser parser)
        {
            var list = new List<T>();
            // func must consume input, or the loop never reaches the end.
            while (!parser.IsEnd)
                list.Add(func(parser));
            return list;
        }
    }
}
