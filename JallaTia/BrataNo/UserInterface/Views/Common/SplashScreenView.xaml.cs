/*
 * A splash user control that closes its hosting SplashScreen window once its SplashPanel becomes
 * disabled. It finds that window by walking up the visual tree. When the control is unloaded, it
 * tells the SplashScreenController held in its DataContext that the splash has closed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrataNo.UserInterface.Controllers.Common;

namespace BrataNo.UserInterface.Views.Common
{
    /// <summary>
    /// Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView : UserControl
    {
        #region Constructors

        public SplashScreenView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void SplashScreenLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void SplashScreenUnloaded(object sender, RoutedEventArgs e)
        {
            // Controller is null unless DataContext is a SplashScreenController.
            Controller.AlertSplashScreenClosed();
        }

        #endregion

        /// <summary>
        /// Walks up the parents from this control and closes a SplashScreen only. It stops without
        /// closing anything when it first meets a Page or another Window, or when it runs out of
        /// parents.
        /// </summary>
        private void CloseDialog()
        {
            var element = VisualTreeHelper.GetParent(this);
            while (element != null)
            {
                if (element is Page)
                {
                    // We reached the top and did not find the window
                    return;
                }
                if (element is SplashScreen)
                {
                    (element as SplashScreen).Close();
                    return;
                }
                else if (element is Window)
                {
                    // We managed to find a window, but don't want to close it
                    return;
                }

                element = VisualTreeHelper.GetParent(element);
            }
        }

        private void SplashEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the panel becomes disabled; re-enabling it does nothing.
            if (!SplashPanel.IsEnabled)
            {
                CloseDialog();
            }
        }
        
        #region Properties

        /// <summary>
        /// Access the corresponding view controller 
        /// </summary>
        public SplashScreenController Controller
        {
            get { return DataContext as SplashScreenController; }
        }

        #endregion
    }
}
