/*
 * Holds the imaging settings of one ONVIF camera channel as bindable properties and tracks whether
 * they have been edited. CreateAsync reads the settings from the camera and builds an instance.
 * Init copies each value, its allowed range or list of modes, and a "specified" flag into the
 * properties. After that, each edit to a value property goes through OnPropertyChanged, which
 * writes it into a working copy of the settings and compares that copy with the loaded one to set
 * HasUnsavedChanges. SetAsync sends the working copy to the camera and runs Init again on the
 * settings the camera returns.
 */
using Onvif.Services;
using TelreRex.Settings.Onvif;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ImagingSettings = TelreRex.Settings.Onvif.ImagingSettings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    /// <summary>
    /// A view model over one ImagingSettings object. For each imaging parameter it exposes a
    /// "specified" flag, a current value, and either a Min/Max range or an array of available
    /// modes. Only the value properties have public setters; everything else is filled by Init. The
    /// instance keeps the channel, address and credential it was built with, so SetAsync can open
    /// its own ONVIF connection later.
    /// </summary>
    public class OnvifCameraImagingSettings: NotifyObject, IDisposable
    {
        #region Fields
        
        /// <summary>
        /// Every numeric parameter uses the same four fields: a flag copied from the device's
        /// "specified" marker, the current value, and the lower and upper bounds taken from the
        /// device options. When the options lack the range, both bounds fall back to the current
        /// value.
        /// </summary>
        private bool _isBrightnessSpecified;
        private float _brightness, _brightnessMin, _brightnessMax;
        
        private bool _isContrastSpecified;
        private float _contrast, _contrastMin, _contrastMax;
        
        private bool _isColorSaturationSpecified;
        private float _colorSaturation, _colorSaturationMin, _colorSaturationMax;
        
        private bool _isSharpnessSpecified;
        private float _sharpness, _sharpnessMin, _sharpnessMax;

        /// <summary>
        /// Enumerated parameters pair the current mode with an array of the modes the device
        /// offers. When the options give no list, the array holds only the current mode.
        /// </summary>
        private bool _isExposureModeSpecified;
        private ExposureMode _exposureMode;
        private ExposureMode[] _exposureModeAvailable;

        private bool _isExposureTimeSpecified;
        private float _exposureTime, _exposureTimeMin, _exposureTimeMax;

        private bool _isGainSpecified;
        private float _gain, _gainMin, _gainMax;

        private bool _isIrisSpecified;
        private float _iris, _irisMin, _irisMax;

        private bool _isExposurePrioritySpecified;
        private ExposurePriority _exposurePriority;
        private ExposurePriority[] _exposurePriorityAvailable;

        private bool _isMinExposureTimeSpecified;
        private float _minExposureTime, _minExposureTimeMin, _minExposureTimeMax;

        private bool _isMaxExposureTimeSpecified;
        private float _maxExposureTime, _maxExposureTimeMin, _maxExposureTimeMax;

        private bool _isMinGainSpecified;
        private float _minGain, _minGainMin, _minGainMax;

        private bool _isMaxGainSpecified;
        private float _maxGain, _maxGainMin, _maxGainMax;

        private bool _isMinIrisSpecified;
        private float _minIris, _minIrisMin, _minIrisMax;

        private bool _isMaxIrisSpecified;
        private float _maxIris, _maxIrisMin, _maxIrisMax;

        /// <summary>
        /// The four exposure window edges have a flag and a value but no range fields, because Init
        /// reads no options for the window.
        /// </summary>
        private bool _isExposureWindowBottomSpecified;
        private float _exposureWindowBottom;

        private bool _isExposureWindowTopSpecified;
        private float _exposureWindowTop;

        private bool _isExposureWindowRightSpecified;
        private float _exposureWindowRight;

        private bool _isExposureWindowLeftSpecified;
        private float _exposureWindowLeft;

        private bool _isBacklightCompensationModeSpecified;
        private BacklightCompensationMode _backlightCompensationMode;
        private BacklightCompensationMode[] _backlightCompensationModeAvailable;

        private bool _isBacklightCompensationLevelSpecified;
        private float _backlightCompensationLevel, _backlightCompensationLevelMin, _backlightCompensationLevelMax;

        private bool _isAutoFocusModeSpecified;
        private AutoFocusMode _autoFocusMode;
        private AutoFocusMode[] _autoFocusModeAvailable;

        private bool _isFocusDefaultSpeedSpecified;
        private float _focusDefaultSpeed, _focusDefaultSpeedMin, _focusDefaultSpeedMax;

        private bool _isFocusNearLimitSpecified;
        private float _focusNearLimit, _focusNearLimitMin, _focusNearLimitMax;

        private bool _isFocusFarLimitSpecified;
        private float _focusFarLimit, _focusFarLimitMin, _focusFarLimitMax;

        private bool _isIrCutFilterModeSpecified;
        private IrCutFilterMode _irCutFilterMode;
        private IrCutFilterMode[] _irCutFilterModeAvailable;

        private bool _isWideDynamicRangeModeSpecified;
        private WideDynamicMode _wideDynamicRangeMode;
        private WideDynamicMode[] _wideDynamicRangeModeAvailable;

        private bool _isWideDynamicRangeLevelSpecified;
        private float _wideDynamicRangeLevel, _wideDynamicRangeLevelMin, _wideDynamicRangeLevelMax;

        private bool _isWhiteBalanceModeSpecified;
        private WhiteBalanceMode _whiteBalanceMode;
        private WhiteBalanceMode[] _whiteBalanceModeAvailable;

        /// <summary>
        /// The Cr and Cb gains are white balance parameters. Init takes their bounds from the
        /// YrGain and YbGain entries of the white balance options.
        /// </summary>
        private bool _isCrGainSpecified;
        private float _crGain, _crGainMin, _crGainMax;

        private bool _isCbGainSpecified;
        private float _cbGain, _cbGainMin, _cbGainMax;

        private bool _isImageStabilizationModeSpecified;
        private ImageStabilizationMode _imageStabilizationMode;
        private ImageStabilizationMode[] _imageStabilizationModeAvailable;

        private bool _isImageStabilizationLevelSpecified;
        private float _imageStabilizationLevel, _imageStabilizationLevelMin, _imageStabilizationLevelMax;

        /// <summary>
        /// The tone compensation and defogging modes are plain strings, not enums, so their
        /// available lists are string arrays.
        /// </summary>
        private bool _isToneCompensationModeSpecified;
        private string _toneCompensationMode;
        private string[] _toneCompensationModeAvailable;

        /// <summary>
        /// Tone compensation level has no Min/Max fields. Its bounds are the fixed 0 to 1
        /// properties declared further down.
        /// </summary>
        private bool _isToneCompensationLevelSpecified;
        private float _toneCompensationLevel;

        private bool _isDefoggingModeSpecified;
        private string _defoggingMode;
        private string[] _defoggingModeAvailable;

        private bool _isDefoggingLevelSpecified;
        private float _defoggingLevel;

        private bool _isNoiseReductionLevelSpecified;
        private float _noiseReductionLevel;

        /// <summary>
        /// Backs HasUnsavedChanges. Every handled property change after Init recomputes it by
        /// comparing the working copy with the loaded settings.
        /// </summary>
        private bool _hasUnsavedChanges;
        /// <summary>
        /// False while Init is copying values into the properties, so OnPropertyChanged does not
        /// write those assignments back or recompute the unsaved flag. Init sets it to true only as
        /// its last step.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// The settings as passed to the most recent Init, either from the first read or from
        /// SetAsync. It is the baseline for HasUnsavedChanges and is never edited here.
        /// </summary>
        private ImagingSettings _settingsOriginal;
        /// <summary>
        /// The working copy, made by Clone in Init. OnPropertyChanged writes user edits into it,
        /// and SetAsync sends it to the camera.
        /// </summary>
        private ImagingSettings _settingsActual;

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Like the other Is*Specified properties, this has a private setter and is only assigned
        /// in Init. Changing it writes nothing into the working copy, because no case in
        /// OnPropertyChanged handles it.
        /// </summary>
        public bool IsBrightnessSpecified
        {
            get => _isBrightnessSpecified;
            private set => SetProperty(ref _isBrightnessSpecified, value);
        }

        /// <summary>
        /// The public setter is the editing path. Once Init has finished, a change here reaches
        /// OnPropertyChanged, which copies the value into _settingsActual.Settings.Brightness and
        /// refreshes HasUnsavedChanges. No clamping to BrightnessMin and BrightnessMax happens in
        /// this class.
        /// </summary>
        public float Brightness
        {
            get => _brightness;
            set => SetProperty(ref _brightness, value);
        }
        
        /// <summary>
        /// Taken from the brightness options when present; otherwise it equals the loaded
        /// brightness. For example, with brightness 50 and no options, both BrightnessMin and
        /// BrightnessMax are 50.
        /// </summary>
        public float BrightnessMin
        {
            get => _brightnessMin;
            private set => SetProperty(ref _brightnessMin, value);
        }
        
        public float BrightnessMax
        {
            get => _brightnessMax;
            private set => SetProperty(ref _brightnessMax, value);
        }

        public bool IsContrastSpecified
        {
            get => _isContrastSpecified;
            private set => SetProperty(ref _isContrastSpecified, value);
        }

        public float Contrast
        {
            get => _contrast;
            set => SetProperty(ref _contrast, value);
        }
        
        public float ContrastMin
        {
            get => _contrastMin;
            private set => SetProperty(ref _contrastMin, value);
        }
        
        public float ContrastMax
        {
            get => _contrastMax;
            private set => SetProperty(ref _contrastMax, value);
        }

        public bool IsColorSaturationSpecified
        {
            get => _isColorSaturationSpecified;
            private set => SetProperty(ref _isColorSaturationSpecified, value);
        }

        public float ColorSaturation
        {
            get => _colorSaturation;
            set => SetProperty(ref _colorSaturation, value);
        }
        
        public float ColorSaturationMin
        {
            get => _colorSaturationMin;
            private set => SetProperty(ref _colorSaturationMin, value);
        }
        
        public float ColorSaturationMax
        {
            get => _colorSaturationMax;
            private set => SetProperty(ref _colorSaturationMax, value);
        }

        public bool IsSharpnessSpecified
        {
            get => _isSharpnessSpecified;
            private set => SetProperty(ref _isSharpnessSpecified, value);
        }

        public float Sharpness
        {
            get => _sharpness;
            set => SetProperty(ref _sharpness, value);
        }
        
        public float SharpnessMin
        {
            get => _sharpnessMin;
            private set => SetProperty(ref _sharpnessMin, value);
        }
        
        public float SharpnessMax
        {
            get => _sharpnessMax;
            private set => SetProperty(ref _sharpnessMax, value);
        }

        public bool IsExposureModeSpecified
        {
            get => _isExposureModeSpecified;
            private set => SetProperty(ref _isExposureModeSpecified, value);
        }

        /// <summary>
        /// Writes to ExposureMode reach the working copy only if it has an Exposure section.
        /// Otherwise OnPropertyChanged skips the write and the value lives only in this object.
        /// </summary>
        public ExposureMode ExposureMode
        {
            get => _exposureMode;
            set => SetProperty(ref _exposureMode, value);
        }
        
        /// <summary>
        /// The modes the device reports in its exposure options, or a one-element array holding the
        /// current mode. Init only sets this when the settings contain an Exposure section.
        /// </summary>
        public ExposureMode[] ExposureModeAvailable
        {
            get => _exposureModeAvailable;
            private set => SetProperty(ref _exposureModeAvailable, value);
        }

        /// <summary>
        /// Comes from exposure.ExposureTimeSpecified, so it can be false even when an Exposure
        /// section exists. It stays at its previous value when there is no Exposure section.
        /// </summary>
        public bool IsExposureTimeSpecified
        {
            get => _isExposureTimeSpecified;
            private set => SetProperty(ref _isExposureTimeSpecified, value);
        }
        
        public float ExposureTime
        {
            get => _exposureTime;
            set => SetProperty(ref _exposureTime, value);
        }
        
        public float ExposureTimeMin
        {
            get => _exposureTimeMin;
            private set => SetProperty(ref _exposureTimeMin, value);
        }

        public float ExposureTimeMax
        {
            get => _exposureTimeMax;
            private set => SetProperty(ref _exposureTimeMax, value);
        }

        public bool IsGainSpecified
        {
            get => _isGainSpecified;
            private set => SetProperty(ref _isGainSpecified, value);
        }
        
        public float Gain
        {
            get => _gain;
            set => SetProperty(ref _gain, value);
        }
        
        public float GainMin
        {
            get => _gainMin;
            private set => SetProperty(ref _gainMin, value);
        }
        
        public float GainMax
        {
            get => _gainMax;
            private set => SetProperty(ref _gainMax, value);
        }

        public bool IsIrisSpecified
        {
            get => _isIrisSpecified;
            private set => SetProperty(ref _isIrisSpecified, value);
        }
        
        public float Iris
        {
            get => _iris;
            set => SetProperty(ref _iris, value);
        }
        
        public float IrisMin
        {
            get => _irisMin;
            private set => SetProperty(ref _irisMin, value);
        }
        
        public float IrisMax
        {
            get => _irisMax;
            private set => SetProperty(ref _irisMax, value);
        }

        public bool IsExposurePrioritySpecified
        {
            get => _isExposurePrioritySpecified;
            private set => SetProperty(ref _isExposurePrioritySpecified, value);
        }

        /// <summary>
        /// Edits go to Exposure.Priority in the working copy. The list of choices is in
        /// ExposurePriorityAvailable.
        /// </summary>
        public ExposurePriority ExposurePriority
        {
            get => _exposurePriority;
            set => SetProperty(ref _exposurePriority, value);
        }
        
        public ExposurePriority[] ExposurePriorityAvailable
        {
            get => _exposurePriorityAvailable;
            private set => SetProperty(ref _exposurePriorityAvailable, value);
        }

        /// <summary>
        /// MinExposureTime and MaxExposureTime are parameters in their own right, each with its own
        /// range from the options. They are not the bounds of ExposureTime, which has its own
        /// ExposureTimeMin and ExposureTimeMax.
        /// </summary>
        public bool IsMinExposureTimeSpecified
        {
            get => _isMinExposureTimeSpecified;
            private set => SetProperty(ref _isMinExposureTimeSpecified, value);
        }
        
        public float MinExposureTime
        {
            get => _minExposureTime;
            set => SetProperty(ref _minExposureTime, value);
        }
        
        public float MinExposureTimeMin
        {
            get => _minExposureTimeMin;
            private set => SetProperty(ref _minExposureTimeMin, value);
        }
        
        public float MinExposureTimeMax
        {
            get => _minExposureTimeMax;
            private set => SetProperty(ref _minExposureTimeMax, value);
        }

        public bool IsMaxExposureTimeSpecified
        {
            get => _isMaxExposureTimeSpecified;
            private set => SetProperty(ref _isMaxExposureTimeSpecified, value);
        }
        
        public float MaxExposureTime
        {
            get => _maxExposureTime;
            set => SetProperty(ref _maxExposureTime, value);
        }
        
        public float MaxExposureTimeMin
        {
            get => _maxExposureTimeMin;
            private set => SetProperty(ref _maxExposureTimeMin, value);
        }
        
        public float MaxExposureTimeMax
        {
            get => _maxExposureTimeMax;
            private set => SetProperty(ref _maxExposureTimeMax, value);
        }

        public bool IsMinGainSpecified
        {
            get => _isMinGainSpecified;
            private set => SetProperty(ref _isMinGainSpecified, value);
        }
        
        public float MinGain
        {
            get => _minGain;
            set => SetProperty(ref _minGain, value);
        }
        
        public float MinGainMin
        {
            get => _minGainMin;
            private set => SetProperty(ref _minGainMin, value);
        }
        
        public float MinGainMax
        {
            get => _minGainMax;
            private set => SetProperty(ref _minGainMax, value);
        }

        public bool IsMaxGainSpecified
        {
            get => _isMaxGainSpecified;
            private set => SetProperty(ref _isMaxGainSpecified, value);
        }
        
        public float MaxGain
        {
            get => _maxGain;
            set => SetProperty(ref _maxGain, value);
        }
        
        public float MaxGainMin
        {
            get => _maxGainMin;
            private set => SetProperty(ref _maxGainMin, value);
        }
        
        public float MaxGainMax
        {
            get => _maxGainMax;
            private set => SetProperty(ref _maxGainMax, value);
        }

        public bool IsMinIrisSpecified
        {
            get => _isMinIrisSpecified;
            private set => SetProperty(ref _isMinIrisSpecified, value);
        }
        
        public float MinIris
        {
            get => _minIris;
            set => SetProperty(ref _minIris, value);
        }
        
        public float MinIrisMin
        {
            get => _minIrisMin;
            private set => SetProperty(ref _minIrisMin, value);
        }
        
        public float MinIrisMax
        {
            get => _minIrisMax;
            private set => SetProperty(ref _minIrisMax, value);
        }

        public bool IsMaxIrisSpecified
        {
            get => _isMaxIrisSpecified;
            private set => SetProperty(ref _isMaxIrisSpecified, value);
        }
        
        public float MaxIris
        {
            get => _maxIris;
            set => SetProperty(ref _maxIris, value);
        }
        
        public float MaxIrisMin
        {
            get => _maxIrisMin;
            private set => SetProperty(ref _maxIrisMin, value);
        }
        
        public float MaxIrisMax
        {
            get => _maxIrisMax;
            private set => SetProperty(ref _maxIrisMax, value);
        }

        /// <summary>
        /// The window edges are written into Exposure.Window only when both the Exposure section
        /// and its Window are present in the working copy.
        /// </summary>
        public bool IsExposureWindowBottomSpecified
        {
            get => _isExposureWindowBottomSpecified;
            private set => SetProperty(ref _isExposureWindowBottomSpecified, value);
        }
        
        public float ExposureWindowBottom
        {
            get => _exposureWindowBottom;
            set => SetProperty(ref _exposureWindowBottom, value);
        }

        public bool IsExposureWindowTopSpecified
        {
            get => _isExposureWindowTopSpecified;
            private set => SetProperty(ref _isExposureWindowTopSpecified, value);
        }
        
        public float ExposureWindowTop
        {
            get => _exposureWindowTop;
            set => SetProperty(ref _exposureWindowTop, value);
        }

        public bool IsExposureWindowRightSpecified
        {
            get => _isExposureWindowRightSpecified;
            private set => SetProperty(ref _isExposureWindowRightSpecified, value);
        }
        
        public float ExposureWindowRight
        {
            get => _exposureWindowRight;
            set => SetProperty(ref _exposureWindowRight, value);
        }

        public bool IsExposureWindowLeftSpecified
        {
            get => _isExposureWindowLeftSpecified;
            private set => SetProperty(ref _isExposureWindowLeftSpecified, value);
        }
        
        public float ExposureWindowLeft
        {
            get => _exposureWindowLeft;
            set => SetProperty(ref _exposureWindowLeft, value);
        }

        /// <summary>
        /// Set to true whenever the settings carry a BacklightCompensation section. The device's
        /// own specified marker is not consulted for the mode.
        /// </summary>
        public bool IsBacklightCompensationModeSpecified
        {
            get => _isBacklightCompensationModeSpecified;
            private set => SetProperty(ref _isBacklightCompensationModeSpecified, value);
        }

        public BacklightCompensationMode BacklightCompensationMode
        {
            get => _backlightCompensationMode;
            set => SetProperty(ref _backlightCompensationMode, value);
        }
        
        public BacklightCompensationMode[] BacklightCompensationModeAvailable
        {
            get => _backlightCompensationModeAvailable;
            private set => SetProperty(ref _backlightCompensationModeAvailable, value);
        }

        public bool IsBacklightCompensationLevelSpecified
        {
            get => _isBacklightCompensationLevelSpecified;
            private set => SetProperty(ref _isBacklightCompensationLevelSpecified, value);
        }
        
        public float BacklightCompensationLevel
        {
            get => _backlightCompensationLevel;
            set => SetProperty(ref _backlightCompensationLevel, value);
        }
        
        public float BacklightCompensationLevelMin
        {
            get => _backlightCompensationLevelMin;
            private set => SetProperty(ref _backlightCompensationLevelMin, value);
        }
        
        public float BacklightCompensationLevelMax
        {
            get => _backlightCompensationLevelMax;
            private set => SetProperty(ref _backlightCompensationLevelMax, value);
        }

        /// <summary>
        /// Set to true whenever the settings carry a Focus section. The focus values are then
        /// written into that section.
        /// </summary>
        public bool IsAutoFocusModeSpecified
        {
            get => _isAutoFocusModeSpecified;
            private set => SetProperty(ref _isAutoFocusModeSpecified, value);
        }

        public AutoFocusMode AutoFocusMode
        {
            get => _autoFocusMode;
            set => SetProperty(ref _autoFocusMode, value);
        }
        
        public AutoFocusMode[] AutoFocusModeAvailable
        {
            get => _autoFocusModeAvailable;
            private set => SetProperty(ref _autoFocusModeAvailable, value);
        }

        public bool IsFocusDefaultSpeedSpecified
        {
            get => _isFocusDefaultSpeedSpecified;
            private set => SetProperty(ref _isFocusDefaultSpeedSpecified, value);
        }
        
        public float FocusDefaultSpeed
        {
            get => _focusDefaultSpeed;
            set => SetProperty(ref _focusDefaultSpeed, value);
        }
        
        public float FocusDefaultSpeedMin
        {
            get => _focusDefaultSpeedMin;
            private set => SetProperty(ref _focusDefaultSpeedMin, value);
        }
        
        public float FocusDefaultSpeedMax
        {
            get => _focusDefaultSpeedMax;
            private set => SetProperty(ref _focusDefaultSpeedMax, value);
        }

        public bool IsFocusNearLimitSpecified
        {
            get => _isFocusNearLimitSpecified;
            private set => SetProperty(ref _isFocusNearLimitSpecified, value);
        }
        
        public float FocusNearLimit
        {
            get => _focusNearLimit;
            set => SetProperty(ref _focusNearLimit, value);
        }
        
        public float FocusNearLimitMin
        {
            get => _focusNearLimitMin;
            private set => SetProperty(ref _focusNearLimitMin, value);
        }
        
        public float FocusNearLimitMax
        {
            get => _focusNearLimitMax;
            private set => SetProperty(ref _focusNearLimitMax, value);
        }

        public bool IsFocusFarLimitSpecified
        {
            get => _isFocusFarLimitSpecified;
            private set => SetProperty(ref _isFocusFarLimitSpecified, value);
        }
        
        public float FocusFarLimit
        {
            get => _focusFarLimit;
            set => SetProperty(ref _focusFarLimit, value);
        }
        
        public float FocusFarLimitMin
        {
            get => _focusFarLimitMin;
            private set => SetProperty(ref _focusFarLimitMin, value);
        }
        
        public float FocusFarLimitMax
        {
            get => _focusFarLimitMax;
            private set => SetProperty(ref _focusFarLimitMax, value);
        }

        /// <summary>
        /// Unlike the other modes, the IR cut filter is a direct member of the settings with its
        /// own specified marker. Init always reads it, whether or not any optional section is
        /// present.
        /// </summary>
        public bool IsIrCutFilterModeSpecified
        {
            get => _isIrCutFilterModeSpecified;
            private set => SetProperty(ref _isIrCutFilterModeSpecified, value);
        }

        public IrCutFilterMode IrCutFilterMode
        {
            get => _irCutFilterMode;
            set => SetProperty(ref _irCutFilterMode, value);
        }
        
        public IrCutFilterMode[] IrCutFilterModeAvailable
        {
            get => _irCutFilterModeAvailable;
            private set => SetProperty(ref _irCutFilterModeAvailable, value);
        }

        public bool IsWideDynamicRangeModeSpecified
        {
            get => _isWideDynamicRangeModeSpecified;
            private set => SetProperty(ref _isWideDynamicRangeModeSpecified, value);
        }
        
        /// <summary>
        /// The wide dynamic range mode and level are read from, and written back to, the
        /// WideDynamicRange section. Both are skipped when that section is absent.
        /// </summary>
        public WideDynamicMode WideDynamicRangeMode
        {
            get => _wideDynamicRangeMode;
            set => SetProperty(ref _wideDynamicRangeMode, value);
        }
        
        public WideDynamicMode[] WideDynamicRangeModeAvailable
        {
            get => _wideDynamicRangeModeAvailable;
            private set => SetProperty(ref _wideDynamicRangeModeAvailable, value);
        }

        public bool IsWideDynamicRangeLevelSpecified
        {
            get => _isWideDynamicRangeLevelSpecified;
            private set => SetProperty(ref _isWideDynamicRangeLevelSpecified, value);
        }
        
        public float WideDynamicRangeLevel
        {
            get => _wideDynamicRangeLevel;
            set => SetProperty(ref _wideDynamicRangeLevel, value);
        }
        
        public float WideDynamicRangeLevelMin
        {
            get => _wideDynamicRangeLevelMin;
            private set => SetProperty(ref _wideDynamicRangeLevelMin, value);
        }
        
        public float WideDynamicRangeLevelMax
        {
            get => _wideDynamicRangeLevelMax;
            private set => SetProperty(ref _wideDynamicRangeLevelMax, value);
        }

        public bool IsWhiteBalanceModeSpecified
        {
            get => _isWhiteBalanceModeSpecified;
            private set => SetProperty(ref _isWhiteBalanceModeSpecified, value);
        }
        
        public WhiteBalanceMode WhiteBalanceMode
        {
            get => _whiteBalanceMode;
            set => SetProperty(ref _whiteBalanceMode, value);
        }
        
        public WhiteBalanceMode[] WhiteBalanceModeAvailable
        {
            get => _whiteBalanceModeAvailable;
            private set => SetProperty(ref _whiteBalanceModeAvailable, value);
        }

        /// <summary>
        /// Both the flag and the value come from the WhiteBalance section of the settings. The
        /// bounds come from the YrGain options entry.
        /// </summary>
        public bool IsCrGainSpecified
        {
            get => _isCrGainSpecified;
            private set => SetProperty(ref _isCrGainSpecified, value);
        }
        
        public float CrGain
        {
            get => _crGain;
            set => SetProperty(ref _crGain, value);
        }
        
        public float CrGainMin
        {
            get => _crGainMin;
            private set => SetProperty(ref _crGainMin, value);
        }
        
        public float CrGainMax
        {
            get => _crGainMax;
            private set => SetProperty(ref _crGainMax, value);
        }

        public bool IsCbGainSpecified
        {
            get => _isCbGainSpecified;
            private set => SetProperty(ref _isCbGainSpecified, value);
        }
        
        public float CbGain
        {
            get => _cbGain;
            set => SetProperty(ref _cbGain, value);
        }
        
        public float CbGainMin
        {
            get => _cbGainMin;
            private set => SetProperty(ref _cbGainMin, value);
        }
        
        public float CbGainMax
        {
            get => _cbGainMax;
            private set => SetProperty(ref _cbGainMax, value);
        }

        public bool IsImageStabilizationModeSpecified
        {
            get => _isImageStabilizationModeSpecified;
            private set => SetProperty(ref _isImageStabilizationModeSpecified, value);
        }
        
        /// <summary>
        /// Image stabilization is stored under the first Extension level of the settings. Its
        /// options follow the same Extension path.
        /// </summary>
        public ImageStabilizationMode ImageStabilizationMode
        {
            get => _imageStabilizationMode;
            set => SetProperty(ref _imageStabilizationMode, value);
        }
        
        public ImageStabilizationMode[] ImageStabilizationModeAvailable
        {
            get => _imageStabilizationModeAvailable;
            private set => SetProperty(ref _imageStabilizationModeAvailable, value);
        }

        public bool IsImageStabilizationLevelSpecified
        {
            get => _isImageStabilizationLevelSpecified;
            private set => SetProperty(ref _isImageStabilizationLevelSpecified, value);
        }
        
        public float ImageStabilizationLevel
        {
            get => _imageStabilizationLevel;
            set => SetProperty(ref _imageStabilizationLevel, value);
        }
        
        public float ImageStabilizationLevelMin
        {
            get => _imageStabilizationLevelMin;
            private set => SetProperty(ref _imageStabilizationLevelMin, value);
        }
        
        public float ImageStabilizationLevelMax
        {
            get => _imageStabilizationLevelMax;
            private set => SetProperty(ref _imageStabilizationLevelMax, value);
        }

        public bool IsToneCompensationModeSpecified
        {
            get => _isToneCompensationModeSpecified;
            private set => SetProperty(ref _isToneCompensationModeSpecified, value);
        }
        
        /// <summary>
        /// Taken from the ToneCompensation entry three Extension levels deep. Writes go back to
        /// that same entry.
        /// </summary>
        public string ToneCompensationMode
        {
            get => _toneCompensationMode;
            set => SetProperty(ref _toneCompensationMode, value);
        }
        
        public string[] ToneCompensationModeAvailable
        {
            get => _toneCompensationModeAvailable;
            private set => SetProperty(ref _toneCompensationModeAvailable, value);
        }

        public bool IsToneCompensationLevelSpecified
        {
            get => _isToneCompensationLevelSpecified;
            private set => SetProperty(ref _isToneCompensationLevelSpecified, value);
        }
        
        /// <summary>
        /// Init reads no options for this level, so the range is reported as the fixed 0 to 1 pair
        /// below.
        /// </summary>
        public float ToneCompensationLevel
        {
            get => _toneCompensationLevel;
            set => SetProperty( ref _toneCompensationLevel, value);
        }
        
        /// <summary>
        /// A fixed bound, not a device option. Together with ToneCompensationLevelMax it gives a
        /// range of 0 to 1.
        /// </summary>
        public float ToneCompensationLevelMin => 0.0f;
        
        public float ToneCompensationLevelMax => 1.0f;

        public bool IsDefoggingModeSpecified
        {
            get => _isDefoggingModeSpecified;
            private set => SetProperty(ref _isDefoggingModeSpecified, value);
        }
        
        public string DefoggingMode
        {
            get => _defoggingMode;
            set => SetProperty(ref _defoggingMode, value);
        }
        
        public string[] DefoggingModeAvailable
        {
            get => _defoggingModeAvailable;
            private set => SetProperty(ref _defoggingModeAvailable, value);
        }

        public bool IsDefoggingLevelSpecified
        {
            get => _isDefoggingLevelSpecified;
            private set => SetProperty(ref _isDefoggingLevelSpecified, value);
        }
        
        public float DefoggingLevel
        {
            get => _defoggingLevel;
            set => SetProperty(ref _defoggingLevel, value);
        }
        
        /// <summary>
        /// Fixed bounds of 0 to 1 for the defogging level, independent of the device options.
        /// </summary>
        public float DefoggingLevelMin => 0.0f;
        
        public float DefoggingLevelMax => 1.0f;

        public bool IsNoiseReductionLevelSpecified
        {
            get => _isNoiseReductionLevelSpecified;
            private set => SetProperty(ref _isNoiseReductionLevelSpecified, value);
        }
        
        public float NoiseReductionLevel
        {
            get => _noiseReductionLevel;
            set => SetProperty(ref _noiseReductionLevel, value);
        }
        
        /// <summary>
        /// Fixed bounds of 0 to 1 for the noise reduction level. Noise reduction exposes only a
        /// level, with no mode.
        /// </summary>
        public float NoiseReductionLevelMin => 0.0f;
        
        public float NoiseReductionLevelMax => 1.0f;

        /// <summary>
        /// True when the working copy no longer equals the loaded settings according to
        /// ImagingSettings.Equals. It resets to false on every Init, including the one at the end
        /// of SetAsync.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        /// <summary>
        /// Kept so that SetAsync can build a new configurator with the same channel, address and
        /// credential that CreateAsync used.
        /// </summary>
        private TelreRexChannel Channel { get; }
        
        private Uri Uri { get; }

        private NetworkCredential Account { get; }

        #endregion

        #region .ctor
        
        /// <summary>
        /// Stores the connection data first and then fills every property from the settings through
        /// Init. CreateAsync passes the settings it has just read from the camera.
        /// </summary>
        public OnvifCameraImagingSettings(TelreRexChannel channel, Uri uri, NetworkCredential account, 
            ImagingSettings? settings)
        {
            Channel = channel;
            Uri = uri;
            Account = account;
            Init(settings);
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Copies one settings snapshot into the properties. The Settings sub-objects are
        /// dereferenced directly, while every options lookup goes through ?. with a fallback. An
        /// optional section that is null (Exposure, BacklightCompensation, Focus, WideDynamicRange,
        /// WhiteBalance, the Extension entries) is skipped entirely, so its properties and flags
        /// keep whatever values they held before this call. On the first call those are the type
        /// defaults.
        /// </summary>
        private void Init(ImagingSettings? imagingSettings)
        {
            // Cleared before any property is assigned, so the assignments below are not echoed
            // into the working copy or counted as unsaved edits.
            _inited = false;
            _settingsOriginal = imagingSettings;
            // Edits are applied to the object returned by Clone. _settingsOriginal stays as the
            // baseline for the HasUnsavedChanges comparison.
            _settingsActual = _settingsOriginal.Clone();
            HasUnsavedChanges = false;
            // Both are read from the fresh working copy. The options may be null, and every use
            // below tolerates that through ?.
            var settings = _settingsActual.Settings;
            var options = _settingsActual.Options;

            // Each parameter is read value first, then bounds. The order matters because the
            // fallback for each bound reads the property just assigned. With no brightness
            // options, BrightnessMin and BrightnessMax both end up equal to Brightness.
            IsBrightnessSpecified = settings.BrightnessSpecified;
            Brightness = settings.Brightness;
            BrightnessMin = options?.Brightness?.Min ?? Brightness;
            BrightnessMax = options?.Brightness?.Max ?? Brightness;

            IsContrastSpecified = settings.ContrastSpecified;
            Contrast = settings.Contrast;
            ContrastMin = options?.Contrast?.Min ?? Contrast;
            ContrastMax = options?.Contrast?.Max ?? Contrast;

            IsColorSaturationSpecified = settings.ColorSaturationSpecified;
            ColorSaturation = settings.ColorSaturation;
            ColorSaturationMin = options?.ColorSaturation?.Min ?? ColorSaturation;
            ColorSaturationMax = options?.ColorSaturation?.Max ?? ColorSaturation;

            IsSharpnessSpecified = settings.SharpnessSpecified;
            Sharpness = settings.Sharpness;
            SharpnessMin = options?.Sharpness?.Min ?? Sharpness;
            SharpnessMax = options?.Sharpness?.Max ?? Sharpness;

            var exposure = settings.Exposure;
            // Everything under this branch depends on the Exposure section. Its mode is marked as
            // specified simply because the section exists.
            if (exposure != null)
            {
                var exposureOptions = options?.Exposure;

                IsExposureModeSpecified = true;
                ExposureMode = exposure.Mode;
                // If the exposure options list no modes, the only available choice is the mode the
                // camera currently reports.
                ExposureModeAvailable = exposureOptions?.Mode ?? new[] { ExposureMode };

                IsExposureTimeSpecified = exposure.ExposureTimeSpecified;
                ExposureTime = exposure.ExposureTime;
                ExposureTimeMin = exposureOptions?.ExposureTime?.Min ?? ExposureTime;
                ExposureTimeMax = exposureOptions?.ExposureTime?.Max ?? ExposureTime;

                IsGainSpecified = exposure.GainSpecified;
                Gain = exposure.Gain;
                GainMin = exposureOptions?.Gain?.Min ?? Gain;
                GainMax = exposureOptions?.Gain?.Max ?? Gain;

                IsIrisSpecified = exposure.IrisSpecified;
                Iris = exposure.Iris;
                IrisMin = exposureOptions?.Iris?.Min ?? Iris;
                IrisMax = exposureOptions?.Iris?.Max ?? Iris;

                IsExposurePrioritySpecified = exposure.PrioritySpecified;
                ExposurePriority = exposure.Priority;
                ExposurePriorityAvailable = exposureOptions?.Priority ?? new[] { ExposurePriority };

                IsMinExposureTimeSpecified = exposure.MinExposureTimeSpecified;
                MinExposureTime = exposure.MinExposureTime;
                MinExposureTimeMin = exposureOptions?.MinExposureTime?.Min ?? MinExposureTime;
                MinExposureTimeMax = exposureOptions?.MinExposureTime?.Max ?? MinExposureTime;

                IsMaxExposureTimeSpecified = exposure.MaxExposureTimeSpecified;
                MaxExposureTime = exposure.MaxExposureTime;
                MaxExposureTimeMin = exposureOptions?.MaxExposureTime?.Min ?? MaxExposureTime;
                MaxExposureTimeMax = exposureOptions?.MaxExposureTime?.Max ?? MaxExposureTime;

                IsMinGainSpecified = exposure.MinGainSpecified;
                MinGain = exposure.MinGain;
                MinGainMin = exposureOptions?.MinGain?.Min ?? MinGain;
                MinGainMax = exposureOptions?.MinGain?.Max ?? MinGain;

                IsMaxGainSpecified = exposure.MaxGainSpecified;
                MaxGain = exposure.MaxGain;
                MaxGainMin = exposureOptions?.MaxGain?.Min ?? MaxGain;
                MaxGainMax = exposureOptions?.MaxGain?.Max ?? MaxGain;

                IsMinIrisSpecified = exposure.MinIrisSpecified;
                MinIris = exposure.MinIris;
                MinIrisMin = exposureOptions?.MinIris?.Min ?? MinIris;
                MinIrisMax = exposureOptions?.MinIris?.Max ?? MinIris;

                IsMaxIrisSpecified = exposure.MaxIrisSpecified;
                MaxIris = exposure.MaxIris;
                MaxIrisMin = exposureOptions?.MaxIris?.Min ?? MaxIris;
                MaxIrisMax = exposureOptions?.MaxIris?.Max ?? MaxIris;

                var window = exposure.Window;
                // The window has no options to read, so only the flags and the edge values are
                // copied. A missing window leaves these four pairs unchanged.
                if (window != null)
                {
                    IsExposureWindowBottomSpecified = window.bottomSpecified;
                    ExposureWindowBottom = window.bottom;
                    IsExposureWindowTopSpecified = window.topSpecified;
                    ExposureWindowTop = window.top;
                    IsExposureWindowRightSpecified = window.rightSpecified;
                    ExposureWindowRight = window.right;
                    IsExposureWindowLeftSpecified = window.leftSpecified;
                    ExposureWindowLeft = window.left;
                }
            }

            if (settings.BacklightCompensation != null)
            {
                IsBacklightCompensationModeSpecified = true;
                BacklightCompensationMode = settings.BacklightCompensation.Mode;
                // Falls back to a single-element array holding the current backlight compensation
                // mode.
                BacklightCompensationModeAvailable = options?.BacklightCompensation?.Mode
                                                     ?? new[] { BacklightCompensationMode };

                IsBacklightCompensationLevelSpecified = settings.BacklightCompensation.LevelSpecified;
                BacklightCompensationLevel = settings.BacklightCompensation.Level;
                BacklightCompensationLevelMin = options?.BacklightCompensation?.Level?.Min ?? BacklightCompensationLevel;
                BacklightCompensationLevelMax = options?.BacklightCompensation?.Level?.Max ?? BacklightCompensationLevel;
            }

            var focus = settings.Focus;
            if (focus != null)
            {
                // The focus options supply the auto focus mode list and the ranges for default
                // speed, near limit and far limit, each with the usual fallback to the current
                // value.
                var focusOptions = options?.Focus;

                IsAutoFocusModeSpecified = true;
                AutoFocusMode = focus.AutoFocusMode;
                AutoFocusModeAvailable = focusOptions?.AutoFocusModes ?? new[] { AutoFocusMode };

                IsFocusDefaultSpeedSpecified = focus.DefaultSpeedSpecified;
                FocusDefaultSpeed = focus.DefaultSpeed;
                FocusDefaultSpeedMin = focusOptions?.DefaultSpeed?.Min ?? FocusDefaultSpeed;
                FocusDefaultSpeedMax = focusOptions?.DefaultSpeed?.Max ?? FocusDefaultSpeed;

                IsFocusNearLimitSpecified = focus.NearLimitSpecified;
                FocusNearLimit = focus.NearLimit;
                FocusNearLimitMin = focusOptions?.NearLimit?.Min ?? FocusNearLimit;
                FocusNearLimitMax = focusOptions?.NearLimit?.Max ?? FocusNearLimit;

                IsFocusFarLimitSpecified = focus.FarLimitSpecified;
                FocusFarLimit = focus.FarLimit;
                FocusFarLimitMin = focusOptions?.FarLimit?.Min ?? FocusFarLimit;
                FocusFarLimitMax = focusOptions?.FarLimit?.Max ?? FocusFarLimit;
            }
            
            IsIrCutFilterModeSpecified = settings.IrCutFilterSpecified;
            IrCutFilterMode = settings.IrCutFilter;
            // Falls back to a one-element array when the options list no IR cut filter modes.
            IrCutFilterModeAvailable = options?.IrCutFilterModes ?? new[] { IrCutFilterMode };

            var wideDynamicMode = settings.WideDynamicRange;
            if (wideDynamicMode != null)
            {
                var wideDynamicRangeOptions = options?.WideDynamicRange;

                IsWideDynamicRangeModeSpecified = true;
                WideDynamicRangeMode = wideDynamicMode.Mode;
                WideDynamicRangeModeAvailable = wideDynamicRangeOptions?.Mode ?? new[] { WideDynamicRangeMode };

                IsWideDynamicRangeLevelSpecified = wideDynamicMode.LevelSpecified;
                WideDynamicRangeLevel = wideDynamicMode.Level;
                WideDynamicRangeLevelMin = wideDynamicRangeOptions?.Level?.Min ?? WideDynamicRangeLevel;
                WideDynamicRangeLevelMax = wideDynamicRangeOptions?.Level?.Max ?? WideDynamicRangeLevel;
            }

            var whiteBalance = settings.WhiteBalance;
            if (whiteBalance != null)
            {
                var whiteBalanceOptions = options?.WhiteBalance;

                IsWhiteBalanceModeSpecified = true;
                WhiteBalanceMode = whiteBalance.Mode;
                WhiteBalanceModeAvailable = whiteBalanceOptions?.Mode ?? new[] { WhiteBalanceMode };

                IsCrGainSpecified = whiteBalance.CrGainSpecified;
                CrGain = whiteBalance.CrGain;
                // The Cr and Cb bounds come from the YrGain and YbGain option entries. Without
                // them, each bound equals the current gain.
                CrGainMin = whiteBalanceOptions?.YrGain?.Min ?? CrGain;
                CrGainMax = whiteBalanceOptions?.YrGain?.Max ?? CrGain;

                IsCbGainSpecified = whiteBalance.CbGainSpecified;
                CbGain = whiteBalance.CbGain;
                CbGainMin = whiteBalanceOptions?.YbGain?.Min ?? CbGain;
                CbGainMax = whiteBalanceOptions?.YbGain?.Max ?? CbGain;
            }

            // Image stabilization is one Extension level down. If any link in the chain is null,
            // the whole block is skipped.
            var imageStabilization = settings.Extension?.ImageStabilization;
            if (imageStabilization != null)
            {
                var extensionImageStabilizationOptions = options?.Extension?.ImageStabilization;

                IsImageStabilizationModeSpecified = true;
                ImageStabilizationMode = imageStabilization.Mode;
                ImageStabilizationModeAvailable = extensionImageStabilizationOptions?.Mode ?? new[] { ImageStabilizationMode };

                IsImageStabilizationLevelSpecified = imageStabilization.LevelSpecified;
                ImageStabilizationLevel = imageStabilization.Level;
                ImageStabilizationLevelMin = extensionImageStabilizationOptions?.Level?.Min ?? ImageStabilizationLevel;
                ImageStabilizationLevelMax = extensionImageStabilizationOptions?.Level?.Max ?? ImageStabilizationLevel;
            }
            
            // Tone compensation, defogging and noise reduction sit three Extension levels deep in
            // both the settings and the options. Each one is handled only when its own entry
            // exists.
            var toneCompensation = settings.Extension?.Extension?.Extension?.ToneCompensation;
            if (toneCompensation != null)
            {
                var extensionToneCompensationMode =
                    options?.Extension?.Extension?.Extension?.ToneCompensationOptions;

                IsToneCompensationModeSpecified = true;
                ToneCompensationMode = toneCompensation.Mode;
                // The mode list falls back to an array holding only the current mode string. There
                // is no range to read, because the level uses fixed 0 to 1 bounds.
                ToneCompensationModeAvailable = extensionToneCompensationMode?.Mode ?? new[] { ToneCompensationMode };

                IsToneCompensationLevelSpecified = toneCompensation.LevelSpecified;
                ToneCompensationLevel = toneCompensation.Level;
            }

            var defogging = settings.Extension?.Extension?.Extension?.Defogging;
            if (defogging != null)
            {
                var extensionDefoggingMode =
                    options?.Extension?.Extension?.Extension?.DefoggingOptions;

                IsDefoggingModeSpecified = true;
                DefoggingMode = defogging.Mode;
                DefoggingModeAvailable = extensionDefoggingMode?.Mode ?? new[] { DefoggingMode };

                IsDefoggingLevelSpecified = defogging.LevelSpecified;
                DefoggingLevel = defogging.Level;
            }
            
            var noiseReduction = settings.Extension?.Extension?.Extension?.NoiseReduction;
            if (noiseReduction != null)
            {
                // Noise reduction has no specified marker of its own. The flag becomes true
                // whenever the entry exists.
                IsNoiseReductionLevelSpecified = true;
                NoiseReductionLevel = noiseReduction.Level;
            }

            // Only now do later property changes start writing into _settingsActual and
            // recomputing HasUnsavedChanges.
            _inited = true;
        }
        
        /// <summary>
        /// There is nothing to release here. Each ONVIF configurator is created and disposed inside
        /// CreateAsync or SetAsync, and the instance keeps only the channel, address and
        /// credential.
        /// </summary>
        public void Dispose()
        {
        }
        
        /// <summary>
        /// Builds the device address and credential from the connection point, reads the current
        /// imaging settings through a short-lived configurator, and wraps them in a new instance.
        /// ONVIF camera exceptions are replaced by whatever OnvifExceptionsTranslator.Translate
        /// returns. Any other exception, including cancellation, propagates unchanged.
        /// </summary>
        public static async Task<OnvifCameraImagingSettings> CreateAsync(TelreRexChannel channel,
            IOnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken)
        {
            // A new UriBuilder defaults to the http scheme, and only host and port are set here.
            // When PortOnvif is null the port is 80; a value such as 8080 is used as given.
            var uriBuilder = new UriBuilder()
            {
                Host = connectionPoint.IP,
                Port = connectionPoint.PortOnvif ?? 80,
            };
            
            var uri = uriBuilder.Uri;
            
            var account = new NetworkCredential(connectionPoint.Login, connectionPoint.Password);
            
            // Disposed when the method returns. The returned instance keeps the same channel,
            // address and credential so SetAsync can open its own configurator.
            using var onvifConfig = new OnvifCameraConfigurator(channel, uri, account, trace);
            ImagingSettings? settings;
            try
            {
                settings = await onvifConfig.GetImagingSettingsAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (global::Onvif.OnvifCameraException ex)
            {
                // The translated exception is thrown in place of the ONVIF one, so callers see the
                // translator's exception type rather than OnvifCameraException.
                throw OnvifExceptionsTranslator.Translate(ex);
            }

            return new OnvifCameraImagingSettings(channel, uri, account, settings);
        }
        
        /// <summary>
        /// Sends the working copy, with all edits made through the value properties, to the camera,
        /// then reloads every property from the settings the call returns. If the call throws, Init
        /// is not reached, so the edits and HasUnsavedChanges stay as they were.
        /// </summary>
        public async Task SetAsync(Action<string> trace, CancellationToken cancellationToken)
        {
            ImagingSettings? settings;
            
            // A fresh configurator is built from the stored connection data for each call and
            // disposed when the method ends.
            using var onvifConfig = new OnvifCameraConfigurator(Channel, Uri, Account, trace);
            
            try
            {
                settings = await onvifConfig.SetImagingSettingsAsync(_settingsActual, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (global::Onvif.OnvifCameraException ex)
            {
                throw OnvifExceptionsTranslator.Translate(ex);
            }

            // Replaces both the baseline and the working copy with the returned settings. This
            // clears HasUnsavedChanges and refreshes the ranges and mode lists from whatever that
            // object carries.
            Init(settings);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Routes each edited value into the matching field of _settingsActual and then refreshes
        /// HasUnsavedChanges. The base notification is raised first, so bindings are informed even
        /// during Init, when the early return skips the write-back.
        /// </summary>
        protected override void OnPropertyChanged(string? propertyName)
        {
            base.OnPropertyChanged(propertyName);
            
            // While Init runs, the properties are only mirroring the settings. Writing them back
            // or comparing here would be redundant and could mark a freshly loaded state as
            // changed.
            if (!_inited)
                return;

            // Only the value properties have cases. Changes to Min, Max, Available or Is*Specified
            // properties match nothing and go straight to the comparison below.
            switch (propertyName)
            {
                case nameof(Brightness):
                    _settingsActual.Settings.Brightness = Brightness;
                    break;
                
                case nameof(Contrast):
                    _settingsActual.Settings.Contrast = Contrast;
                    break;
                
                case nameof(ColorSaturation):
                    _settingsActual.Settings.ColorSaturation = ColorSaturation;
                    break;
                
                case nameof(Sharpness):
                    _settingsActual.Settings.Sharpness = Sharpness;
                    break;
                
                case nameof(ExposureMode):
                    // When the working copy has no Exposure section, the edit is kept only in this
                    // object and is not part of what SetAsync sends. The same guard pattern
                    // protects every optional section below.
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.Mode = ExposureMode;
                    break;
                
                case nameof(ExposureTime):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.ExposureTime = ExposureTime;
                    break;
                
                case nameof(Gain):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.Gain = Gain;
                    break;
                
                case nameof(Iris):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.Iris = Iris;
                    break;
                
                case nameof(ExposurePriority):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.Priority = ExposurePriority;
                    break;
                
                case nameof(MinExposureTime):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MinExposureTime = MinExposureTime;
                    break;
                
                case nameof(MaxExposureTime):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MaxExposureTime = MaxExposureTime;
                    break;

                case nameof(MinGain):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MinGain = MinGain;
                    break;
                
                case nameof(MaxGain):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MaxGain = MaxGain;
                    break;
                
                case nameof(MinIris):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MinIris = MinIris;
                    break;
                
                case nameof(MaxIris):
                    if (_settingsActual.Settings.Exposure == null)
                        break;
                    _settingsActual.Settings.Exposure.MaxIris = MaxIris;
                    break;

                case nameof(ExposureWindowBottom):
                    // The ?. covers a missing Exposure as well as a missing Window, so one check
                    // guards all four window edges.
                    if(_settingsActual.Settings.Exposure?.Window == null)
                        break;
                    _settingsActual.Settings.Exposure.Window.bottom = ExposureWindowBottom;
                    break;
                
                case nameof(ExposureWindowTop):
                    if(_settingsActual.Settings.Exposure?.Window == null)
                        break;
                    _settingsActual.Settings.Exposure.Window.top = ExposureWindowTop;
                    break;
                
                case nameof(ExposureWindowRight):
                    if(_settingsActual.Settings.Exposure?.Window == null)
                        break;
                    _settingsActual.Settings.Exposure.Window.right = ExposureWindowRight;
                    break;
                
                case nameof(ExposureWindowLeft):
                    if(_settingsActual.Settings.Exposure?.Window == null)
                        break;
                    _settingsActual.Settings.Exposure.Window.left = ExposureWindowLeft;
                    break;
                
                case nameof(BacklightCompensationMode):
                    if (_settingsActual.Settings.BacklightCompensation == null)
                        break;
                    _settingsActual.Settings.BacklightCompensation.Mode = BacklightCompensationMode;
                    break;
                
                case nameof(BacklightCompensationLevel):
                    if (_settingsActual.Settings.BacklightCompensation == null)
                        break;
                    _settingsActual.Settings.BacklightCompensation.Level = BacklightCompensationLevel;
                    break;

                case nameof(AutoFocusMode):
                    if (_settingsActual.Settings.Focus == null)
                        break;
                    _settingsActual.Settings.Focus.AutoFocusMode = AutoFocusMode;
                    break;
                
                case nameof(FocusDefaultSpeed):
                    if (_settingsActual.Settings.Focus == null)
                        break;
                    _settingsActual.Settings.Focus.DefaultSpeed = FocusDefaultSpeed;
                    break;
                
                case nameof(FocusNearLimit):
                    if (_settingsActual.Settings.Focus == null)
                        break;
                    _settingsActual.Settings.Focus.NearLimit = FocusNearLimit;
                    break;
                
                case nameof(FocusFarLimit):
                    if (_settingsActual.Settings.Focus == null)
                        break;
                    _settingsActual.Settings.Focus.FarLimit = FocusFarLimit;
                    break;
                
                case nameof(IrCutFilterMode):
                    // IrCutFilter is a direct member of Settings, so no section has to exist and
                    // the write is unconditional.
                    _settingsActual.Settings.IrCutFilter = IrCutFilterMode;
                    break;

                case nameof(WideDynamicRangeMode):
                    if (_settingsActual.Settings.WideDynamicRange == null)
                        break;
                    _settingsActual.Settings.WideDynamicRange.Mode = WideDynamicRangeMode;
                    break;
                
                case nameof(WideDynamicRangeLevel):
                    if (_settingsActual.Settings.WideDynamicRange == null)
                        break;
                    _settingsActual.Settings.WideDynamicRange.Level = WideDynamicRangeLevel;
                    break;

                case nameof(WhiteBalanceMode):
                    if (_settingsActual.Settings.WhiteBalance == null)
                        break;
                    _settingsActual.Settings.WhiteBalance.Mode = WhiteBalanceMode;
                    break;
                
                case nameof(CrGain):
                    if (_settingsActual.Settings.WhiteBalance == null)
                        break;
                    _settingsActual.Settings.WhiteBalance.CrGain = CrGain;
                    break;
                
                case nameof(CbGain):
                    if (_settingsActual.Settings.WhiteBalance == null)
                        break;
                    _settingsActual.Settings.WhiteBalance.CbGain = CbGain;
                    break;

                case nameof(ImageStabilizationMode):
                    if (_settingsActual.Settings.Extension?.ImageStabilization == null)
                        break;
                    _settingsActual.Settings.Extension.ImageStabilization.Mode = ImageStabilizationMode;
                    break;

                case nameof(ImageStabilizationLevel):
                    if (_settingsActual.Settings.Extension?.ImageStabilization == null)
                        break;
                    _settingsActual.Settings.Extension.ImageStabilization.Level = ImageStabilizationLevel;
                    break;
                
                case nameof(ToneCompensationMode):
                    // The whole three-level Extension chain is null-checked before the write. The
                    // assignment below dereferences each level without ?.
                    if (_settingsActual.Settings.Extension?.Extension?.Extension?.ToneCompensation == null)
                        break;
                    _settingsActual.Settings.Extension.Extension.Extension.ToneCompensation.Mode = 
                        ToneCompensationMode;
                    break;
                
                case nameof(ToneCompensationLevel):
                    if (_settingsActual.Settings.Extension?.Extension?.Extension?.ToneCompensation == null)
                        break;
                    _settingsActual.Settings.Extension.Extension.Extension.ToneCompensation.Level = 
                        ToneCompensationLevel;
                    break;

                case nameof(DefoggingMode):
                    if (_settingsActual.Settings.Extension?.Extension?.Extension?.Defogging == null)
                        break;
                    _settingsActual.Settings.Extension.Extension.Extension.Defogging.Mode = DefoggingMode;
                    break;
                
                case nameof(DefoggingLevel):
                    if (_settingsActual.Settings.Extension?.Extension?.Extension?.Defogging == null)
                        break;
                    _settingsActual.Settings.Extension.Extension.Extension.Defogging.Level = DefoggingLevel;
                    break;

                case nameof(NoiseReductionLevel):
                    // Same guard as the other cases, written as a positive condition: the level is
                    // written only when the NoiseReduction entry exists.
                    if (_settingsActual.Settings.Extension?.Extension?.Extension?.NoiseReduction != null)
                        _settingsActual.Settings.Extension.Extension.Extension.NoiseReduction.Level = 
                            NoiseReductionLevel;
                    break;
            }

            // Recomputed after every notification that gets past the _inited check. For example,
            // changing Brightness from 50 to 60 makes the copies differ and sets the flag. Whether
            // setting it back to 50 clears the flag again depends on how ImagingSettings.Equals
            // compares the two objects. If assigning HasUnsavedChanges raises its own
            // notification, no case matches, so it only repeats this comparison.
            HasUnsavedChanges = !_settingsActual.Equals(_settingsOriginal);
        }
        #endregion
    }
}
