// Stand-in for the maker's separate updater, whose update server cannot be had: with no server to
// ask, the installed version is the newest one.
using System.Windows.Forms;

namespace NorvoViaUpdater
{
    public class Updater
    {
        public static void CheckUpdateStatus(string appName, bool showResult)
        {
            if (showResult)
                MessageBox.Show("当前已是最新版本！", appName);
        }
    }
}
