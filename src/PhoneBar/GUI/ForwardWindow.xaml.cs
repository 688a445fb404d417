/*
 * Dialog that confirms a call forward target. The window is its own data context, so XAML bindings
 * reach the caller's ForwardModel through the ForwardModel property.
 */
using System.Windows;
using PhoneBar.GUI.GUIModels;

namespace PhoneBar.GUI
{
    /// <summary>
    /// Interaction logic for ForwardWindow.xaml
    /// </summary>
    public partial class ForwardWindow : Window
    {
        public ForwardModel ForwardModel { get; set; }

        public ForwardWindow(Window owner, ForwardModel model)
        {
            Owner = owner;
            ForwardModel = model;

            InitializeComponent();
            DataContext = this;
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {

            // Only empty text is refused. Any non-empty text sets DialogResult to true, which
            // tells the caller the forward was confirmed.
            if (tbForwardTarget.Text.Length > 0)
            {
                DialogResult = true;
                Close();
            }
            labMessage.Content = "Put a valid number";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
