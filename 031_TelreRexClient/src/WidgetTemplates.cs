/*
 * Single shared registry that maps view-model types to WPF DataTemplates built by
 * DataTemplateFactory, kept separately for widget headers and widget content. Views register pairs
 * up front, and lookups later fetch the template for a view-model type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using TelreRex.UICommon;

namespace TelreRex.Client;

public class WidgetTemplates
{
    public static WidgetTemplates Instance { get; } = new();
    readonly Dictionary<Type, DataTemplate> _headerDataTemplates = new();
    readonly Dictionary<Type, DataTemplate> _contentDataTemplates = new();

    private WidgetTemplates()
    {
    }

    public void AddHeaderTemplate<TViewModel, TView>() where TViewModel : INotifyPropertyChanged where TView : FrameworkElement
    {
        var dataTemplate = DataTemplateFactory.CreateTemplate<TViewModel, TView>();
        // Dictionary.Add throws ArgumentException when the same view-model type is registered
        // twice.
        _headerDataTemplates.Add(typeof(TViewModel), dataTemplate);
    }
    public void AddContentTemplate<TViewModel, TView>() where TViewModel : INotifyPropertyChanged where TView : FrameworkElement
    {
        var dataTemplate = DataTemplateFactory.CreateTemplate<TViewModel, TView>();
        _contentDataTemplates.Add(typeof(TViewModel), dataTemplate);
    }

    public bool TryGetHeaderTemplate(Type vmType, out DataTemplate dataTemplate)
    {
        // Lookup is by exact type, so a subclass of a registered view model finds nothing.
        return _headerDataTemplates.TryGetValue(vmType, out dataTemplate);
    }
    public bool TryGetContentTemplate(Type vmType, out DataTemplate dataTemplate)
    {
        return _contentDataTemplates.TryGetValue(vmType, out dataTemplate);
    }
}
