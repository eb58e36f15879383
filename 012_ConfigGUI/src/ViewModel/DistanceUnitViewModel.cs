/*
 * Keeps a distance in millimetres and exposes it as Value in the selected unit: changing
 * SelectedDistanceUnit recomputes Value from Millimeters, and editing Value recomputes
 * Millimeters, both through OnPropertyChanged.
 */
using System;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel
{
	public abstract class UnitBaseVM : ViewModelBase
	{
		public float Value
		{
			get => _value;
			set => RaisePropertyChanged(ref _value, value);
		}

		private float _value;
	}

	public class DistanceUnitViewModel : UnitBaseVM
	{
		private DistanceUnit _selectedDistanceUnit;
		private float _millimeters;

		public DistanceUnit SelectedDistanceUnit
		{
			get => _selectedDistanceUnit;
			set => RaisePropertyChanged(ref _selectedDistanceUnit, value);
		}

		/// <summary>
		/// Fields are assigned directly so no change handling runs before SetValue; a null value
		/// becomes 0.
		/// </summary>
		public DistanceUnitViewModel(float? value, DistanceUnit distanceUnit = DistanceUnit.Mm)
		{
			_selectedDistanceUnit = distanceUnit;
			_millimeters = value ?? 0;
			SetValue();
		}


		public float Millimeters
		{
			get => _millimeters;
			set => RaisePropertyChanged(ref _millimeters, value);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			
			if(propertyName == nameof(SelectedDistanceUnit)) SetValue();
			if(propertyName == nameof(Value)) SetMillimeters();
		}
		
		public void SetValue()
		{
			// Divides by the millimetres per unit: 2500 mm gives 250 in Sm and 2.5 in M. An
			// undefined enum value throws.
			switch (SelectedDistanceUnit)
			{
				case DistanceUnit.Mm:
					Value = Millimeters;
					break;
				case DistanceUnit.Sm:
					Value = Millimeters / 10;
					break;
				case DistanceUnit.Dcm:
					Value = Millimeters / 100;
					break;
				case DistanceUnit.M:
					Value = Millimeters / 1000;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(SelectedDistanceUnit), SelectedDistanceUnit, null);
			}
		}

		public void SetMillimeters()
		{
			// Multiplies back by the same factors, so setting Value to 2.5 in M stores 2500 mm.
			switch (SelectedDistanceUnit)
			{
				case DistanceUnit.Mm:
					Millimeters = Value;
					break;
				case DistanceUnit.Sm:
					Millimeters = Value * 10;
					break;
				case DistanceUnit.Dcm:
					Millimeters = Value * 100;
					break;
				case DistanceUnit.M:
					Millimeters = Value * 1000;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(SelectedDistanceUnit), SelectedDistanceUnit, null);
			}
		}
	}
}
