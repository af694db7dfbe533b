using System.Windows;

namespace BrataNo.UserInterface.Screens
{
    /// <summary>
    /// The single main window; the containers place their pages in its Content.
    /// </summary>
    public partial class ApplicationWindow : Window
    {
        public ApplicationWindow()
        {
            InitializeComponent();
        }
    }
}
