/*
 * Wraps a car group model so the UI can edit it and turn it into add, modify and delete requests.
 * Edits land in the view-model's own Name, Color and Brush. HasChanges compares those fields with
 * the wrapped Group, and SetModelInfo copies them back into it. GetAddCarGroup and
 * GetModifyRequest read from Group, not from the edited fields, so SetModelInfo has to run before
 * them for the edits to reach a request. Setting Brush, directly or through ChangeColorCommand,
 * recomputes Color through the OnPropertyChanged override.
 */
using System.Windows.Input;
using System.Windows.Media;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    /// <summary>
    /// Предствляет собой группу машин. 
    /// </summary>
    public class CarGroupVM : ViewModelBase
    {
        private CarGroup _group;

        private SolidColorBrush _brush;

        private string _name;

        private string _id;

        private uint _color;

        /// <summary>
        /// Stays false until MarkAsAddedToBase runs, unless the two-argument constructor is given
        /// true.
        /// </summary>
        private bool _wasAddedToBase;

        /// <summary>
        /// Цветовая отметка, которая присваивается группе машин.
        /// </summary>
        public SolidColorBrush Brush
        {
            get => _brush;
            set => RaisePropertyChanged(ref _brush, value);
        }

        /// <summary>
        /// Наименование группы машин.
        /// </summary>
        public string Name
        {
            get => _name;
            set => RaisePropertyChanged(ref _name, value);
        }

        /// <summary>
        /// Идентификатор группы машин. 
        /// </summary>
        public string ID
        {
            get => _id;
            private set => RaisePropertyChanged(ref _id, value);
        }

        /// <summary>
        /// Цветовая отметка, в целочисленном представлении, которая присвоена группе машин.
        /// </summary>
        public uint Color
        {
            get => _color;
            set => RaisePropertyChanged(ref _color, value);
        }

        public bool WasAddedToBase
        {
            get => _wasAddedToBase;
            private set => RaisePropertyChanged(ref _wasAddedToBase, value);
        }

        public CarGroup Group
        {
            get => _group;
            private set => RaisePropertyChanged(ref _group, value);
        }

        public ICommand ChangeColorCommand { get; }

        /// <summary>
        /// Builds a fresh group with a new GUID as its ID, written as 32 hex digits without dashes
        /// ("N" format), and the helper's default color.
        /// </summary>
        public CarGroupVM()
        {
            ChangeColorCommand = new RelayCommand<SolidColorBrush>(ChangeColor);
            WasAddedToBase = false;
            Group = new CarGroup();
            Name = "Новая группа";
            ID = System.Guid.NewGuid().ToString("N");
            Brush = ColorHelper.SolidColorBrush(ColorHelper.DefaultColor);
        }

        public CarGroupVM(CarGroup group)
        {
            ChangeColorCommand = new RelayCommand<SolidColorBrush>(ChangeColor);
            WasAddedToBase = false;
            Group = group;
            Name = group.Name;
            ID = group.ID;
            Brush = ColorHelper.SolidColorBrush(group.Color);
        }

        /// <summary>
        /// Keeps Color in step with Brush: any notification for Brush converts the current brush to
        /// its integer form, so the two are never set separately here.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Brush))
            {
                Color = ColorHelper.ConvertToInt(Brush);
            }
        }


        /// <summary>
        /// With a null model only the flag and the command are set, and Name, ID and Brush stay
        /// unset. The brush built from the model is frozen, and ChangeColor assigns a new brush
        /// instead of editing this one.
        /// </summary>
        public CarGroupVM(
           CarGroup model,
           bool wasAddedToBase)
        {
            WasAddedToBase = wasAddedToBase;
            Group = model;
            if (Group != null)
            {
                Brush = ColorHelper.SolidColorBrush(Group.Color);
                Brush.Freeze();
                Name = Group.Name;
                ID = Group.ID;
            }
            ChangeColorCommand = new RelayCommand<SolidColorBrush>(ChangeColor);
        }

        public AddCarGroup GetAddCarGroup()
        {
            return new AddCarGroup() { Name = Group.Name, Color = Group.Color };
        }

        /// <summary>
        /// Returns null when Group.ID is null. Otherwise the payload comes from GetAddCarGroup, so
        /// it reflects the edits only after SetModelInfo.
        /// </summary>
        public ModifyCarGroup? GetModifyRequest()
        {
            if (Group.ID != null)
                return new ModifyCarGroup()
                {
                    ID = Group.ID,
                    Modify = GetAddCarGroup()
                };
            else
                return null;
        }

        public DeleteRequest? GetDeleteRequest()
        {
            if (Group.ID != null)
                return new DeleteRequest()
                {
                    ID = Group.ID
                };
            else return null;
        }

        /// <summary>
        /// Overwrites ID, Color and Name from another model but leaves Group and Brush as they
        /// were.
        /// </summary>
        public void UpdateInfo(CarGroup newModel)
        {
            ID = newModel.ID;
            Color = newModel.Color;
            Name = newModel.Name;
        }
  
        private void ChangeColor(SolidColorBrush brush)
        {
            Brush = brush;
        }


        private bool IsEqual(CarGroup comparedGroup)
        {
            return comparedGroup.Name == Name && comparedGroup.Color == Color;
        }

        /// <summary>
        /// True when Name or Color differs from the wrapped Group. ID is not compared.
        /// </summary>
        public bool HasChanges()
        {
            return !IsEqual(Group);
        }

        public void SetModelInfo()
        {
            this.Group.ID = this.ID;
            this.Group.Color = this.Color;
            this.Group.Name = this.Name;
        }

        public void MarkAsAddedToBase()
        {
            WasAddedToBase = true;
        }

        public void SetID(string ID)
        {
            this.ID = ID;
        }

        public CarGroup GetCarGroup()
        {
            return new CarGroup()
            {
                Name = Name,
                Color = Color,
                ID = this.ID,
            };
        }

        /// <summary>
        /// Equal when Color, Name and ID all match. GetHashCode uses only Name and Color, a subset
        /// of these, so equal objects always hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            CarGroupVM groupVM = obj as CarGroupVM;
            if (groupVM != null)
                return Color == groupVM.Color && Name == groupVM.Name && ID == groupVM.ID;
            else
                return false;
        }

        /// <summary>
        /// A null model gives false, because the lifted comparison of Color against null is false.
        /// </summary>
        public bool EqualWithModel(CarGroup carGroupModel)
        {
            return Color == carGroupModel?.Color && Name == carGroupModel?.Name;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ Color.GetHashCode();
        }

        /// <summary>
        /// Carries only Name and ID; the color is not part of this shape.
        /// </summary>
        public ParkingGroup GetParkingGroup()
        {
            return new ParkingGroup()
            {
                Name = this.Name,
                ID = this.ID,
            };
        }
    }
}
