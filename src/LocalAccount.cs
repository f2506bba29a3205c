/*
 * Holds an account's integer id, fixed at construction, and exposes empty argument arrays for
 * account insert and select.
 */
using Common.Server.Web;

public class LocalAccount {
    public readonly int id;
    /// <summary>
    /// Each read builds a new empty array, so callers never share one instance.
    /// </summary>
    public static WebServer.Argument[] InsertAccountArguments { get { return new WebServer.Argument[] {}; } }
    public static WebServer.Argument[] SelectAccountArguments { get { return new WebServer.Argument[] {}; } }

    public LocalAccount(int id) {
        this.id = id;
    }
}
