using Solbemex.GUI.GUIModels.MVVMHelpers;
using PhoneBar.MotionAPI.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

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
        /// The thread that created the model, where the queues are added.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        /// <summary>
        /// QueuesAvailable starts empty, then gets the voice queues that the user is a member of.
        /// </summary>
        public QueuesStatusModel(IWebApi webAPI, int currentUserIdLogged)
        {
            _webAPI = webAPI;
            _currentUserIdLogged = currentUserIdLogged;
            QueuesAvailable = new ObservableCollection<QueueStatusModel>();

            _webAPI.GetRPCQueues(queues =>
            {
                foreach (var queue in queues)
                {
                    _webAPI.GetUsersByQueue(queue.id, users =>
                    {
                        if (users.Any(u => u.id == _currentUserIdLogged))
                        {
                            var model = (QueueStatusModel)queue;
                            model.WaitingCallCount = queue.waiting;
                            OnCreatingThread(() => QueuesAvailable.Add(model));
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Sets the waiting count of the queue that a counter update names.
        /// </summary>
        public void UpdateQueueCounter(Model.Queue queue)
        {
            var model = QueuesAvailable.FirstOrDefault(q => q.Id == queue.id);
            if (model != null)
            {
                model.WaitingCallCount = queue.waiting;
            }
        }

        private void OnCreatingThread(System.Action action)
        {
            if (_context == null)
            {
                // No thread to return to: the replies, which come on several threads, add one at a
                // time.
                lock (_queuesAvailable)
                {
                    action();
                }
                return;
            }
            _context.Post(state => action(), null);
        }
    }
}
