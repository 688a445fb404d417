/*
 * Holds the HTML body of a notification. Its setter also announces HtmlMessageVisible, which is
 * true only for non-empty HTML.
 */
namespace Solbemex.GUI.GUIModels.Notification
{
	public class WebBrowserNotification : BaseNotificationModel
	{
		private string _htmlMessage;
		public string HtmlMessage
		{
			get { return _htmlMessage; }
			set
			{
				this._htmlMessage = value;
				RaisePropertyChanged("HtmlMessage");
				RaisePropertyChanged("HtmlMessageVisible");
			}
		}
		public bool HtmlMessageVisible { get { return !string.IsNullOrEmpty(this.HtmlMessage); } }
	}
}
