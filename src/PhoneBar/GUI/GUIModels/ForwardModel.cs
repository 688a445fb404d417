/*
 * Holds the call chosen for forwarding and the target number entered for it.
 */
using PhoneBar.Model;

namespace PhoneBar.GUI.GUIModels
{
    public class ForwardModel
    {
        public Call SelectedCall { get; set; }
        public string ForwardTarget { get; set; }

        public ForwardModel(Call selectedCall)
        {
            SelectedCall = selectedCall;
        }

    }
}
