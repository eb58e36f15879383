using System.Reflection;

namespace TelreRex.Analytics.Core;

public static partial class MergerType
{
    /// <summary>
    /// Объединение двух объектов (оригинального и нового) в новый объект, который будет содержать значения из нового
    /// объекта, заменённые значениями из оригинального объекта, где значения в новом объекте равны
    /// значениям по умолчанию.
    /// </summary>
    /// <param name="original">Оригинальный объект, из которого берутся значения по умолчанию.</param>
    /// <param name="newObject">Новый объект, из которого берутся значения, если они не равны значениям по умолчанию.</param>
    /// <returns>Новый объект, содержащий объединённые значения оригинального и нового объектов.</returns>
    public static T MergeObject<T>(T original, T newObject)
    {
        // A null newObject returns original unchanged, which may itself be null.
        if (newObject == null)
        {
            return original;
        }

        // The result takes the runtime type of newObject, so that type needs a public
        // parameterless constructor.
        T mergedObject = (T)Activator.CreateInstance(newObject.GetType())!;

        // With a null original, every fallback value is read from the blank result instance, that
        // is, its defaults.
        original ??= mergedObject;

        Type typeDest = newObject.GetType();

        // Работаем в рамках предопределённых свойств объекта.
        PropertyInfo[] properties = typeDest.GetProperties();

        foreach (PropertyInfo sourcePropertyInfo in properties)
        {
            object? sourcePropertyOriginal = sourcePropertyInfo.GetValue(original, null);
            // Non-enum properties typed from newObject's assembly are merged recursively; any other
            // property comes from newObject unless IsDefault reports its value.
            if (sourcePropertyInfo.PropertyType.Assembly == typeDest.Assembly && !sourcePropertyInfo.PropertyType.IsEnum)
            {
                object? sourcePropertyNew = sourcePropertyInfo.GetValue(newObject, null);

                object? sourcePropertyMerge =
                    MergeObject(
                        sourcePropertyOriginal,
                        sourcePropertyNew);

                sourcePropertyInfo.SetValue(mergedObject, sourcePropertyMerge);
            }
            else
            {
                object? valueFromNewObject = sourcePropertyInfo.GetValue(newObject);
                object? result = IsDefault(valueFromNewObject)
                    ? sourcePropertyOriginal
                    : valueFromNewObject;

                sourcePropertyInfo.SetValue(mergedObject, result);
            }
        }

        return mergedObject;
    }
}
