/*
 * Per-interval counter models: each holds a timestamp and a Count that raises change notification
 * through SetProperty, while Time is set without notification.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public abstract class CountPerInterval : NotifyObject
    {
        private int _count;

        public DateTime Time { get; set; }

        public int Count
        {
            get => _count;
            set => SetProperty(ref _count, value);
        }
    }

    public class TotalPerInterval : CountPerInterval
    {
        /// <summary>
        /// The total variant also tracks DrawCount with the same notification.
        /// </summary>
        private int _drawCount;

        public int DrawCount
        {
            get => _drawCount;
            set => SetProperty(ref _drawCount, value);
        }
    }

    /// <summary>
    /// Adds no members; only its type separates unique counts from totals.
    /// </summary>
    public class UniquePerInterval : CountPerInterval
    {
    }
}
