/*
 * Builds the fixed header arguments for a server call: minimum version 0, the game and platform
 * fields, and the requested server action.
 */
namespace Common.Server.Web
{
    public static class ControlPanel
    {
        private const string game = "game";
        private const string minVersion = "min_version";

        public const string platform = "STA";

        public static WebServer.Argument[] GetHeader(string serverAction) => new WebServer.Argument[]
        {
            new WebServer.Argument(minVersion, 0),
            new WebServer.Argument(game, "Tofu"),
            new WebServer.Argument("platform", platform),
            new WebServer.Argument("serverAction", serverAction)
        };
    }
}
