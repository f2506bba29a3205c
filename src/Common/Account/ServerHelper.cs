/*
 * Builds request arguments for account actions on the "VoxelAccount" page and passes them, with
 * the caller's Request, to WebServer.main.CreateConnection. Each public method lists the user
 * fields first and then appends ControlPanel.GetHeader with an action name. Sign-in and sign-up
 * also append the local account's insert and select arguments. Every field key is a shared prefix
 * plus a column name.
 */
using System.Collections.Generic;
using Common.Server.Web;

namespace Common.Account
{
    internal static class ServerHelper
    {
        private const string page = "VoxelAccount";

        /// <summary>
        /// Keys are built at compile time from Prefix, so id becomes "Voxel_Account::id" and
        /// birthDate becomes "Voxel_Account::birth_date".
        /// </summary>
        private static class User
        {
            public const string Prefix = "Voxel_Account::";
            public const string Name = "Voxel_Account";
            public const string id = Prefix + "id";
            public const string email = Prefix + "email";
            public const string nick = Prefix + "nick";
            public const string passwd = Prefix + "passwd";
            public const string birthDate = Prefix + "birth_date";
            public const string lastLogin = Prefix + "last_login";
            public const string created = Prefix + "created";
        }

        /// <summary>
        /// Sends the email, the new password and the birth date under the action "resetPassword",
        /// with no nick and no local-account arguments.
        /// </summary>
        internal static void ResetPassword(Request request, SignUpData data)
        {
            List<WebServer.Argument> args = new List<WebServer.Argument> {
                new WebServer.Argument(User.email, data.email),
                new WebServer.Argument(User.passwd, data.password),
                new WebServer.Argument(User.birthDate, data.birthDate)};
            args.AddRange(ControlPanel.GetHeader("resetPassword"));
            WebServer.main.CreateConnection(page, request, args.ToArray());
        }

        internal static void SignIn(Request request, string email, string password)
        {
            List<WebServer.Argument> args = new List<WebServer.Argument> {
                new WebServer.Argument(User.email, email),
                new WebServer.Argument(User.passwd, password)};
            args.AddRange(ControlPanel.GetHeader("signIn"));
            // Sign-in and sign-up carry the local account arguments so that one connection serves
            // both the server action and the LocalAccount insert and select.
            args.AddRange(LocalUserActions());
            WebServer.main.CreateConnection(page, request, args.ToArray());
        }

        internal static void SignUp(Request request, SignUpData data)
        {
            List<WebServer.Argument> args = new List<WebServer.Argument> {
                new WebServer.Argument(User.email, data.email),
                new WebServer.Argument(User.nick, data.nick),
                new WebServer.Argument(User.passwd, data.password),
                new WebServer.Argument(User.birthDate, data.birthDate)};
            args.AddRange(ControlPanel.GetHeader("signUp"));
            args.AddRange(LocalUserActions());
            WebServer.main.CreateConnection(page, request, args.ToArray());
        }

        /// <summary>
        /// Returns a new list on every call, holding LocalAccount.InsertAccountArguments followed
        /// by SelectAccountArguments.
        /// </summary>
        private static List<WebServer.Argument> LocalUserActions()
        {
            List<WebServer.Argument> args = new List<WebServer.Argument>();
            args.AddRange(LocalAccount.InsertAccountArguments);
            args.AddRange(LocalAccount.SelectAccountArguments);
            return args;
        }
    }
}
