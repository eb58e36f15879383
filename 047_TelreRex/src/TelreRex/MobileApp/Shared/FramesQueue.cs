/*
 * Buffers incoming channel messages and decoder commands for one consumer: producers push both
 * into a single bounded channel, and one reader drains them in arrival order through Frames. Image
 * saving, preview and decoder teardown are delegates that other code assigns; the wrapper methods
 * call them and return null or false when they are unset. Dispose runs the teardown delegate and
 * then completes the channel, after which further pushes are refused.
 */
using System;
using System.Threading.Channels;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Models;
using TelreRex.MobileApp.ViewModels;
using TelreRex.MobileApp.Views;

namespace TelreRex.MobileApp.Shared
{
    public class FramesQueue: IFramesQueue, IDisposable
    {
        private readonly Channel<object> _frames;

        public int Rotation { get; set; }
        public ChannelMessage LastMessage { get; set; }

        public Action DisposeDecoder { get; set; }
        public ICodecsListener Listener
        {
            get;
            private set;
        }

        public string SavePreviewImage(string s, ChannelMessage message)
        {
            return SaveImagePreviewImpl?.Invoke(s, message);
        }

        public Func<string, ChannelMessage, string> SaveImagePreviewImpl
        {
            get;
            set;
        }
        public Func<Task<bool>> SaveImageImpl
        {
            get;
            set;
        }
        public Func<JpegImage> GetScreenshotPreview
        {
            get;
            set;
        }
        public bool IsStarted { get; set; }


        public ChannelReader<object> Frames => _frames.Reader;

        public string Name { get; set; }

        public FramesQueue()
        {
            // Capacity 50 with DropOldest: when full, a write still succeeds by discarding the
            // oldest pending item, whether frame or command. Single reader and writer let the
            // channel skip multi-party synchronisation, and continuations never run inline on the
            // writing thread.
            var channelOptions = new BoundedChannelOptions(50)
                                 {
                                     FullMode               = BoundedChannelFullMode.DropOldest,
                                     AllowSynchronousContinuations = false,
                                     SingleReader = true,
                                     SingleWriter = true
                                 };

            _frames = Channel.CreateBounded<object>(channelOptions);
        }
        /// <summary>
        /// Name is set only by this constructor; the parameterless one leaves it null.
        /// </summary>
        public FramesQueue(string name)
        {
            var channelOptions = new BoundedChannelOptions(50)
                                 {
                                     FullMode               = BoundedChannelFullMode.DropOldest,
                                     AllowSynchronousContinuations = false,
                                     SingleReader = true,
                                     SingleWriter = true
                                 };

            _frames = Channel.CreateBounded<object>(channelOptions);
            Name = name;
        }

        public void Initialize(int rotation)
        {
            Rotation = rotation;
        }

        public async Task<bool> SaveImageAsync()
        {
            if (SaveImageImpl != null)
            {
                return await SaveImageImpl().ConfigureAwait(false);

            }

            return false;
        }

        public JpegImage GetPreview()
        {
            return GetScreenshotPreview?.Invoke();
        }

        public void PushFrame(ChannelMessage channelMessage)
        {
            // TryWrite on this channel fails only after the writer is completed, so LastMessage
            // stops advancing once the queue is disposed.
            var written = _frames.Writer.TryWrite(channelMessage);

            if (written)
            {
                LastMessage = channelMessage;
            }
        }

        public void PushCommand(ICommandToDecoder command)
        {
            _frames.Writer.TryWrite(command);
        }

        public void SetListener(ICodecsListener listener)
        {
            Listener = listener;
        }

        public void Dispose()
        {
            DisposeDecoder?.Invoke();
            // Completing the writer lets the reader finish after draining what is already queued;
            // the decoder delegate runs before that.
            _frames.Writer.TryComplete();
        }
    }
}
