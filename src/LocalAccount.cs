public class LocalAccount {
    public readonly int id;
    /// <summary>
    /// Each access allocates a new empty array, never a shared instance.
    /// </summary>
    public static Common.Server.Web.WebServer.Argument[] InsertAccountArguments { get { return new Common.Server.Web.WebServer.Argument[] {}; } }
    public static Common.Server.Web.WebServer.Argument[] SelectAccountArguments { get { return new Common.Server.Web.WebServer.Argument[] {}; } }

    public LocalAccount(int id) {
        this.id = id;
    }
}
