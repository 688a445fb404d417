/*
 * Turns a raw chat message payload into a short bulleted text summary and raises the ChatMessage
 * event with it. The payload's text is parsed as a JSON object. Website name, website address,
 * visitor name, visitor email and queue name are each appended, in that fixed order, on their own
 * line. Each value is cut to a per-field length. Any failure is logged rather than passed to the
 * caller.
 */
namespace PhoneBar.SocketIOManager
{
    using Newtonsoft.Json.Linq;
    using Quobject.SocketIoClientDotNet.Client;
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using System.Dynamic;

    public partial class SocketIOManagerV1 : ISocketIOManager
    {
        private void OnChatMessage(object data)
        {
            
            App.Logger.Info("Start");
            try
            {
                // Text that is not a JSON object makes Parse throw. The catch below then handles
                // it, so no event is raised.
                dynamic jsonData = JObject.Parse(data.ToString());
                string replystring = string.Empty;
                // The outer test skips absent properties, and the converted string is checked
                // again before use.
                if (jsonData.websitename != null)
                {
                    string websiteName = jsonData.websitename;
                    if (websiteName != null)
                    {
                        // A 40-character name keeps its first 29 characters plus "...", giving 32
                        // characters. A name of exactly 29 characters stays whole.
                        replystring = replystring + "• Website Name: " + (websiteName.Length > 29 ? websiteName.Substring(0, 29) + "..." : websiteName) + Environment.NewLine;
                    }
                }
                
                if (jsonData.websiteaddress != null)
                {
                    string websiteAddress = jsonData.websiteaddress;
                    if (websiteAddress != null)
                    {
                        replystring = replystring + "• Website Address: " + (websiteAddress.Length > 25 ? websiteAddress.Substring(0, 25) + "..." : websiteAddress) + Environment.NewLine;
                    }
                }
                
                if (jsonData.visitorname != null)
                {
                    string visitorName = jsonData.visitorname;
                    if (visitorName != null)
                    {
                        replystring = replystring + "• Visitor Name: " + (visitorName.Length > 29 ? visitorName.Substring(0, 29) + "..." : visitorName) + Environment.NewLine;
                    }
                }
                
                if (jsonData.visitoremail != null)
                {
                    string visitorEmail = jsonData.visitoremail;
                    if (visitorEmail != null)
                    {
                        replystring = replystring + "• Visitor Email: " + (visitorEmail.Length > 27 ? visitorEmail.Substring(0, 27) + "..." : visitorEmail) + Environment.NewLine;
                    }
                }
                
                if (jsonData.queuename != null)
                {
                    string queueName = jsonData.queuename;
                    if (queueName != null)
                    {
                        replystring = replystring + "• Queue: " + (queueName.Length > 35 ? queueName.Substring(0, 35) + "..." : queueName) + Environment.NewLine;
                    }
                }

                // The event fires even when no field was present, carrying an empty string.
                if (ChatMessage != null)
                {
                    ChatMessage(this, new ChatMessageEventArgs(replystring));
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here and are not rethrown.
                App.Logger.Error(ex);
            }
        }
    }
}
