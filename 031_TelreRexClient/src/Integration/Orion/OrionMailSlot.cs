/*
 * Listens on a local Windows mailslot and turns the text messages that other processes drop there
 * into Started, Alive and Closed events. The constructor creates the mailslot and starts a
 * background pump on the thread pool. The pump polls every 500 ms for a waiting message, reads it
 * whole, decodes it as UTF-8 and passes it to Process, which logs it and raises the event whose
 * name prefix matches. Dispose disposes the lifetime that supplies the pump's token, then closes
 * the handle, and it runs once.
 */
using JetBrains.Annotations;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UICommon;

namespace TelreRex.Client.Integration.Orion
{
    internal class OrionMailSlot : IDisposable
    {
        [NotNull] public const string MailslotName = "{C7A46140-6E17-4338-80C3-292112D00931}";
        /// <summary>
        /// Win32 value for an unbounded read timeout. The pump calls ReadFile only after
        /// GetMailslotInfo reports a waiting message, so a read does not sit on an empty slot.
        /// </summary>
        public const int MAILSLOT_WAIT_FOREVER = -1;

        [CanBeNull] private readonly Action<string> _debugLog;
        private readonly Lifetime _lifetime = new Lifetime();
        private Microsoft.Win32.SafeHandles.SafeFileHandle _hMailslot;
        private int _disposed;

        public event EventHandler Started;
        public event EventHandler Alive;
        public event EventHandler Closed;

        public OrionMailSlot(Action<string> debugLog)
        {
            _debugLog = debugLog;
            Init();
        }

        public void Init()
        {
            // A maximum message size of zero lets the slot accept messages of any size. The
            // \\.\mailslot\ prefix makes it a slot on this computer.
            _hMailslot = NativeMethod.CreateMailslot(
                $"\\\\.\\mailslot\\{MailslotName}",
                0,
                MAILSLOT_WAIT_FOREVER,
                IntPtr.Zero);

            if (_hMailslot.IsInvalid)
            {
                throw new Win32Exception();
            }

            // Event handlers run on this pool thread, not on the caller's thread, because the pump
            // never resumes on a captured context.
            Task.Run(() =>
                     {
                         return ReadMessagesPump(_lifetime.Token);
                     });
        }

        public void Dispose()
        {
            // Exchange makes a second or concurrent Dispose return here, so the lifetime and the
            // handle are each disposed once.
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
            {
                return;
            }

            _lifetime.Dispose();
            _hMailslot.Dispose();
        }

        private async Task ReadMessagesPump(CancellationToken cancellationToken)
        {
            while (true)
            {
                // When no message is waiting, nextSize is zero or negative (the Win32 no-message
                // value is -1), so the pump sleeps and polls again. A delay whose token is
                // cancelled throws, and that ends the task.
                if (!NativeMethod.GetMailslotInfo(_hMailslot, out int _, out int maxMessageSize, out int nextSize, out int _))
                {
                    await Task.Delay(500, cancellationToken).ConfigureAwait(false);
                    continue;
                }

                if (nextSize <= 0)
                {
                    await Task.Delay(500, cancellationToken).ConfigureAwait(false);
                    continue;
                }

                byte[] buffer = new byte[nextSize];

                // A failed read is retried on the next pass, with no delay.
                if (!NativeMethod.ReadFile(_hMailslot, buffer, nextSize, out int bytesRead, IntPtr.Zero))
                {
                    continue;
                }

                // Any exception from decoding, from Process or from an event handler is swallowed,
                // so one bad message does not stop the pump.
                try
                {
                    string message = Encoding.UTF8.GetString(buffer);

                    Process(message);
                }
                catch (Exception)
                {
                }
            }
        }

        private void Process(string message)
        {
            _debugLog?.Invoke("Mailslot message: " + message);

            // A message that does not start with 'O' loses its first character before matching.
            // For example, "XOrionVideoServerAlive" becomes "OrionVideoServerAlive". An empty
            // message throws here, and the pump's catch discards it.
            if (!message.StartsWith("O", StringComparison.Ordinal))
            {
                message = message.Substring(1);
            }

            // Matching uses ordinal prefixes, so any text after the name is ignored and each
            // message raises at most one event.
            if (message.StartsWith("OrionVideoServerStarted", StringComparison.Ordinal))
            {
                Started?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (message.StartsWith("OrionVideoServerAlive", StringComparison.Ordinal))
            {
                Alive?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (message.StartsWith("OrionVideoServerClosed", StringComparison.Ordinal))
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
