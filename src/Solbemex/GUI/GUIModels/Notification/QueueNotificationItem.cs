/*
 * Holds number, name, queue and extra info for a queue notification, each with a Visible flag that
 * is true only for non-empty text. Number and Name also feed DisplayedName, so their setters
 * announce it too.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
	using System.Collections.Generic;

	public class QueueNotificationItem : BaseNotificationModel
	{
		private string _number;
		public string Number {
			get { return _number; }
			set {
				this._number = value;
				RaisePropertyChanged("Number");
				RaisePropertyChanged("NumberVisible");
				// DisplayedName has no setter, so this notice is the only thing that makes bound
				// views refresh it.
				RaisePropertyChanged("DisplayedName");
			}
		}
		public bool NumberVisible { get { return !string.IsNullOrEmpty(this.Number); } }

		private string _name;
		public string Name {
			get { return _name; }
			set {
				this._name = value;
				RaisePropertyChanged("Name");
				RaisePropertyChanged("NameVisible");
				RaisePropertyChanged("DisplayedName");
			}
		}
		public bool NameVisible { get { return !string.IsNullOrEmpty(this.Name); } }

		/// <summary>
		/// Combines name and number. Name "Ann" with number "12" gives "Ann (12)". An empty name
		/// gives "12". An empty number returns Name unchanged, even if it is null or empty.
		/// </summary>
		public string DisplayedName {
			get
			{
				var name = this.Name;
				if (!string.IsNullOrEmpty(this.Number))
				{
					if (!string.IsNullOrEmpty(name))
					{
						name = name + " (" + this.Number + ")";
					}
					else
					{
						name = this.Number;
					}
				}

				return name;
			}
		}
		private string _queue;
		public string Queue
		{
			get { return _queue; }
			set
			{
				this._queue = value;
				RaisePropertyChanged("Queue");
				RaisePropertyChanged("QueueVisible");
			}
		}
		public bool QueueVisible { get { return !string.IsNullOrEmpty(this.Queue); } }

		private string _otherInfos;
		public string OtherInfos
		{
			get { return _otherInfos; }
			set
			{
				this._otherInfos = value;
				RaisePropertyChanged("OtherInfos");
				RaisePropertyChanged("OtherInfosVisible");
			}
		}
		public bool OtherInfosVisible { get { return !string.IsNullOrEmpty(this.OtherInfos); } }
	}
}
