/*
 * Lets clustering code read each item's Point through a read-only reference.
 */
namespace TelreRex.Analytics.Core.Clustering;

public interface IPointData 
{
    ref readonly Point Point { get; }
}
