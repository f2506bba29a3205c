/*
 * Wraps requests to the shared web server for the Tofu page. Every request carries the
 * ControlPanel header for its action, and most also carry the user id, which is -1 when the player
 * is not signed in. The nested classes hold the server's field names, each prefixed with its table
 * name and "::".
 */
using Common.Server.Web;
using System.Collections.Generic;
using Argument = Common.Server.Web.WebServer.Argument;

public static class ServerHelper
{
    const string page = "Tofu";

    public static void GetHighscore(Request request, int mapId)
    {
        CreateConnection(request, "getHighscore", GetUserId(), new Argument(Score.map_id, mapId));
    }

    public static Argument GetUserId() => new Argument(Score.user_id, VoxelAccount.isSignedIn ? VoxelAccount.local.id : -1);

    public static void SetHighscore(Request request, int mapId, int time)
    {
        SetAndGetHighscore(request, mapId, time, false);
    }

    public static void SetAndGetHighscore(Request request, int mapId, int time)
    {
        SetAndGetHighscore(request, mapId, time, true);
    }

    static void SetAndGetHighscore(Request request, int mapId, int time, bool get)
    {
        // setHighscore always sends user, map and time; only SetAndGetHighscore adds get=1 to the
        // same call.
        List<Argument> arguments = new List<Argument> { GetUserId(), new Argument(Score.map_id, mapId), new Argument(Score.value, time) };
        arguments.AddRange(ControlPanel.GetHeader("setHighscore"));

        if (get)
            arguments.Add(new Argument("get", 1));

        WebServer.main.CreateConnection(page, request, arguments.ToArray());
    }

    public static void CreateConnection(Request request, string serverAction, params Argument[] arguments)
    {
        // The header arguments go after the caller's arguments, the same order SetAndGetHighscore
        // uses.
        WebServer.main.CreateConnection(page, request, arguments.AddRange(ControlPanel.GetHeader(serverAction)));
    }

    public class User
    {
        /// <summary>
        /// Prefix refers to Name declared below, which constants may do; for example, record
        /// resolves to "Tofu_STA_User::record".
        /// </summary>
        const string Prefix = Name + "::";

        public const string id = Prefix + "id";
        public const string last_login = Prefix + "last_login";
        public const string created = Prefix + "created";
        public const string record_version = Prefix + "record_version";
        public const string record = Prefix + "record";

        public const string Name = "Tofu_STA_User";
    }

    public class Score
    {
        /// <summary>
        /// For example, map_id resolves to "Tofu_STA_Score::map_id".
        /// </summary>
        const string Prefix = Name + "::";

        public const string user_id = Prefix + "user_id";
        public const string map_id = Prefix + "map_id";
        public const string value = Prefix + "value";

        public const string Name = "Tofu_STA_Score";
    }
}
