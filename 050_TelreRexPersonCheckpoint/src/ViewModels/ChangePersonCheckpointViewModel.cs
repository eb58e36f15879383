/*
 * Backs a form that edits the absence reason and description of one person-checkpoint event. The
 * event given to the constructor becomes the Catel model, and PersonData and FaceHasFewPictures
 * are mapped from it through ViewModelToModel. Reason and Description are not mapped. The
 * constructor seeds them from the event, and a PropertyChanged handler keeps Description in step.
 * SaveChangesCommand only raises SaveChanges, so a subscriber has to read both values itself.
 */
using System.ComponentModel;
using TelreRex.UICommon;
using TelreRex.Client.ViewModels;
using Catel.Data;
using Catel.MVVM;

using MClient = TelreRex.Client.SDK;

namespace TelreRex.PersonCheckpoint.ViewModels;

/// <summary>
/// Pairs an absence-reason value with its display text, so a list can show the text while the
/// selected item carries the enum value.
/// </summary>
public class ReasonsAbsenceType
{
    public string Description { get; set; }
    public MClient.ReasonsAbsence Reason { get; set; }

    public ReasonsAbsenceType(MClient.ReasonsAbsence reason)
    {
        // A reason outside the three listed cases gets an empty description.
        Description = reason switch
        {
            MClient.ReasonsAbsence.Uncertain => "Нет",
            MClient.ReasonsAbsence.ValidReason => "Уважительная",
            MClient.ReasonsAbsence.InvalidReason => "Неуважительная",
            _ => ""
        };
        Reason = reason;
    }
}

public class ChangePersonCheckpointViewModel : ViewModelBase
{
    /// <summary>
    /// Only these two choices are offered. Uncertain has display text but no entry here, so the
    /// constructor can never select it.
    /// </summary>
    public IReadOnlyList<ReasonsAbsenceType> Reasons { get; } = new ReasonsAbsenceType[]
    {
        new(MClient.ReasonsAbsence.ValidReason),
        new(MClient.ReasonsAbsence.InvalidReason)
    };

    public event EventHandler? SaveChanges;
    
    [Model]
    public PersonCheckpointEventViewModel EventToEdit
    {
        get => GetValue<PersonCheckpointEventViewModel>(EventToEditProperty);
        private set => SetValue(EventToEditProperty, value);
    }

    [ViewModelToModel(nameof(EventToEdit))]
    public PersonInfoViewModel PersonData
    {
        get => GetValue<PersonInfoViewModel>(PersonDataProperty);
        private set => SetValue(PersonDataProperty, value);
    }
    
    [ViewModelToModel(nameof(EventToEdit))]
    public bool FaceHasFewPictures
    {
        get => GetValue<bool>(FaceHasFewPicturesProperty);
        private set => SetValue(FaceHasFewPicturesProperty, value);
    }
    
    public string Description
    {
        get => GetValue<string>(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
    
    public ReasonsAbsenceType Reason
    {
        get => GetValue<ReasonsAbsenceType>(ReasonProperty);
        set => SetValue(ReasonProperty, value);
    }

    public Command SaveChangesCommand { get; set; }
    
    private Lifetime _lifeTime = new();

    public ChangePersonCheckpointViewModel
        (PersonCheckpointEventViewModel model)
    {
        // The null check runs before the subscription below, which would otherwise throw on a null
        // model.
        EventToEdit = model ?? throw new ArgumentNullException(nameof(model));
        EventToEdit.PropertyChanged += EventToEditOnPropertyChanged;
        SaveChangesCommand = new Command(SaveEvent);
        
        var activeReason = Reasons.FirstOrDefault(x => x.Reason == EventToEdit.ReasonsAbsence);
        // For example, an event whose ReasonsAbsence is Uncertain matches nothing in Reasons, so
        // the ValidReason entry is selected and Reason is not left null.
        activeReason ??=  Reasons.FirstOrDefault(x => x.Reason == MClient.ReasonsAbsence.ValidReason);

        Reason = activeReason;
        Description = EventToEdit.Description;
    }
    
    /// <summary>
    /// Reason becomes null, so SaveChanges subscribers and bindings must cope with no selection.
    /// </summary>
    public void SetReasonNull()
    {
        Reason = null;
    }

    private void EventToEditOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only Description is copied back. Changes to other event properties leave Reason and
        // Description untouched here.
        if (e.PropertyName == nameof(EventToEdit.Description))
        {
            Description = EventToEdit.Description;
        }
    }
    
    private void SaveEvent()
    {
        SaveChanges?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Disposes the lifetime field first, then lets Catel finish closing the view model.
    /// </summary>
    protected override Task CloseAsync()
    {
        _lifeTime.Dispose();
        return base.CloseAsync();
    }

    /// <summary>
    /// These are Catel property registrations. The GetValue and SetValue calls in the accessors
    /// above look up stored values by these keys.
    /// </summary>
    public static readonly PropertyData PersonDataProperty =
        RegisterProperty<ChangePersonCheckpointViewModel, PersonInfoViewModel>(x => x.PersonData);

    public static readonly PropertyData EventToEditProperty =
        RegisterProperty<ChangePersonCheckpointViewModel, PersonCheckpointEventViewModel>(x => x.EventToEdit);

    public static readonly PropertyData DescriptionProperty =
        RegisterProperty<ChangePersonCheckpointViewModel, string>(x => x.Description);

    public static readonly PropertyData ReasonProperty =
        RegisterProperty<ChangePersonCheckpointViewModel, ReasonsAbsenceType>(x => x.Reason);

    public static readonly PropertyData FaceHasFewPicturesProperty =
        RegisterProperty<ChangePersonCheckpointViewModel, bool>(x => x.FaceHasFewPictures);
}
