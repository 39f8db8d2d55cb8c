/*
 * Holds the snackbar messages now on screen and removes each one about three seconds after it is
 * shown. Show adds a message with a fresh GUID id to an observable collection, then starts a
 * one-shot timer whose callback removes that exact message.
 */
using System;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;

namespace Lanlanex.WPF.Services
{
    public class SnackbarMessage
    {
        public string Id { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        /// <summary>
        /// Type is a free string; ShowError and ShowSuccess pass "error" and "success".
        /// </summary>
        public string Type { get; set; } = "success";
    }

    public class NotificationService
    {
        public ObservableCollection<SnackbarMessage> Messages { get; } = new();

        public void Show(string message, string type = "success")
        {
            var msg = new SnackbarMessage
            {
                Text = message,
                Type = type,
                Id = Guid.NewGuid().ToString()
            };
            // Messages is changed directly here, so Show belongs on the UI thread that owns any
            // bindings to the collection.
            Messages.Add(msg);

            // Auto-remove after 3 seconds
            var timer = new System.Timers.Timer(3000);
            timer.Elapsed += (_, _) =>
            {
                timer.Dispose();
                // Elapsed fires on a thread-pool thread, so removal is queued to the WPF
                // dispatcher; Remove matches by reference, so other messages with the same text
                // stay.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() => Messages.Remove(msg));
            };
            // With AutoReset false the timer fires once, and it disposes itself in that callback.
            timer.AutoReset = false;
            timer.Start();
        }

        public void ShowError(string message) => Show(message, "error");
        public void ShowSuccess(string message) => Show(message, "success");
    }
}
