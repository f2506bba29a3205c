/*
 * Callback contract for reporting connection progress as a float, reporting a connection error as
 * a string, and closing the connection status.
 */
namespace Common.Server.Web
{
    public interface IConnectionController
    {
        void CloseConnectionStatus();
        void ThrowConnectionError(string error);
        void UpdateConnectionStatus(float progress);
    }
}
