using TelreRex.Analytics.Core.Clustering;

namespace TelreRex.Analytics.Core.Tests;

public class ClusteringTests
{
    [Fact]
    public void Faces_near_each_other_cluster_together_and_apart_from_distant_ones()
    {
        // Two groups of three faces: 1 apart within a group, 10 apart across them.
        var distances = Enumerable.Range(0, 6)
            .Select(i => Enumerable.Range(0, 6).Select(j => i == j ? 0.0 : i / 3 == j / 3 ? 1.0 : 10.0).ToArray())
            .ToArray();

        var clusters = RankOrder.GetClustering(distances);

        Assert.Equal(new[] { new[] { 0, 1, 2 }, new[] { 3, 4, 5 } },
            clusters.Select(c => c.Select(p => p.Identity).OrderBy(i => i).ToArray()).OrderBy(c => c[0]).ToArray());
    }
}
