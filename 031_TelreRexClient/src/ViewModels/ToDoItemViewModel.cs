/*
 * Bindable status of one pending action on a handling event: its text, whether it is a message,
 * and whether it succeeded or failed with an error text.
 */
using System;
using TelreRex.Client.ViewModels;
using TelreRex.Client.SDK;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;

namespace TelreRex.Client.ViewModels
{
    public class ToDoItemViewModel : NotifyObject
    {
        public HandlingEventId EventId { get; set; }

        private string _action;
        public string Action {
            get { return _action; }
            set { SetProperty(ref _action, value); }
        }

        private bool _isMessage;
        public bool IsMessage
        {
            get { return _isMessage; }
            set { SetProperty(ref _isMessage, value); }
        }

        private string _error;
        private bool _success;

        public bool Success
        {
            get { return _success; }
            set { SetProperty(ref _success, value); }
        }
        public string Error {
            get { return _error; }
            set { SetProperty(ref _error, value); }
        }

        public ToDoItemViewModel(string action)
        {
            Action = action;
            Success = false;
            // The error starts as an empty string rather than null. It is set through the field,
            // so no change notification is raised while the object is still being built.
            _error = "";
        }
    }
}
