/*
 * Wraps one car color model for editing in WPF, holding a display brush, a packed color value, a
 * name and an ID beside the model it was built from. Edits go to the view-model properties first:
 * the picker command replaces Brush, and each Brush change notification recomputes Color.
 * SetModelInfo copies the edited values back into the wrapped CarColor. The request builders read
 * that model, so SetModelInfo must run before a request is built if the edits are to be sent.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using System.Windows.Input;
using System.Windows.Media;
using ColorHelper = ConfigGUI.Utils.ColorHelper;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    public class CarColorVM : ViewModelBase
    {
        CarColor _carColor;
        SolidColorBrush _brush;
        string _name;
        string? _id;
        uint _color;
        bool _wasAddedToBase;
        bool _isAboutBeingWhite;

        public SolidColorBrush Brush { get => _brush; set => RaisePropertyChanged(ref _brush, value); }
        public string Name { get => _name; set => RaisePropertyChanged(ref _name, value); }
        public string? ID { get => _id; private set => RaisePropertyChanged(ref _id, value); }
        public uint Color { get => _color; set => RaisePropertyChanged(ref _color, value); }
        public bool WasAddedToBase { get => _wasAddedToBase; private set => RaisePropertyChanged(ref _wasAddedToBase, value); }
        public bool IsAboutBeingWhite { get => _isAboutBeingWhite; set => RaisePropertyChanged(ref _isAboutBeingWhite, value); }
        public CarColor CarColor { get => _carColor; private set => RaisePropertyChanged(ref _carColor, value); }
        public ICommand ChangeColorCommand { get; }

        public CarColorVM()
        {
            ChangeColorCommand = new CommandWithOneParameterHandler<Color>(ChangeColor);
            WasAddedToBase = false;
            CarColor = new CarColor();
            Name = "Новый цвет";
            Brush = ColorHelper.SolidColorBrush(ColorHelper.DefaultColor);
        }

        /// <summary>
        /// Keeps Color in step with Brush, so any code that sets Brush gets Color for free. A null
        /// brush leaves Color as it was.
        /// </summary>
        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Brush))
            {
                if (Brush != null)
                    Color = ColorHelper.ConvertToInt(Brush);
            }
        }

        public CarColorVM(CarColor color, bool wasAddedToBase = false)
        {
            ChangeColorCommand = new CommandWithOneParameterHandler<Color>(ChangeColor);
            WasAddedToBase =wasAddedToBase;
            CarColor = color;
            // With a null model the view-model keeps its default values and has no brush.
            if(CarColor != null)
            {
                Brush = ColorHelper.SolidColorBrush(CarColor.Color);
                Brush.Freeze();
                // Reads the Color property, which the Brush assignment above has just refreshed
                // through OnPropertyChanged, so Brush must be set before this line.
                IsAboutBeingWhite = CheckIfQuiteWhite(Utils.ColorHelper.UIntToColor(Color));
                Name = CarColor.Name;
                ID = CarColor.ID;

            }
        }

        /// <summary>
        /// Built from the wrapped model, not from the edited properties, so it carries edits only
        /// after SetModelInfo.
        /// </summary>
        public AddCarColor GetAddCarColor()
        {

            return new AddCarColor()
            {
                Name = CarColor.Name,
                Color = CarColor.Color
            };
        }

        public ModifyCarColor GetModifyColorRequest()
        {
            return new ModifyCarColor()
            {
                ID = CarColor.ID,
                Modify = GetAddCarColor()
            };
        }

        /// <summary>
        /// Null for a color that has no ID yet, since there is nothing stored to delete.
        /// </summary>
        public DeleteRequest? GetDeleteColorRequest()
        {
            if (CarColor.ID != null)
                return new DeleteRequest() { ID = CarColor.ID };
            else
                return null;
        }

        /// <summary>
        /// Updates the view-model only. The wrapped CarColor keeps its old values until
        /// SetModelInfo, and Brush is not rebuilt from the new Color.
        /// </summary>
        public void UpdateInfo(CarColor newModel)
        {
            ID = newModel.ID;
            Color = newModel.Color;
            Name = newModel.Name;
        }
        void ChangeColor(Color color)
        {
            Brush = ColorHelper.SolidColorBrush(ColorHelper.ColorToUInt(color));
            IsAboutBeingWhite = CheckIfQuiteWhite(color);
        }

        /// <summary>
        /// Each channel must be strictly above 220: (230, 225, 221) counts as near white, (255,
        /// 255, 220) does not.
        /// </summary>
        private static bool CheckIfQuiteWhite(Color color)
        {
            if (color.R > 220 && color.G > 220 && color.B > 220)
                return true;
            else
                return false;
        }

        private bool IsEqual(AddCarColor comparedColor)
        {
            return comparedColor.Name == Name && comparedColor.Color == Color;
        }

        /// <summary>
        /// True when Name or Color differs from the wrapped model, and false again right after
        /// SetModelInfo. Requires CarColor to be non-null.
        /// </summary>
        public bool HasChanges()
        {
            return !IsEqual(CarColor);
        }

        public void SetModelInfo()
        {
            if (CarColor != null)
            {
                CarColor.ID = ID;
                CarColor.Color = Color;
                CarColor.Name = Name;
            }
        }

        public void SetID(string? ID)
        {
            this.ID = ID;
        }

        public void MarkAsAddedToBase()
        {
            WasAddedToBase = true;
        }

        /// <summary>
        /// Builds a separate model from the current edited values and leaves the wrapped CarColor
        /// untouched.
        /// </summary>
        public CarColor GetCarColor()
        {
            return new CarColor()
            {
                ID = ID,
                Color = Color,
                Name = Name
            };
        }

        /// <summary>
        /// Equality uses only Name and Color. ID and WasAddedToBase are ignored, so an unsaved copy
        /// equals its stored counterpart.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is CarColorVM comparableColorVM)
            {
                return Color == comparableColorVM.Color && Name == comparableColorVM.Name;
            }
            else return false;
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal instances hash alike. A null Name hashes as
        /// the empty string.
        /// </summary>
        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ Color.GetHashCode();
        }
    }
}
