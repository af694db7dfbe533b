using System.Windows.Controls;

namespace BrataNo.UserInterface.Screens.Validation
{
    /// <summary>
    /// Page holding the ValidationView under its name in ViewNames, so that FindName finds it.
    /// </summary>
    public partial class ValidationPage : Page
    {
        public ValidationPage()
        {
            InitializeComponent();
        }
    }
}
