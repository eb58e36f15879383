using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Audio;
using TelreRex.Client.SDK;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The debug plots of a cell (the options' delay plot and frame statistics): each rendered frame
    /// adds a column to the delay, decoded-frames buffer, decoding and rendering plots; each sound
    /// frame played (the sound manager plays one channel) adds its peak and mean level to the audio
    /// plots.
    /// </summary>
    public sealed class VideoCellDebugInfoViewModel : IVideoCellDebugInfo
    {
        private const int PlotHeight = 200;

        private readonly OneColorPlot _delayPlot = new(Colors.Orange);
        private readonly OneColorPlot _framesBufferPlot = new(Colors.Blue);
        private readonly DecodeStatisticPlot _decodeStatisticPlot = new();
        private readonly RenderStatisticPlot _renderStatisticPlot = new();
        private readonly OneColorPlot _audioPlot = new(Colors.Green);
        private readonly OneColorPlot _audioMeanPlot = new(Colors.MediumPurple);
        private readonly ISoundManager _soundManager;

        public VideoCellDebugInfoViewModel(IAppOptions appOptions, ISoundManager soundManager, VideoCellBaseViewModel cell)
        {
            if (appOptions == null) throw new ArgumentNullException(nameof(appOptions));
            if (cell == null) throw new ArgumentNullException(nameof(cell));
            _soundManager = soundManager;
            if (_soundManager != null)
                _soundManager.AudioDecoded += OnAudioDecoded;
        }

        public ImageSource DelayPlotImage => _delayPlot.PlotImage;

        public ImageSource FramesBufferPlotImage => _framesBufferPlot.PlotImage;

        public ImageSource DecodeStatisticPlotImage => _decodeStatisticPlot.PlotImage;

        public ImageSource RenderStatisticPlotImage => _renderStatisticPlot.PlotImage;

        public ImageSource AudioDiagramPlotImage => _audioPlot.PlotImage;

        public ImageSource AudioDiagramMeanPlotImage => _audioMeanPlot.PlotImage;

        public void Update(FrameRenderingData<BitmapSource> data)
        {
            if (data?.RenderingStatistic != null)
            {
                // One pixel a millisecond.
                _delayPlot.Update((int)data.RenderingStatistic.Delay.TotalMilliseconds);
                _renderStatisticPlot.Update(data.RenderingStatistic);
            }

            if (data?.DecodingStatistic != null)
            {
                _framesBufferPlot.Update(data.DecodingStatistic.DecodedFramesBuffer);
                _decodeStatisticPlot.Update(data.DecodingStatistic);
            }
        }

        private void OnAudioDecoded(object sender, (AudioMessage audioMessage, byte[] pcmFrame) e)
        {
            if (e.pcmFrame == null || e.pcmFrame.Length < 2)
                return;

            // 16-bit samples, drawn as a share of the plot's height.
            var levels = Enumerable.Range(0, e.pcmFrame.Length / 2)
                .Select(i => Math.Abs((int)BitConverter.ToInt16(e.pcmFrame, i * 2)))
                .ToList();
            var peak = levels.Max() * PlotHeight / 32768;
            var mean = (int)levels.Average() * PlotHeight / 32768;

            _audioPlot.PlotImage.Dispatcher.BeginInvoke(() =>
            {
                _audioPlot.Update(peak);
                _audioMeanPlot.Update(mean);
            });
        }

        public void Dispose()
        {
            if (_soundManager != null)
                _soundManager.AudioDecoded -= OnAudioDecoded;
            _delayPlot.Dispose();
            _framesBufferPlot.Dispose();
            _decodeStatisticPlot.Dispose();
            _renderStatisticPlot.Dispose();
            _audioPlot.Dispose();
            _audioMeanPlot.Dispose();
        }
    }
}
