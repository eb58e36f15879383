namespace TelreRex.ObjectMap.Views;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
using System.Xaml;
using Catel.MVVM;
using TelreRex.UICommon.Helpers;

/// <summary>
/// Логика взаимодействия для Resizer.xaml
/// </summary>
public class Resizer : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
{
    public static readonly DependencyProperty CornerThumbsMarginProperty;

    public static readonly DependencyProperty MultiplyScaleCommandProperty;

    public static readonly DependencyProperty IsEditingProperty;

    public static readonly DependencyProperty TopLeftThumbRectProperty;

    public static readonly DependencyProperty TopRightThumbRectProperty;

    public static readonly DependencyProperty BotRightThumbRectProperty;

    public static readonly DependencyProperty BotLeftThumbRectProperty;

    public static readonly DependencyProperty ThumbThicknessProperty;

    public static readonly DependencyProperty ThumbSizeProperty;

    public static readonly DependencyProperty AngleProperty;

    public static readonly DependencyProperty CircleModeProperty;

    public static readonly DependencyProperty ColorProperty;

    internal Resizer ResizerTemplate;

    private bool _contentLoaded;

    public Command<double> MultiplyScaleCommand
    {
        private get
        {
            return (Command<double>)GetValue(MultiplyScaleCommandProperty);
        }
        set
        {
            SetValue(MultiplyScaleCommandProperty, value);
        }
    }

    public Thickness CornerThumbsMargin
    {
        get
        {
            return (Thickness)GetValue(CornerThumbsMarginProperty);
        }
        set
        {
            SetValue(CornerThumbsMarginProperty, value);
        }
    }

    public bool IsEditing
    {
        get
        {
            return (bool)GetValue(IsEditingProperty);
        }
        set
        {
            SetValue(IsEditingProperty, value);
        }
    }

    public Rect TopLeftThumbRect
    {
        get
        {
            return (Rect)GetValue(TopLeftThumbRectProperty);
        }
        set
        {
            SetValue(TopLeftThumbRectProperty, value);
        }
    }

    public Rect TopRightThumbRect
    {
        get
        {
            return (Rect)GetValue(TopRightThumbRectProperty);
        }
        set
        {
            SetValue(TopRightThumbRectProperty, value);
        }
    }

    public Rect BotRightThumbRect
    {
        get
        {
            return (Rect)GetValue(BotRightThumbRectProperty);
        }
        set
        {
            SetValue(BotRightThumbRectProperty, value);
        }
    }

    public Rect BotLeftThumbRect
    {
        get
        {
            return (Rect)GetValue(BotLeftThumbRectProperty);
        }
        set
        {
            SetValue(BotLeftThumbRectProperty, value);
        }
    }

    public double ThumbThickness
    {
        get
        {
            return (double)GetValue(ThumbThicknessProperty);
        }
        set
        {
            SetValue(ThumbThicknessProperty, value);
        }
    }

    public double ThumbSize
    {
        get
        {
            return (double)GetValue(ThumbSizeProperty);
        }
        set
        {
            SetValue(ThumbSizeProperty, value);
        }
    }

    public double Angle
    {
        get
        {
            return (double)GetValue(AngleProperty);
        }
        set
        {
            SetValue(AngleProperty, value);
        }
    }

    public bool CircleMode
    {
        get
        {
            return (bool)GetValue(CircleModeProperty);
        }
        set
        {
            SetValue(CircleModeProperty, value);
        }
    }

    public SolidColorBrush Color
    {
        get
        {
            return (SolidColorBrush)GetValue(ColorProperty);
        }
        set
        {
            SetValue(ColorProperty, value);
        }
    }

    public Resizer()
    {
        InitializeComponent();
    }

    private void ExecuteCommand(double x, double y)
    {
        double relativeX = x / base.RenderSize.Width;
        double relativeY = y / base.RenderSize.Height;
        double scale = 1.0 + relativeX + relativeY;
        if (MultiplyScaleCommand != null && MultiplyScaleCommand.CanExecute())
        {
            MultiplyScaleCommand.Execute(scale);
        }
    }

    private void TopLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(0.0 - e.HorizontalChange, 0.0 - e.VerticalChange);
    }

    private void TopRight_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(e.HorizontalChange, 0.0 - e.VerticalChange);
    }

    private void BotRight_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(e.HorizontalChange, e.VerticalChange);
    }

    private void BotLeft_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ExecuteCommand(0.0 - e.HorizontalChange, e.VerticalChange);
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.Property.Name == "ActualWidth" || e.Property.Name == "ActualHeight")
        {
            double halfWidth = base.ActualWidth / 2.0;
            double halfHeight = base.ActualHeight / 2.0;
            TopLeftThumbRect = new Rect(0.0, 0.0, halfWidth, halfHeight);
            TopRightThumbRect = new Rect(halfWidth, 0.0, halfWidth, halfHeight);
            BotRightThumbRect = new Rect(halfWidth, halfHeight, halfWidth, halfHeight);
            BotLeftThumbRect = new Rect(0.0, halfHeight, halfWidth, halfHeight);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Uri resourceLocator = new Uri("/TelreRex.ObjectMap;component/views/resizer.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                ResizerTemplate = (Resizer)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 2:
                ((Thumb)target).DragDelta += TopLeft_OnDragDelta;
                break;
            case 3:
                ((Thumb)target).DragDelta += TopRight_OnDragDelta;
                break;
            case 4:
                ((Thumb)target).DragDelta += BotRight_OnDragDelta;
                break;
            case 5:
                ((Thumb)target).DragDelta += BotLeft_OnDragDelta;
                break;
            case 6:
                ((Thumb)target).DragDelta += TopLeft_OnDragDelta;
                break;
            case 7:
                ((Thumb)target).DragDelta += TopRight_OnDragDelta;
                break;
            case 8:
                ((Thumb)target).DragDelta += BotRight_OnDragDelta;
                break;
            case 9:
                ((Thumb)target).DragDelta += BotLeft_OnDragDelta;
                break;
        }
    }

    static Resizer()
    {
        CornerThumbsMarginProperty = DependencyProperty.Register("CornerThumbsMargin", typeof(Thickness), typeof(Resizer));
        MultiplyScaleCommandProperty = DependencyProperty.Register("MultiplyScaleCommand", typeof(Command<double>), typeof(Resizer));
        IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(Resizer));
        TopLeftThumbRectProperty = DependencyProperty.Register("TopLeftThumbRect", typeof(Rect), typeof(Resizer));
        TopRightThumbRectProperty = DependencyProperty.Register("TopRightThumbRect", typeof(Rect), typeof(Resizer));
        BotRightThumbRectProperty = DependencyProperty.Register("BotRightThumbRect", typeof(Rect), typeof(Resizer));
        BotLeftThumbRectProperty = DependencyProperty.Register("BotLeftThumbRect", typeof(Rect), typeof(Resizer));
        ThumbThicknessProperty = DependencyProperty.Register("ThumbThickness", typeof(double), typeof(Resizer), new PropertyMetadata(1.0));
        ThumbSizeProperty = DependencyProperty.Register("ThumbSize", typeof(double), typeof(Resizer), new PropertyMetadata(4.0));
        AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(Resizer));
        CircleModeProperty = DependencyProperty.Register("CircleMode", typeof(bool), typeof(Resizer), new PropertyMetadata(false));
        ColorProperty = DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(Resizer));
    }
}
