/*
 * Drives the account button: at start it tries to sign in with stored credentials, then rebuilds
 * its window controller to match the signed-in state, and clicks open either the menu items or the
 * sign-in window. UpdateMenu must run before clicks do anything, because it creates the controller
 * and sets active.
 */
using Common.Server.Web;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Account
{
    public class AccountMenu : MonoBehaviour
    {
        public GameObject signInWindow;
        public GameObject menuItems;
        public Text text;
        private Transform canvas;
        private WindowsController windowsController;
        private bool active;

        public void Begin(Transform canvas)
        {
            this.canvas = canvas;
            SignIn(this);
        }

        /// <summary>
        /// Static and null-tolerant so it can run without a menu, and Unity's bool check also skips
        /// a destroyed menu. On an error response Request.Complete calls onFail before onError, so
        /// the menu is rebuilt before LogOut runs.
        /// </summary>
        public static void SignIn(AccountMenu accountMenu)
        {
            if (VoxelAccount.Restore(out var email, out var password))
                ServerHelper.SignIn(new Request
                {
                    onComplete = response =>
                    {
                        var result = new SignInResponseData(response);
                        VoxelAccount.SignIn(email, result.nick, password, result.localAccount);
                        if (accountMenu)
                            accountMenu.UpdateMenu();
                    },
                    onError = error =>
                    {
                        Toast.Show(error);
                        VoxelAccount.LogOut();
                    },
                    onFail = () =>
                    {
                        if (accountMenu)
                            accountMenu.UpdateMenu();
                    }
                }, email, password);
            else
            {
                if (accountMenu)
                    accountMenu.UpdateMenu();
            }
        }

        public void UpdateMenu()
        {
            Transform parent;
            if (VoxelAccount.isSignedIn)
            {
                text.text = VoxelAccount.nick;
                // When signed in, windows attach under the button itself; otherwise they attach to
                // the canvas passed to Begin.
                parent = transform;
            }
            else
            {
                text.text = "Sign In";
                parent = canvas;
            }
            windowsController?.Dispose();
            windowsController = new WindowsController(this, parent, BlockerController.main);
            active = true;
        }

        public static void TryUpdateMenu(WindowsController windowsController)
        {
            if (windowsController.controller is AccountMenu accountMenu)
                accountMenu.UpdateMenu();
        }

        public void OnClick()
        {
            if (!active)
                return;
            // A click while a window is open closes the newest one instead of opening another, so
            // the button toggles.
            if (!windowsController.IsEmpty)
            {
                windowsController.CloseLastOne();
                return;
            }
            windowsController.Create(VoxelAccount.isSignedIn ? menuItems : signInWindow);
        }
    }
}
