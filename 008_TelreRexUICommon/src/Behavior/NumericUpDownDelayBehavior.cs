/*
 * Delays a NumericUpDown's value before publishing it. Every ValueChanged restarts a 333 ms
 * DispatcherTimer, and the current Value is copied into the bindable ValueDelay only when the
 * timer fires while the control's Visibility is Visible. Values written to ValueDelay, for example
 * from a binding, flow the other way into the control's Value. A visibility change to Hidden or
 * Collapsed stops a pending timer, so the last edit is not published unless the value changes
 * again.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using LambdaConverters;
using MahApps.Metro.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    /// <summary>
    /// Задержка обновления ValueDelay после ввода отпределенного времении
    /// </summary>
    public sealed class NumericUpDownDelayBehavior : Behavior<NumericUpDown>
    {
        /// <summary>
        /// Registered to bind two-way by default, so a plain binding receives the delayed value
        /// without specifying Mode, and the change callback pushes incoming values into the
        /// control.
        /// </summary>
        public static readonly DependencyProperty ValueDelayProperty = DependencyProperty.Register(
            nameof(ValueDelay), typeof(double?), typeof(NumericUpDownDelayBehavior),
            new FrameworkPropertyMetadata(default(double?), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueDelayChanged));

        /// <summary>
        /// 333 ms is the quiet period after the last change; changes at 0, 200 and 400 ms publish
        /// once, at about 733 ms.
        /// </summary>
        private readonly DispatcherTimer _timer = new() {Interval = TimeSpan.FromMilliseconds(333)};

        public double? ValueDelay
        {
            get => (double?)GetValue(ValueDelayProperty);
            set => SetValue(ValueDelayProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.ValueChanged += OnValueChanged;
                AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
            }

            _timer.Tick += TimerOnTick;
        }

        protected override void OnDetaching()
        {
            _timer.Tick -= TimerOnTick;
            _timer.Stop();

            if (AssociatedObject != null)
            {
                AssociatedObject.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;
                AssociatedObject.ValueChanged -= OnValueChanged;
            }

            base.OnDetaching();
        }

        private void AssociatedObjectOnIsVisibleChanged(object o, DependencyPropertyChangedEventArgs e)
        {
            switch (AssociatedObject.Visibility)
            {
                case Visibility.Visible: break;
                case Visibility.Hidden: case Visibility.Collapsed: StopTimer(); break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void TimerOnTick(object o, EventArgs eventArgs)
        {
            switch (AssociatedObject.Visibility)
            {
                case Visibility.Visible:
                    ValueDelay = AssociatedObject.Value;
                    StopTimer();
                    break;
                // Returns without stopping the timer, so a still-running timer copies the value on
                // a later tick once Visibility is Visible again.
                case Visibility.Hidden: case Visibility.Collapsed: return;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private static void OnValueDelayChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (NumericUpDownDelayBehavior)dependencyObject;

            // если наша NumericUpDown существует
            if (behavior.AssociatedObject != null)
            {
                // изменяем в ней Value на установленное нами ValueDelay
                behavior.AssociatedObject.Value = (double?)args.NewValue;
            }
        }

        /// <summary>
        /// Значение NumericUpDown было изменено, нужно запустить таймер
        /// </summary>
        private void OnValueChanged(object o, RoutedPropertyChangedEventArgs<double?> routedPropertyChangedEventArgs)
        {
            // Stopping before starting restarts the full interval, so the delay is always measured
            // from the most recent change.
            StopTimer();
            _timer.Start();
        }

        private void StopTimer()
        {
            _timer.IsEnabled = false;
            _timer.Stop();
        }
    }
}
