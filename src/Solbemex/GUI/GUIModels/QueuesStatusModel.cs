using Solbemex.GUI.GUIModels.MVVMHelpers;
using PhoneBar.MotionAPI.Interfaces;
using System.Collections.ObjectModel;

namespace Solbemex.GUI.GUIModels
{
    public class QueuesStatusModel : BaseViewModel
    {
        private IWebApi _webAPI;
        private int _currentUserIdLogged;

        private ObservableCollection<QueueStatusModel> _queuesAvailable;
        /// <summary>
        /// Replacing the collection raises no change notification, so bound views follow only edits
        /// inside the current instance.
        /// </summary>
        public ObservableCollection<QueueStatusModel> QueuesAvailable
        {
            get { return _queuesAvailable; }
            set
            {
                _queuesAvailable = value;
            }
        }

        /// <summary>
        /// QueuesAvailable stays null until assigned.
        /// </summary>
        public QueuesStatusModel(IWebApi webAPI, int currentUserIdLogged)
        {
            _webAPI = webAPI;
            _currentUserIdLogged = currentUserIdLogged;
        }
    }
}
