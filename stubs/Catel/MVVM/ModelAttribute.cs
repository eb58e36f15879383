// Stands in for Catel's Catel.MVVM.ModelAttribute: marks a view-model property that holds a model.
using System;

namespace Catel.MVVM;

[AttributeUsage(AttributeTargets.Property)]
public class ModelAttribute : Attribute
{
    public bool SupportIEditableObject { get; set; } = true;
}
