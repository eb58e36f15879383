/*
 * Keeps a bounded, bindable log of trace messages. Trace runs each append on the dispatcher thread
 * when needed and then trims from the front, so only the newest MaxCount entries remain. Consumers
 * read them through Messages, a read-only wrapper over the same private collection.
 */
using Catel.Services;
using System.Collections.ObjectModel;

namespace TelreRex.ConfiguratorCore.Services
{
    public class TraceSystem : ITraceSystem
    {
        private const int MaxCount = 100;
        private readonly IDispatcherService _dispatcherService;

        private readonly ObservableCollection<string> _messages;
        public ReadOnlyObservableCollection<string> Messages { get; }


        public TraceSystem(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService
                ?? throw new ArgumentNullException(nameof(dispatcherService));
            _messages = new ObservableCollection<string>();
            Messages = new ReadOnlyObservableCollection<string>(_messages);
        }

        public void Trace(string message)
        {
            _dispatcherService.BeginInvokeIfRequired(() =>
            {
                _messages.Add(message);
                // A loop is used rather than a single removal. For example, the 101st message
                // makes Count 101, so index 0, the oldest entry, is removed and 100 remain.
                while (_messages.Count > MaxCount)
                {
                    _messages.RemoveAt(0);
                }
            });
        }

        public void Clear()
        {
            _messages.Clear();
        }
    }
}
