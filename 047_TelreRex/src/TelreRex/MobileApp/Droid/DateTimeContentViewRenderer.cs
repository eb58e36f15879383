/*
 * Shows an Android date-and-time selector with hour, minute and second number pickers and a date
 * picker, and keeps them in step with the shared view's SelectedTime. The native view is built
 * when the element's Records change or the orientation changes. SetUpdateElement fills the pickers
 * and the cached fields, and limits the dates to the first and last recorded days. Each picker
 * change updates one cached field, and SelectTime then writes a whole new DateTime back. The file
 * also has a number picker that reads its range from layout attributes, and an entry renderer that
 * tints its underline.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Java.Util;
using TelreRex.MobileApp.Services;
using TelreRex.MobileApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using DatePicker = Android.Widget.DatePicker;
using Orientation = Android.Content.Res.Orientation;

namespace TelreRex.MobileApp.Droid
{
    /// <summary>
    /// Implements the date picker's change listener, so Init can pass this renderer to receive
    /// OnDateChanged calls.
    /// </summary>
    public class DateTimeContentViewRenderer : ViewRenderer<DateTimeContentView, View>, DatePicker.IOnDateChangedListener
    {

        private NumberPicker _pickerH;
        private NumberPicker _pickerM;
        private NumberPicker _pickerS;
        private DatePicker _mDate;

        private View _dateTimeView;


        /// <summary>
        /// Together with the fields below, these hold the moment on screen. SelectTime rebuilds
        /// SelectedTime from them, and OnConfigurationChanged rebuilds the view from them.
        /// </summary>
        private int _day;
        /// <summary>
        /// Stored the way the Android date picker reports it, counting from zero, so every DateTime
        /// built here adds one: March is stored as 2.
        /// </summary>
        private int _month;
        private int _year;
        private int _hour;
        private int _minutes;
        private int _seconds;

        /// <summary>
        /// Set to true only while SelectTime assigns SelectedTime, so OnElementPropertyChanged can
        /// tell this renderer's own writes from outside ones.
        /// </summary>
        private bool _isSelectThis;

        public DateTimeContentViewRenderer(Context context) : base(context)
        {

        }

        /// <summary>
        /// Inflated without attaching to this renderer. SetUpdateElement passes the result to
        /// SetNativeControl.
        /// </summary>
        protected override View CreateNativeControl()
        {
            return
                (((MainActivity.CurrentActivity.BaseContext.GetSystemService(Context.LayoutInflaterService)) as LayoutInflater))
                .Inflate(Droid.Resource.Layout.dateTimeContentLayout, this, false);
        }


        /// <summary>
        /// Builds a fresh native view on every call, finds the pickers in it, subscribes their
        /// handlers and seeds them and the cached fields from date.
        /// </summary>
        private void SetUpdateElement(DateTime date)
        {
            _dateTimeView = CreateNativeControl();
            if(_dateTimeView == null)
                return;
            SetNativeControl(_dateTimeView);
            _pickerH = (NumberPicker)_dateTimeView.FindViewById(Droid.Resource.Id.PickerH);
            _pickerM = (NumberPicker)_dateTimeView.FindViewById(Droid.Resource.Id.PickerM);
            _pickerS = (NumberPicker)_dateTimeView.FindViewById(Droid.Resource.Id.PickerS);

            _mDate = (DatePicker)_dateTimeView.FindViewById(Droid.Resource.Id.mDate);

            // A picker missing from the layout is skipped, but the cached fields below are still
            // set from date.
            if (_pickerH != null)
            {
                _pickerH.Value = date.Hour;
                _pickerH.ValueChanged += PickerHOnValueChanged;
            }
            if (_pickerM != null)
            {
                _pickerM.Value = date.Minute;
                _pickerM.ValueChanged += PickerMOnValueChanged;
            }
            if (_pickerS != null)
            {
                _pickerS.Value = date.Second;
                _pickerS.ValueChanged += PickerSOnValueChanged;
            }

            _hour = date.Hour;
            _minutes = date.Minute;
            _seconds = date.Second;

            _day = date.Day;
            _month = date.GetMonthToDatePicker();
            _year = date.Year;


            // The first and last entries of Records.Days bound the date picker, so Days must not
            // be empty. OnElementPropertyChanged checks this before calling.
            DateTime firstTime = base.Element.Records.Days.First();
            DateTime lastTime = base.Element.Records.Days.Last();
            // Moves the last day to 23:59:59, so the whole final day stays inside MaxDate. A last
            // day at 00:00 on the 10th becomes 23:59:59 on the 10th.
            lastTime = lastTime.AddHours(23);
            lastTime = lastTime.AddMinutes(59);
            lastTime = lastTime.AddSeconds(59);

            var lastTimeUtc = lastTime.ToUniversalTime();

            // MinDate and MaxDate take milliseconds since 1970-01-01, so both bounds are measured
            // as spans from this base.
            var baseDate = new DateTime(1970, 1, 1, 0, 0, 0);

            TimeSpan firstSpan = firstTime - baseDate;
            TimeSpan lastSpan = lastTimeUtc - baseDate;

            // Without a date picker, the time pickers are set up but no date range or listener is
            // applied.
            if (_mDate == null)
                return;
            _mDate.MinDate = (long) firstSpan.TotalMilliseconds;
            _mDate.MaxDate = (long) lastSpan.TotalMilliseconds;
            // Shows the given date and registers this renderer, so later date changes arrive in
            // OnDateChanged.
            _mDate?.Init(date.Year, date.GetMonthToDatePicker(), date.Day, this);
        }

        private void PickerSOnValueChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            _seconds = e.NewVal;
            SelectTime();
        }

        /// <summary>
        /// Combines all six cached fields, adding one to the zero-based month, and assigns the
        /// result while the flag marks the write as this renderer's own.
        /// </summary>
        private void SelectTime()
        {
            _isSelectThis = true;
            base.Element.SelectedTime = new DateTime(_year, _month + 1, _day, _hour, _minutes, _seconds);
            _isSelectThis = false;
        }

        private void PickerMOnValueChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            _minutes = e.NewVal;
            SelectTime();
        }

        private void PickerHOnValueChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            _hour = e.NewVal;
            SelectTime();
        }

        /// <summary>
        /// On portrait or landscape, the view is rebuilt from the cached fields, so the new layout
        /// shows the same moment. Any exception from the rebuild is swallowed.
        /// </summary>
        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (newConfig.Orientation == Orientation.Portrait ||
                newConfig.Orientation == Orientation.Landscape)
            {
                try
                {
                    if (_mDate != null)
                    {
                        SetUpdateElement(new DateTime(_year, _month + 1, _day, _hour, _minutes, _seconds));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // An outside SelectedTime change stops here. One raised from SelectTime passes through
            // but matches no branch below, so either way the pickers are left alone.
            if (!_isSelectThis && e.PropertyName == nameof(DateTimeContentView.SelectedTime))
                return;

            if (e.PropertyName == nameof(DateTimeContentView.Records))
            {
                if (base.Element?.Records == null || base.Element.Records.Days.Count == 0)
                    return;

                // DateTime.MinValue stands for no time chosen, and no view is built until one is
                // set.
                if (base.Element.SelectedTime == DateTime.MinValue)
                    return;

                SetUpdateElement(base.Element.SelectedTime);
            }
        }

        /// <summary>
        /// Unsubscribes the picker handlers only on an explicit dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            if (_pickerH != null)
                _pickerH.ValueChanged -= PickerHOnValueChanged;
            if (_pickerM != null)
                _pickerM.ValueChanged -= PickerMOnValueChanged;
            if (_pickerS != null)
                _pickerS.ValueChanged -= PickerSOnValueChanged;
        }

        /// <summary>
        /// Android gives monthOfYear counting from zero. It is stored unchanged, to match _month.
        /// </summary>
        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            _day = dayOfMonth;
            _month = monthOfYear;
            _year = year;
            SelectTime();
        }
    }

    /// <summary>
    /// A number picker whose range comes from integer attributes named min and max, with no
    /// namespace, in the layout XML. A missing attribute becomes 0.
    /// </summary>
    public class MyNumberPicker : NumberPicker
    {
        public MyNumberPicker(Context context)
            : base(context)
        {
        }

        public MyNumberPicker(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
            processAttributeSet(attrs);
        }

        public MyNumberPicker(Context context, Android.Util.IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            processAttributeSet(attrs);
        }

        private void processAttributeSet(Android.Util.IAttributeSet attrs)
        {
            MinValue = attrs.GetAttributeIntValue(null, "min", 0);
            MaxValue = attrs.GetAttributeIntValue(null, "max", 0);
        }
    }


    /// <summary>
    /// Tints an entry's underline. The colour is black unless the element is a CustomEntry, whose
    /// Color is used instead.
    /// </summary>
    public class MyEntryRenderer : EntryRenderer
    {
        public Android.Graphics.Color ColorLine { get; set; } = Android.Graphics.Color.Black;

        public MyEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null || e.NewElement == null) return;

            if (Element is CustomEntry customEntry)
            {
                // Forms colour channels run from 0 to 1 and are scaled to 0–255. A channel of 0.5
                // becomes 127, because the cast truncates 127.5.
                ColorLine = Android.Graphics.Color.Argb(
                    (int)(customEntry.Color.A * 255),
                    (int)(customEntry.Color.R * 255),
                    (int)(customEntry.Color.G * 255),
                    (int)(customEntry.Color.B * 255));

            }
            // API 21 and later tint through BackgroundTintList. Older versions apply a colour
            // filter to the background drawable instead.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(ColorLine);
            }
            else
            {
                if (Android.Graphics.PorterDuff.Mode.SrcAtop != null)
                    Control.Background?.SetColorFilter(ColorLine, Android.Graphics.PorterDuff.Mode.SrcAtop);
            }
        }
    }
}
