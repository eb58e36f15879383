/*
 * Backs one editable row of per-class object limits: a selected object class plus optional minimum
 * and maximum counts, kept in step with a DataLimits object where -1 means no bound. Edits to
 * MinLimit or MaxLimit flow through OnPropertyChanged into Limit, so ConvertToSDK returns the
 * edited values. Changing the class raises ClassChanged with the old and new class.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Config.GUI.Helpers.Wpf;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    class LimitClassObjectViewModel : NotifyObject
    {
        private ObjectClassType _selectedClassType;
        private int? _minLimit;
        private int? _maxLimit;
        private DataLimits _dataLimits;
        private ObservableCollection<EnumerationMember> _allClassTypes;

        public event EventHandler<MultiCountClassArgs>? ClassChanged;

        public ObjectClassType SelectedClassType
        {
            get => _selectedClassType;
            set
            {
                var tempClassType = _selectedClassType;
                RaisePropertyChanged(ref _selectedClassType, value);
                // Raised on every set, even when the value is unchanged, with the class read
                // before the assignment as the old value.
                ClassChanged?.Invoke(this, new MultiCountClassArgs(tempClassType, _selectedClassType));
            }
        }

        public int? MinLimit
        {
            get => _minLimit;
            set => RaisePropertyChanged(ref _minLimit, value);
        }

        public int? MaxLimit
        {
            get => _maxLimit;
            set => RaisePropertyChanged(ref _maxLimit, value);
        }

        public DataLimits Limit
        {
            get => _dataLimits;
            set => RaisePropertyChanged(ref _dataLimits, value);
        }
        
        public LimitClassObjectViewModel(ObjectClassType classType, DataLimits limit, ObservableCollection<EnumerationMember> all)
        {
            SelectedClassType = classType;
            // Limit must be assigned before MaxLimit and MinLimit, because their change
            // notifications write back into Limit.
            Limit = limit;
            // -1 in the stored limits stands for no bound and shows as an empty value: Max -1
            // gives MaxLimit null, and Max 5 gives 5.
            MaxLimit = (int?)limit.Max == -1 ? null : (int?)limit.Max;
            MinLimit = (int?)limit.Min == -1 ? null : (int?)limit.Min;

            // Items are copied into a new collection, so later adds or removes on the passed
            // collection do not show up here.
            AllClassTypes = new ObservableCollection<EnumerationMember>();
            foreach(var value in all) AllClassTypes.Add(value);
        }

        public ObservableCollection<EnumerationMember> AllClassTypes
        {
            get => _allClassTypes;
            set => RaisePropertyChanged(ref _allClassTypes, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Writes the nullable UI value back into Limit and turns null into -1, so clearing
            // MinLimit sets Limit.Min to -1.
            if (propertyName == nameof(MinLimit)) Limit.Min = MinLimit ?? -1;
            else if (propertyName == nameof(MaxLimit)) Limit.Max = MaxLimit ?? -1;
        }

        public ClassLimit ConvertToSDK()
        {
            return new ClassLimit(SelectedClassType, Limit);
        }
    }
}
