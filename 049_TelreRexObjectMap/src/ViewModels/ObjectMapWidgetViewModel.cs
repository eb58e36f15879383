/*
 * Hosts the object map widget's content through one child view model at a time. The viewer is used
 * at start-up and whenever edit mode is turned off, and the editor is used while edit mode is on.
 * Each switch destroys the previous child before the view model factory creates the next one. When
 * the current child is the viewer, its camera is hidden on close, suspend, a switch to the editor
 * and entry into workspace edit mode.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.ObjectMap.ViewModels;

public class ObjectMapWidgetViewModel : WidgetViewModelBase<ObjectMapWidget>
{
    /// <summary>
    /// Registering CurrentViewModel as a Catel property makes setting it raise change notification.
    /// </summary>
    public static readonly PropertyData CurrentViewModelProperty =
        RegisterProperty<ObjectMapWidgetViewModel, IViewModel?>(x => x.CurrentViewModel);


    public IViewModel? CurrentViewModel
    {
        get => GetValue<IViewModel?>(CurrentViewModelProperty);
        private set => SetValue(CurrentViewModelProperty, value);
    }

    private IViewModelFactory Factory { get; }


    public ObjectMapWidgetViewModel(ObjectMapWidget widget, IViewModelFactory factory)
        :base(widget)
    {
        Factory = factory ?? throw new ArgumentNullException(nameof(factory));
    }

    protected override Task InitializeAsync()
    {
        SetViewerMode();
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        // Cameras are hidden before the child is destroyed, while it is still usable.
        CloseAllCameras();
        CurrentViewModel?.Destroy();
        return base.CloseAsync();
    }

    private void SetViewerMode()
    {
        CurrentViewModel?.Destroy();
        CurrentViewModel = Factory.CreateViewModel<ObjectMapViewModel>(Widget);
    }

    private void SetEditorMode()
    {
        CloseAllCameras();
        CurrentViewModel?.Destroy();
        CurrentViewModel = Factory.CreateViewModel<ObjectMapEditViewModel>(Widget);
    }
    
    private void CloseAllCameras()
    {
        // Only the viewer has a camera to hide, so with the editor or no child this does nothing.
        if (CurrentViewModel is ObjectMapViewModel om)
            om.HideCamera();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Reacts only to the edit-mode flag, and other property changes go only to the base class.
        if (e.PropertyName == nameof(IsInEditMode))
        {
            if (IsInEditMode)
                SetEditorMode();
            else SetViewerMode();
        }
    }

    public override void OnEditWorkspaceMode()
    {
        if (CurrentViewModel is ObjectMapViewModel om)
            om.HideCamera();
    }

    protected override void Suspend()
    {
        CloseAllCameras();
    }
}
