/*
 * Static holder for the signed-in account. SignIn records the email, nick and local account, saves
 * the email and password to PlayerPrefs joined by a carriage return, and starts Progress.Download.
 * Restore reads them back only when the user is not signed in and a save exists. LogOut clears
 * both the fields and the save.
 */
using UnityEngine;

public static class VoxelAccount {
    public static bool isSignedIn;
    public static string nick;
    public static string email;  
    public static LocalAccount local;

    private const string save = "voxelaccount";
    private const char separator = '\r';

    public static bool Exists => PlayerPrefs.HasKey(save);


    public static void SignIn(string email, string nick, string password, LocalAccount localAccount) {
        isSignedIn = true;
        WriteData(email, nick);
        local = localAccount;
        Save(password);
        Progress.Download();
    }

    public static void TrySignIn() {
        Common.Account.AccountMenu.SignIn(null);
    }

    public static void LogOut() {
        isSignedIn = false;
        WriteData(string.Empty, string.Empty);
        PlayerPrefs.DeleteKey(save);
    }

    public static bool Restore(out string email, out string password) {
        if (!isSignedIn && Exists) {
            // Index 0 is the email and index 1 the password, in the order Save joins them.
            string[] data = PlayerPrefs.GetString(save).Split(separator);
            email = data[0];
            password = data[1];
            return true;
        } else {
            email = password = string.Empty; 
            return false;
        }
    }


    private static void Save(string password) {
        PlayerPrefs.SetString(save, string.Join(separator.ToString(), email, password));
    }

    private static void WriteData(string email, string nick) {
        VoxelAccount.email = email;
        VoxelAccount.nick = nick;
    }
}
