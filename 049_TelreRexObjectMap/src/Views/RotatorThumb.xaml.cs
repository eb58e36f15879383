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
/// Логика взаимодействия для RotatorThumb.xaml
/// </summary>
public class RotatorThumb : UserControl, System.Windows.Markup.IComponentConnector
{
    public static readonly DependencyProperty IsRotatableProperty;

    public static readonly DependencyProperty AddRotationCommandProperty;

    public static readonly DependencyProperty IsEditingProperty;

    public static readonly DependencyProperty IsFisheyeProperty;

    public static readonly DependencyProperty ThumbSizeProperty;

    public static readonly DependencyProperty ThumbThicknessProperty;

    public static readonly DependencyProperty ColorProperty;

    internal RotatorThumb Rotator;

    private bool _contentLoaded;

    public bool IsRotatable
    {
        get
        {
            return (bool)GetValue(IsRotatableProperty);
        }
        set
        {
            SetValue(IsRotatableProperty, value);
        }
    }

    public Command<double> AddRotationCommand
    {
        get
        {
            return (Command<double>)GetValue(AddRotationCommandProperty);
        }
        set
        {
            SetValue(AddRotationCommandProperty, value);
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

    public bool IsFisheye
    {
        get
        {
            return (bool)GetValue(IsFisheyeProperty);
        }
        set
        {
            SetValue(IsFisheyeProperty, value);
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

    public RotatorThumb()
    {
        InitializeComponent();
    }

    private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        if (IsRotatable)
        {
            Point point = ((FrameworkElement)sender).TranslatePoint(new Point(base.ActualWidth / 2.0, 0.0), this);
            double pointX = point.X;
            double pointY = point.Y;
            double horizontalChange = e.HorizontalChange;
            double verticalChange = e.VerticalChange;
            double newX = horizontalChange + pointX;
            double newY = verticalChange + pointY;
            double distance = Math.Sqrt(newX * newX + newY * newY);
            double angle = Math.Asin(newY / distance);
            if (AddRotationCommand != null && AddRotationCommand.CanExecute())
            {
                AddRotationCommand.Execute(angle);
            }
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Uri resourceLocator = new Uri("/TelreRex.ObjectMap;component/views/rotatorthumb.xaml", UriKind.Relative);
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
                Rotator = (RotatorThumb)target;
                break;
            case 2:
                ((Thumb)target).DragDelta += Thumb_OnDragDelta;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }

    static RotatorThumb()
    {
        IsRotatableProperty = DependencyProperty.Register("IsRotatable", typeof(bool), typeof(RotatorThumb));
        AddRotationCommandProperty = DependencyProperty.Register("AddRotationCommand", typeof(Command<double>), typeof(RotatorThumb));
        IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(RotatorThumb));
        IsFisheyeProperty = DependencyProperty.Register("IsFisheye", typeof(bool), typeof(RotatorThumb));
        ThumbSizeProperty = DependencyProperty.Register("ThumbSize", typeof(double), typeof(RotatorThumb));
        ThumbThicknessProperty = DependencyProperty.Register("ThumbThickness", typeof(double), typeof(RotatorThumb));
        ColorProperty = DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(RotatorThumb));
    }
}
