/*
 * Turns a mail-notification payload from the socket into a short text summary and raises the
 * MailMessage event with it. The payload is parsed as JSON, and each of five known fields is added
 * as a bulleted line, cut to a fixed length with an ellipsis. Fields that are missing are skipped.
 * Any error is logged and swallowed, so the event is not raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneBar;

namespace PhoneBar.SocketIOManager
{
    public partial class SocketIOManagerV1 : ISocketIOManager
    {
        #region OnMailMessage
        private void OnMailMessage(dynamic data)
        {
            App.Logger.Info("Start");
            try
            {
                // Parses the payload's string form so fields can be read as dynamic JObject
                // properties; a malformed or non-object payload throws into the catch.
                dynamic msg = Newtonsoft.Json.Linq.JObject.Parse(data.ToString());
                string toShow = string.Empty;

                // The outer check skips an absent property and the inner one skips a JSON null.
                // For example, a 40-character name keeps 29 characters plus "...".
                if (msg.accountname != null)
                {
                    var accountname = (string)msg.accountname;
                    if (accountname != null)
                    {
                        toShow += "• Account Name: " + (accountname.Length > 29 ? accountname.Substring(0, 29) + "..." : accountname) + Environment.NewLine;
                    }
                }
                if (msg.accountaddress != null)
                {
                    var accountaddress = (string)msg.accountaddress;
                    if (accountaddress != null)
                    {
                        toShow += "• Account Address: " + (accountaddress.Length > 25 ? accountaddress.Substring(0, 25) + "..." : accountaddress) + Environment.NewLine;
                    }
                }
                if (msg.from != null)
                {
                    var from = (string)msg.from;
                    if (from != null)
                    {
                        toShow += "• From: " + (from.Length > 36 ? from.Substring(0, 36) + "..." : from) + Environment.NewLine;
                    }
                }
                if (msg.subject != null)
                {
                    var subject = (string)msg.subject;
                    if (subject != null)
                    {
                        toShow += "• Subject: " + (subject.Length > 33 ? subject.Substring(0, 33) + "..." : subject) + Environment.NewLine;
                    }
                }
                if (msg.queuename != null)
                {
                    var queuename = (string)msg.queuename;
                    if (queuename != null)
                    {
                        toShow += "• Queue: " + (queuename.Length > 35 ? queuename.Substring(0, 35) + "..." : queuename) + Environment.NewLine;
                    }
                }

                // The event is raised only when it has subscribers, and the text is empty if no
                // field was present.
                if (MailMessage != null)
                {
                    this.MailMessage(this, new MailMessageEventArgs(toShow));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a bad payload never reaches
                // subscribers.
                App.Logger.Error(ex);
            }
        }
        #endregion
    }
}
