/*
 * Fetches a user control hosted in this window by its XAML name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrataNo.UserInterface.Views.Common
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        #region Constructors

        public SplashScreen()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public UserControl GetSplashScreenView(String splashScreenViewName)
        {
            // FindName searches this window's XAML namescope and returns null when the name is
            // unknown; the as cast also gives null when the element found is not a UserControl.
            return FindName(splashScreenViewName) as UserControl;
        }

        #endregion
    }
}
