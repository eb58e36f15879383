/*
 * Draws recorded intervals as filled rectangles across the control. Range maps time onto the
 * width. Each RecordInterval in Chunks is clipped to the range, converted to a fraction of the
 * width and filled with the brush BrushSelector picks for its Contents. When Chunks is replaced,
 * the control moves its change subscription from the old collection to the new one, and each
 * change schedules a redraw on the dispatcher. Drawing enumerates the chunks while holding the
 * collection's SyncRoot.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Media;
using Catel.Windows.Threading;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;
using System.Windows;

namespace TelreRex.Client.Controls;

/// <summary>
///  Отрисовка записанных интервалов на таймлайне 
/// </summary>
public class Timeline : ContentControl
{
    #region Dependency properties

    /// <summary>
    /// The metadata default is a single instance, so every Timeline that does not set a selector
    /// shares it.
    /// </summary>
    public static readonly DependencyProperty BrushSelectorProperty
        = DependencyProperty.Register(nameof(BrushSelector), typeof(IBrushSelector), typeof(Timeline),
            new FrameworkPropertyMetadata(new DefaultBrushSelector(), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty RangeProperty
        = DependencyProperty.Register(nameof(Range), typeof((DateTime from, DateTime to)), typeof(Timeline),
            new FrameworkPropertyMetadata(((DateTime.MinValue, DateTime.MinValue)), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ChunksProperty
        = DependencyProperty.Register(nameof(Chunks),
            typeof(IReadOnlyObservableCollection<RecordInterval>),
            typeof(Timeline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public IBrushSelector BrushSelector
    {
        get => (IBrushSelector)GetValue(BrushSelectorProperty);
        set => SetValue(BrushSelectorProperty, value);
    }

    public IReadOnlyObservableCollection<RecordInterval>? Chunks
    {
        get => (IReadOnlyObservableCollection<RecordInterval>?)GetValue(ChunksProperty);
        set => SetValue(ChunksProperty, value);
    }

    public (DateTime from, DateTime to) Range
    {
        get => ((DateTime from, DateTime to))GetValue(RangeProperty);
        set => SetValue(RangeProperty, value);
    }

    #endregion

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);

        // An empty range, or a range with either end still at the MinValue default, is treated as
        // unset and nothing is drawn.
        if (Range.from == Range.to || Range.from == DateTime.MinValue || Range.to == DateTime.MinValue)
        {
            return;
        }

        DrawIntervals(dc);
    }

    /// <summary>
    /// Only the current collection stays subscribed, so changes to a collection that has been
    /// replaced no longer trigger redraws of this control.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        if (e.Property == ChunksProperty)
        {
            if (e.OldValue is INotifyCollectionChanged oldChanged)
            {
                oldChanged.CollectionChanged -= ChunksChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newChanged)
            {
                newChanged.CollectionChanged += ChunksChanged;
            }
        }

        base.OnPropertyChanged(e);
    }

    private void ChunksChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        // Changes may arrive on another thread, so InvalidateVisual is run on the control's
        // dispatcher.
        Dispatcher.BeginInvokeIfRequired(InvalidateVisual);
    }

    private void DrawIntervals(DrawingContext dc)
    {
        IReadOnlyObservableCollection<RecordInterval>? chunks = Chunks;
        if (chunks == null || chunks.Count == 0)
        {
            return;
        }

        double viewWidth = ActualWidth;
        var viewHeight = ActualHeight;
        TimeSpan intervalTimespan = Range.to - Range.from;
        double total = intervalTimespan.TotalSeconds;

        // Writers that take the same SyncRoot cannot modify the collection while it is being
        // enumerated.
        lock (chunks.SyncRoot)
        {
            foreach (RecordInterval chunk in chunks)
            {
                DateTime chunkStart = chunk.Begin;
                DateTime chunkEnd = chunk.End;
                var startOffset = (chunkStart - Range.from);
                double percentageStart = startOffset.TotalSeconds / total;
                // Chunks starting at or after the end of the range are skipped.
                if (percentageStart >= 1)
                {
                    continue;
                }

                TimeSpan chunkDuration = chunkEnd - chunkStart;
                double percentage = chunkDuration.TotalSeconds / total;

                double percentageEnd = percentageStart + percentage;
                // Chunks ending at or before the start of the range are skipped.
                if (percentageEnd <= 0)
                {
                    continue;
                }

                // Clips the start. For example, with a range of 10:00–11:00, a chunk 09:30–10:15
                // has start −0.5 and percentage 0.75, which becomes percentage 0.25 at start 0.
                if (percentageStart < 0)
                {
                    percentage += percentageStart;
                    percentageStart = 0;
                }

                // Clips the end. For example, a chunk 10:45–11:30 has end 1.5, so percentage
                // becomes 1 − 0.75 = 0.25.
                if (percentageEnd > 1)
                {
                    percentage = 1 - percentageStart;
                }

                // Keeps a chunk whose End is before its Begin from producing a negative width.
                percentage = Math.Max(0, percentage);
                percentageStart = Math.Max(0, percentageStart);
                double x = viewWidth * percentageStart;
                double w = viewWidth * percentage;
                var rect = new Rect(x, 0, w, viewHeight);

                // A null brush leaves the chunk undrawn.
                Brush? brush = BrushSelector.SelectBrush(chunk.Contents);
                if (brush != null)
                {
                    dc.DrawRectangle(brush, null, rect);
                }
            }
        }
    }

    /// <summary>
    /// Maps a recording's content to a fill brush; returning null hides that content.
    /// </summary>
    public interface IBrushSelector
    {
        Brush? SelectBrush(RecordingContent state);
    }

    /// <summary>
    /// Fills every chunk blue regardless of its content.
    /// </summary>
    private class DefaultBrushSelector : IBrushSelector
    {
        public Brush? SelectBrush(RecordingContent state)
        {
            return Brushes.Blue;
        }
    }
}
