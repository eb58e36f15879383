/*
 * Plays a local video file into the visual layer using a producer thread and a consumer thread.
 * The constructor checks the URI and the file. Only when every check passes does it open a
 * VideoFilePlayer and read its frame rate. ProcessVideo then starts a producer task and a consumer
 * task. The producer decodes frames into a bounded queue. The consumer paces them by the frame
 * interval and hands bitmaps to the UI through the SynchronizationContext captured at
 * construction. Pause and the other helpers toggle one ManualResetEventSlim that both loops wait
 * on, and _locker guards the player calls made from the threads, FileEnded and Dispose. Dispose
 * cancels the token and tears down the queue and event, then awaits both tasks before disposing
 * the player.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec;
using TelreRex.Play.Video;
using JetBrains.Annotations;
using TelreRex.Play.Audio;
using PixelFormat = TelreRex.Codec.PixelFormat;
using System.Windows.Media;

namespace ConfigGUI.Model.Video
{
    public sealed class TelreRexFileController : RealtimeControllerBase
    {
        /// <summary>
        /// A decoded frame that also carries the player's timestamp and duration, so the consumer
        /// can report the playback position along with the pixels.
        /// </summary>
        private class DecodedImageWithData : DecodedImage
        {
            public long Timestamp { get; set; }
            public long Duration { get; set; }
            public DecodedImageWithData(int width, int height) : base(width, height)
            {
            }
        }

        /// <summary>
        /// Set by ProcessVideo and cleared by Dispose; both loops test it on every pass and leave
        /// when it is false.
        /// </summary>
        private bool _isProcess;


        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// Capacity 10: Add blocks once ten frames are waiting, so decoding never runs more than
        /// ten frames ahead of display.
        /// </summary>
        private readonly BlockingCollection<DecodedImageWithData> _frames =
            new BlockingCollection<DecodedImageWithData>(10);

        private readonly object _locker = new object();

        /// <summary>
        /// Created signaled, so playback runs until something resets the event.
        /// </summary>
        private readonly ManualResetEventSlim _eventPause = new ManualResetEventSlim(true);
        private VideoFilePlayer _videoFilePlayer;
        private double _fps;
        private readonly SynchronizationContext _uiSyncContext;
        private Task _produceTask;
        private Task _consumeTask;
        private volatile bool _pause;
        public override event EventHandler<IAudioMessage> NewAudioPacket;
        public override event EventHandler ConnectionFailed;
        public override bool Pause
        {
            get => _pause;
            // Reset makes both loops block at their next Wait call; Set releases them. A loop
            // already past its Wait finishes its current frame first.
            set
            {
                _pause = value;
                if (_pause)
                {
                    _eventPause.Reset();
                }
                else
                {
                    _eventPause.Set();
                }
            }
        }

        public override Task ProcessAudioAsync()
        {
            return Task.Delay(TimeSpan.Zero);
        }

        public override void StopAudioProcessAsync()
        {
        }

        public override async Task<IReadOnlyList<IAutomationAction>> GetUserEventsAsync(CancellationToken cancellationToken)
        {
            return await Task.FromResult(Array.Empty<IAutomationAction>());
        }

        public override Task PlayVideoAsync(CancellationToken cancellationToken)
        {
            return null;
        }


        private bool IsSourceValid { get; set; }
        private bool IsFileValid { get; set; }
        private bool IsFileEmpty { get; set; }

        private void OnNewAudioPacket()
        {
            NewAudioPacket?.Invoke(this, null);
        }

        /// <summary>
        /// SynchronizationContext.Current is read after Initialize. The consumer later sends every
        /// UI update through that context, so constructing on the UI thread is what routes the
        /// bitmap updates there.
        /// </summary>
        public TelreRexFileController([NotNull] Uri source, [NotNull] IVisualConnector visualLayer)
            : base(source, visualLayer)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            Initialize(source);

            _uiSyncContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// The player is created only when all three validation flags pass. Otherwise
        /// _videoFilePlayer stays null and _fps stays 0, and ProcessVideo repeats the same test, so
        /// no thread reaches the player.
        /// </summary>
        private void Initialize(Uri source)
        {
            Validate(source);

            if (!IsSourceValid || IsFileEmpty || !IsFileValid) return;


            _videoFilePlayer = new VideoFilePlayer(source.LocalPath);
            _fps = _videoFilePlayer.GetFps();
            return;

        }

        /// <summary>
        /// The checks run in order and the first failure sets a SourceNotSetup status and stops. A
        /// bad URI never reaches ValidateFile, so IsFileValid keeps its default false.
        /// </summary>
        private void Validate(Uri source)
        {
            IsSourceValid = ValidateSource(source);
            if (!IsSourceValid)
            {
                ChangeStatus(ConfigGUI.ViewModel.ConnectionStatusType.SourceNotSetup, "Источник задан неверно");
                return;
            }
            ValidateFile(source);
            if (!IsFileValid)
            {
                ChangeStatus(ConfigGUI.ViewModel.ConnectionStatusType.SourceNotSetup, "Файл задан неверно. Воспроизведение невозможно");
                return;
            }
            if(IsFileEmpty)
                ChangeStatus(ConfigGUI.ViewModel.ConnectionStatusType.SourceNotSetup, "Пустой файл");
        }

        /// <summary>
        /// A missing file is invalid. An error while reading the length also counts as invalid. A
        /// zero-byte file ends with IsFileValid true and IsFileEmpty true, which Validate reports
        /// as empty and Initialize skips.
        /// </summary>
        private void ValidateFile(Uri source)
        {
            var path = source.LocalPath;
            if (!File.Exists(path))
            {
                IsFileValid = false;
                return;
            }
            try
            {
                IsFileEmpty = new FileInfo(path).Length <= 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                IsFileValid = false;
                return;
            }

            IsFileValid = true;
        }

        /// <summary>
        /// Accepts only the "file" scheme with a non-blank local path. Any exception counts as
        /// failure, for example the InvalidOperationException that a relative Uri throws when its
        /// Scheme is read.
        /// </summary>
        private bool ValidateSource(Uri source)
        {
            try
            {
                
                var scheme = source.Scheme;
                if (string.IsNullOrWhiteSpace(scheme) || scheme != "file")
                    return false;
                
                var connectionString = source.LocalPath;
                if (string.IsNullOrWhiteSpace(connectionString))
                    return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public override void ProcessVideo()
        {
            // Returns without a status change, because Validate has already reported the reason.
            if (!IsSourceValid || IsFileEmpty || !IsFileValid) return;

            _isProcess = true;
            ChangeStatus(ConfigGUI.ViewModel.ConnectionStatusType.Ok, "Воспроизведение");
            _produceTask = StartProduceThread();
            _consumeTask = StartConsumeThread();
        }

        /// <summary>
        /// Copies frame.Size bytes into a new anonymous memory-mapped section and builds a WPF
        /// bitmap over that section with the frame's width, height and stride. The producer
        /// requests BGRA output, which has the same 4-byte layout as Bgr32 apart from the alpha
        /// byte, which Bgr32 ignores.
        /// </summary>
        private static unsafe BitmapSource CreateBitmapSource(DecodedImageWithData frame)
        {
            using (var mmf = MemoryMappedFile.CreateNew(null, frame.Size))
            using (var accessor = mmf.CreateViewAccessor())
            {
                byte* ptr = null;
                // Raw pointer access lets Buffer.MemoryCopy write straight into the mapped view.
                // The pointer is released before the section handle is passed to Imaging.
                accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);
                Buffer.MemoryCopy(frame.Data.ToPointer(), ptr, frame.Size, frame.Size);
                accessor.SafeMemoryMappedViewHandle.ReleasePointer();

                return Imaging.CreateBitmapSourceFromMemorySection(
                    mmf.SafeMemoryMappedFileHandle
                        .DangerousGetHandle(), frame.Width, frame.Height,
                    System.Windows.Media.PixelFormats.Bgr32, frame.Stride, 0);
            }
        }

        /// <summary>
        /// Each pass checks for cancellation and the process flag, waits while paused, and decodes
        /// the next frame under the lock. It then has the player write that frame into a freshly
        /// allocated image and queues it with its timestamp and duration.
        /// </summary>
        private Task StartProduceThread()
        {
            return Task.Factory.StartNew(() =>
            {
                // The exceptions caught after the loop are the ones that cancellation, a completed
                // or disposed queue, or a disposed event raise during Dispose; any of them ends
                // the task quietly.
                try
                {
                    Thread.CurrentThread.Name = "Producer Thread";

                    while (!_cts.IsCancellationRequested )
                    {
                        if(!_isProcess)
                            break;
                        _eventPause.Wait(_cts.Token);
                        long timestamp;
                        long duration;
                        try
                        {
                            lock (_locker)
                            {
                                _videoFilePlayer.ProcessNextFrame(out timestamp, out duration);
                            }
                        }
                        catch (VideoPlayerException e)
                        {
                            lock (_locker)
                            {
                                // Files reported as not a video or as having broken timestamps
                                // restart from position 0. Other player errors just go on to try
                                // the next frame.
                                if (e.Error is VideoPlayerException.FileCodeError.FILE_APPEAR_NOT_TO_BE_A_VIDEO
                                    or VideoPlayerException.FileCodeError.FILE_TIMESTAMPS_ARE_BROKEN)
                                {
                                    _videoFilePlayer.Seek(0);
                                    continue;
                                }
                            }
                            continue;
                        }
                        catch (Exception )
                        {
                            // Any other exception rewinds to the first frame, so playback loops
                            // instead of ending the task.
                            lock (_locker)
                            {
                                _videoFilePlayer.Seek(0);
                            }
                            continue;
                        }
                        
                        DecodedImageWithData image = null;


                        // Checked again after decoding, because Dispose may have started while the
                        // player call was running.
                        if (_cts.IsCancellationRequested ||  !_isProcess)
                        {
                            break;
                        }


                        lock (_locker)
                        {
                            // The player calls this callback with the frame size and format. The
                            // callback allocates the target image and describes its buffer and
                            // stride as a BGRA frame for the player to fill. If the callback never
                            // runs, image stays null and nothing is queued.
                            _videoFilePlayer.GrabSource(
                                (width, height, pixelFormat) =>
                                {
                                    image = new DecodedImageWithData(width, height);
                                    return new DecodedFrame
                                    {
                                        PixelFormat = TelreRex.Codec.PixelFormat.BGRA,
                                        Data0 = image.Data,
                                        Width = image.Width,
                                        Height = image.Height,
                                        Stride0 = image.Stride
                                    };
                                });
                        }

                        if (image != null)
                        {
                            image.Duration = duration;
                            image.Timestamp = timestamp;
                            // Blocks while ten frames are queued; cancelling the token unblocks it
                            // with OperationCanceledException.
                            _frames.Add(image, _cts.Token);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (ArgumentNullException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Takes frames from the queue until it is completed or the token is cancelled. Each frame
        /// waits for the pause event, sleeps one frame interval, and is then drawn synchronously on
        /// the UI context. Because Send blocks until the UI delegate returns, the frame is disposed
        /// only after the UI has copied it.
        /// </summary>
        private Task StartConsumeThread()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.CurrentThread.Name = "Consumer Thread";

                    using var enumerator = _frames.GetConsumingEnumerable(_cts.Token).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var frame = enumerator.Current;

                        if(!_isProcess)
                            break;
                        _eventPause.Wait(_cts.Token);

                        using (frame)
                        {
                            // Integer milliseconds per frame: 25 fps gives 40 ms, 30 fps gives 33
                            // ms. Rates above 1000 fps give 0, and the sleep is skipped.
                            var frameDelayMs = (int)(1000 / _fps);
                            if(frameDelayMs>0) Thread.Sleep(frameDelayMs);
                            _uiSyncContext.Send(_ =>
                            {
                                BitmapSource bitmap = CreateBitmapSource(frame);
                                _visualLayer.MainImage = bitmap;
                                _visualLayer.MainFrameHeight = frame.Height;
                                _visualLayer.MainFrameWidth = frame.Width;

                                // The timestamp is treated as milliseconds and added to the zero
                                // DateTime, so 90500 is shown as 00:01:30.5 of day one.
                                var offset = TimeSpan.FromMilliseconds(frame.Timestamp);

                                _visualLayer.UpdateTimeProperties(new DateTime().Add(offset));
                            }, null);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (ArgumentNullException)
                {
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Rewinds to the start under the lock while the pause event is reset, then signals the
        /// event. This resumes the loops whatever the Pause property holds.
        /// </summary>
        private void FileEnded()
        {
            _eventPause.Reset();
            lock (_locker)
            {
                _videoFilePlayer.Seek(0);
            }

            _eventPause.Set();
        }

        /// <summary>
        /// Play and PausePlayer drive only the event and leave _pause unchanged, so the Pause
        /// getter does not reflect them.
        /// </summary>
        private void Play()
        {
            _eventPause.Set();
        }

        private void PausePlayer()
        {
            _eventPause.Reset();
        }

        /// <summary>
        /// Cancels the token first so that blocked Add, Wait and enumeration calls throw. It then
        /// completes and disposes the queue and the event. Each step has its own try so that one
        /// failure does not skip the rest. Because the method is async void, the caller gets
        /// control back at the first await, and the player is disposed only after both tasks end.
        /// </summary>
        public override async void Dispose()
        {
            base.Dispose();
            _isProcess = false;
            try
            {
                if(!_cts.IsCancellationRequested)
                     _cts.Cancel();
                _cts.Dispose();
            }
            catch (Exception e)
            {
                
                Console.WriteLine(e.Message);
            }

            try
            {
                if(!_frames.IsAddingCompleted)
                    _frames.CompleteAdding();
                _frames.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            try
            {
                _eventPause.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            try
            {
                if (_produceTask != null)
                    await _produceTask;
                if (_consumeTask != null)
                    await _consumeTask;
                lock (_locker)
                {
                    _videoFilePlayer?.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void OnConnectionFailed()
        {
            ConnectionFailed?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Converts forward slashes to backslashes and strips leading backslashes, so
        /// "/videos/a.mp4" becomes "videos\a.mp4", a path relative to the current directory. It
        /// throws FileNotFoundException when that path does not exist.
        /// </summary>
        public static string GetFullPath(string fileName)
        {
            string path = fileName.Replace(@"/", @"\").TrimStart('\\');
            if (!File.Exists(path))
                throw new FileNotFoundException();
            return path;
        }
    }
}
