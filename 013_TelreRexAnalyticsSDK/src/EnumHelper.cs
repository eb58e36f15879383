/*
 * Returns the Description attribute text of an AnalyticsDetectorType value, found by reflecting on
 * the enum field named by the value's ToString.
 */
using System.ComponentModel;
using System.Linq;

namespace TelreRex.Analytics.SDK;

public static class EnumHelper
{
    public static string AnalyticsDetectorTypeDescription(this AnalyticsDetectorType enumVal) {
        string description = string.Empty;

        var enumType = typeof(AnalyticsDetectorType);
        var memberInfos = enumType.GetMember(enumVal.ToString());
        // An undefined numeric value's ToString is a number that names no field, so no member
        // matches and the empty string is returned.
        var enumValueMemberInfo = memberInfos.FirstOrDefault(m => m.DeclaringType == enumType);
        if (enumValueMemberInfo == null)
            return description;

        object[] attrs = (enumValueMemberInfo.GetCustomAttributes(typeof(DescriptionAttribute), false));
        description = ((DescriptionAttribute)attrs[0]).Description;

        return description;
    }
}
