/*
 * Dialog for choosing how and where to transfer a call. The owner passes in a TransferModel and
 * the window binds to itself. On confirm, the chosen mode is written back into the model before
 * DialogResult is set, so the caller reads both the mode and the target from that model. Text
 * typed or pasted into the blind target goes through the shared CommonUtils checks.
 */
using System.Windows;
using System.Windows.Input;
using PhoneBar.GUI.GUIModels;
using PhoneBar.Model.Data;
using Solbemex.Utils;

namespace PhoneBar.GUI
{
    /// <summary>
    /// Interaction logic for Transferwindow.xaml
    /// </summary>
    public partial class TransferWindow : Window
    {
        public TransferModel TransferModel { get; set; }

        public TransferWindow(Window owner, TransferModel model)
        {
            Owner = owner;
            TransferModel = model;

            InitializeComponent();
            // Only the part of the model's mode is shown, so its choice starts checked.
            rbAttendedTransfer.IsChecked = TransferModel.TransferMode == TransferMode.Attended;
            DataContext = this;
        }

        private void btnBlindTransfer_Click(object sender, RoutedEventArgs e)
        {
            // The checked radio button picks the branch. Blind needs non-empty typed text.
            // Attended needs an item selected in the list, where SelectedIndex -1 means nothing is
            // selected.
            if (rbBlindTransfer.IsChecked == true)
            {
                if (tbBlindTransferTarget.Text.Length > 0)
                {
                    TransferModel.TransferMode = TransferMode.Blind;
                    DialogResult = true;
                    Close();
                }
                labMessage.Content = "Put a valid number";
            }
            else if (rbAttendedTransfer.IsChecked == true)
            {
                if (cbAttendedTransferTarget.SelectedIndex > -1)
                {
                    TransferModel.TransferMode = TransferMode.Attended;
                    DialogResult = true;
                    Close();
                }
                labMessage.Content = "Select a valid target";
            }
            else
            {
                labMessage.Content = "Select a valid transfer type";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void tbBlindTransferTarget_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string sInput = e.Text;

            // Each text input event is checked on its own, so a typed character is judged alone,
            // not together with the text already in the box.
            bool bIsValidInput = CommonUtils.Instance.IsValidInput(sInput);

            // Marking the event handled drops the rejected input before it reaches the text box.
            e.Handled = !bIsValidInput;
        }

        /// <summary>
        /// Pasting works on the clipboard text: when it is not valid, the paste inserts the cleaned
        /// value instead, and the user's clipboard stays as it is.
        /// </summary>
        private void tbBlindTransferTarget_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            string sInput = Clipboard.GetText();

            bool bIsValidInput = CommonUtils.Instance.IsValidInput(sInput);

            if (bIsValidInput == false)
            {
                string sEpurate = CommonUtils.Instance.EpurateValue(sInput);

                // Swapping the event's DataObject changes only what this paste inserts. A valid
                // clipboard value passes through unchanged.
                e.DataObject = new DataObject(DataFormats.UnicodeText, sEpurate);
            }
        }
    }
}
