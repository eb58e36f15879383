/*
 * Forwards reported exceptions to a callback. After Dispose clears the callback, further reports
 * are silently ignored.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace TelreRex.Analytics.Core.Services
{
    public class ProcessorReporter : IDisposable
    {
        private Action<Exception> _action;

        public ProcessorReporter(Action<Exception> action)
        {
            _action = action;
        }

        public void Report(Exception ex)
        {
            _action?.Invoke(ex);
        }

        public void Dispose()
        {
            _action = default;
        }
    }
}
