/*
 * Provides the WPF binding converters that turn the configurator's settings, camera and ONVIF
 * imaging values into display text, flags, visibilities and editable strings. Most classes derive
 * from Catel's ValueConverterBase and override only the typed Convert, mapping a bool or enum
 * value to a Localization string, with "?" for any enum value not listed. The Is...Converter
 * classes compute a bool and, when a Link converter is attached, pass that bool through it so the
 * result can be chained, for example into a visibility. The three multi-value converters sort
 * their binding inputs by type and return DependencyProperty.UnsetValue when a required input is
 * missing. The two-way converters for time, exposure time and ports turn edited values back into
 * the stored form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Catel.MVVM.Converters;

using TelreRex.Configurator.SDK;
using TelreRex.Configurator.ViewModels;
using TelreRex.Settings.Automation;
using TelreRex.Settings.Onvif;

using Onvif.Services;

using IValueConverter = System.Windows.Data.IValueConverter;
using IntRange = TelreRex.Settings.Onvif.IntRange;
using DateTime = System.DateTime;

namespace TelreRex.Configurator.Converters;


/// <summary>
/// Shows the state of a camera pin event as text: false gives the open label and true gives the
/// shorted label.
/// </summary>
public class CameraPinEventIsShortedConverter : ValueConverterBase<bool>, IValueConverter
{
    protected override object? Convert(bool value, Type targetType, object? parameter)
    {
        return !value ? Localization.CameraPinEventIsOpen : Localization.CameraPinEventIsShorted;
    }
}


/// <summary>
/// Names the recording mode: false gives the permanent title and true gives the alarm title.
/// </summary>
public class RecordSpeedAlarmArgumentConverter : ValueConverterBase<bool>, IValueConverter
{
    protected override object Convert(bool value, Type targetType, object? parameter)
    {
        return !value ? Localization.ModeTitle_Permanent : Localization.ModeTitle_Alarm;
    }
}


/// <summary>
/// Rotations are shown as literal degree strings rather than localized text, so only None goes
/// through Localization; any other value shows as "?".
/// </summary>
public class ImageTransformationConverter : ValueConverterBase<ImageTransformationType>, IValueConverter
{
    protected override object? Convert(ImageTransformationType value, Type targetType, object? parameter)
    {
        return value switch
        {
            ImageTransformationType.None => Localization.No,
            ImageTransformationType.Rotation90  => "90°",
            ImageTransformationType.Rotation180 => "180°",
            ImageTransformationType.Rotation270 => "270°",
            _                            => "?",
        };
    }
}

/// <summary>
/// Maps each analytics event type to its own localized name, one arm per enum member, so a newly
/// added member shows as "?" until an arm is added here.
/// </summary>
public class CameraAnalyticsEventTypeConverter : ValueConverterBase<CameraAnalyticsEventType>, IValueConverter
{
    protected override object? Convert(CameraAnalyticsEventType value, Type targetType, object? parameter)
    {
        return value switch
        {
            CameraAnalyticsEventType.Unknown                       => Localization.CameraAnalyticsEvent_Unknown,
            CameraAnalyticsEventType.CrossLine                     => Localization.CameraAnalyticsEvent_CrossLine,
            CameraAnalyticsEventType.EnterArea                     => Localization.CameraAnalyticsEvent_EnterArea,
            CameraAnalyticsEventType.ExitArea                      => Localization.CameraAnalyticsEvent_ExitArea,
            CameraAnalyticsEventType.Intrusion                     => Localization.CameraAnalyticsEvent_Intrusion,
            CameraAnalyticsEventType.ObjectLeftOrTake              => Localization.CameraAnalyticsEvent_ObjectLeftOrTake,
            CameraAnalyticsEventType.ObjectLeft                    => Localization.CameraAnalyticsEvent_ObjectLeft,
            CameraAnalyticsEventType.ObjectTakenaway               => Localization.CameraAnalyticsEvent_ObjectTakenaway,
            CameraAnalyticsEventType.Face                          => Localization.CameraAnalyticsEvent_Face,
            CameraAnalyticsEventType.EnterOrExit                   => Localization.CameraAnalyticsEvent_EnterOrExit,
            CameraAnalyticsEventType.AudioException                => Localization.CameraAnalyticsEvent_AudioException,
            CameraAnalyticsEventType.SceneChange                   => Localization.CameraAnalyticsEvent_SceneChange,
            CameraAnalyticsEventType.Defocus                       => Localization.CameraAnalyticsEvent_Defocus,
            CameraAnalyticsEventType.Loiter                        => Localization.CameraAnalyticsEvent_Loiter,
            CameraAnalyticsEventType.CrossLineAB                   => Localization.CameraAnalyticsEvent_CrossLineAB,
            CameraAnalyticsEventType.CrossLineBA                   => Localization.CameraAnalyticsEvent_CrossLineBA,
            CameraAnalyticsEventType.PeopleCounter                 => Localization.CameraAnalyticsEvent_PeopleCounter,
            CameraAnalyticsEventType.FireDetected                  => Localization.CameraAnalyticsEvent_FireDetected,
            CameraAnalyticsEventType.SmokeDetected                 => Localization.CameraAnalyticsEvent_SmokeDetected,
            CameraAnalyticsEventType.LowSpeed                      => Localization.CameraAnalyticsEvent_LowSpeed,
            CameraAnalyticsEventType.HighSpeed                     => Localization.CameraAnalyticsEvent_HighSpeed,
            CameraAnalyticsEventType.WrongDirection                => Localization.CameraAnalyticsEvent_WrongDirection,
            CameraAnalyticsEventType.VisitorEntered                => Localization.CameraAnalyticsEvent_VisitorEntered,
            CameraAnalyticsEventType.VisitorExited                 => Localization.CameraAnalyticsEvent_VisitorExited,
            CameraAnalyticsEventType.DorderixFever                      => Localization.CameraAnalyticsEvent_DorderixFever,
            CameraAnalyticsEventType.HumanDetected                 => Localization.CameraAnalyticsEvent_HumanDetected,
            CameraAnalyticsEventType.CarDetected                   => Localization.CameraAnalyticsEvent_CarDetected,
            CameraAnalyticsEventType.MotorcycleDetected            => Localization.CameraAnalyticsEvent_MotorcycleDetected,
            CameraAnalyticsEventType.BicycleDetected               => Localization.CameraAnalyticsEvent_BicycleDetected,
            CameraAnalyticsEventType.BusDetected                   => Localization.CameraAnalyticsEvent_BusDetected,
            CameraAnalyticsEventType.TrainDetected                 => Localization.CameraAnalyticsEvent_TrainDetected,
            CameraAnalyticsEventType.AnimalDetected                => Localization.CameraAnalyticsEvent_AnimalDetected,
            CameraAnalyticsEventType.BirdDetected                  => Localization.CameraAnalyticsEvent_BirdDetected,
            CameraAnalyticsEventType.LiveStockDetected             => Localization.CameraAnalyticsEvent_LiveStockDetected,
            CameraAnalyticsEventType.PlaneDetected                 => Localization.CameraAnalyticsEvent_PlaneDetected,
            CameraAnalyticsEventType.Overexposure                  => Localization.CameraAnalyticsEvent_Overexposure,
            CameraAnalyticsEventType.Underexposure                 => Localization.CameraAnalyticsEvent_Underexposure,
            CameraAnalyticsEventType.SmokerDetected                => Localization.CameraAnalyticsEvent_SmokerDetected,
            CameraAnalyticsEventType.HumanInDangerZone             => Localization.CameraAnalyticsEvent_HumanInDangerZone,
            CameraAnalyticsEventType.FaceHidden                    => Localization.CameraAnalyticsEvent_FaceHidden,
            CameraAnalyticsEventType.HumanWithoutMask              => Localization.CameraAnalyticsEvent_HumanWithoutMask,
            CameraAnalyticsEventType.HumanWithoutHelmet            => Localization.CameraAnalyticsEvent_HumanWithoutHelmet,
            CameraAnalyticsEventType.EquipmentLaunch               => Localization.CameraAnalyticsEvent_EquipmentLaunch,
            CameraAnalyticsEventType.EquipmentShutdown             => Localization.CameraAnalyticsEvent_EquipmentShutdown,
            CameraAnalyticsEventType.ObstacleDetected              => Localization.CameraAnalyticsEvent_ObstacleDetected,
            CameraAnalyticsEventType.ObstacleDisappeared           => Localization.CameraAnalyticsEvent_ObstacleDisappeared,
            CameraAnalyticsEventType.WeaponDetected                => Localization.CameraAnalyticsEvent_WeaponDetected,
            _                                                      => "?",
        };
    }
}

/// <summary>
/// Lets a TimeSpan be edited in a date-time picker by putting it on the earliest representable
/// date, so 01:30 becomes 0001-01-01 01:30.
/// </summary>
public class TimeSpanToDateTimeConverter : ValueConverterBase<TimeSpan>, IValueConverter
{
    protected override object Convert(TimeSpan value, Type targetType, object? parameter)
    {
        return DateTime.MinValue.Add(value);
    }

    /// <summary>
    /// Only the time of day comes back, so a span of one day and two hours goes out as January 2 at
    /// 02:00 and returns as 02:00. Values that are not DateTime go to the base ConvertBack.
    /// </summary>
    public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is DateTime dateTime)
            return dateTime.TimeOfDay;

        return base.ConvertBack(value, targetType, parameter, culture);
    }
}

/// <summary>
/// Gives a slider tick spacing of one tenth of the range, so Min 0 and Max 100 give 10.0 and Min 20
/// and Max 50 give 3.0. With no range bound yet, the spacing is 1.0.
/// </summary>
public class IntRangeToTickFrequencyConverter : ValueConverterBase<IntRange>, IValueConverter
{
    protected override object Convert(IntRange? value, Type targetType, object parameter)
    {
        if (value == null)
            return 1.0;

        // The division is by 10.0, so the result is always a double even when the range width is
        // not a multiple of ten.
        return (value.Max - value.Min) / 10.0;
    }
}

/// <summary>
/// Paired with CountdownToEnabledConverter: a positive countdown shows its number, and zero or
/// below shows nothing.
/// </summary>
public class CountdownToStringConverter : ValueConverterBase<int>, IValueConverter
{
    protected override object? Convert(int value, Type targetType, object? parameter)
    {
        if (value <= 0)
            return string.Empty;

        return value.ToString();
    }
}

/// <summary>
/// True once the countdown reaches zero or goes negative, so the bound control stays disabled only
/// while the countdown text is visible.
/// </summary>
public class CountdownToEnabledConverter : ValueConverterBase<int>, IValueConverter
{
    protected override object? Convert(int value, Type targetType, object? parameter)
    {
        return value <= 0;
    }
}

/// <summary>
/// Chooses the list group for a discovered camera; the checks run in order, so a camera with a
/// hardware conflict or a non-zero error code goes to the error group even if it also has a
/// CamIndex.
/// </summary>
public class DiscoveredOnvifCameraGroupConverter : ValueConverterBase<DiscoveredOnvifCamera>, IValueConverter
{
    protected override object Convert(DiscoveredOnvifCamera value, Type targetType, object? parameter)
    {
        if (value.HwConflict || value.ErrorCode != 0)
            return Localization.CamsWithErrorsGroupName;

        // A non-negative CamIndex puts the camera in the already-connected group; a negative one
        // leaves it available to connect.
        if (value.CamIndex >= 0)
            return Localization.AlreadyConnectedCamsGroupName;

        return Localization.AvailableToConnectedCamsGroupName;
    }
}

/// <summary>
/// Decides whether a disk warning is visible from a bool disk state and two uint? sizes, read from
/// the multi-binding values by type.
/// </summary>
public class DiskStateToWarningToVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Within each type, order follows the binding: the first bool is the state, the first size
        // is used space and the second is total space. Bools and sizes may be interleaved.
        var states = values.OfType<bool>().ToArray();
        // OfType skips null entries, so a binding that delivers a null size leaves fewer than two
        // sizes and the result is UnsetValue.
        var sizes = values.OfType<uint?>().ToArray();

        if (states.Length < 1 || sizes.Length < 2)
            return DependencyProperty.UnsetValue;

        var diskState = states[0];
        var usedDiskSpace = sizes[0];
        var totalDiskSpace = sizes[1];

        // A false disk state always shows the warning, whatever the sizes.
        var showWarning = !diskState;
        if (diskState && usedDiskSpace.HasValue && totalDiskSpace.HasValue)
        {
            // A healthy disk warns once use passes 75 percent: used 800 of total 1000 compares 800
            // against 750 and shows the warning, while used 700 does not. The float casts keep the
            // multiplication from being done in integer arithmetic.
            showWarning |= (float)usedDiskSpace.Value > (float)totalDiskSpace.Value * 0.75f;
        }

        return showWarning ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// One-way only: ConvertBack hands no values back to the sources.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return [];
    }
}

/// <summary>
/// Passes the code as its decimal string to OnlyErrorsReporter.HtmErrorCodeToMessage and returns
/// whatever text that gives.
/// </summary>
public class HtmlCodeToTextConverter : ValueConverterBase<int>, IValueConverter
{
    protected override object? Convert(int value, Type targetType, object? parameter)
    {
        return OnlyErrorsReporter.HtmErrorCodeToMessage(value.ToString());
    }
}


/// <summary>
/// Turns a macro id into its name, taking the first IDictionary&lt;int, string&gt; and the first
/// int found among the binding values.
/// </summary>
public class MacrosIdToNameConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        var macroses = values.OfType<IDictionary<int, string>>().FirstOrDefault();
        var ids = values.OfType<int>().ToArray();

        // Both the dictionary and an id are needed; until both are bound, the target keeps its
        // unset value.
        if (ids.Length < 1 || macroses == null)
            return DependencyProperty.UnsetValue;

        var id = ids[0];
        // A negative id means no macro is selected and shows the localized "no" text.
        if (id < 0)
            return Localization.No;

        // An id missing from the dictionary, or mapped to null, shows as the id in brackets, so id
        // 7 gives "[7]".
        return (macroses!.TryGetValue(id, out var value) ? value : null) ?? $"[{id}]";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return [];
    }
}

/// <summary>
/// Only AUTO and MANUAL have labels; any other exposure mode shows "?".
/// </summary>
public class ExposureModeToStringConverter : ValueConverterBase<ExposureMode>, IValueConverter
{
    protected override object Convert(ExposureMode value, Type targetType, object? parameter)
    {
        return value switch
        {
            ExposureMode.AUTO   => Localization.Auto,
            ExposureMode.MANUAL => Localization.Manual,
            _                   => "?",
        };
    }
}

/// <summary>
/// Only frame-rate and low-noise priorities have labels; any other value shows "?".
/// </summary>
public class ExposurePriorityToStringConverter : ValueConverterBase<ExposurePriority>, IValueConverter
{
    protected override object Convert(ExposurePriority value, Type targetType, object parameter)
    {
        return value switch
        {
            ExposurePriority.FrameRate => Localization.Priority_FrameRate,
            ExposurePriority.LowNoise  => Localization.Priority_LowNoise,
            _                          => "?",
        };
    }
}

/// <summary>
/// True only for MANUAL exposure. When a Link converter is set, that converter receives the bool
/// with the same target type, parameter and culture, and its output is returned instead.
/// </summary>
public class IsExposureModeManualConverter : ValueConverterBase<ExposureMode>, IValueConverter
{
    protected override object Convert(ExposureMode value, Type targetType, object parameter)
    {
        var result = value == ExposureMode.MANUAL;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// Complements IsExposureModeManualConverter: true only for AUTO, so a mode that is neither makes
/// both false.
/// </summary>
public class IsExposureModeAutoConverter : ValueConverterBase<ExposureMode>, IValueConverter
{
    protected override object Convert(ExposureMode value, Type targetType, object parameter)
    {
        var result = value == ExposureMode.AUTO;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}


/// <summary>
/// OFF and ON map to the localized off and on labels; anything else shows "?".
/// </summary>
public class BacklightCompensationModeToStringConverter : ValueConverterBase<BacklightCompensationMode>, IValueConverter
{
    protected override object Convert(BacklightCompensationMode value, Type targetType, object parameter)
    {
        return value switch
        {
            BacklightCompensationMode.OFF => Localization.Off,
            BacklightCompensationMode.ON  => Localization.On,
            _                             => "?",
        };
    }
}

/// <summary>
/// True only for ON; the bool is chained through Link when one is set, otherwise returned as is.
/// </summary>
public class IsBacklightCompensationModeOnConverter : ValueConverterBase<BacklightCompensationMode>, IValueConverter
{
    protected override object Convert(BacklightCompensationMode value, Type targetType, object parameter)
    {
        var result = value == BacklightCompensationMode.ON;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// AUTO and MANUAL focus modes map to the shared auto and manual labels; any other value shows "?".
/// </summary>
public class AutoFocusModeToStringConverter : ValueConverterBase<AutoFocusMode>, IValueConverter
{
    protected override object Convert(AutoFocusMode value, Type targetType, object parameter)
    {
        return value switch
        {
            AutoFocusMode.AUTO   => Localization.Auto,
            AutoFocusMode.MANUAL => Localization.Manual,
            _                    => "?",
        };
    }
}

/// <summary>
/// True only for AUTO focus, optionally chained through Link.
/// </summary>
public class IsAutoFocusModeOnConverter : ValueConverterBase<AutoFocusMode>, IValueConverter
{
    protected override object Convert(AutoFocusMode value, Type targetType, object parameter)
    {
        var result = value == AutoFocusMode.AUTO;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// True only for MANUAL focus. Together with IsAutoFocusModeOnConverter it lets opposite controls
/// be enabled from the same property.
/// </summary>
public class IsAutoFocusModeOffConverter : ValueConverterBase<AutoFocusMode>, IValueConverter
{
    protected override object Convert(AutoFocusMode value, Type targetType, object parameter)
    {
        var result = value == AutoFocusMode.MANUAL;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// All three IR-cut modes have labels; any other value shows "?".
/// </summary>
public class IrCutFilterModeToStringConverter : ValueConverterBase<IrCutFilterMode>, IValueConverter
{
    protected override object Convert(IrCutFilterMode value, Type targetType, object parameter)
    {
        return value switch
        {
            IrCutFilterMode.AUTO => Localization.Auto,
            IrCutFilterMode.ON   => Localization.On,
            IrCutFilterMode.OFF  => Localization.Off,
            _                    => "?",
        };
    }
}

/// <summary>
/// OFF and ON map to the localized labels; any other value shows "?".
/// </summary>
public class WideDynamicRangeModeToStringConverter : ValueConverterBase<WideDynamicMode>, IValueConverter
{
    protected override object Convert(WideDynamicMode value, Type targetType, object parameter)
    {
        return value switch
        {
            WideDynamicMode.OFF => Localization.Off,
            WideDynamicMode.ON  => Localization.On,
            _                   => "?",
        };
    }
}

/// <summary>
/// True only for ON, optionally chained through Link.
/// </summary>
public class IsWideDynamicRangeModeOnConverter : ValueConverterBase<WideDynamicMode>, IValueConverter
{
    protected override object Convert(WideDynamicMode value, Type targetType, object parameter)
    {
        var result = value == WideDynamicMode.ON;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// AUTO and MANUAL white balance map to the shared labels; any other value shows "?".
/// </summary>
public class WhiteBalanceModeToStringConverter : ValueConverterBase<WhiteBalanceMode>, IValueConverter
{
    protected override object Convert(WhiteBalanceMode value, Type targetType, object parameter)
    {
        return value switch
        {
            WhiteBalanceMode.AUTO   => Localization.Auto,
            WhiteBalanceMode.MANUAL => Localization.Manual,
            _                       => "?",
        };
    }
}
/// <summary>
/// True only for MANUAL white balance, optionally chained through Link.
/// </summary>
public class IsWhiteBalanceModeManualConverter : ValueConverterBase<WhiteBalanceMode>, IValueConverter
{
    protected override object Convert(WhiteBalanceMode value, Type targetType, object parameter)
    {
        var result = value == WhiteBalanceMode.MANUAL;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// Four stabilization modes have labels, Extended among them; any other value shows "?".
/// </summary>
public class ImageStabilizationModeToStringConverter : ValueConverterBase<ImageStabilizationMode>, IValueConverter
{
    protected override object Convert(ImageStabilizationMode value, Type targetType, object parameter)
    {
        return value switch
        {
            ImageStabilizationMode.ON       => Localization.On,
            ImageStabilizationMode.OFF      => Localization.Off,
            ImageStabilizationMode.AUTO     => Localization.Auto,
            ImageStabilizationMode.Extended => Localization.Extended,
            _                               => "?",
        };
    }
}

/// <summary>
/// True only for ON, so AUTO and Extended both give false, optionally chained through Link.
/// </summary>
public class IsImageStabilizationModeOnConverter : ValueConverterBase<ImageStabilizationMode>, IValueConverter
{
    protected override object Convert(ImageStabilizationMode value, Type targetType, object parameter)
    {
        var result = value == ImageStabilizationMode.ON;
        if (Link is IValueConverter link)
            return link.Convert(result, targetType, parameter, CurrentCulture);

        return result;
    }
}

/// <summary>
/// True for the text "On" in any letter case, such as "ON" or "on"; any other text gives false, and
/// so does a null string, since it never compares equal.
/// </summary>
public class IsStringEqualOnConverter : ValueConverterBase<string>, IValueConverter
{
    protected override object Convert(string value, Type targetType, object parameter)
    {
        return string.Compare(value, "On", StringComparison.OrdinalIgnoreCase) == 0;
    }
}

/// <summary>
/// Two-way converter for exposure time: the stored value is in microseconds and the displayed text
/// is a shutter fraction or seconds.
/// </summary>
public class ExposureTimeConverter : ValueConverterBase<float>, IValueConverter
{
    protected override object Convert(float value, Type targetType, object parameter)
    {
        // Formatting is delegated to a static helper on the imaging settings view model, so that
        // helper's output and the parsing in ConvertBack must keep accepting the same forms.
        return OnvifCameraImagingSettingsViewModel.MicroSecondsToSecondsFractionStringConvert(value);
    }

    protected override object ConvertBack(object value, Type targetType, object parameter)
    {
        const string prefix = "1/";

        // Only string input bound to a float property is parsed; any other value or target type
        // goes to the base ConvertBack.
        if (value is string stringValue && targetType == typeof(float))
        {
            // "1/250" parses as a shutter fraction and becomes 1000000 / 250 = 4000 microseconds;
            // a plain number such as "0.5" is treated as seconds and gives 0.5 * 1000000 =
            // 500000. Zero or negative input falls through to the base behaviour instead of
            // converting.
            if (stringValue.StartsWith(prefix) && int.TryParse(stringValue.Substring(prefix.Length), out var result))
            {
                // "1/0" is caught here: it parses, but fails the positive check and falls through
                // to the base ConvertBack.
                if (result > 0)
                    return 1000000.0f / result;
            }
            else if (float.TryParse(value.ToString(), out var floatResult))
            {
                if (floatResult > 0.0)
                    return floatResult * 1000000.0f;
            }
        }

        return base.ConvertBack(value, targetType, parameter);
    }
}

/// <summary>
/// Shows a port of 0 as an empty box; the ConvertBack and default value are inherited from
/// PortToStringConverter.
/// </summary>
public class PortToNullableStringConverter : PortToStringConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Only a boxed int 0 is blanked; a uint 0 or any other value still goes through ToString.
        if (value is int intValue && intValue == 0)
            return "";

        return value?.ToString();
    }
}

/// <summary>
/// Implements both the Catel and the WPF converter interfaces, so it can be used as either. Ports
/// are shown with ToString and parsed back as uint.
/// </summary>
public class PortToStringConverter : Catel.MVVM.Converters.IValueConverter, IValueConverter
{
    /// <summary>
    /// Value written back when the text is cleared and no usable fallback parameter is given;
    /// subclasses override it.
    /// </summary>
    protected virtual object? DefaultValue => 0u;

    /// <summary>
    /// A null source gives a null target; anything else is shown with ToString.
    /// </summary>
    public virtual object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is null)
            return null;

        return value.ToString();
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // The value is expected to be the edited text of a string-typed target.
        var stringValue = (string?)value;
        if (string.IsNullOrWhiteSpace(stringValue))
        {
            // The fallback must be an actual boxed uint; a string converter parameter such as "80"
            // does not match and DefaultValue is used instead.
            if (parameter is uint fallbackValue)
                return fallbackValue;

            return DefaultValue;
        }

        // Non-blank text such as "8080" is parsed to the uint 8080.
        return uint.Parse(stringValue);
    }
}

/// <summary>
/// Same conversion, but clearing the text writes null instead of 0, for port settings that may be
/// left unset.
/// </summary>
public class NullablePortToStringConverter : PortToStringConverter
{
    protected override object? DefaultValue => null;
}

/// <summary>
/// Shows a PTZ position by its preset name, taking the first ObservableCollection of PTZPreset and
/// the first string token among the binding values.
/// </summary>
public class PtzPositionTokenToNameConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        var ptzPresets = values.OfType<System.Collections.ObjectModel.ObservableCollection<PTZPreset>>().FirstOrDefault();
        var token = values.OfType<string>().FirstOrDefault();

        // Without a token there is nothing to show, so the target keeps its unset value; a missing
        // preset list is tolerated below.
        if (token == null)
            return DependencyProperty.UnsetValue;

        // Tokens are matched with case-sensitive string equality against each preset's token.
        var userPreset = ptzPresets?.FirstOrDefault(p => p.token == token);

        // When no preset matches, the list is absent or the name is null, the raw token is shown
        // with a prefix, so token "5" gives "token=5".
        return userPreset?.Name ?? "token=" + token;
    }

    /// <summary>
    /// One-way only: edits are never pushed back to the sources.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return [];
    }
}
