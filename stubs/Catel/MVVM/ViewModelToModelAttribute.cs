// Stands in for Catel's Catel.MVVM.ViewModelToModelAttribute: maps a view-model property to a property
// of one of its models. An empty model name means the view model's only [Model] property, else
// "Model"; an empty property name means the property of the same name.
using System;

namespace Catel.MVVM;

[AttributeUsage(AttributeTargets.Property)]
public class ViewModelToModelAttribute : Attribute
{
    public ViewModelToModelAttribute(string model = "", string property = "", ViewModelToModelMode mode = ViewModelToModelMode.TwoWay)
    {
        Model = model;
        Property = property;
        Mode = mode;
    }

    public string Model { get; }

    public string Property { get; }

    public ViewModelToModelMode Mode { get; set; }

    public Type ConverterType { get; set; }
}
