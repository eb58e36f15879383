using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels
{
    // Onvif.Services is the ONVIF contracts' namespace, not TelreRex.Onvif.
    using Onvif = global::Onvif;

    public class OnvifCameraImagingSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Ascending divisors of the longest exposure. BuildExposureRange relies on this ascending
        /// order to stop at the first quotient that reaches min.
        /// </summary>
        private static readonly int[] Dividers = { 2, 4, 8, 10, 25, 30, 50, 60, 100, 150, 250, 500, 1000, 2000, 4000, 10000, 100000 };

        private readonly OnvifCameraImagingSettingsDescriptor _settingsDescriptor;
        private readonly ITraceSystem _traceSystem;
        protected CancellationTokenSource? _lifetime;

        public OnvifCameraImagingSettingsViewModel(OnvifCameraImagingSettingsDescriptor settingsDescriptor, 
			IViewModelFactory viewModelFactory,
			ITraceSystem traceSystem)
        {
            _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _traceSystem = traceSystem;

            Channel = settingsDescriptor.Channel;

			// The command is only enabled while HasUnsavedChanges, which is mapped one-way from
			// the Model.
			ApplySettingsCommand = new Command(ExecuteApplySettingAsync, () => HasUnsavedChanges);

            // The player is created through the factory for the same channel. This view model owns
            // it and destroys it in CloseAsync.
            VideoPlayerViewModel = viewModelFactory.CreateViewModel<VideoPlayerViewModel>(Channel);
            VideoPlayerViewModel.ShowPlaybackControl = true;
            VideoPlayerViewModel.IsAudioPlaying = false;

            // These handlers hold this instance through the descriptor until CloseAsync removes
            // them.
            _settingsDescriptor.Restarted += DescriptorOnRestarted;
            _settingsDescriptor.Stopped += DescriptorOnStopped;
        }


        /// <summary>
        /// Boilerplate: Model property
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public OnvifCameraImagingSettings Model
        {
            get => GetValue<OnvifCameraImagingSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Model property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ModelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, OnvifCameraImagingSettings>(x => x.Model);

        /// <summary>
        /// Boilerplate: Channel property
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public VideoChannel Channel
        {
            get => GetValue<VideoChannel>(ChannelProperty);
            private set => SetValue(ChannelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Channel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ChannelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, VideoChannel>(x => x.Channel);

		#region Brightness

		/// <summary>
        /// Boilerplate: IsBrightnessSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsBrightnessSpecified
        {
            get => GetValue<bool>(IsBrightnessSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsBrightnessSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsBrightnessSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsBrightnessSpecified);


		/// <summary>
        /// Boilerplate: Brightness property
        /// </summary>
        [ViewModelToModel]
        public float Brightness
        {
            get => GetValue<float>(BrightnessProperty);
            set => SetValue(BrightnessProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Brightness property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BrightnessProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.Brightness);


		/// <summary>
        /// Boilerplate: BrightnessMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float BrightnessMin
        {
            get => GetValue<float>(BrightnessMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the BrightnessMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BrightnessMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.BrightnessMin);


		/// <summary>
        /// Boilerplate: BrightnessMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float BrightnessMax
        {
            get => GetValue<float>(BrightnessMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the BrightnessMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BrightnessMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.BrightnessMax);

		#endregion

		#region Contrast

		/// <summary>
        /// Boilerplate: IsContrastSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsContrastSpecified
        {
            get => GetValue<bool>(IsContrastSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsContrastSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsContrastSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsContrastSpecified);


		/// <summary>
        /// Boilerplate: Contrast property
        /// </summary>
        [ViewModelToModel]
        public float Contrast
        {
            get => GetValue<float>(ContrastProperty);
            set => SetValue(ContrastProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Contrast property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ContrastProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.Contrast);


		/// <summary>
        /// Boilerplate: ContrastMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ContrastMin
        {
            get => GetValue<float>(ContrastMinProperty);
        }


        /// <summary>
        /// Boilerplate: Register the ContrastMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ContrastMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ContrastMin);


		/// <summary>
        /// Boilerplate: ContrastMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ContrastMax
        {
            get => GetValue<float>(ContrastMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ContrastMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ContrastMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ContrastMax);

		#endregion

		#region ColorSaturation

		/// <summary>
        /// Boilerplate: IsColorSaturationSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsColorSaturationSpecified
        {
            get => GetValue<bool>(IsColorSaturationSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsColorSaturationSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsColorSaturationSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsColorSaturationSpecified);


		/// <summary>
        /// Boilerplate: ColorSaturation property
        /// </summary>
        [ViewModelToModel]
        public float ColorSaturation
        {
            get => GetValue<float>(ColorSaturationProperty);
            set => SetValue(ColorSaturationProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ColorSaturation property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ColorSaturationProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ColorSaturation);


		/// <summary>
        /// Boilerplate: ColorSaturationMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ColorSaturationMin
        {
            get => GetValue<float>(ColorSaturationMinProperty);
        }


        /// <summary>
        /// Boilerplate: Register the ColorSaturationMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ColorSaturationMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ColorSaturationMin);


		/// <summary>
        /// Boilerplate: ColorSaturationMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ColorSaturationMax
        {
            get => GetValue<float>(ColorSaturationMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ColorSaturationMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ColorSaturationMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ColorSaturationMax);

		#endregion

		#region Sharpness

		/// <summary>
        /// Boilerplate: IsSharpnessSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsSharpnessSpecified
        {
            get => GetValue<bool>(IsSharpnessSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsSharpnessSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsSharpnessSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsSharpnessSpecified);


		/// <summary>
        /// Boilerplate: Sharpness property
        /// </summary>
        [ViewModelToModel]
        public float Sharpness
        {
            get => GetValue<float>(SharpnessProperty);
            set => SetValue(SharpnessProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Sharpness property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData SharpnessProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.Sharpness);


		/// <summary>
        /// Boilerplate: SharpnessMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float SharpnessMin
        {
            get => GetValue<float>(SharpnessMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the SharpnessMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData SharpnessMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.SharpnessMin);


		/// <summary>
        /// Boilerplate: SharpnessMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float SharpnessMax
        {
            get => GetValue<float>(SharpnessMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the SharpnessMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData SharpnessMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.SharpnessMax);

		#endregion

		#region ExposureMode

		/// <summary>
        /// Boilerplate: IsExposureModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureModeSpecified
        {
            get => GetValue<bool>(IsExposureModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsExposureModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureModeSpecified);


		/// <summary>
        /// Boilerplate: ExposureMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.ExposureMode ExposureMode
        {
            get => GetValue<Onvif.Services.ExposureMode>(ExposureModeProperty);
            set => SetValue(ExposureModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ExposureMode>(x => x.ExposureMode);


		/// <summary>
        /// Boilerplate: ExposureModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.ExposureMode[] ExposureModeAvailable
        {
            get => GetValue<Onvif.Services.ExposureMode[]>(ExposureModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ExposureMode[]>(x => x.ExposureModeAvailable);

		#endregion

		#region ExposureTime

		/// <summary>
        /// Boilerplate: IsExposureTimeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureTimeSpecified
        {
            get => GetValue<bool>(IsExposureTimeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsExposureTimeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureTimeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureTimeSpecified);


		/// <summary>
        /// Boilerplate: ExposureTime property
        /// </summary>
        [ViewModelToModel]
        public float ExposureTime
        {
            get => GetValue<float>(ExposureTimeProperty);
            set => SetValue(ExposureTimeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureTime property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureTimeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureTime);


		/// <summary>
        /// Boilerplate: ExposureTimeMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ExposureTimeMin
        {
            get => GetValue<float>(ExposureTimeMinProperty);
        }


        /// <summary>
        /// Boilerplate: Register the ExposureTimeMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureTimeMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureTimeMin);


		/// <summary>
        /// Boilerplate: ExposureTimeMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ExposureTimeMax
        {
            get => GetValue<float>(ExposureTimeMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureTimeMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureTimeMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureTimeMax);


		/// <summary>
        /// Boilerplate: ExposureTimeValues property
        /// </summary>
        public string[] ExposureTimeValues
        {
            get => GetValue<string[]>(ExposureTimeValuesProperty);
            private set => SetValue(ExposureTimeValuesProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureTimeValues property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureTimeValuesProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string[]>(x => x.ExposureTimeValues);

		#endregion

		#region Gain

		/// <summary>
        /// Boilerplate: IsGainSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsGainSpecified
        {
            get => GetValue<bool>(IsGainSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsGainSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsGainSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsGainSpecified);


		/// <summary>
        /// Boilerplate: Gain property
        /// </summary>
        [ViewModelToModel]
        public float Gain
        {
            get => GetValue<float>(GainProperty);
            set => SetValue(GainProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Gain property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData GainProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.Gain);


		/// <summary>
        /// Boilerplate: GainMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float GainMin
        {
            get => GetValue<float>(GainMinProperty);
        }


        /// <summary>
        /// Boilerplate: Register the GainMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData GainMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.GainMin);


		/// <summary>
        /// Boilerplate: GainMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float GainMax
        {
            get => GetValue<float>(GainMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the GainMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData GainMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.GainMax);

		#endregion

		#region Iris

		/// <summary>
        /// Boilerplate: IsIrisSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsIrisSpecified
        {
            get => GetValue<bool>(IsIrisSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsIrisSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsIrisSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsIrisSpecified);


		/// <summary>
        /// Boilerplate: Iris property
        /// </summary>
        [ViewModelToModel]
        public float Iris
        {
            get => GetValue<float>(IrisProperty);
            set => SetValue(IrisProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the Iris property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IrisProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.Iris);


		/// <summary>
        /// Boilerplate: IrisMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float IrisMin
        {
            get => GetValue<float>(IrisMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IrisMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IrisMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.IrisMin);


		/// <summary>
        /// Boilerplate: IrisMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float IrisMax
        {
            get => GetValue<float>(IrisMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IrisMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IrisMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.IrisMax);

		#endregion

		#region ExposurePriority

		/// <summary>
        /// Boilerplate: IsExposurePrioritySpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposurePrioritySpecified
        {
            get => GetValue<bool>(IsExposurePrioritySpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsExposurePrioritySpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposurePrioritySpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposurePrioritySpecified);


		/// <summary>
        /// Boilerplate: ExposurePriority property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.ExposurePriority ExposurePriority
        {
            get => GetValue<Onvif.Services.ExposurePriority>(ExposurePriorityProperty);
            set => SetValue(ExposurePriorityProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposurePriority property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposurePriorityProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ExposurePriority>(x => x.ExposurePriority);


		/// <summary>
        /// Boilerplate: ExposurePriorityAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.ExposurePriority[] ExposurePriorityAvailable
        {
            get => GetValue<Onvif.Services.ExposurePriority[]>(ExposurePriorityAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ExposurePriorityAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposurePriorityAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ExposurePriority[]>(x => x.ExposurePriorityAvailable);

		#endregion

		#region MinExposureTime

		/// <summary>
        /// Boilerplate: IsMinExposureTimeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMinExposureTimeSpecified
        {
            get => GetValue<bool>(IsMinExposureTimeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMinExposureTimeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMinExposureTimeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMinExposureTimeSpecified);


		/// <summary>
        /// Boilerplate: MinExposureTime property
        /// </summary>
        [ViewModelToModel]
        public float MinExposureTime
        {
            get => GetValue<float>(MinExposureTimeProperty);
            set => SetValue(MinExposureTimeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MinExposureTime property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinExposureTimeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinExposureTime);


		/// <summary>
        /// Boilerplate: MinExposureTimeMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinExposureTimeMin
        {
            get => GetValue<float>(MinExposureTimeMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinExposureTimeMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinExposureTimeMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinExposureTimeMin);


		/// <summary>
        /// Boilerplate: MinExposureTimeMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinExposureTimeMax
        {
            get => GetValue<float>(MinExposureTimeMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinExposureTimeMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinExposureTimeMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinExposureTimeMax);


		/// <summary>
        /// Boilerplate: MinExposureTimeValues property
        /// </summary>
        public string[] MinExposureTimeValues
        {
            get => GetValue<string[]>(MinExposureTimeValuesProperty);
            private set => SetValue(MinExposureTimeValuesProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MinExposureTimeValues property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinExposureTimeValuesProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string[]>(x => x.MinExposureTimeValues);

		#endregion

		#region MaxExposureTime

		/// <summary>
        /// Boilerplate: IsMaxExposureTimeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMaxExposureTimeSpecified
        {
            get => GetValue<bool>(IsMaxExposureTimeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMaxExposureTimeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMaxExposureTimeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMaxExposureTimeSpecified);


		/// <summary>
        /// Boilerplate: MaxExposureTime property
        /// </summary>
        [ViewModelToModel]
        public float MaxExposureTime
        {
            get => GetValue<float>(MaxExposureTimeProperty);
            set => SetValue(MaxExposureTimeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MaxExposureTime property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxExposureTimeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxExposureTime);


		/// <summary>
        /// Boilerplate: MaxExposureTimeMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxExposureTimeMin
        {
            get => GetValue<float>(MaxExposureTimeMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxExposureTimeMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxExposureTimeMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxExposureTimeMin);


		/// <summary>
        /// Boilerplate: MaxExposureTimeMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxExposureTimeMax
        {
            get => GetValue<float>(MaxExposureTimeMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxExposureTimeMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxExposureTimeMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxExposureTimeMax);


		/// <summary>
        /// Boilerplate: MaxExposureTimeValues property
        /// </summary>
        public string[] MaxExposureTimeValues
        {
            get => GetValue<string[]>(MaxExposureTimeValuesProperty);
            private set => SetValue(MaxExposureTimeValuesProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MaxExposureTimeValues property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxExposureTimeValuesProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string[]>(x => x.MaxExposureTimeValues);

		#endregion

		#region MinGain

		/// <summary>
        /// Boilerplate: IsMinGainSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMinGainSpecified
        {
            get => GetValue<bool>(IsMinGainSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMinGainSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMinGainSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMinGainSpecified);


		/// <summary>
        /// Boilerplate: MinGain property
        /// </summary>
        [ViewModelToModel]
        public float MinGain
        {
            get => GetValue<float>(MinGainProperty);
            set => SetValue(MinGainProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MinGain property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinGainProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinGain);


		/// <summary>
        /// Boilerplate: MinGainMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinGainMin
        {
            get => GetValue<float>(MinGainMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinGainMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinGainMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinGainMin);


		/// <summary>
        /// Boilerplate: MinGainMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinGainMax
        {
            get => GetValue<float>(MinGainMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinGainMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinGainMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinGainMax);

		#endregion

		#region MaxGain

		/// <summary>
        /// Boilerplate: IsMaxGainSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMaxGainSpecified
        {
            get => GetValue<bool>(IsMaxGainSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMaxGainSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMaxGainSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMaxGainSpecified);


		/// <summary>
        /// Boilerplate: MaxGain property
        /// </summary>
        [ViewModelToModel]
        public float MaxGain
        {
            get => GetValue<float>(MaxGainProperty);
            set => SetValue(MaxGainProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MaxGain property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxGainProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxGain);


		/// <summary>
        /// Boilerplate: MaxGainMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxGainMin
        {
            get => GetValue<float>(MaxGainMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxGainMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxGainMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxGainMin);


		/// <summary>
        /// Boilerplate: MaxGainMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxGainMax
        {
            get => GetValue<float>(MaxGainMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxGainMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxGainMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxGainMax);

		#endregion

		#region MinIris

		/// <summary>
        /// Boilerplate: IsMinIrisSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMinIrisSpecified
        {
            get => GetValue<bool>(IsMinIrisSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMinIrisSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMinIrisSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMinIrisSpecified);


		/// <summary>
        /// Boilerplate: MinIris property
        /// </summary>
        [ViewModelToModel]
        public float MinIris
        {
            get => GetValue<float>(MinIrisProperty);
            set => SetValue(MinIrisProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MinIris property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinIrisProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinIris);


		/// <summary>
        /// Boilerplate: MinIrisMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinIrisMin
        {
            get => GetValue<float>(MinIrisMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinIrisMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinIrisMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinIrisMin);


		/// <summary>
        /// Boilerplate: MinIrisMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MinIrisMax
        {
            get => GetValue<float>(MinIrisMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MinIrisMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MinIrisMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MinIrisMax);

		#endregion

		#region MaxIris

		/// <summary>
        /// Boilerplate: IsMaxIrisSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsMaxIrisSpecified
        {
            get => GetValue<bool>(IsMaxIrisSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsMaxIrisSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsMaxIrisSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsMaxIrisSpecified);


		/// <summary>
        /// Boilerplate: MaxIris property
        /// </summary>
        [ViewModelToModel]
        public float MaxIris
        {
            get => GetValue<float>(MaxIrisProperty);
            set => SetValue(MaxIrisProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the MaxIris property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxIrisProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxIris);


		/// <summary>
        /// Boilerplate: MaxIrisMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxIrisMin
        {
            get => GetValue<float>(MaxIrisMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxIrisMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxIrisMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxIrisMin);


		/// <summary>
        /// Boilerplate: MaxIrisMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float MaxIrisMax
        {
            get => GetValue<float>(MaxIrisMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the MaxIrisMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData MaxIrisMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.MaxIrisMax);

		#endregion

		#region ExposureWindowBottom

		/// <summary>
        /// Boilerplate: IsExposureWindowBottomSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureWindowBottomSpecified
        {
            get => GetValue<bool>(IsExposureWindowBottomSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsExposureWindowBottomSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureWindowBottomSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureWindowBottomSpecified);


		/// <summary>
        /// Boilerplate: ExposureWindowBottom property
        /// </summary>
        [ViewModelToModel]
        public float ExposureWindowBottom
        {
            get => GetValue<float>(ExposureWindowBottomProperty);
            set => SetValue(ExposureWindowBottomProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureWindowBottom property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureWindowBottomProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureWindowBottom);

		#endregion

		#region ExposureWindowTop

		/// <summary>
        /// Boilerplate: IsExposureWindowTopSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureWindowTopSpecified
        {
            get => GetValue<bool>(IsExposureWindowTopSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsExposureWindowTopSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureWindowTopSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureWindowTopSpecified);


		/// <summary>
        /// Boilerplate: ExposureWindowTop property
        /// </summary>
        [ViewModelToModel]
        public float ExposureWindowTop
        {
            get => GetValue<float>(ExposureWindowTopProperty);
            set => SetValue(ExposureWindowTopProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureWindowTop property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureWindowTopProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureWindowTop);

		#endregion

		#region ExposureWindowRight

		/// <summary>
        /// Boilerplate: IsExposureWindowRightSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureWindowRightSpecified
        {
            get => GetValue<bool>(IsExposureWindowRightSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsExposureWindowRightSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureWindowRightSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureWindowRightSpecified);


		/// <summary>
        /// Boilerplate: ExposureWindowRight property
        /// </summary>
        [ViewModelToModel]
        public float ExposureWindowRight
        {
            get => GetValue<float>(ExposureWindowRightProperty);
            set => SetValue(ExposureWindowRightProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureWindowRight property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureWindowRightProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureWindowRight);

		#endregion

		#region ExposureWindowLeft

		/// <summary>
        /// Boilerplate: IsExposureWindowLeftSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsExposureWindowLeftSpecified
        {
            get => GetValue<bool>(IsExposureWindowLeftSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsExposureWindowLeftSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsExposureWindowLeftSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsExposureWindowLeftSpecified);


		/// <summary>
        /// Boilerplate: ExposureWindowLeft property
        /// </summary>
        [ViewModelToModel]
        public float ExposureWindowLeft
        {
            get => GetValue<float>(ExposureWindowLeftProperty);
            set => SetValue(ExposureWindowLeftProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ExposureWindowLeft property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ExposureWindowLeftProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ExposureWindowLeft);

		#endregion

		#region BacklightCompensationMode

		/// <summary>
        /// Boilerplate: IsBacklightCompensationModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsBacklightCompensationModeSpecified
        {
            get => GetValue<bool>(IsBacklightCompensationModeSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsBacklightCompensationModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsBacklightCompensationModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsBacklightCompensationModeSpecified);


		/// <summary>
        /// Boilerplate: BacklightCompensationMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.BacklightCompensationMode BacklightCompensationMode
        {
            get => GetValue<Onvif.Services.BacklightCompensationMode>(BacklightCompensationModeProperty);
            set => SetValue(BacklightCompensationModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the BacklightCompensationMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BacklightCompensationModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.BacklightCompensationMode>(x => x.BacklightCompensationMode);


		/// <summary>
        /// Boilerplate: BacklightCompensationModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.BacklightCompensationMode[] BacklightCompensationModeAvailable
        {
            get => GetValue<Onvif.Services.BacklightCompensationMode[]>(BacklightCompensationModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the BacklightCompensationModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BacklightCompensationModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.BacklightCompensationMode[]>(x => x.BacklightCompensationModeAvailable);

		#endregion

		#region BacklightCompensationLevel

		/// <summary>
        /// Boilerplate: IsBacklightCompensationLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsBacklightCompensationLevelSpecified
        {
            get => GetValue<bool>(IsBacklightCompensationLevelSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsBacklightCompensationLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsBacklightCompensationLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsBacklightCompensationLevelSpecified);


		/// <summary>
        /// Boilerplate: BacklightCompensationLevel property
        /// </summary>
        [ViewModelToModel]
        public float BacklightCompensationLevel
        {
            get => GetValue<float>(BacklightCompensationLevelProperty);
            set => SetValue(BacklightCompensationLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the BacklightCompensationLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BacklightCompensationLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.BacklightCompensationLevel);


		/// <summary>
        /// Boilerplate: BacklightCompensationLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float BacklightCompensationLevelMin
        {
            get => GetValue<float>(BacklightCompensationLevelMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the BacklightCompensationLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BacklightCompensationLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.BacklightCompensationLevelMin);


		/// <summary>
        /// Boilerplate: BacklightCompensationLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float BacklightCompensationLevelMax
        {
            get => GetValue<float>(BacklightCompensationLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the BacklightCompensationLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData BacklightCompensationLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.BacklightCompensationLevelMax);

		#endregion

		#region AutoFocusMode

		/// <summary>
        /// Boilerplate: IsAutoFocusModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsAutoFocusModeSpecified
        {
            get => GetValue<bool>(IsAutoFocusModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsAutoFocusModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsAutoFocusModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsAutoFocusModeSpecified);


		/// <summary>
        /// Boilerplate: AutoFocusMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.AutoFocusMode AutoFocusMode
        {
            get => GetValue<Onvif.Services.AutoFocusMode>(AutoFocusModeProperty);
            set => SetValue(AutoFocusModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the AutoFocusMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData AutoFocusModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.AutoFocusMode>(x => x.AutoFocusMode);


		/// <summary>
        /// Boilerplate: AutoFocusModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.AutoFocusMode[] AutoFocusModeAvailable
        {
            get => GetValue<Onvif.Services.AutoFocusMode[]>(AutoFocusModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the AutoFocusModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData AutoFocusModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.AutoFocusMode[]>(x => x.AutoFocusModeAvailable);

		#endregion

		#region FocusDefaultSpeed

		/// <summary>
        /// Boilerplate: IsFocusDefaultSpeedSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsFocusDefaultSpeedSpecified
        {
            get => GetValue<bool>(IsFocusDefaultSpeedSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsFocusDefaultSpeedSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsFocusDefaultSpeedSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsFocusDefaultSpeedSpecified);


		/// <summary>
        /// Boilerplate: FocusDefaultSpeed property
        /// </summary>
        [ViewModelToModel]
        public float FocusDefaultSpeed
        {
            get => GetValue<float>(FocusDefaultSpeedProperty);
            set => SetValue(FocusDefaultSpeedProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the FocusDefaultSpeed property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusDefaultSpeedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusDefaultSpeed);


		/// <summary>
        /// Boilerplate: FocusDefaultSpeedMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusDefaultSpeedMin
        {
            get => GetValue<float>(FocusDefaultSpeedMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusDefaultSpeedMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusDefaultSpeedMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusDefaultSpeedMin);


		/// <summary>
        /// Boilerplate: FocusDefaultSpeedMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusDefaultSpeedMax
        {
            get => GetValue<float>(FocusDefaultSpeedMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusDefaultSpeedMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusDefaultSpeedMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusDefaultSpeedMax);

		#endregion

		#region FocusNearLimit

		/// <summary>
        /// Boilerplate: IsFocusNearLimitSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsFocusNearLimitSpecified
        {
            get => GetValue<bool>(IsFocusNearLimitSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsFocusNearLimitSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsFocusNearLimitSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsFocusNearLimitSpecified);


		/// <summary>
        /// Boilerplate: FocusNearLimit property
        /// </summary>
        [ViewModelToModel]
        public float FocusNearLimit
        {
            get => GetValue<float>(FocusNearLimitProperty);
            set => SetValue(FocusNearLimitProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the FocusNearLimit property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusNearLimitProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusNearLimit);


		/// <summary>
        /// Boilerplate: FocusNearLimitMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusNearLimitMin
        {
            get => GetValue<float>(FocusNearLimitMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusNearLimitMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusNearLimitMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusNearLimitMin);


		/// <summary>
        /// Boilerplate: FocusNearLimitMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusNearLimitMax
        {
            get => GetValue<float>(FocusNearLimitMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusNearLimitMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusNearLimitMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusNearLimitMax);

		#endregion

		#region FocusFarLimit

		/// <summary>
        /// Boilerplate: IsFocusFarLimitSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsFocusFarLimitSpecified
        {
            get => GetValue<bool>(IsFocusFarLimitSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsFocusFarLimitSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsFocusFarLimitSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsFocusFarLimitSpecified);


		/// <summary>
        /// Boilerplate: FocusFarLimit property
        /// </summary>
        [ViewModelToModel]
        public float FocusFarLimit
        {
            get => GetValue<float>(FocusFarLimitProperty);
            set => SetValue(FocusFarLimitProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the FocusFarLimit property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusFarLimitProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusFarLimit);


		/// <summary>
        /// Boilerplate: FocusFarLimitMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusFarLimitMin
        {
            get => GetValue<float>(FocusFarLimitMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusFarLimitMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusFarLimitMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusFarLimitMin);


		/// <summary>
        /// Boilerplate: FocusFarLimitMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float FocusFarLimitMax
        {
            get => GetValue<float>(FocusFarLimitMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the FocusFarLimitMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData FocusFarLimitMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.FocusFarLimitMax);

		#endregion

		#region IrCutFilterMode

		/// <summary>
        /// Boilerplate: IsIrCutFilterModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsIrCutFilterModeSpecified
        {
            get => GetValue<bool>(IsIrCutFilterModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsIrCutFilterModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsIrCutFilterModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsIrCutFilterModeSpecified);


		/// <summary>
        /// Boilerplate: IrCutFilterMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.IrCutFilterMode IrCutFilterMode
        {
            get => GetValue<Onvif.Services.IrCutFilterMode>(IrCutFilterModeProperty);
            set => SetValue(IrCutFilterModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the IrCutFilterMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IrCutFilterModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.IrCutFilterMode>(x => x.IrCutFilterMode);


		/// <summary>
        /// Boilerplate: IrCutFilterModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.IrCutFilterMode[] IrCutFilterModeAvailable
        {
            get => GetValue<Onvif.Services.IrCutFilterMode[]>(IrCutFilterModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IrCutFilterModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IrCutFilterModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.IrCutFilterMode[]>(x => x.IrCutFilterModeAvailable);

		#endregion

		#region WideDynamicRangeMode

		/// <summary>
        /// Boilerplate: IsWideDynamicRangeModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsWideDynamicRangeModeSpecified
        {
            get => GetValue<bool>(IsWideDynamicRangeModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsWideDynamicRangeModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsWideDynamicRangeModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsWideDynamicRangeModeSpecified);


		/// <summary>
        /// Boilerplate: WideDynamicRangeMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.WideDynamicMode WideDynamicRangeMode
        {
            get => GetValue<Onvif.Services.WideDynamicMode>(WideDynamicRangeModeProperty);
            set => SetValue(WideDynamicRangeModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the WideDynamicRangeMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WideDynamicRangeModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.WideDynamicMode>(x => x.WideDynamicRangeMode);


		/// <summary>
        /// Boilerplate: WideDynamicRangeModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.WideDynamicMode[] WideDynamicRangeModeAvailable
        {
            get => GetValue<Onvif.Services.WideDynamicMode[]>(WideDynamicRangeModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the WideDynamicRangeModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WideDynamicRangeModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.WideDynamicMode[]>(x => x.WideDynamicRangeModeAvailable);

		#endregion

		#region WideDynamicRangeLevel

		/// <summary>
        /// Boilerplate: IsWideDynamicRangeLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsWideDynamicRangeLevelSpecified
        {
            get => GetValue<bool>(IsWideDynamicRangeLevelSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsWideDynamicRangeLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsWideDynamicRangeLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsWideDynamicRangeLevelSpecified);


		/// <summary>
        /// Boilerplate: WideDynamicRangeLevel property
        /// </summary>
        [ViewModelToModel]
        public float WideDynamicRangeLevel
        {
            get => GetValue<float>(WideDynamicRangeLevelProperty);
            set => SetValue(WideDynamicRangeLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the WideDynamicRangeLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WideDynamicRangeLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.WideDynamicRangeLevel);


		/// <summary>
        /// Boilerplate: WideDynamicRangeLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float WideDynamicRangeLevelMin
        {
            get => GetValue<float>(WideDynamicRangeLevelMinProperty);
        }


        /// <summary>
        /// Boilerplate: Register the WideDynamicRangeLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WideDynamicRangeLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.WideDynamicRangeLevelMin);


		/// <summary>
        /// Boilerplate: WideDynamicRangeLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float WideDynamicRangeLevelMax
        {
            get => GetValue<float>(WideDynamicRangeLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the WideDynamicRangeLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WideDynamicRangeLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.WideDynamicRangeLevelMax);

		#endregion

		#region WhiteBalanceMode

		/// <summary>
        /// Boilerplate: IsWhiteBalanceModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsWhiteBalanceModeSpecified
        {
            get => GetValue<bool>(IsWhiteBalanceModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsWhiteBalanceModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsWhiteBalanceModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsWhiteBalanceModeSpecified);


		/// <summary>
        /// Boilerplate: WhiteBalanceMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.WhiteBalanceMode WhiteBalanceMode
        {
            get => GetValue<Onvif.Services.WhiteBalanceMode>(WhiteBalanceModeProperty);
            set => SetValue(WhiteBalanceModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the WhiteBalanceMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WhiteBalanceModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.WhiteBalanceMode>(x => x.WhiteBalanceMode);


		/// <summary>
        /// Boilerplate: WhiteBalanceModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.WhiteBalanceMode[] WhiteBalanceModeAvailable
        {
            get => GetValue<Onvif.Services.WhiteBalanceMode[]>(WhiteBalanceModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the WhiteBalanceModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData WhiteBalanceModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.WhiteBalanceMode[]>(x => x.WhiteBalanceModeAvailable);

		#endregion

		#region CrGain

		/// <summary>
        /// Boilerplate: IsCrGainSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsCrGainSpecified
        {
            get => GetValue<bool>(IsCrGainSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsCrGainSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsCrGainSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsCrGainSpecified);


		/// <summary>
        /// Boilerplate: CrGain property
        /// </summary>
        [ViewModelToModel]
        public float CrGain
        {
            get => GetValue<float>(CrGainProperty);
            set => SetValue(CrGainProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the CrGain property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CrGainProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CrGain);


		/// <summary>
        /// Boilerplate: CrGainMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float CrGainMin
        {
            get => GetValue<float>(CrGainMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the CrGainMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CrGainMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CrGainMin);


		/// <summary>
        /// Boilerplate: CrGainMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float CrGainMax
        {
            get => GetValue<float>(CrGainMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the CrGainMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CrGainMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CrGainMax);

		#endregion

		#region CbGain

		/// <summary>
        /// Boilerplate: IsCbGainSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsCbGainSpecified
        {
            get => GetValue<bool>(IsCbGainSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsCbGainSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsCbGainSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsCbGainSpecified);


		/// <summary>
        /// Boilerplate: CbGain property
        /// </summary>
        [ViewModelToModel]
        public float CbGain
        {
            get => GetValue<float>(CbGainProperty);
            set => SetValue(CbGainProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the CbGain property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CbGainProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CbGain);


		/// <summary>
        /// Boilerplate: CbGainMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float CbGainMin
        {
            get => GetValue<float>(CbGainMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the CbGainMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CbGainMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CbGainMin);


		/// <summary>
        /// Boilerplate: CbGainMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float CbGainMax
        {
            get => GetValue<float>(CbGainMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the CbGainMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData CbGainMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.CbGainMax);

		#endregion

		#region ImageStabilizationMode

		/// <summary>
        /// Boilerplate: IsImageStabilizationModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsImageStabilizationModeSpecified
        {
            get => GetValue<bool>(IsImageStabilizationModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsImageStabilizationModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsImageStabilizationModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsImageStabilizationModeSpecified);


		/// <summary>
        /// Boilerplate: ImageStabilizationMode property
        /// </summary>
        [ViewModelToModel]
        public Onvif.Services.ImageStabilizationMode ImageStabilizationMode
        {
            get => GetValue<Onvif.Services.ImageStabilizationMode>(ImageStabilizationModeProperty);
            set => SetValue(ImageStabilizationModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ImageStabilizationMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ImageStabilizationModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ImageStabilizationMode>(x => x.ImageStabilizationMode);


		/// <summary>
        /// Boilerplate: ImageStabilizationModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public Onvif.Services.ImageStabilizationMode[] ImageStabilizationModeAvailable
        {
            get => GetValue<Onvif.Services.ImageStabilizationMode[]>(ImageStabilizationModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ImageStabilizationModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ImageStabilizationModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, Onvif.Services.ImageStabilizationMode[]>(x => x.ImageStabilizationModeAvailable);

		#endregion

		#region ImageStabilizationLevel

		/// <summary>
        /// Boilerplate: IsImageStabilizationLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsImageStabilizationLevelSpecified
        {
            get => GetValue<bool>(IsImageStabilizationLevelSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsImageStabilizationLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsImageStabilizationLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsImageStabilizationLevelSpecified);


		/// <summary>
        /// Boilerplate: ImageStabilizationLevel property
        /// </summary>
        [ViewModelToModel]
        public float ImageStabilizationLevel
        {
            get => GetValue<float>(ImageStabilizationLevelProperty);
            set => SetValue(ImageStabilizationLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ImageStabilizationLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ImageStabilizationLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ImageStabilizationLevel);


		/// <summary>
        /// Boilerplate: ImageStabilizationLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ImageStabilizationLevelMin
        {
            get => GetValue<float>(ImageStabilizationLevelMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ImageStabilizationLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ImageStabilizationLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ImageStabilizationLevelMin);


		/// <summary>
        /// Boilerplate: ImageStabilizationLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ImageStabilizationLevelMax
        {
            get => GetValue<float>(ImageStabilizationLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ImageStabilizationLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ImageStabilizationLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ImageStabilizationLevelMax);

		#endregion

		#region ToneCompensationMode

		/// <summary>
        /// Boilerplate: IsToneCompensationModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsToneCompensationModeSpecified
        {
            get => GetValue<bool>(IsToneCompensationModeSpecifiedProperty);
        }

        /// <summary>
        /// Boilerplate: Register the IsToneCompensationModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsToneCompensationModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsToneCompensationModeSpecified);


		/// <summary>
        /// Boilerplate: ToneCompensationMode property
        /// </summary>
        [ViewModelToModel]
        public string ToneCompensationMode
        {
            get => GetValue<string>(ToneCompensationModeProperty);
            set => SetValue(ToneCompensationModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ToneCompensationMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ToneCompensationModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string>(x => x.ToneCompensationMode);


		/// <summary>
        /// Boilerplate: ToneCompensationModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public string[] ToneCompensationModeAvailable
        {
            get => GetValue<string[]>(ToneCompensationModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ToneCompensationModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ToneCompensationModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string[]>(x => x.ToneCompensationModeAvailable);

		#endregion

		#region ToneCompensationLevel

		/// <summary>
        /// Boilerplate: IsToneCompensationLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsToneCompensationLevelSpecified
        {
            get => GetValue<bool>(IsToneCompensationLevelSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsToneCompensationLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsToneCompensationLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsToneCompensationLevelSpecified);


		/// <summary>
        /// Boilerplate: ToneCompensationLevel property
        /// </summary>
        [ViewModelToModel]
        public float ToneCompensationLevel
        {
            get => GetValue<float>(ToneCompensationLevelProperty);
            set => SetValue(ToneCompensationLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the ToneCompensationLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ToneCompensationLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ToneCompensationLevel);


		/// <summary>
        /// Boilerplate: ToneCompensationLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ToneCompensationLevelMin
        {
            get => GetValue<float>(ToneCompensationLevelMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ToneCompensationLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ToneCompensationLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ToneCompensationLevelMin);


		/// <summary>
        /// Boilerplate: ToneCompensationLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float ToneCompensationLevelMax
        {
            get => GetValue<float>(ToneCompensationLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the ToneCompensationLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData ToneCompensationLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.ToneCompensationLevelMax);

		#endregion

		#region DefoggingMode

		/// <summary>
        /// Boilerplate: IsDefoggingModeSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsDefoggingModeSpecified
        {
            get => GetValue<bool>(IsDefoggingModeSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsDefoggingModeSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsDefoggingModeSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsDefoggingModeSpecified);


		/// <summary>
        /// Boilerplate: DefoggingMode property
        /// </summary>
        [ViewModelToModel]
        public string DefoggingMode
        {
            get => GetValue<string>(DefoggingModeProperty);
            set => SetValue(DefoggingModeProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the DefoggingMode property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData DefoggingModeProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string>(x => x.DefoggingMode);


		/// <summary>
        /// Boilerplate: DefoggingModeAvailable property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public string[] DefoggingModeAvailable
        {
            get => GetValue<string[]>(DefoggingModeAvailableProperty);
        }

        /// <summary>
        /// Boilerplate: Register the DefoggingModeAvailable property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData DefoggingModeAvailableProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, string[]>(x => x.DefoggingModeAvailable);

		#endregion

		#region DefoggingLevel

		/// <summary>
        /// Boilerplate: IsDefoggingLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsDefoggingLevelSpecified
        {
            get => GetValue<bool>(IsDefoggingLevelSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsDefoggingLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsDefoggingLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsDefoggingLevelSpecified);


		/// <summary>
        /// Boilerplate: DefoggingLevel property
        /// </summary>
        [ViewModelToModel]
        public float DefoggingLevel
        {
            get => GetValue<float>(DefoggingLevelProperty);
            set => SetValue(DefoggingLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the DefoggingLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData DefoggingLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.DefoggingLevel);


		/// <summary>
        /// Boilerplate: DefoggingLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float DefoggingLevelMin
        {
            get => GetValue<float>(DefoggingLevelMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the DefoggingLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData DefoggingLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.DefoggingLevelMin);


		/// <summary>
        /// Boilerplate: DefoggingLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float DefoggingLevelMax
        {
            get => GetValue<float>(DefoggingLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the DefoggingLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData DefoggingLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.DefoggingLevelMax);

		#endregion

		#region NoiseReductionLevel

		/// <summary>
        /// Boilerplate: IsNoiseReductionLevelSpecified property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool IsNoiseReductionLevelSpecified
        {
            get => GetValue<bool>(IsNoiseReductionLevelSpecifiedProperty);
        }


        /// <summary>
        /// Boilerplate: Register the IsNoiseReductionLevelSpecified property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsNoiseReductionLevelSpecifiedProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsNoiseReductionLevelSpecified);


		/// <summary>
        /// Boilerplate: NoiseReductionLevel property
        /// </summary>
        [ViewModelToModel]
        public float NoiseReductionLevel
        {
            get => GetValue<float>(NoiseReductionLevelProperty);
            set => SetValue(NoiseReductionLevelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the NoiseReductionLevel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData NoiseReductionLevelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.NoiseReductionLevel);


		/// <summary>
        /// Boilerplate: NoiseReductionLevelMin property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float NoiseReductionLevelMin
        {
            get => GetValue<float>(NoiseReductionLevelMinProperty);
        }

        /// <summary>
        /// Boilerplate: Register the NoiseReductionLevelMin property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData NoiseReductionLevelMinProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.NoiseReductionLevelMin);


		/// <summary>
        /// Boilerplate: NoiseReductionLevelMax property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public float NoiseReductionLevelMax
        {
            get => GetValue<float>(NoiseReductionLevelMaxProperty);
        }

        /// <summary>
        /// Boilerplate: Register the NoiseReductionLevelMax property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData NoiseReductionLevelMaxProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, float>(x => x.NoiseReductionLevelMax);

		#endregion


		/// <summary>
        /// Boilerplate: HasUnsavedChanges property
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool HasUnsavedChanges
        {
            get => GetValue<bool>(HasUnsavedChangesProperty);
        }

        /// <summary>
        /// Boilerplate: Register the HasUnsavedChanges property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.HasUnsavedChanges);

        /// <summary>
        /// Boilerplate: HasExternalChanges property
        /// </summary>
        public bool HasExternalChanges => false;


		/// <summary>
        /// Boilerplate: IsLoadInProgress property
        /// </summary>
        public bool IsLoadInProgress
        {
            get => GetValue<bool>(IsLoadInProgressProperty);
            private set => SetValue(IsLoadInProgressProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the IsLoadInProgress property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsLoadInProgressProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsLoadInProgress);


		/// <summary>
        /// Boilerplate: IsSaveInProgress property
        /// </summary>
        public bool IsSaveInProgress
        {
            get => GetValue<bool>(IsSaveInProgressProperty);
            private set => SetValue(IsSaveInProgressProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the IsSaveInProgress property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData IsSaveInProgressProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, bool>(x => x.IsSaveInProgress);

        public Command ApplySettingsCommand { get; }

        [Model(SupportIEditableObject = false)]
        public VideoPlayerViewModel VideoPlayerViewModel
        {
            get => GetValue<VideoPlayerViewModel>(VideoPlayerViewModelProperty);
            private set => SetValue(VideoPlayerViewModelProperty, value);
        }

        /// <summary>
        /// Boilerplate: Register the VideoPlayerViewModel property so it is available in Catel.
        /// </summary>
        public static readonly PropertyData VideoPlayerViewModelProperty = RegisterProperty<OnvifCameraImagingSettingsViewModel, VideoPlayerViewModel>(x => x.VideoPlayerViewModel);

        /// <summary>
        /// Loads the camera's imaging settings into Model. The load can be cancelled by the
        /// eight-second timeout or by _lifetime, which DescriptorOnStopped cancels. On every
        /// failure Model stays as it was and the error is shown in the player's message queue
        /// instead of being thrown. This method also runs again on each restart through
        /// ExecuteRefresh.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            // Each call makes a new lifetime source, so a stop followed by a restart gets a fresh
            // token. A source left from an earlier call is replaced here without being cancelled
            // or disposed.
            _lifetime = new CancellationTokenSource();

            // The timeout and the lifetime are linked, so the load ends at whichever comes first.
            // Both sources are disposed when the block ends, after the await has completed.
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
            {
                IsLoadInProgress = true;
                try
                {
                    // The connection settings are disposed right after the fetch. Model therefore
                    // must not depend on them past this block.
                    using (var connectionSettings = Channel.CreateOnvifConnectionSettings())
                    {
                        Model = await Channel.GetImagingSettingsAsync(connectionSettings, _traceSystem.Trace, combined.Token);

                        // The three value lists are built only after Model is assigned, because
                        // their min, max and current inputs come through the Model-mapped
                        // properties. If they were built before the assignment, they would be
                        // computed from the previous Model or from defaults.
                        ExposureTimeValues = BuildExposureRange(ExposureTimeMin, ExposureTimeMax, ExposureTime);
                        MinExposureTimeValues = BuildExposureRange(MinExposureTimeMin, MinExposureTimeMax, MinExposureTime);
                        MaxExposureTimeValues = BuildExposureRange(MaxExposureTimeMin, MaxExposureTimeMax, MaxExposureTime);
                    }
                }
                catch (OperationCanceledException)
                {
                    VideoPlayerViewModel.MessageQueue.Enqueue(Localization.GetSettingError + ": " + Localization.OnvifAnswerTimeoutError);
                }
                catch (Exception e)
                {
                    VideoPlayerViewModel.MessageQueue.Enqueue(Localization.GetSettingError + ": " + e.Message);
                }
                finally
                {
                    // This is cleared on every path, so the busy indicator never sticks after a
                    // failure.
                    IsLoadInProgress = false;
                }
            }

            // Validation starts running only after the first load attempt, whether or not it
            // succeeded.
            DeferValidationUntilFirstSaveCall = false;
        }

        /// <summary>
        /// Removes the descriptor subscriptions before teardown, so a Restarted or Stopped event
        /// cannot reach a closed view model. The player view model created in the constructor is
        /// owned here and destroyed here, and so is the Model.
        /// </summary>
        protected override Task CloseAsync()
        {
            _settingsDescriptor.Restarted -= DescriptorOnRestarted;
            _settingsDescriptor.Stopped -= DescriptorOnStopped;

            CatelViewModelHelper.Destroy(VideoPlayerViewModel);
            Model?.Dispose();

            return base.CloseAsync();
        }

        /// <summary>
        /// Stops the live picture and cancels any load or save that is still running. _lifetime is
        /// set to null afterwards, and a save started before the next InitializeAsync is
        /// skipped.
        /// </summary>
        private void DescriptorOnStopped(object sender, EventArgs e)
        {
            VideoPlayerViewModel.StopPlayer();

            if (_lifetime != null)
            {
                // Cancel is called before Dispose so that pending awaits see the cancellation.
                // After Dispose the token source cannot be cancelled again.
                _lifetime.Cancel();
                _lifetime.Dispose();
                _lifetime = null;
            }
        }

        /// <summary>
        /// Reloads the settings first and then starts the player. The reload is only begun here, so
        /// playback can start before the new settings arrive.
        /// </summary>
        private void DescriptorOnRestarted(object sender, EventArgs e)
        {
            ExecuteRefresh();
            VideoPlayerViewModel.StartPlayer();
        }

        /// <summary>
        /// Drops the current Model before reloading, so the old settings are not shown or saved
        /// while the new fetch runs. The reload is started without being awaited, and TaskWatcher
        /// reports any failure.
        /// </summary>
        private void ExecuteRefresh()
        {
            Model?.Dispose();
            Model = null;

            TaskWatcher.Watch(InitializeAsync(), "OnvifCameraImagingSettingsViewModel.InitializeAsync() failed.");
        }

        /// <summary>
        /// An async void command handler. Every exception is caught inside, because anything that
        /// escaped would not be observed by the command.
        /// </summary>
        private async void ExecuteApplySettingAsync()
        {
            // A missing Model, for example while a refresh is running or after a failed load,
            // makes this a no-op, and so does a stopped stream. A second click during a save is
            // ignored as well.
            if (Model is null || IsSaveInProgress || _lifetime is null)
            {
                return;
            }

            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
            {
                IsSaveInProgress = true;
                try
                {
                    await Model.SetAsync(_traceSystem.Trace, combined.Token);
                }
                catch (Exception e)
                {
                    VideoPlayerViewModel.MessageQueue.Enqueue(Localization.SetSettingError + ": " + e.Message);
                }
                finally
                {
                    IsSaveInProgress = false;
                }
            }
        }

        /// <summary>
        /// Builds the choice list for an exposure-time selector from a range in microseconds. The
        /// list is ordered from longest to shortest and holds max first, then max divided by each
        /// entry of Dividers down to min, then min itself. For min 100 and max 40000, the values
        /// are 40000, 20000, 10000, 5000, 4000, 1600, 1333.3, 800, 666.7, 400, 266.7, 160 and 100.
        /// These print as 1/25, 1/50, 1/100, 1/200, 1/250, 1/625, 1/750, 1/1250, 1/1500, 1/2500,
        /// 1/3750, 1/6250 and 1/10000. The current argument is never read, so the present value can
        /// be absent from the list.
        /// </summary>
        private static string[] BuildExposureRange(float min, float max, float current)
        {
            // A zero-width range gives an empty list. The selector then has no choices, which is
            // better than a single duplicated entry.
            if (Math.Abs(min - max) < float.Epsilon)
            {
                return Array.Empty<string>();
            }

            // max is always the first entry, so the list is never empty past this point.
            var values = new List<float> { max };
            foreach (var divider in Dividers)
            {
                // Dividers is ascending, so the quotients fall with each step. That ordering is
                // what allows the loop to stop early.
                var value = max / divider;
                // A quotient exactly equal to min is added here and also stops the loop below. The
                // later check on the last element then keeps min from being added a second time.
                if (value >= min)
                {
                    values.Add(value);
                }

                // The first quotient at or below min ends the loop. Any quotient under min is
                // discarded because the loop breaks before adding it.
                if (value <= min)
                {
                    break;
                }
            }

            // min is appended only when the last kept value differs from it, which ends every list
            // at the range's lower bound. If max divided by 100000 is still above min, the list
            // ends with that quotient and then min.
            if (Math.Abs(values.Last() - min) > float.Epsilon)
            {
                values.Add(min);
            }

            return values.Select(MicroSecondsToSecondsFractionStringConvert).ToArray();
        }

        public static string MicroSecondsToSecondsFractionStringConvert(float value)
        {
            // The value is read as microseconds, and the label is "1/N" seconds with N = round(1e6
            // / value). 40000 µs gives 1/25, 1333.3 µs gives 1/750, and 1e6 µs gives "1". Values
            // above 1e6 round to 1 or 0 and are never shown as whole seconds. A value of 0 makes
            // the division infinite, and the int cast of that result is not a meaningful count.
            var denominator = (int)Math.Round(1e6f / value);
            // An exact 1 is printed as "1" rather than "1/1". This happens for any value that
            // rounds to a one-second denominator, roughly 666667 to 2000000 µs.
            if (Math.Abs(denominator - 1f) < float.Epsilon)
            {
                return "1";
            }

            return $"1/{denominator}";
        }
    }
}
