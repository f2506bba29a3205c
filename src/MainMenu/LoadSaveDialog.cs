/*
 * Dialog for choosing between fetched online progress and the local save. Loading applies the
 * stored parser through Progress.Synchronize and sets the online-progress flag before closing;
 * keeping the local save only closes. SetParser must run before LoadSave.
 */
namespace MainMenu
{
    public class LoadSaveDialog : Window
    {
        private Parser parser;

        public void LoadSave()
        {
            Progress.Synchronize(parser);
            Storage.Set(BoolCell.OnlineProgress, true);
            Quit();
        }

        public void KeepLocalSave() => Quit();

        public void SetParser(Parser parser) => this.parser = parser;
    }
}
