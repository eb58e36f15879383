/*
 * Lays out a vertical 24-hour strip of rectangles and splitters whose heights follow the Start and
 * End times of the bound TimeZoneViewModel items, and turns splitter drags back into new Start
 * times. RecalculateRectangles is the single layout routine. It runs when TimeZones is replaced,
 * when the control resizes, and when the collection or any item changes, through a
 * ChangeNotificationWrapper that OnPropertyChanged rebuilds for each new collection. Zones are
 * found by InternalIndex rather than by position, and layout scales seconds to pixels over
 * ActualHeight. Drag handlers map each splitter to a pair of zone indices and call
 * ProcessStartDrag, which moves only the current zone's Start within limits.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Catel.Data;
using TelreRex.Configurator.ViewModels;

namespace TelreRex.Configurator.Views
{
    public partial class TimeZonesControl : UserControl
    {
        /// <summary>
        /// Registered with no default value or change callback; the control reacts to a new value
        /// in OnPropertyChanged instead.
        /// </summary>
        public static readonly DependencyProperty TimeZonesProperty = DependencyProperty.Register(nameof(TimeZones),
            typeof(ReadOnlyObservableCollection<TimeZoneViewModel>), typeof(TimeZonesControl));

        public ReadOnlyObservableCollection<TimeZoneViewModel> TimeZones
        {
            get => (ReadOnlyObservableCollection<TimeZoneViewModel>) GetValue(TimeZonesProperty);
            set => SetValue(TimeZonesProperty, value);
        }

        /// <summary>
        /// Wrapper for the collection currently bound, kept so it can be detached when TimeZones
        /// changes; null when nothing is bound.
        /// </summary>
        private ChangeNotificationWrapper _timeZonesNotifications;

        public TimeZonesControl()
        {
            InitializeComponent();

            // Heights are proportional to ActualHeight, so every resize must redo the layout.
            SizeChanged += OnSizeChanged;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == TimeZonesProperty)
            {
                // Detaching first stops the previous collection from still triggering layout after
                // it is replaced; the new one, possibly null, is then wired up.
                UnsubscribeNotifications();
                SubscribeNotifications(TimeZones);
                
                RecalculateRectangles();
            }
            
            base.OnPropertyChanged(e);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecalculateRectangles();
        }

        private void SubscribeNotifications(ReadOnlyObservableCollection<TimeZoneViewModel> timeZones)
        {
            if (timeZones == null)
            {
                return;
            }
            
            _timeZonesNotifications = new ChangeNotificationWrapper(timeZones);
            _timeZonesNotifications.CollectionChanged += TimeZonesNotificationsOnCollectionChanged;
            _timeZonesNotifications.CollectionItemPropertyChanged += TimeZonesNotificationsOnCollectionItemPropertyChanged;
        }
        
        private void UnsubscribeNotifications()
        {
            if (_timeZonesNotifications == null)
            {
                return;
            }
            
            _timeZonesNotifications.CollectionChanged -= TimeZonesNotificationsOnCollectionChanged;
            _timeZonesNotifications.CollectionItemPropertyChanged -= TimeZonesNotificationsOnCollectionItemPropertyChanged;
            // Also drops the wrapper's own handlers on the collection and its items, not only the
            // two handlers above.
            _timeZonesNotifications.UnsubscribeFromAllEvents();
            _timeZonesNotifications = null;
        }

        private void TimeZonesNotificationsOnCollectionItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RecalculateRectangles();
        }

        private void TimeZonesNotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RecalculateRectangles();
        }

        /// <summary>
        /// Sizes the rectangles top to bottom as a chain of zones. Zone 3 must exist or nothing
        /// changes. Without zone 0, everything except rectNight2 is collapsed and rectNight2 fills
        /// the full height. Each later zone that is missing (1, then 2) collapses the rest and lets
        /// rectNight2 run from the last present zone's End to 23:59:59.
        /// </summary>
        private void RecalculateRectangles()
        {
            if (TimeZones == null)
            {
                return;
            }

            var morningZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == 3);
            if (morningZone == null)
            {
                return;
            }

            var nightZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == 0);
            if (nightZone == null)
            {
                rectEvening.Visibility = Visibility.Collapsed;
                splitterDayEvening.Visibility = Visibility.Collapsed;
                rectDay.Visibility = Visibility.Collapsed;
                splitterMorningDay.Visibility = Visibility.Collapsed;
                rectMorning.Visibility = Visibility.Collapsed;
                splitterNightMorning.Visibility = Visibility.Collapsed;
                rectNight1.Visibility = Visibility.Collapsed;
                splitterEveningNight.Visibility = Visibility.Collapsed;
                
                rectNight2.Height = ActualHeight;
                
                return;
            }
        
            // Pixels per second; an ActualHeight of 864 gives 0.01, so one hour is 36 pixels.
            var pixelInSecs = ActualHeight / TimeSpan.FromDays(1).TotalSeconds;

            // 23:59:59, which is 86399 seconds, the bottom of the strip.
            var endOfNightZone = TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1));

            if (nightZone.Start == TimeSpan.Zero)
            {
                rectNight1.Visibility = Visibility.Collapsed;
            }
            else
            {
                rectNight1.Visibility = Visibility.Visible;
                // Space above zone 0's Start. With Start 06:00 at 0.01 px/s this is (21600 - 1) *
                // 0.01 = 215.99 pixels; Math.Max keeps a 1-second Start from going negative.
                rectNight1.Height = Math.Max(0, (nightZone.Start.TotalSeconds - 1) * pixelInSecs);
            }

            splitterNightMorning.Visibility = Visibility.Visible;
            rectMorning.Visibility = Visibility.Visible;
            // Zone 0's duration in pixels minus the following splitter's height, so the rectangle
            // and splitter together span the zone. For example, 06:00 to 12:00 at 0.01 px/s with a
            // 5-pixel splitter gives 216 - 5 = 211.
            rectMorning.Height = Math.Max(0,
                nightZone.End.Subtract(nightZone.Start).TotalSeconds * pixelInSecs -
                splitterMorningDay.ActualHeight);

            var dayZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == 1);
            if (dayZone == null)
            {
                rectEvening.Visibility = Visibility.Collapsed;
                splitterDayEvening.Visibility = Visibility.Collapsed;
                rectDay.Visibility = Visibility.Collapsed;
                splitterMorningDay.Visibility = Visibility.Collapsed;
                
                //ev-night
                splitterEveningNight.Visibility = Visibility.Visible;
                // Fills from one second after zone 0's End down to 23:59:59, less the height of
                // the splitter above it.
                rectNight2.Height = Math.Max(0,
                    (endOfNightZone.TotalSeconds - (nightZone.End.TotalSeconds + 1)) *
                    pixelInSecs - splitterEveningNight.ActualHeight);

                return;
            }

            splitterMorningDay.Visibility = Visibility.Visible;
            rectDay.Visibility = Visibility.Visible;
            rectDay.Height = Math.Max(0,
                dayZone.End.Subtract(dayZone.Start).TotalSeconds * pixelInSecs - splitterDayEvening.ActualHeight);

            var eveningZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == 2);
            if (eveningZone == null)
            {
                rectEvening.Visibility = Visibility.Collapsed;
                splitterDayEvening.Visibility = Visibility.Collapsed;

                //ev-night
                splitterEveningNight.Visibility = Visibility.Visible;
                rectNight2.Height = Math.Max(0,
                    (endOfNightZone.TotalSeconds - (dayZone.End.TotalSeconds + 1)) *
                    pixelInSecs - splitterEveningNight.ActualHeight);

                return;
            }

            splitterDayEvening.Visibility = Visibility.Visible;
            rectEvening.Visibility = Visibility.Visible;
            rectEvening.Height = Math.Max(0,
                eveningZone.End.Subtract(eveningZone.Start).TotalSeconds * pixelInSecs -
                splitterEveningNight.ActualHeight);

            splitterEveningNight.Visibility = Visibility.Visible;
            // For example, an evening End of 22:00 (79200) at 0.01 px/s gives (86399 - 79201) *
            // 0.01 = 71.98, minus the splitter height.
            rectNight2.Height = Math.Max(0,
                (endOfNightZone.TotalSeconds - (eveningZone.End.TotalSeconds + 1)) *
                pixelInSecs - splitterEveningNight.ActualHeight);
        }

        private void SplitterEveningNight_OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            // The zone before zone 3 is picked by collection size, which assumes indices fill from
            // 0 upward: 4 zones give 2, 3 give 1, 2 give 0, and any other count ignores the drag.
            var previousZoneIndex = TimeZones.Count switch
            {
                4 => 2,
                3 => 1,
                2 => 0,
                _ => (int?) null
            };
            
            if (previousZoneIndex == null)
            {
                return;
            }
            
            // Zone 3's Start may move between the previous zone's Start and 23:59:59.
            ProcessStartDrag(3, previousZoneIndex.Value, args.VerticalChange, (currentZone, previousZone) => 
                (new TimeSpan(23, 59, 59), previousZone.Start));
        }

        private void SplitterDayEvening_OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            ProcessStartDrag(2, 1, args.VerticalChange, (currentZone, previousZone) => 
                (currentZone.End, previousZone.Start));
        }

        private void SplitterMorningDay_OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            ProcessStartDrag(1, 0, args.VerticalChange, (currentZone, previousZone) => 
                (currentZone.End, previousZone.Start));
        }

        private void SplitterNightMorning_OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            // Zone 0's Start is bounded by midnight below and by its own End above; zone 3 only
            // has to exist and does not limit the drag.
            ProcessStartDrag(0, 3, args.VerticalChange, (currentZone, previousZone) => 
                (currentZone.End, TimeSpan.Zero));
        }

        /// <summary>
        /// Converts a drag offset in pixels into a new Start for the zone with currentZoneIndex,
        /// keeping it strictly inside the limits returned by getLimits with a margin of one
        /// splitter height on each side. If either zone is missing, the drag is ignored. Only Start
        /// is written; the redraw follows from the item's change notification if the view model
        /// raises one.
        /// </summary>
        private void ProcessStartDrag(int currentZoneIndex, int previousZoneIndex, double deltaPixels, 
            Func<TimeZoneViewModel, TimeZoneViewModel, (TimeSpan end, TimeSpan start)> getLimits)
        {
            var previousZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == previousZoneIndex);
            var currentZone = TimeZones.FirstOrDefault(zone => zone.InternalIndex == currentZoneIndex);

            if (currentZone == null || previousZone == null)
            {
                return;
            }

            // Seconds per pixel, the inverse of the layout scale; 864 pixels gives 100 seconds.
            var pixelInSeconds = TimeSpan.FromDays(1).TotalSeconds / ActualHeight;
            // One splitter's height expressed as time, used as the minimum gap; a 5-pixel splitter
            // at 100 s/px is 500 seconds.
            var pixelsAsTimeSpan = TimeSpan.FromSeconds(splitterEveningNight.ActualHeight * pixelInSeconds);
            var deltaAsTimeSpan = currentZone.Start.Add(TimeSpan.FromSeconds(deltaPixels * pixelInSeconds));
            // Truncates to whole seconds, so dragging 3.5 pixels down from 06:00 at 100 s/px
            // yields 06:05:50.
            deltaAsTimeSpan = TimeSpan.FromSeconds((int) deltaAsTimeSpan.TotalSeconds);

            var (nextZoneEnd, prevZoneStart) = getLimits(currentZone, previousZone);

            // Both bounds are strict, and out-of-range moves are dropped rather than clamped, so a
            // fast drag past a limit leaves Start where it was.
            if (deltaAsTimeSpan < nextZoneEnd.Subtract(pixelsAsTimeSpan)
                && deltaAsTimeSpan > prevZoneStart.Add(pixelsAsTimeSpan))
            {
                currentZone.Start = deltaAsTimeSpan;
            }
        }
    }
}
