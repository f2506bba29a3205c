/*
 * Carries a server call's callbacks and an optional status-window factory. WebServer's connection
 * finishes it through Complete or Abort, and the aborted flag ends that connection's polling loop.
 */
using System;

namespace Common.Server.Web
{
    public class Request
    {
        public readonly Func<IConnectionController> openConnectionStatus;
        public bool aborted;
        public Action onAbort;
        public Action<Response> onComplete;
        public Action<string> onError;
        public Action onFail;

        public Request() : this(null, Toast.Show) { }
        public Request(Action<string> onError) : this(null, onError) { }
        public Request(Func<IConnectionController> openConnectionStatus) : this(openConnectionStatus, Toast.Show) { }
        public Request(Func<IConnectionController> openConnectionStatus, Action<string> onError)
        {
            this.openConnectionStatus = openConnectionStatus;
            this.onError = onError;
        }

        public void Abort()
        {
            aborted = true;
            onFail?.Invoke();
            onAbort?.Invoke();
        }

        public void Complete(string text)
        {
            // A leading newline marks a server error: "\nBad email" calls onFail, then onError
            // with "Bad email". Any other text, even empty text, goes to onComplete.
            if (text.Length > 0 && text[0] == '\n')
            {
                onFail?.Invoke();
                onError?.Invoke(text[1..]);
                return;
            }
            onComplete?.Invoke(new Response(text));
        }
    }
}
