// Stand-in for Plugin.Messaging: e-mail composition; the composed e-mail is handed to the phone
// (PhoneHost.Show), which has a mail account when PhoneHost.HasMailAccount says so.
using System.Collections.Generic;
using System.Text;
using Stubs;

namespace Plugin.Messaging
{
    /// <summary>Gives the phone's messaging tasks.</summary>
    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new MessagingImplementation();
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public class MessagingImplementation : IMessaging
    {
        public IEmailTask EmailMessenger { get; } = new EmailMessengerImplementation();
    }

    /// <summary>Opens the phone's mail client with a composed e-mail.</summary>
    public interface IEmailTask
    {
        bool CanSendEmail { get; }

        void SendEmail(IEmailMessage email);
    }

    public interface IEmailMessage
    {
        List<string> To { get; }

        string Subject { get; }

        string Message { get; }
    }

    public class EmailMessengerImplementation : IEmailTask
    {
        public bool CanSendEmail => PhoneHost.HasMailAccount;

        /// <summary>Shows the composed e-mail on the phone; does nothing without a mail account.</summary>
        public void SendEmail(IEmailMessage email)
        {
            if (!CanSendEmail)
            {
                return;
            }

            var text = new StringBuilder();
            text.AppendLine("e-mail to: " + string.Join(", ", email.To));
            text.AppendLine("subject: " + email.Subject);
            text.Append(email.Message);
            PhoneHost.Show(text.ToString());
        }
    }

    /// <summary>Builds an e-mail: <c>new EmailMessageBuilder().To(a).Subject(s).Body(b).Build()</c>.</summary>
    public class EmailMessageBuilder
    {
        private readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            _message.To.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            _message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            _message.Message = body;
            return this;
        }

        public IEmailMessage Build()
        {
            return _message;
        }

        private class EmailMessage : IEmailMessage
        {
            public List<string> To { get; } = new List<string>();

            public string Subject { get; set; }

            public string Message { get; set; }
        }
    }
}
