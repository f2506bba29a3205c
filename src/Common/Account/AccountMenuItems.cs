/*
 * Logs the account out, closes this window, then refreshes the owning account menu.
 */
namespace Common.Account
{
    public class AccountMenuItems : Window
    {
        public void LogOut()
        {
            VoxelAccount.LogOut();
            Quit();
            AccountMenu.TryUpdateMenu(windowsController);
        }
    }
}
