/*
 * Default is zero; Left and Removed are the other two kinds.
 */
namespace TelreRex.Analytics.Core
{
    public enum EmergedObjectType
    {
        Default,

        Left,

        Removed
    }
}
