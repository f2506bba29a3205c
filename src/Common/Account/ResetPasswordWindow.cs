/*
 * Sends a password reset built from the form's fields, shows the loading window while the request
 * runs, and closes this window on success.
 */
using Common.Server.Web;
using UnityEngine;

namespace Common.Account
{
    public class ResetPasswordWindow : Window
    {
        public ResetPasswordFields resetPasswordFields;
        public AccountHelper accountHelper;

        public void ResetPassword()
        {
            var signUpData = new SignUpData(resetPasswordFields);
            // Invalid input sends nothing, and server errors go to the default Toast.Show handler
            // that this Request constructor supplies.
            if (!signUpData.IsValid())
                return;
            ServerHelper.ResetPassword(new Request(accountHelper.GetOpenLoadingWindow(windowsController))
            {
                onComplete = response => Quit()
            }, signUpData);
        }
    }

    [System.Serializable]
    public class ResetPasswordFields
    {
        public InputFieldHolder birthDate;
        public InputFieldHolder email;
        public InputFieldHolder password;
        public InputFieldHolder confirmPassword;
    }
}
