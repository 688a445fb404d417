using System;

namespace PhoneBar.SocketIOManager
{
    public class UserOnlineEventArgs : EventArgs
    {
        public int Id { get; }
        public bool Online { get; }

        public UserOnlineEventArgs(int id, bool online)
        {
            Id = id;
            Online = online;
        }
    }

    public class UserPauseEventArgs : EventArgs
    {
        public int Id { get; }
        public bool Paused { get; }
        public string Reason { get; }

        public UserPauseEventArgs(int id, bool paused, string reason)
        {
            Id = id;
            Paused = paused;
            Reason = reason;
        }
    }

    public class QueueCallEventArgs : EventArgs
    {
        public string Queue { get; }
        public string Name { get; }
        public string Number { get; }
        public string Extra { get; }

        public QueueCallEventArgs(string queue, string name, string number, string extra)
        {
            Queue = queue;
            Name = name;
            Number = number;
            Extra = extra;
        }
    }

    public class MailMessageEventArgs : EventArgs
    {
        public string Text { get; }

        public MailMessageEventArgs(string text)
        {
            Text = text;
        }
    }

    public class ChatMessageEventArgs : EventArgs
    {
        public string Text { get; }

        public ChatMessageEventArgs(string text)
        {
            Text = text;
        }
    }

    public class WinApplicationIntegrationEventArgs : EventArgs
    {
        public string Application { get; }
        public string Arguments { get; }

        public WinApplicationIntegrationEventArgs(string application, string arguments)
        {
            Application = application;
            Arguments = arguments;
        }
    }
}
