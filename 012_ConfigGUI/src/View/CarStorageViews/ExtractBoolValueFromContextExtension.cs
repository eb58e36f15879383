using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;
using Plans.Resources.Converters;
using Binding = System.Windows.Data.Binding;

namespace ConfigGUI.View.CarStorageViews;

internal class ExtractBoolValueFromContextExtension : MarkupExtension
{
    public string Route { get; }
    
    public ExtractBoolValueFromContextExtension(object route)
    {
        Route = (string)route;
    }
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        try
        {
            if (string.IsNullOrEmpty(Route))
                throw new ArgumentNullException(nameof(Route), "The Route can not be null");
            var rootObserver = (IRootObjectProvider)serviceProvider.GetService(typeof(IProvideValueTarget));
            var root = (FrameworkElement)rootObserver.RootObject;
            var binding = new Binding
            {
                Path = new System.Windows.PropertyPath(Route),
                Source = root,
                Mode = BindingMode.OneWay,
                Converter = new BoolToVisibilityConverter(),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                
            };
            return binding.ProvideValue(serviceProvider);
        }
        catch(Exception e)
        {
            return Visibility.Collapsed;
        }
    }
}
