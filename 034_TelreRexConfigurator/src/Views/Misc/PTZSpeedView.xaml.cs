/*
 * A WPF view that keeps a PTZSpeed value from Onvif.Services in step with three float properties:
 * X and Y mirror PanTilt.x and PanTilt.y, and Z mirrors Zoom.x. An override of OnPropertyChanged
 * handles both directions. It either copies a new Value out into the floats, or rebuilds Value
 * from the floats. During each sync a counter is raised by a disposable token, and the property
 * writes that the sync itself causes return early, so the two sides do not trigger each other
 * without end.
 */
using System;
using System.Threading;
using System.Windows;
using Catel;
using Onvif.Services;

namespace TelreRex.Configurator.Views.Misc
{
    /// <summary>
    /// Логика взаимодействия для PTZSpeedView.xaml
    /// </summary>
    public partial class PTZSpeedView
    {
        #region Constructors

        public PTZSpeedView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(PTZSpeed), typeof(PTZSpeedView),
            new FrameworkPropertyMetadata(default(PTZSpeed), FrameworkPropertyMetadataOptions.AffectsRender));

        public PTZSpeed Value
        {
            get => (PTZSpeed) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register(nameof(X), typeof(float), typeof(PTZSpeedView),
            new FrameworkPropertyMetadata(default(float), FrameworkPropertyMetadataOptions.AffectsRender));

        public float X
        {
            get => (float) GetValue(XProperty);
            set => SetValue(XProperty, value);
        }

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register(nameof(Y), typeof(float), typeof(PTZSpeedView),
            new FrameworkPropertyMetadata(default(float), FrameworkPropertyMetadataOptions.AffectsRender));

        public float Y
        {
            get => (float) GetValue(YProperty);
            set => SetValue(YProperty, value);
        }

        public static readonly DependencyProperty ZProperty =
            DependencyProperty.Register(nameof(Z), typeof(float), typeof(PTZSpeedView),
            new FrameworkPropertyMetadata(default(float), FrameworkPropertyMetadataOptions.AffectsRender));

        public float Z
        {
            get => (float) GetValue(ZProperty);
            set => SetValue(ZProperty, value);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Depth of sync work in progress; while it is above zero, OnPropertyChanged returns at
        /// once. A count rather than a flag lets monitors nest, and only the outermost dispose
        /// brings it back to zero.
        /// </summary>
        private int _ignorePropertyChangedCounter = 0;

        /// <summary>
        /// Catel's DisposableToken runs the first action when created and the second when disposed,
        /// so a using block raises the counter for exactly its body, even when the body throws.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new DisposableToken(this, token => Interlocked.Increment(ref _ignorePropertyChangedCounter),
                token => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Nested writes made by SetUp or by the Value assignment land here and return before
            // base.OnPropertyChanged is reached.
            if (_ignorePropertyChangedCounter > 0)
            {
                return;
            }

            if (args.Property == ValueProperty)
            {
                using (CreateIgnorePropertyChangedMonitor())
                {
                    SetUp(Value);
                }
            }
            else if (args.Property == XProperty || args.Property == YProperty || args.Property == ZProperty)
            {
                using (CreateIgnorePropertyChangedMonitor())
                {
                    // Example: X set to 0.5 while Y is 0.2 and Z is 0 gives a new Value with
                    // PanTilt (0.5, 0.2) and Zoom 0; a new PTZSpeed is built on every component
                    // change.
                    Value = new PTZSpeed()
                    {
                        PanTilt = new Vector2D()
                        {
                            x = X,
                            y = Y
                        },
                        Zoom = new Vector1D()
                        {
                            x = Z
                        }
                    };
                    // With Value just built from X, Y and Z, SetUp finds no difference and writes
                    // nothing.
                    SetUp(Value);
                }
            }

            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// A null value resets all three floats to 0; otherwise each float is copied from the
        /// matching component of value.
        /// </summary>
        private void SetUp(PTZSpeed value)
        {
            if (value is null)
            {
                X = 0;
                Y = 0;
                Z = 0;

                return;
            }

            // float.Epsilon is the smallest positive float, so any nonzero difference triggers the
            // write; the check only skips assigning a value that is already equal.
            if (System.Math.Abs(X - value.PanTilt.x) > float.Epsilon)
            {
                X = value.PanTilt.x;
            }

            if (System.Math.Abs(Y - value.PanTilt.y) > float.Epsilon)
            {
                Y = value.PanTilt.y;
            }

            if (System.Math.Abs(Z - value.Zoom.x) > float.Epsilon)
            {
                Z = value.Zoom.x;
            }
        }

        #endregion
    }
}
