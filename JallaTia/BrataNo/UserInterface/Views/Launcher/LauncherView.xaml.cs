using System.Windows;
using System.Windows.Controls;
using BrataNo.UserInterface.Controllers.Launcher;

namespace BrataNo.UserInterface.Views.Launcher
{
    /// <summary>
    /// Interaction logic for LauncherView.xaml
    /// </summary>
    public partial class LauncherView : UserControl
    {
        #region Constructors

        public LauncherView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Access the corresponding view controller 
        /// </summary>
        public LauncherViewController Controller
        {
            // Null when the DataContext is unset or is not a LauncherViewController, so callers
            // must check before use.
            get { return DataContext as LauncherViewController; }
        }

        #endregion
    }
}
