/*
 * Exposes an object-map transition to the view as a Catel view model, mirroring its target map ID
 * and name, position, colour and validity. The constructor checks the element's type and stores it
 * as the model. After that, the ViewModelToModel mappings keep each property in step with the
 * same-named property on the transition. Only Color has a public setter.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.ObjectMap.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.ObjectMap.ViewModels;

public class ObjectMapTransitionViewModel : ObjectMapElementViewModel
{
    public static readonly PropertyData TransitionProperty = RegisterProperty<ObjectMapTransitionViewModel, ObjectMapTransition>(x => x.Transition);

    /// <summary>
    /// Catel does not call IEditableObject begin or cancel edit on the transition, so mapped
    /// changes go straight into the model.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public ObjectMapTransition Transition
    {
        get { return GetValue<ObjectMapTransition>(TransitionProperty); }
        private set { SetValue(TransitionProperty, value); }
    }

    public static readonly PropertyData NextMapIDProperty = RegisterProperty<ObjectMapTransitionViewModel, string>(x => x.NextMapID);

    [ViewModelToModel(nameof(Transition))]
    public string NextMapID
    {
        get { return GetValue<string>(NextMapIDProperty); }
        private set { SetValue(NextMapIDProperty, value); }
    }

    public static readonly PropertyData NextMapNameProperty = RegisterProperty<ObjectMapTransitionViewModel, string>(x => x.NextMapName);

    [ViewModelToModel(nameof(Transition))]
    public string NextMapName
    {
        get { return GetValue<string>(NextMapNameProperty); }
        private set { SetValue(NextMapNameProperty, value); }
    }

    [ViewModelToModel(nameof(Transition), "Position")]
    private Point Position
    {
        get { return GetValue<Point>(PositionProperty); }
        set { SetValue(PositionProperty, value); }
    }

    public static readonly PropertyData ColorProperty = RegisterProperty<ObjectMapTransitionViewModel, SolidColorBrush>(x => x.Color);

    /// <summary>
    /// The brush is converted to and from the transition's value by CameraColorConverter, so colour
    /// edits made here reach the model through that converter.
    /// </summary>
    [ViewModelToModel(nameof(Transition), ConverterType = typeof(CameraColorConverter))]
    public SolidColorBrush Color
    {
        get { return GetValue<SolidColorBrush>(ColorProperty); }
        set { SetValue(ColorProperty, value); }
    }

    public static readonly PropertyData IsValidProperty = RegisterProperty<ObjectMapTransitionViewModel, bool>(x => x.IsValid);

    [ViewModelToModel(nameof(Transition))]
    public bool IsValid
    {
        get { return GetValue<bool>(IsValidProperty); }
        private set { SetValue(IsValidProperty, value); }
    }

    /// <summary>
    /// The base constructor runs first. Any element that is not an ObjectMapTransition, null
    /// included, then ends in ArgumentException.
    /// </summary>
    public ObjectMapTransitionViewModel(IObjectMapElement transition) : base(transition)
    {
        if (transition is ObjectMapTransition t)
        {
            Transition = t;

            return;
        }

        throw new ArgumentException("transition");
    }

    /// <summary>
    /// Only defers to the base close and adds no cleanup of its own.
    /// </summary>
    protected override async Task CloseAsync()
    {
        await base.CloseAsync();
    }
}
