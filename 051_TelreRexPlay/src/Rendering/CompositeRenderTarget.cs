using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TelreRex.Play.Video;

namespace TelreRex.Play.Rendering;

/// <summary>
/// The render targets (video cells) that show one decoded stream, seen by the pipeline as one
/// target: each frame goes to all of them, and the stream is set up for what they need together
/// (substream or key frames only when every target is content with them, the largest size asked
/// for). With no target, nothing is asked for.
/// </summary>
public class CompositeRenderTarget<TImage> : IRenderTarget<TImage>
{
    private readonly object _syncRoot = new();
    private IReadOnlyList<IRenderTarget<TImage>> _targets = Array.Empty<IRenderTarget<TImage>>();

    public event EventHandler RenderParamsChanged;

    public IReadOnlyList<IRenderTarget<TImage>> Targets => _targets;

    public void Add(IRenderTarget<TImage> target)
    {
        if (target == null)
            throw new ArgumentNullException(nameof(target));

        lock (_syncRoot)
        {
            if (_targets.Contains(target))
                return;
            _targets = _targets.Append(target).ToArray();
        }

        target.RenderParamsChanged += Target_RenderParamsChanged;
        OnRenderParamsChanged();
    }

    public void Remove(IRenderTarget<TImage> target)
    {
        lock (_syncRoot)
        {
            if (!_targets.Contains(target))
                return;
            _targets = _targets.Where(t => !ReferenceEquals(t, target)).ToArray();
        }

        target.RenderParamsChanged -= Target_RenderParamsChanged;
        OnRenderParamsChanged();
    }

    public void Clear()
    {
        IReadOnlyList<IRenderTarget<TImage>> targets;
        lock (_syncRoot)
        {
            targets = _targets;
            _targets = Array.Empty<IRenderTarget<TImage>>();
        }

        foreach (var target in targets)
            target.RenderParamsChanged -= Target_RenderParamsChanged;
    }

    public bool OptimizePerformance => _targets.Count > 0 && _targets.All(t => t.OptimizePerformance);

    public bool IsUsingDeeperColor => _targets.Any(t => t.IsUsingDeeperColor);

    public bool IsSubstreamDesired => _targets.Count > 0 && _targets.All(t => t.IsSubstreamDesired);

    public bool IsKeyFramesDesired => _targets.Count > 0 && _targets.All(t => t.IsKeyFramesDesired);

    /// <summary>
    /// The first target's mode; all frames when there is no target.
    /// </summary>
    public FrameRateMode FrameRateMode => _targets.FirstOrDefault()?.FrameRateMode ?? AllFramesMode.Mode;

    public Size DesiredFrameSize
    {
        get
        {
            var targets = _targets;
            return targets.Count == 0
                ? Size.Empty
                : new Size(targets.Max(t => t.DesiredFrameSize.Width), targets.Max(t => t.DesiredFrameSize.Height));
        }
    }

    public RotationMode RotationMode => _targets.FirstOrDefault()?.RotationMode ?? RotationMode.Rotate0;

    public void BeforeRender(Size frameSize)
    {
        foreach (var target in _targets)
            target.BeforeRender(frameSize);
    }

    public void Update(FrameRenderingData<TImage> data)
    {
        foreach (var target in _targets)
            target.Update(data);
    }

    public void CheckFrameIsActualFor(DateTime position)
    {
        foreach (var target in _targets)
            target.CheckFrameIsActualFor(position);
    }

    private void Target_RenderParamsChanged(object sender, EventArgs e) => OnRenderParamsChanged();

    private void OnRenderParamsChanged() => RenderParamsChanged?.Invoke(this, EventArgs.Empty);
}
