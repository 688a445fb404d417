/*
 * Wraps a Socket.IO client Socket, with typed events for user, queue, message and integration
 * updates. It also offers raw name-based On/Emit and a Disconnect. Status reports one of three
 * connection states.
 */
using Solbemex.Model;
using Quobject.SocketIoClientDotNet.Client;
using System;

namespace PhoneBar.SocketIOManager
{
    public interface ISocketIOManager
    {
        /// <summary>
        /// Settable, so the underlying client can be replaced from outside.
        /// </summary>
        Socket Socket { get; set; }
        SocketStatusEnum Status { get; }
        event EventHandler<UserOnlineEventArgs> UserOnlineChanged;
        event EventHandler<bool> SocketOnlineChanged;
        event EventHandler<UserPauseEventArgs> UserPauseChanged;
        event EventHandler<QueueCallEventArgs> QueueCall;
        event EventHandler<MailMessageEventArgs> MailMessage;
        event EventHandler<ChatMessageEventArgs> ChatMessage;
        event EventHandler<string> WebBrowserIntegration;
        event EventHandler<string> URLIntegration;
        event EventHandler<WinApplicationIntegrationEventArgs> WinApplicationIntegration;
        event EventHandler<Queue> VoiceQueueCounterUpdate;
        /// <summary>
        /// Registers a callback for a socket event given by name; Emit sends an object under that
        /// name.
        /// </summary>
        void On(string name, Action<object> callback);
        void Emit(string name, object obj);
        void Disconnect();
    }

    /// <summary>
    /// Connected is first, so it is the default value.
    /// </summary>
    public enum SocketStatusEnum
    {
        Connected,
        Disconnected,
        Connecting
    }
}
