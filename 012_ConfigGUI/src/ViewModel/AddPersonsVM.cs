/*
 * Drives a two-step person import: a preparation step created in the constructor and an upload
 * step created when uploading starts. SelectedViewModel exposes whichever step is active, and the
 * step's events are copied into CanStartUploading, IsUploading and IsCompleted for binding.
 * StartUploading detaches from the preparation step before building the upload step from the
 * persons it selected. StopUploading and Dispose cancel the upload, and Dispose also detaches the
 * handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using ConfigGUI.ViewModel.Base;

using RendaTra;


namespace ConfigGUI.ViewModel;


public class UploadingPersonVM : PersonDataVM
{
    private IUploadStatus _status;


    public IUploadStatus Status
    {
        get => _status;
        set => RaisePropertyChanged(ref _status, value);
    }

    /// <summary>
    /// Plain auto-property that raises no change notification, unlike Status.
    /// </summary>
    public string FileSource 
    {
        get;
        set;
    }


}


public class AddPersonsVM : ViewModelBase
{
    #region Fields
    private ViewModelBase _selectedViewModel;
    private PreparePersonsViewModel _prepareViewModel;
    private HttpUploadPersonsViewModel _uploadViewModel;

    private bool _canStartUploading;
    private bool _isUploading;
    private bool _isCompleted;
    
    private ObservableCollection<PersonDataVM> _persons;
    #endregion Fields



    #region Characteristics
    /// <summary>
    /// Held only to hand to the upload step.
    /// </summary>
    private HttpPersonUploader HttpPersonUploader
    {
        get;
    }
    

    public ViewModelBase SelectedViewModel
    {
        get => _selectedViewModel;
        private set => RaisePropertyChanged(ref _selectedViewModel, value);
    }

    public PreparePersonsViewModel PrepareViewModel
    {
        get => _prepareViewModel;
        private set => RaisePropertyChanged(ref _prepareViewModel, value);
    }

    public HttpUploadPersonsViewModel UploadViewModel
    {
        get => _uploadViewModel;
        private set => RaisePropertyChanged(ref _uploadViewModel, value);
    }

    public bool CanStartUploading
    {
        get => _canStartUploading;
        private set => RaisePropertyChanged(ref _canStartUploading, value);
    }

    public bool IsUploading
    {
        get => _isUploading;
        private set => RaisePropertyChanged(ref _isUploading, value);
    }

    public bool IsCompleted
    {
        get => _isCompleted;
        private set => RaisePropertyChanged(ref _isCompleted, value);
    }

    /// <summary>
    /// Private lists kept only to pass on to the preparation and upload steps.
    /// </summary>
    private ObservableCollection<PersonDataVM> Persons
    {
        get => _persons;
        set => RaisePropertyChanged(ref _persons, value);
    }
    

    private ObservableCollection<PersonGroupListVM> AvailableGroups
    {
        get;
    }

    public ICommand StartUploadingCommand
    {
        get;
    }
    public ICommand StopUploadingCommand
    {
        get;
    }
    #endregion Characteristics



    /// <summary>
    /// Null arguments throw ArgumentNullException; maxPersonsLicense goes straight to the
    /// preparation step.
    /// </summary>
    public AddPersonsVM(HttpPersonUploader httpPersonUploader,
        ObservableCollection<PersonDataVM> persons, ObservableCollection<PersonGroupListVM> groups, int maxPersonsLicense)
    {
        HttpPersonUploader = httpPersonUploader ?? throw new ArgumentNullException(nameof(httpPersonUploader));
        Persons = persons ?? throw new ArgumentNullException(nameof(persons));
        AvailableGroups = groups ?? throw new ArgumentNullException(nameof(groups));

        StartUploadingCommand = new RelayCommand(StartUploading);
        StopUploadingCommand = new RelayCommand(StopUploading);

        PrepareViewModel = new PreparePersonsViewModel(Persons, groups, maxPersonsLicense);
        PrepareViewModel.CanStartUploadingChanged += OnCanStartUploadingChanged;
        SelectedViewModel = PrepareViewModel;
    }



    #region EventHandling
    private void OnCompletedChanged(object sender, bool e)
    {
        IsCompleted = e;
    }

    private void OnUploadingChanged(object sender, bool e)
    {
        IsUploading = e;
    }

    private void OnCanStartUploadingChanged(object sender, bool e)
    {
        CanStartUploading = e;
    }
    #endregion EventHandling



    private void StartUploading()
    {
        // Cleared first so the start command is no longer offered during the switch.
        CanStartUploading = false;

        var personsToUpload = PrepareViewModel.UploadPersonsVM;
        
        // Unsubscribing before dropping the reference stops the preparation step from changing
        // CanStartUploading later.
        PrepareViewModel.CanStartUploadingChanged -= OnCanStartUploadingChanged;
        PrepareViewModel = null;

        IsUploading = true;
        
        UploadViewModel = new(HttpPersonUploader, personsToUpload, Persons, AvailableGroups);
        UploadViewModel.IsCompletedChanged += OnCompletedChanged;
        UploadViewModel.IsUploadingChanged += OnUploadingChanged;
        // Not awaited: the upload continues in the background and reports progress through the two
        // events subscribed above.
        UploadViewModel.StartUploadingAsync();

        SelectedViewModel = UploadViewModel;
    }

    /// <summary>
    /// Requires StartUploading to have run, since UploadViewModel is null until then.
    /// </summary>
    public void StopUploading()
    {
        IsUploading = false;
        CanStartUploading = false;

        UploadViewModel.Cancel();
    }

    public override void Dispose()
    {
        IsUploading = false;
        CanStartUploading = false;

        // Checked because Dispose may run while still in the preparation step, before any upload
        // step exists.
        if (UploadViewModel != null)
        {
            UploadViewModel.Cancel();

            UploadViewModel.IsCompletedChanged -= OnCompletedChanged;
            UploadViewModel.IsUploadingChanged -= OnUploadingChanged;
            UploadViewModel = null;
        }

        base.Dispose();
    }
}
