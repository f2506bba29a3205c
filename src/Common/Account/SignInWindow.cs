/*
 * Sign-in window that fills in stored credentials and, on submit, sends them through
 * ServerHelper.SignIn while showing a loading window. When the request completes, the nick and
 * local account are read from the response and saved with VoxelAccount.SignIn. The window then
 * closes and the account menu is refreshed. SignInResponseData parses the response in a fixed
 * order.
 */
using Common.Server.Web;
using MainMenu;
using UnityEngine;

namespace Common.Account
{
    public class SignInWindow : Window
    {
        public InputFieldHolder email, password;
        public AccountHelper accountHelper;
        public GameObject singUpWindow, resetPasswordWindow;

        protected override void OnCreate()
        {
            // The fields are overwritten only when Restore succeeds; otherwise they keep whatever
            // they already held.
            if (VoxelAccount.Restore(out string email, out string password))
            {
                this.email.Text = email;
                this.password.Text = password;
            }
        }

        public void OpenSignUpWindow()
        {
            windowsController.Create(singUpWindow);
        }

        public void OpenResetPasswordWindow()
        {
            windowsController.Create(resetPasswordWindow);
        }

        public void SignIn()
        {
            // The text is copied into locals before the request, so the callback stores the
            // submitted values even if the fields change while it waits.
            string email = this.email.Text;
            string password = this.password.Text;

            ServerHelper.SignIn(new Request(accountHelper.GetOpenLoadingWindow(windowsController))
            {
                onComplete = response => {
                    SignInResponseData data = new SignInResponseData(response);
                    VoxelAccount.SignIn(email, data.nick, password, data.localAccount);

                    // The window is closed before the menu update, which receives the same
                    // windowsController.
                    Quit();
                    AccountMenu.TryUpdateMenu(windowsController);
                }
            }, email, password);
        }

        public void Quit()
        {
            accountHelper.CloseVoxelAccountWindow(this);
        }
    }

    public class SignInResponseData
    {
        public readonly string nick;
        public readonly LocalAccount localAccount;

        /// <summary>
        /// Reads the nick as a paragraph, then an unsigned int for the local account; this order
        /// must match the response layout.
        /// </summary>
        public SignInResponseData(Response response)
        {
            Parser parser = response.Parser;
            nick = parser.Paragraph;
            localAccount = new LocalAccount(parser.UInt);
        }
    }
}
