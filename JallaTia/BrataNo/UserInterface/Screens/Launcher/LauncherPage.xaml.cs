using System.Windows.Controls;

namespace BrataNo.UserInterface.Screens.Launcher
{
    /// <summary>
    /// Page holding the LauncherView under its name in ViewNames, so that FindName finds it.
    /// </summary>
    public partial class LauncherPage : Page
    {
        public LauncherPage()
        {
            InitializeComponent();
        }
    }
}
