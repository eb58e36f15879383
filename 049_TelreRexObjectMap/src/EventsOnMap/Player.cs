/*
 * Steps through an ordered collection as a playback timeline, reading and writing the selected
 * item only through the delegates given to the constructor. A timer created by SetSpeed ticks at a
 * period derived from the speed, and each tick, while playing, moves the selection one item
 * forward or back according to the direction flag. Play, PlayBackward and Pause only set the
 * playing and direction flags, while the frame-step methods also move once themselves. Reaching
 * either end of the list, or holding a selection not found in it, stops playback. Dispose releases
 * the timer and the records source.
 */
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace TelreRex.ObjectMap.EventsOnMap
{
    public class Player<TItem> : NotifyObject, IPlayerModel
    {
        private bool _isForwardDirection;
        private bool _isPlaying;
        private float _speed;
        private int _skipSeconds;
        private bool _isAlarmPlaying;
        private bool _canAlarmPlay;
        private readonly Func<TItem, DateTime> _getTimestamp;
        private readonly Action<TItem> _setCurrentItem;
        private readonly Func<TItem> _getCurrentItem;
        private readonly ReadOnlyObservableCollection<TItem> _items;

        public IRecordsSource RecordsSource { get; } = new SummarizedRecordsSource(new ErrorsContainer());

        private Timer _timer;

        public bool IsForwardDirection
        {
            get => _isForwardDirection;
            private set => SetProperty(ref _isForwardDirection, value);
        }

        public DateTime Position
        {
            get
            {
                // With no selection the position falls back to DateTime.MinValue rather than
                // calling the timestamp delegate.
                if (CurrentItem is null)
                {
                    return DateTime.MinValue;
                }

                return _getTimestamp(CurrentItem);
            }
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            private set => SetProperty(ref _isPlaying, value);
        }

        public float Speed
        {
            get => _speed;
            private set => SetProperty(ref _speed, value);
        }

        public int SkipSeconds
        {
            get => _skipSeconds;
            private set => SetProperty(ref _skipSeconds, value);
        }

        public bool IsAlarmPlaying
        {
            get => _isAlarmPlaying;
            private set => SetProperty(ref _isAlarmPlaying, value);
        }

        public bool CanAlarmPlay
        {
            get => _canAlarmPlay;
            set => SetProperty(ref _canAlarmPlay, value);
        }

        /// <summary>
        /// The selection lives with whoever supplied the delegates, so a change made elsewhere is
        /// picked up on the next tick.
        /// </summary>
        private TItem CurrentItem
        {
            get => _getCurrentItem();
            set => _setCurrentItem(value);
        }

        public Player(ReadOnlyObservableCollection<TItem> items, Func<TItem> getCurrentItem, Action<TItem> setCurrentItem, Func<TItem, DateTime> getTimestamp)
        {
            _items = items;
            _setCurrentItem = setCurrentItem;
            _getTimestamp = getTimestamp;
            _getCurrentItem = getCurrentItem;

            // The timer starts here with a 4-second period, but its ticks do nothing until Play or
            // PlayBackward sets IsPlaying.
            SetSpeed(1f);
        }

        public void Dispose()
        {
            _timer?.Dispose();
            RecordsSource.Dispose();
        }

        /// <summary>
        /// Runs on a thread-pool thread every period, even while paused, so the selection delegate
        /// is invoked from that thread, not the caller's.
        /// </summary>
        private void OnTick(object state)
        {
            if (!IsPlaying)
            {
                return;
            }

            if (IsForwardDirection)
            {
                TryShowNextItem();
            }
            else
            {
                TryShowPreviousItem();
            }
        }

        private void TryShowNextItem()
        {
            if (!TrySelectItem(1))
            {
                IsPlaying = false;
            }
        }

        private void TryShowPreviousItem()
        {
            if (!TrySelectItem(-1))
            {
                IsPlaying = false;
            }
        }

        /// <summary>
        /// Looks up the current item's index and applies the step. Example: with 5 items and the
        /// selection at index 4, a step of 1 gives 5, which is not below Count, so it returns false
        /// and playback stops. A null selection, or one missing from the list, also returns false.
        /// </summary>
        private bool TrySelectItem(int indexIncrement)
        {
            var currentItem = CurrentItem;
            var currentIndex = currentItem is null ? -1 : _items.IndexOf(currentItem);
            if (currentIndex >= 0)
            {
                var newIndex = currentIndex + indexIncrement;
                if (newIndex < 0 || newIndex >= _items.Count)
                {
                    return false;
                }

                CurrentItem = _items[newIndex];
                return true;
            }

            return false;
        }

        public void SetSkipSeconds(int value)
        {
            SkipSeconds = value;
        }

        /// <summary>
        /// The period is 4 seconds divided by the speed, so 2 gives 2 seconds and 0.5 gives 8; the
        /// speed must be above zero to yield a valid period.
        /// </summary>
        public void SetSpeed(float value)
        {
            Speed = value;
            var interval = TimeSpan.FromSeconds(4f / Speed);
            // The previous timer is disposed before the new one is created, so only one timer ever
            // drives the ticks.
            _timer?.Dispose();
            _timer = new Timer(OnTick, null, interval, interval);
        }

        public void SetAlarmPlaying(bool value)
        {
            IsAlarmPlaying = value;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void Play()
        {
            IsPlaying = true;
            IsForwardDirection = true;
        }

        public void PlayBackward()
        {
            IsPlaying = true;
            IsForwardDirection = false;
        }

        /// <summary>
        /// Playback is cleared before stepping, so a running timer does not add further moves after
        /// this single step.
        /// </summary>
        public void FrameForward()
        {
            IsPlaying = false;
            IsForwardDirection = true;
            TryShowNextItem();
        }

        public void FrameBackward()
        {
            IsPlaying = false;
            IsForwardDirection = false;
            TryShowPreviousItem();
        }

        public void RewindToPosition(DateTime position)
        {

        }

        public void ResetPosition()
        {
            
        }
    }
}
