/*
 * Extends the queue view model with a waiting call count that notifies bindings on each set, and
 * builds one from a Model.Queue by explicit cast.
 */
using System.Collections.Generic;

namespace Solbemex.GUI.GUIModels
{
    public class QueueStatusModel : QueueModel
    {
        private int _waitingCallCount;
        public int WaitingCallCount
        {
            get { return _waitingCallCount; }
            set
            {
                _waitingCallCount = value;
                RaisePropertyChanged("WaitingCallCount");
            }
        }

        public static explicit operator QueueStatusModel(Model.Queue queue)
        {
            if (queue == null)
            {
                return null;
            }
            // Only id and name are copied, so WaitingCallCount stays zero until a caller sets it.
            return new QueueStatusModel
            {
                Id = queue.id,
                Name = queue.name,
            };
        }
    }
}
