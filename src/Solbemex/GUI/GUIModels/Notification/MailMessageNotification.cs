/*
 * Holds the sender and body text of a mail notification, each paired with a flag that is true only
 * when the text is non-empty.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
	using Solbemex.GUI.GUIModels.Notification;

	public class MailMessageNotification : BaseNotificationModel
	{
		private string _from;
		public string From { get { return _from; } 
			// Also raises FromVisible, because that flag is derived from From and bound views
			// would otherwise keep its stale value.
			set
			{
				this._from = value;
				RaisePropertyChanged("From");
				RaisePropertyChanged("FromVisible");
			}
		}
		public bool FromVisible{ get{ return !string.IsNullOrEmpty(this.From); }}

		private string _message;
		public string Message { get { return _message; }
			set
			{
				this._message = value;
                RaisePropertyChanged("Message");
                RaisePropertyChanged("MessageVisible");
            }
		}
		public bool MessageVisible { get { return !string.IsNullOrEmpty(this.Message); } }
	}
}
