/*
 * Picks the transfer mode and which of the two transfer sections to show for a selected call. The
 * constructor sets these once, from the call's state and the list's count. Later changes to the
 * collection do not update them.
 */
using System.Collections.ObjectModel;
using PhoneBar.Model;
using PhoneBar.Model.Data;
using Sipek.Common;

namespace PhoneBar.GUI.GUIModels
{
    public class TransferModel
    {
        public ObservableCollection<Call> Calls { get; set; }
        public Call SelectedCall { get; set; }
        public string VisibilityAttendedTransfer { get; set; }
        public string VisibilityBlindTransfer { get; set; }

        public Call AttendedTransferTarget { get; set; }
        public string BlindTransferTarget { get; set; }

        public TransferMode TransferMode { get; set; }

        public TransferModel(ObservableCollection<Call> calls, Call selectedCall)
        {
            Calls = calls;
            SelectedCall = selectedCall;

            // An active call with another call in the list (Count 2 or more) gets attended
            // transfer. Count 1, or any non-active call, falls back to blind.
            if (SelectedCall.StateId == EStateId.ACTIVE)
            {
                VisibilityAttendedTransfer = Calls.Count > 1 ? "Visible" : "Collapsed";
                VisibilityBlindTransfer = Calls.Count > 1 ? "Collapsed" : "Visible";
                TransferMode = Calls.Count > 1 ? TransferMode.Attended : TransferMode.Blind;
            }
            else
            {
                VisibilityAttendedTransfer = "Collapsed";
                VisibilityBlindTransfer = "Visible";
                TransferMode = TransferMode.Blind;
            }
        }
    }
}
