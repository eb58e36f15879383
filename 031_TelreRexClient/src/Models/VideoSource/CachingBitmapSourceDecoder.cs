/*
 * Wraps another bitmap decoder so that repeated async decodes of the same video message share one
 * task. Cached tasks are held in a weak table keyed by the message, so an entry lives only as long
 * as the message object does. Callers that give no task factory get one bound to the UI
 * synchronization context captured when the decoder is built. The synchronous Decode bypasses the
 * cache.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Catel.Services;
using LazyCache;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models.VideoSource
{
    public class CachingBitmapSourceDecoder : IBitmapSourceDecoder
    {
        private readonly IBitmapSourceDecoder _impl;
        private readonly TaskFactory _uiTaskFactory;
        private int _counter = 0;

        public CachingBitmapSourceDecoder(IBitmapSourceDecoder decoder, IDispatcherService dispatcherService)
        {
            if (dispatcherService == null) throw new ArgumentNullException(nameof(dispatcherService));
            _impl = decoder ?? throw new ArgumentNullException(nameof(decoder));

            TaskScheduler? scheduler = null;
            // Running the capture through the dispatcher makes FromCurrentSynchronizationContext
            // see the UI thread's context, so default decodes are scheduled there.
            dispatcherService.InvokeIfRequired(() => scheduler = TaskScheduler.FromCurrentSynchronizationContext());
            _uiTaskFactory = new TaskFactory(scheduler);
        }

        private readonly ConditionalWeakTable<IVideoMessage, AsyncLazy<System.Windows.Media.Imaging.BitmapSource>> _imageCache = new ConditionalWeakTable<IVideoMessage, AsyncLazy<System.Windows.Media.Imaging.BitmapSource>>();

        public Task<System.Windows.Media.Imaging.BitmapSource> DecodeAsync(IVideoMessage encodedImage, TaskFactory bitmapSourceTaskFactory, CancellationToken cancellationToken)
        {
            if (encodedImage == null)
                return Task.FromResult<System.Windows.Media.Imaging.BitmapSource>(null);

            if (bitmapSourceTaskFactory == null)
                bitmapSourceTaskFactory = _uiTaskFactory;

            Interlocked.Increment(ref _counter);
            // The factory and token of the first call are the ones used; later calls for the same
            // message reuse that task, unless it was cancelled or faulted, in which case it is decoded again.
            ConditionalWeakTable<IVideoMessage, AsyncLazy<System.Windows.Media.Imaging.BitmapSource>>.CreateValueCallback create = (key) => new AsyncLazy<System.Windows.Media.Imaging.BitmapSource>(() => _impl.DecodeAsync(key, bitmapSourceTaskFactory, cancellationToken));
            // AsyncLazy starts the inner decode once and hands every caller the same task,
            // including while it is still running.
            var task = _imageCache.GetValue(encodedImage, create).Value;
            // A running task is neither cancelled nor faulted, so only finished failures are
            // retried; the new entry is built by this call's lambda, so it uses this call's
            // factory and token, and the retry happens once per call.
            if (task.IsCanceled || task.IsFaulted)
            {
                _imageCache.Remove(encodedImage);
                task = _imageCache.GetValue(encodedImage, create).Value;
            }
            return task;
        }

        public System.Windows.Media.Imaging.BitmapSource Decode(IVideoMessage encodedImage)
        {
            // Goes straight to the wrapped decoder, with no caching.
            return _impl.Decode(encodedImage);
        }
    }
}
