/*
 * Pairs a popup's title with its HTML content, both set through the constructor.
 */
namespace Solbemex.GUI.GUIModels
{
	public class PopupModel
    {
        public string Title { get; set; }
        public string Html { get; set; }

        public PopupModel(string title, string html)
        {
            this.Title = title;
            this.Html = html;
        }
    }
}
