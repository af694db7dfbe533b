/*
 * A validation user control that exposes the ValidationViewController set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using BrataNo.UserInterface.Controllers.Validation;

namespace BrataNo.UserInterface.Views.Validation
{
    /// <summary>
    /// Interaction logic for ValidationView.xaml
    /// </summary>
    public partial class ValidationView : UserControl
    {
        #region Constructors

        public ValidationView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Access the corresponding view controller 
        /// </summary>
        public ValidationViewController Controller
        {
            // The as cast yields null instead of throwing when the DataContext is unset or of
            // another type, so callers must check for null.
            get { return DataContext as ValidationViewController; }
        }

        #endregion
    }
}
