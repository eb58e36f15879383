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
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;
using System.Xaml;
using Catel.MVVM;
using TelreRex.UICommon.Helpers;

/// <summary>
/// Логика взаимодействия для TotalMapsZone.xaml
/// </summary>
public class TotalMapsZone : UserControl, System.Windows.Markup.IComponentConnector
{
    public static readonly DependencyProperty TotalMapsAmountProperty;

    public static readonly DependencyProperty CollapseAllCommandProperty;

    public static readonly DependencyProperty ExpandAllCommandProperty;

    internal TotalMapsZone MapsZone;

    private bool _contentLoaded;

    public int TotalMapsAmount
    {
        get
        {
            return (int)GetValue(TotalMapsAmountProperty);
        }
        set
        {
            SetValue(TotalMapsAmountProperty, value);
        }
    }

    public Command CollapseAllCommand
    {
        get
        {
            return (Command)GetValue(CollapseAllCommandProperty);
        }
        set
        {
            SetValue(CollapseAllCommandProperty, value);
        }
    }

    public Command ExpandAllCommand
    {
        get
        {
            return (Command)GetValue(ExpandAllCommandProperty);
        }
        set
        {
            SetValue(ExpandAllCommandProperty, value);
        }
    }

    public TotalMapsZone()
    {
        InitializeComponent();
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Uri resourceLocator = new Uri("/TelreRex.ObjectMap;component/views/totalmapszone.xaml", UriKind.Relative);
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
                MapsZone = (TotalMapsZone)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }

    static TotalMapsZone()
    {
        TotalMapsAmountProperty = DependencyProperty.Register("TotalMapsAmount", typeof(int), typeof(TotalMapsZone));
        CollapseAllCommandProperty = DependencyProperty.Register("CollapseAllCommand", typeof(Command), typeof(TotalMapsZone));
        ExpandAllCommandProperty = DependencyProperty.Register("ExpandAllCommand", typeof(Command), typeof(TotalMapsZone));
    }
}
