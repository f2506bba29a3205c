/*
 * Accumulates query strings plus a compact command string that refers to them by index. Both are
 * later sent as the commands field and the numbered query fields.
 */
using System.Text;
using System.Collections.Generic;

namespace Common.Server.Web
{
    public class CommandBuilder
    {
        public WebServer.ArgumentArray Queries => WebServer.SetQueries(queries.ToArray());
        public WebServer.Argument Command => WebServer.SetCommands(command.ToString());
        private readonly List<string> queries = new List<string>(2);
        private readonly StringBuilder command = new StringBuilder();
        private int queriesAmount;

        /// <summary>
        /// The index is appended as plain digits: calling Add, Add, then If gives the commands
        /// "01i2" with queries 0 to 2.
        /// </summary>
        public int Add(string query)
        {
            queries.Add(query);
            command.Append(queriesAmount);
            return queriesAmount++;
        }

        public void ReturnFalse() => command.Append('f');

        public void If(string query)
        {
            command.Append('i');
            Add(query);
        }

        public void Else() => command.Append('e');

        public void Quit() => command.Append('q');

        /// <summary>
        /// Lists only the queries, one per line, without the command string.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            queries.ForEach(query => stringBuilder.AppendLine(query));
            return stringBuilder.ToString();
        }
    }
}
