/*
 * Russian composite format strings for validation error messages, meant for string.Format. The
 * generic comparison labels take the parameter name as {0} and the bound as {1}. The fixed-subject
 * labels for height, color, camera, resolution and fps name their subject in the text itself and
 * take only the bound as {0}.
 */
namespace ConfigGUI.Model.Analytics.Validators;

public static class ValidatorErrorLabels
{
    /// <summary>
    /// The six comparison labels differ only in the operator (=, not =, &lt;, &lt;=, &gt;, &gt;=).
    /// For example, LessLabel formatted with a name and 10 puts the name in the first quoted slot
    /// and 10 in the second.
    /// </summary>
    public const string EqualLabel = "Параметр \"{0}\" должен быть = \"{1}\"";
    public const string NotEqualLabel = "Параметр \"{0}\" не должен быть = \"{1}\"";
    public const string LessLabel = "Параметр \"{0}\" должен быть < \"{1}\"";
    public const string LessOrEqualLabel = "Параметр \"{0}\" должен быть <= \"{1}\"";
    public const string MoreLabel = "Параметр \"{0}\" должен быть > \"{1}\"";
    public const string MoreOrEqualLabel = "Параметр \"{0}\" должен быть >= \"{1}\"";

    public const string MaxHeightLabel = "Параметр \"Максимальная высота объекта\" должен быть <= \"{0}\"";
    public const string MinHeightLabel = "Параметр \"Минимальная высота объекта\" должен быть >= \"{0}\"";
    /// <summary>
    /// MinColorLabel judges each single color, while MinColorPackLabel judges each pair of colors
    /// by the difference in one of their RGB components.
    /// </summary>
    public const string MinColorLabel = "Для каждого цвета – одна из компонент RGB должна быть >= \"{0}\"";
    public const string MinColorPackLabel = "Для каждой пары цветов – разность между одной из компонент RGB должна быть >= \"{0}\"";
    
    public const string CameraViewEqualLabel = "Положение камеры должно быть = \"{0}\"";
    public const string CameraViewNotEqualLabel = "Положение камеры не должно быть = \"{0}\"";
    public const string CameraFieldOfViewLabel = "Угол обзора камеры должен быть = \"{0}\"";
    public const string CameraSpeedEqualLabel = "Скорость движения камеры должна быть = \"{0}\"";
    public const string CameraSpeedLessOrEqualLabel = "Скорость движения камеры должна быть <= \"{0}\"";
    public const string CameraMotionEqualLabel = "Интенсивность движения камеры должна быть = \"{0}\"";
    public const string CameraMotionLessOrEqualLabel = "Интенсивность движения камеры должна быть <= \"{0}\"";

    /// <summary>
    /// Unlike the other fixed-subject labels, this one takes two arguments, {0} and {1}. Formatting
    /// it with only one argument makes string.Format throw FormatException.
    /// </summary>
    public const string FrameRatenLabel = "Частота анализа не должна быть {0} или fps >= {1}";
    public const string ResolutionMoreLabel = "Разрешение должно быть >= \"{0}\"";
    /// <summary>
    /// The text already ends in the fps unit, so the argument should be the bare number.
    /// </summary>
    public const string FpsMoreLabel = "Частота кадров должна быть >= \"{0} fps\"";
}
