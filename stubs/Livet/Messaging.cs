// Stand-in for Livet (MVVM library, not served by NuGet): only the members this program calls.
using System;
using System.Windows;

namespace Livet.Messaging
{
    /// <summary>
    /// A message from a view model to its view, told apart by MessageKey.
    /// </summary>
    public class InteractionMessage
    {
        public InteractionMessage(string messageKey)
        {
            MessageKey = messageKey;
        }

        public string MessageKey { get; }
    }

    /// <summary>
    /// Hands each message to the view listening on Raised, synchronously, so an answer set by the
    /// view can be read right after Raise.
    /// </summary>
    public class InteractionMessenger
    {
        public event EventHandler<InteractionMessage> Raised;

        public void Raise(InteractionMessage message)
        {
            Raised?.Invoke(this, message);
        }
    }

    /// <summary>
    /// Asks the user a question; the view sets Response (true for OK or Yes).
    /// </summary>
    public class ConfirmationMessage : InteractionMessage
    {
        public ConfirmationMessage(string text, string caption, MessageBoxImage image, MessageBoxButton button, string messageKey)
            : base(messageKey)
        {
            Text = text;
            Caption = caption;
            Image = image;
            Button = button;
        }

        public string Text { get; }
        public string Caption { get; }
        public MessageBoxImage Image { get; }
        public MessageBoxButton Button { get; }
        public bool? Response { get; set; }
    }
}

namespace Livet.Messaging.Windows
{
    public enum WindowAction
    {
        Close
    }

    /// <summary>
    /// Asks the view to do Action on its window.
    /// </summary>
    public class WindowActionMessage : InteractionMessage
    {
        public WindowActionMessage(WindowAction action, string messageKey)
            : base(messageKey)
        {
            Action = action;
        }

        public WindowAction Action { get; }
    }
}
