/*
 * Turns image files chosen by the user into persons ready for upload. Each file becomes a
 * PrePersonDataVM whose surname, name and patronymic are parsed from the file name. Rows that
 * repeat another row, or match an existing person, are unchecked with a message. Every checked row
 * is mirrored into UploadPersonsVM with the selected groups attached. After the batch is built,
 * each row's PropertyChanged and every group toggle rebuild that row's upload entry and re-raise
 * CanStartUploadingChanged, which also weighs the license limit. Dispose detaches those handlers
 * before clearing both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

using ConfigGUI.ViewModel.Base;

using GongSolutions.Wpf.DragDrop;

using TelreRex.Analytics.SDK.Http;

using RendaTra;

using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace ConfigGUI.ViewModel
{
    public class PreparePersonsViewModel : ViewModelBase
    {
        #region Private fields

        private ObservableCollection<PrePersonDataVM> _preparePersonsVm;
        private ObservableCollection<UploadingPersonVM> _uploadPersonsVm;
        private ObservableCollection<PersonDataVM> _existPersons;
        private bool _isMaxPersonsLimitExceeded;
        private bool _preparingPersons;
        private int _progressMaximum;
        private int _progressValue;



        #endregion

        #region Public props

        /// <summary>
        /// Raised with true only when there is at least one upload row and their count does not
        /// exceed MaxPersonsToAdd.
        /// </summary>
        public event EventHandler<bool> CanStartUploadingChanged;

        public ICommand AddPhotosCommand { get; }

        public ICommand UpdateGroupCommand { get; }

        /// <summary>
        /// A copy of the groups passed in. AvailableGroupsView shows it sorted by Name.
        /// </summary>
        private ObservableCollection<PersonGroupListVM> AvailableGroups { get; }

        /// <summary>
        /// Groups attached to every prepared row and upload row. Membership is tracked by group Id.
        /// </summary>
        public ObservableCollection<PersonGroupListVM> SelectedGroups { get; }

        public CollectionView AvailableGroupsView { get; }

        #endregion

        #region Constructors

        public PreparePersonsViewModel(ObservableCollection<PersonDataVM> persons, IReadOnlyList<PersonGroupListVM> groups, int maxPersonsLicense)
        {
            // Only persons is null-checked explicitly. A null groups list makes the
            // ObservableCollection constructor throw.
            ExistPersons = persons ?? throw new ArgumentNullException(nameof(persons));
            
            AvailableGroups = new ObservableCollection<PersonGroupListVM>(groups);
            AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableGroups);
            AvailableGroupsView.SortDescriptions.Add(new SortDescription(nameof(PersonGroupListVM.Name), ListSortDirection.Ascending));
            SelectedGroups = new ObservableCollection<PersonGroupListVM>();

            AddPhotosCommand = new RelayCommand(AddPhotos);
            UpdateGroupCommand = new RelayCommand<PersonGroupListVM>(UpdateGroup);
            PrePersonsVM = [];
            // A license of 100 with 90 persons, 5 of them deleted, leaves 85 active and allows 15
            // more. The value is negative when active persons already exceed the license.
            MaxPersonsToAdd = maxPersonsLicense - persons.Count(x => !x.IsDeleted);
            UploadPersonsVM = [];

            // SelectedGroups starts empty, so every group's check mark is cleared to match. These
            // are the caller's own group objects.
            foreach (PersonGroupListVM group in AvailableGroups)
                group.IsChecked = false;
        }

        #endregion

        #region Public props
        

        public ObservableCollection<PrePersonDataVM> PrePersonsVM
        {
            get => _preparePersonsVm;
            set => RaisePropertyChanged(ref _preparePersonsVm, value);
        }

        public ObservableCollection<UploadingPersonVM> UploadPersonsVM
        {
            get => _uploadPersonsVm;
            private set => RaisePropertyChanged(ref _uploadPersonsVm, value);
        }

        public bool IsMaxPersonsLimitExceeded
        {
            get => _isMaxPersonsLimitExceeded;
            private set => RaisePropertyChanged(ref _isMaxPersonsLimitExceeded, value);
        }


        /// <summary>
        /// Set once in the constructor. It does not change when ExistPersons is replaced.
        /// </summary>
        public int MaxPersonsToAdd { get; }

        public ObservableCollection<PersonDataVM> ExistPersons
        {
            get => _existPersons;
            set => RaisePropertyChanged(ref _existPersons, value);
        }

        public bool PreparingPersons
        {
            get => _preparingPersons;
            set => RaisePropertyChanged(ref _preparingPersons, value);
        }

        public int ProgressMaximum
        {
            get => _progressMaximum;
            set => RaisePropertyChanged(ref _progressMaximum, value);
        }

        public int ProgressValue
        {
            get => _progressValue;
            set => RaisePropertyChanged(ref _progressValue, value);
        }

        #endregion

        #region Event GenericHandlers

        /// <summary>
        /// With MaxPersonsToAdd at 15, 16 upload rows mark the limit as exceeded and block
        /// starting. With 15 rows, starting is allowed.
        /// </summary>
        private void OnCanStartUploadingChanged()
        {
            IsMaxPersonsLimitExceeded = MaxPersonsToAdd < UploadPersonsVM.Count;
            bool canStartUploading = UploadPersonsVM.Count > 0 && !IsMaxPersonsLimitExceeded;
            CanStartUploadingChanged?.Invoke(this, canStartUploading);
        }

        /// <summary>
        /// Uses exact, case-sensitive comparison on all three name parts.
        /// </summary>
        private void UncheckDuplicates(ObservableCollection<PrePersonDataVM> persons, ObservableCollection<PersonDataVM> existPersons)
        {
            // Является ли человек в множестве  дубликатом
            persons.GroupBy(s => new { s.SurName, s.Name, s.Patronymic })
                .Where(g => g.Count() > 1)
                .SelectMany(g => g)
                .ToList()
                .ForEach(u =>
                    {
                        // Every member of a repeated group is unchecked, including the first one.
                        u.IsChecked = false;
                        u.Message = "Дублирует одну из загружаемых персон";
                    }
                );

            // Проверка на наличие дубликатов персон в базе
            persons.Where(p => existPersons.Any(e => e.SurName == p.SurName && e.Name == p.Name && e.Patronymic == p.Patronymic))
                .ToList()
                .ForEach(x =>
                {
                    x.IsChecked = false;
                    // This pass runs second, so a row that is both repeated and already in the
                    // database ends up with this message.
                    x.Message = "Уже существует в базе данных";
                }
                );
        }

        /// <summary>
        /// Bound to AddPhotosCommand. Cancelling the dialog returns without touching any list.
        /// </summary>
        private async void AddPhotos()
        {
            string[] fileNames;
            try
            {
                using (OpenFileDialog fileDialog = new() { Multiselect = true })
                {
                    fileDialog.Filter = "Изображения (*.jpg, *.jpeg, *.png) | *.jpg;*.jpeg;*.png|Все файлы (*.*)|*.*";
                    if (fileDialog.ShowDialog() is not DialogResult.OK)
                        return;

                    PreparingPersons = true;
                    fileNames = fileDialog.FileNames;
                }
            }
            catch (Exception)
            {
                PreparingPersons = false;
                PrePersonsVM.Last().SetPhoto(Array.Empty<byte>());
                return;
            }

            try
            {
                // Built separately and assigned in one step, so bound views see a single
                // collection replacement.
                ObservableCollection<PrePersonDataVM> prePersonsDataVm = new ObservableCollection<PrePersonDataVM>();

                // Progress runs from 0 up to the number of selected files.
                ProgressMaximum = fileNames.Length;
                ProgressValue = 0;
                foreach (string fileName in fileNames)
                {
                    string filenameshort = Path.GetFileNameWithoutExtension(fileName);
                    // A file named "A B C.jpg" gives surname A, name B and patronymic C. "A.png"
                    // gives surname A and two empty parts.
                    string[] nameParts = GetPersonFullName(filenameshort);

                    string lastName = nameParts[0];
                    string firstName = nameParts[1];
                    string middleName = nameParts[2];
                    
                    PrePersonDataVM prePersonDataVm = new PrePersonDataVM()
                    {
                        ID = fileName ?? "",
                        SurName = lastName,
                        Name = firstName,
                        Patronymic = middleName,
                        IsChecked = true,
                        FileSource = fileName,
                    };
                    foreach (PersonGroupListVM group in SelectedGroups)
                        prePersonDataVm.Groups.Add(group);
                    prePersonsDataVm.Add(prePersonDataVm);
                    ProgressValue++;
                    // Awaiting an already completed task continues synchronously, so the loop runs
                    // without yielding.
                    await Task.CompletedTask.ConfigureAwait(false);
                }
                PrePersonsVM = prePersonsDataVm;
                // Runs before SubscribePersons, so the IsChecked changes it makes do not reach
                // PersonOnChanged.
                UncheckDuplicates(PrePersonsVM, ExistPersons);
                // When every row is unchecked, the upload list ends up empty and
                // CanStartUploadingChanged reports false.
                if (PrePersonsVM?.Count > 0)
                {
                    // The upload list is rebuilt from scratch. Rows built here get the groups
                    // that are already selected.
                    UploadPersonsVM.Clear();
                    foreach (PrePersonDataVM prePerson in PrePersonsVM)
                    {
                        if (!prePerson.IsChecked)
                            continue;
                        UploadingPersonVM uploadingPerson = new UploadingPersonVM
                        {
                            ID = prePerson.ID,
                            Status = null,
                            SurName = prePerson.SurName,
                            Name = prePerson.Name,
                            Patronymic = prePerson.Patronymic,
                            FileSource = prePerson.FileSource,
                        };

                        uploadingPerson.SetPhotoData(prePerson.PhotoData);
                        foreach (PersonGroupListVM group in SelectedGroups)
                            uploadingPerson.Groups.Add(group);
                        UploadPersonsVM.Add(uploadingPerson);
                    }
                    OnCanStartUploadingChanged();
                }

                // Handlers are attached only to the rows of the new collection.
                SubscribePersons();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            finally
            {
                PreparingPersons = false;
            }
        }

        /// <summary>
        /// Toggles a group by Id. A null group is ignored.
        /// </summary>
        private void UpdateGroup(PersonGroupListVM personGroup)
        {
            if(personGroup is null)
                return;

            // Adding a group pushes it into every row's Groups and rebuilds each row's upload
            // entry from SelectedGroups.
            if (SelectedGroups.All(x => x.Id != personGroup.Id))
            {
                SelectedGroups.Add(personGroup);
                personGroup.IsChecked = true;
                foreach (PrePersonDataVM data in PrePersonsVM)
                {
                    data.Groups.Add(personGroup);
                    PersonOnChanged(data);
                }
            }
            else
            {
                // Membership is tested by Id, but Remove goes through the collection's own
                // equality for the instance passed in.
                SelectedGroups.Remove(personGroup);
                personGroup.IsChecked = false;
                foreach (PrePersonDataVM data in PrePersonsVM)
                {
                    data.Groups.Remove(personGroup);
                    // Each rebuilt upload entry moves to the end of UploadPersonsVM and
                    // re-evaluates the license check.
                    PersonOnChanged(data);
                }
            }
        }
        #endregion

        #region String processing methods

        /// <summary>
        /// Always returns three parts. A null input gives three empty strings.
        /// </summary>
        private string[] GetPersonFullName(string value)
        {
            // Splits only on spaces and drops empty entries, so repeated spaces collapse. Parts
            // beyond the third are dropped.
            string[] names = value?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string lastName = names?.ElementAtOrDefault(0) ??
                              string.Empty;
            string username = names?.ElementAtOrDefault(1) ??
                              string.Empty;
            string middlename = names?.ElementAtOrDefault(2) ??
                                string.Empty;
            return new[] { lastName, username, middlename };
        }

        #endregion

        #region Subscribe

        /// <summary>
        /// Any property change on a row, including Message, rebuilds its upload entry.
        /// </summary>
        private void PrePersonDataVm_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(sender is PrePersonDataVM dataVm)
                PersonOnChanged(dataVm);
        }

        private void PersonOnChanged(PrePersonDataVM dataVm)
        {
            UpdateUploadPerson(dataVm);
            OnCanStartUploadingChanged();
        }

        /// <summary>
        /// Replaces the row's upload entry rather than editing it, so Status resets to null and the
        /// groups are recopied from SelectedGroups.
        /// </summary>
        private void UpdateUploadPerson(PrePersonDataVM dataVm)
        {
            UploadingPersonVM personVm = UploadPersonsVM.FirstOrDefault(x => x.ID == dataVm.ID);
            if (personVm is not null)
                UploadPersonsVM.Remove(personVm);
            // An unchecked row only loses its upload entry.
            if (!dataVm.IsChecked)
                return;

            UploadingPersonVM onAddVm = new UploadingPersonVM { ID = dataVm.ID, Status = null, SurName = dataVm.SurName, Name = dataVm.Name, Patronymic = dataVm.Patronymic, FileSource = dataVm.FileSource};
            onAddVm.SetPhoto(dataVm.PhotoData);
            foreach (PersonGroupListVM group in SelectedGroups)
                onAddVm.Groups.Add(group);
            UploadPersonsVM.Add(onAddVm);


        }

        private void UnsubscribePersons()
        {
            // After Dispose has set PrePersonsVM to null, these calls do nothing.
            if (PrePersonsVM is null)
                return;

            foreach (PrePersonDataVM vm in PrePersonsVM)
            {
                vm.PropertyChanged -= PrePersonDataVm_OnPropertyChanged;
            }
        }

        private void SubscribePersons()
        {
            if (PrePersonsVM is null)
                return;

            foreach (PrePersonDataVM vm in PrePersonsVM)
            {
                vm.PropertyChanged += PrePersonDataVm_OnPropertyChanged;
            }
        }

        #endregion

        #region Dispose

        public override void Dispose()
        {
            // Handlers are detached before the lists are cleared and dropped, so the rows no
            // longer reference this view model.
            UnsubscribePersons();
            PrePersonsVM?.Clear();
            PrePersonsVM = null;
            UploadPersonsVM?.Clear();
            UploadPersonsVM = null;
            base.Dispose();
        }
        #endregion
    }
}
