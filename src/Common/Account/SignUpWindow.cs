/*
 * Gathers the sign-up fields into SignUpData and stops without sending if they are invalid.
 * Otherwise it sends them through ServerHelper.SignUp. On completion it signs in locally using the
 * submitted credentials and the int returned by the server as the local account, then closes the
 * window and refreshes the account menu.
 */
using Common.Server.Web;
using MainMenu;

namespace Common.Account
{
    public class SignUpWindow : Window
    {
        public ResetPasswordFields resetPasswordFields;
        public InputFieldHolder nick;
        public AccountHelper accountHelper;

        public void SignUp()
        {
            SignUpData data = new SignUpData(this);
            if (!data.IsValid(nick))
                return;
            
            ServerHelper.SignUp(new Request(accountHelper.GetOpenLoadingWindow(windowsController))
            {
                onComplete = response => {
                    VoxelAccount.SignIn(data.email, data.nick, data.password, new LocalAccount(response.Int));

                    accountHelper.CloseVoxelAccountWindow(this);
                    AccountMenu.TryUpdateMenu(windowsController);
                }
            }, data);
        }
    }
}
