/*
 * Pairs one object class with the DataLimits applied to it; the constructor sets both, and both
 * stay settable afterwards.
 */
namespace TelreRex.Analytics.SDK
{
    public class ClassLimit
    {
        public ClassLimit(ObjectClassType classType, DataLimits limit)
        {
            ClassType = classType;
            Limit = limit;
        }

        public ObjectClassType ClassType { get; set; }
        public DataLimits Limit { get; set; }
    }
}
