using System;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// What an expanded event view gets from the list it was opened from: the event and the
    /// means to step to the next or previous event of that list.
    /// </summary>
    public sealed class ExpandEventParameter
    {
        public ExpandEventParameter(AnalyticsEventViewModel @event,
            Func<Task<AnalyticsEventViewModel>> getNextItemAsync,
            Func<Task<AnalyticsEventViewModel>> getPrevItemAsync,
            Func<bool> canMoveNext,
            Func<bool> canMovePrev,
            Func<int> getCollectionCount,
            Action<object> moveCurrentTo)
        {
            Event = @event ?? throw new ArgumentNullException(nameof(@event));
            GetNextItemAsync = getNextItemAsync;
            GetPrevItemAsync = getPrevItemAsync;
            CanMoveNext = canMoveNext;
            CanMovePrev = canMovePrev;
            GetCollectionCount = getCollectionCount;
            MoveCurrentTo = moveCurrentTo;
        }

        public AnalyticsEventViewModel Event { get; }
        public Func<Task<AnalyticsEventViewModel>> GetNextItemAsync { get; }
        public Func<Task<AnalyticsEventViewModel>> GetPrevItemAsync { get; }
        public Func<bool> CanMoveNext { get; }
        public Func<bool> CanMovePrev { get; }
        public Func<int> GetCollectionCount { get; }
        public Action<object> MoveCurrentTo { get; }
    }
}
