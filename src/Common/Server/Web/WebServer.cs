/*
 * Sends server calls as form posts, runs one coroutine per call, and tracks the live connections
 * so they can all be cancelled. A Connection builds its form, opens the request's status window,
 * posts to the page, and polls progress every frame under a timeout. It then passes the text
 * between the START and END markers to the Request. Aborts go through Request.Abort, which sets
 * the flag that ends polling, and every connection removes itself when its coroutine ends.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine;
using static Common.Server.Web.WebServer.AbortReason;

namespace Common.Server.Web
{
    public class WebServer : MonoBehaviour
    {
        /// <summary>
        /// Measured in seconds of unscaled time, so a paused time scale does not stop the timeout.
        /// </summary>
        private const int connectionTimeout = 12;
        public static WebServer main;
        private readonly List<Connection> connections = new List<Connection>(1);

        private void Awake() => main = this;

        public void AbortAllConnections()
        {
            // Cancelation aborts without an error message. The coroutines still run to their end
            // and call Remove, which finds nothing after Clear.
            connections.ForEach(connection => connection.Abort(Cancelation));
            connections.Clear();
        }

        public void CreateConnection(string page, Request request, params IArgument[] arguments)
        {
            var connection = new Connection(request, arguments);
            connections.Add(connection);
            StartCoroutine(connection.Begin(page, () => connections.Remove(connection)));
        }

        public void CreateConnection(string page, Request request, CommandBuilder commandBuilder, params IArgument[] arguments)
        {
            var args = new List<IArgument>(arguments)
            {
                commandBuilder.Command,
                commandBuilder.Queries
            };
            CreateConnection(page, request, args.ToArray());
        }

        public static Argument SetCommands(string value) => new Argument("commands", value);

        public static Argument GetLog(int value = -1) => new Argument("log", value);

        public static Argument SetOperationId(int value) => new Argument("operationId", value);

        public static ArgumentArray SetQueries(string[] values) => new ArgumentArray("query", values);

        /// <summary>
        /// Sets only the first query field, using the same name that ArgumentArray gives index 0.
        /// </summary>
        public static Argument SetQuery(string value) => new Argument("query0", value);

        private class Connection
        {
            private readonly Request request;
            private IConnectionController controller;
            private WWWForm form;
            private UnityWebRequest www;

            public Connection(Request request, IArgument[] arguments)
            {
                this.request = request;
                CreateForm(arguments);
            }

            public IEnumerator Begin(string page, Action onEnd)
            {
                var wait = new WaitForEndOfFrame();
                ShowConnectionStatus();
                // When Device.InternetConnection is false the request aborts before any web
                // request exists, which is why Abort uses www?.
                if (!Device.InternetConnection)
                {
                    Abort(InternetConnectionError);
                    onEnd();
                    yield break;
                }
                // The address is a setting: GAME_SERVER_URL, else the game's server.
                var location = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-server.example/Develop";
                www = UnityWebRequest.Post($"{location}/{page}.php", form);
                www.SendWebRequest();
                var connectionTime = 0f;
                // The loop also ends when the request is aborted, either by the timeout here or by
                // AbortAllConnections.
                while (!www.isDone && !request.aborted)
                {
                    // Averages the two values: with the upload done and nothing downloaded, the
                    // reported progress is 0.5.
                    UpdateConnectionStatus((www.uploadProgress + www.downloadProgress) / 2);
                    // Abort sets request.aborted, so the loop exits at its next check, one frame
                    // later.
                    if (connectionTime > connectionTimeout)
                        Abort(ConnectionTimeout);
                    connectionTime += Time.unscaledDeltaTime;
                    yield return wait;
                }
                // Aborted requests skip parsing, because their callbacks already ran in
                // Request.Abort.
                if (!request.aborted)
                {
                    HideConnectionStatus();
                    var text = GetText(www.downloadHandler.text);
                    // Missing markers come back as this same string. A malformed reply and a reply
                    // equal to it therefore both abort the request instead of completing it.
                    if (text == "Błąd")
                        request.Abort();
                    else
                        request.Complete(text);
                }
                www.Dispose();
                onEnd();
            }

            private string GetText(string text)
            {
                // Uses the first occurrence of each marker, so "x<!--START-->ok<!--END-->y" yields
                // "ok".
                var startSignIndex = text.IndexOf("<!--START-->");
                var endSignIndex = text.IndexOf("<!--END-->");
                if (startSignIndex < 0 || endSignIndex < 0)
                    return "Błąd";
                var startSignLength = "<!--START-->".Length;
                return text[(startSignIndex + startSignLength)..endSignIndex];
            }

            private void HideConnectionStatus() => controller?.CloseConnectionStatus();

            /// <summary>
            /// The factory runs here, so the status window opens only when the coroutine starts. A
            /// null factory leaves controller null, which turns every status call into a no-op.
            /// </summary>
            private void ShowConnectionStatus() => controller = request.openConnectionStatus?.Invoke();

            private void ThrowConnectionError(string error)
            {
                HideConnectionStatus();
                controller?.ThrowConnectionError(error);
            }

            private void UpdateConnectionStatus(float progress) => controller?.UpdateConnectionStatus(progress);

            private void CreateForm(IArgument[] arguments)
            {
                form = new WWWForm();
                // The hash field is added before any of the caller's arguments.
                form.AddField("hash", OtherUtils.Md5Sum("CONTROL_PANEL_SECRET"));
                foreach (var argument in arguments)
                    argument.Write(form);
            }

            public void Abort(AbortReason abortReason)
            {
                // Cancelation stays silent; any other reason shows its enum name, passed through
                // StringUtils, before the request aborts.
                if (abortReason != Cancelation)
                    ThrowConnectionError(StringUtils.AddSpaceBetweenCapitalLetters(abortReason.ToString()));
                request.Abort();
                www?.Abort();
            }
        }

        public enum AbortReason { InternetConnectionError, ConnectionTimeout, Cancelation }

        public class Argument : IArgument
        {
            private readonly string name;
            private readonly string text;
            private readonly int number;

            public Argument(string name, string text)
            {
                this.name = name;
                this.text = text;
            }

            public Argument(string name, int number)
            {
                this.name = name;
                this.number = number;
            }

            public void Write(WWWForm form)
            {
                // A null or empty text falls back to the number, so an Argument built with ""
                // sends 0.
                if (string.IsNullOrEmpty(text))
                    form.AddField(name, number);
                else
                    form.AddField(name, text);
            }
        }

        public class ArgumentArray : IArgument
        {
            private readonly string name;
            private readonly string[] values;

            public ArgumentArray(string name, string[] values)
            {
                this.name = name;
                this.values = values;
            }

            public void Write(WWWForm form)
            {
                // Values ["a","b"] under the name "query" become the fields query0 and query1.
                for (var i = 0; i < values.Length; i++)
                    form.AddField($"{name}{i}", values[i]);
            }
        }

        /// <summary>
        /// Writes its nested arguments in order, so a group of arguments can be passed as one.
        /// </summary>
        public class ArgumentContainer : IArgument
        {
            private readonly IArgument[] arguments;

            public ArgumentContainer(params IArgument[] arguments) => this.arguments = arguments;

            public void Write(WWWForm form)
            {
                foreach (var argument in arguments)
                    argument.Write(form);
            }
        }

        public interface IArgument { void Write(WWWForm form); }
    }
}
