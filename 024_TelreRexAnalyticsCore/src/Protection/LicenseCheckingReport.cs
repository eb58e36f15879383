/*
 * Holds the latest list of license-check messages and exposes whether any exist, raising
 * PropertyChanged so that bound views refresh. CopyFrom is the only public way to change state: it
 * replaces Messages, which then recomputes HasAnyError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TelreRex.Analytics.Core.Protection
{
    public class LicenseCheckingReport : INotifyPropertyChanged
    {
        private bool _hasAnyError;

        public bool HasAnyError
        {
            get => _hasAnyError;
            private set
            {
                if (_hasAnyError == value)
                {
                    return;
                }

                _hasAnyError = value;
                OnPropertyChanged();
            }
        }

        private IReadOnlyList<string> _messages = Array.Empty<string>();

        public IReadOnlyList<string> Messages
        {
            get => _messages;
            private set
            {
                // Null becomes an empty array, so Messages is never null, and passing null clears
                // the report.
                if (value == null)
                {
                    value = Array.Empty<string>();
                }

                // This compares contents rather than references, so a new list with the same
                // messages raises no event.
                if (_messages.SequenceEqual(value))
                {
                    return;
                }

                _messages = value;
                OnPropertyChanged();
                // This is set after the Messages notification, so Messages handlers still see the
                // old flag. It raises its own event only when the flag flips, so going from two
                // messages to one raises nothing.
                HasAnyError = _messages.Count > 0;
            }
        }

        public void CopyFrom(IReadOnlyList<string> messages)
        {
            Messages = messages;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
