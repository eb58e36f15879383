/*
 * Color algorithm choice with no converter attribute; Default is 0 and its Russian description
 * means "by default", followed by HSV and LAB.
 */
using System.ComponentModel;

namespace TelreRex.Analytics.SDK
{
    public enum ColorAlgorithm
    {
        [Description("ПО УМОЛЧАНИЮ")]
        Default = 0,

        [Description("HSV")]
        HSV = 1,
        
        [Description("LAB")]
        LAB = 2
    }
}
