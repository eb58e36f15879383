/*
 * Groups points into clusters from a square distance matrix by repeatedly merging clusters whose
 * rank-order distance and normalised distance are both small. Points start as singleton clusters
 * whose identity is their row index. Each round, CalculateRanks stores on every cluster its
 * distance to every other cluster, the clusters sorted by that distance, and each cluster's
 * position in that order. CanMerge reads these to test each pair, all passing pairs are merged
 * transitively, and rounds repeat until no pair passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TelreRex.Analytics.Core.Clustering
{
    public static class RankOrder
    {
        [DebuggerDisplay("{Identity}")]
        public class DataPoint
        {
            /// <summary>
            /// Computed on first use and reused afterwards.
            /// </summary>
            private double? _avg;

            public int Identity { get; }
            public double[] Distances { get; }

            public DataPoint(int id, double[] distances)
            {
                Identity = id;
                Distances = distances;
            }

            /// <summary>
            /// Skips the smallest distance, which is the point's distance to itself when the
            /// diagonal is zero, and averages the next k. Example: distances [0, 2, 4, 9] with k =
            /// 2 give (2 + 4) / 2 = 3. With only one distance, nothing is left to average and
            /// Average throws.
            /// </summary>
            public double GetAverageDist(int k)
            {
                if (_avg == null)
                {
                    _avg = Distances
                        .OrderBy(x => x)
                        .Skip(1)
                        .Take(k)
                        .Average();
                }

                return _avg.Value;
            }
        }

        /// <summary>
        /// Besides its points, a cluster holds per-round rank data filled by CalculateRanks and
        /// indexed by cluster position in the current list: Distances[j] is the distance to cluster
        /// j, RankIndex[r] is the cluster at rank r, and OrderRanks[j] is the rank of cluster j.
        /// </summary>
        public class Cluster : List<DataPoint>
        {
            public double[] Distances { get; set; }
            public int[] RankIndex { get; set; }
            public int[] OrderRanks { get; set; }

            public Cluster()
            {
            }

            public Cluster(IEnumerable<DataPoint> collection) : base(collection)
            {
            }
        }

        /// <summary>
        /// Number of nearest neighbours averaged per point when GetPhi estimates local density.
        /// </summary>
        private const int K = 10;

        /// <summary>
        /// The loop ends once a round finds no mergeable pair. Every round with merges lowers the
        /// cluster count, so there are at most n - 1 merging rounds.
        /// </summary>
        public static List<Cluster> GetClustering(double[][] distanceMatrix, double threshold = 15)
        {
            var clusters = GetInitialClusters(distanceMatrix);

            while (true)
            {
                var merging = new List<(int, int)>();

                CalculateRanks(clusters);

                for (var i = 0; i < clusters.Count; i++)
                {
                    for (var j = 0; j < i; j++)
                    {
                        if (CanMerge(clusters, i, j, threshold))
                        {
                            // Pairs are stored lower index first; TransitiveMergeClusters treats
                            // both orders alike.
                            merging.Add((j, i));
                        }
                    }
                }

                if (merging.Count == 0)
                {
                    break;
                }

                // Merged clusters come back without rank arrays, and the next round's
                // CalculateRanks fills them before any CanMerge call.
                clusters = TransitiveMergeClusters(clusters, merging);
            }

            return clusters;
        }

        /// <summary>
        /// A pair merges when the rank-order distance is below the threshold and the closest-member
        /// distance is below phi, the mean k-nearest-neighbour distance over both clusters' points.
        /// Example: DR = 8 with threshold 15, distance 1.5 and phi 2 give 0.75 &lt; 1, so the pair
        /// merges.
        /// </summary>
        private static bool CanMerge(List<Cluster> clusters, int i, int j, double threshold)
        {

            var clA = clusters[i];
            var clB = clusters[j];
            var drCluster = GetDR(clusters, i, j);
            if (drCluster < threshold)
            {
                var phi = GetPhi(clA, clB, K);
                var distance = clA.Distances[j];
                if (distance / phi < 1)
                {
                    return true;
                }
            }

            return false;
        }

        private static double GetPhi(Cluster clA, Cluster clB, int k = K)
        {
            var sum = clA.Sum(t => t.GetAverageDist(k)) +
                      clB.Sum(t => t.GetAverageDist(k));
            return sum / (clA.Count + clB.Count);
        }

        /// <summary>
        /// Works like union-find over lists: each cluster starts in its own container, and a pair
        /// pointing into two different containers moves all of the second into the first and
        /// empties it. Non-empty containers become the new clusters, so pairs (0,1) and (1,2) end
        /// as one cluster holding all three.
        /// </summary>
        private static List<Cluster> TransitiveMergeClusters(List<Cluster> clusters,
            IReadOnlyList<(int, int)> merging)
        {
            var containers = clusters.Select(x => new List<Cluster> {x}).ToList();

            foreach (var (i, j) in merging)
            {
                List<Cluster> labelI = null;
                List<Cluster> labelJ = null;
                foreach (var g in containers)
                {
                    if (labelI == null && g.Contains(clusters[i]))
                    {
                        labelI = g;
                    }

                    if (labelJ == null && g.Contains(clusters[j]))
                    {
                        labelJ = g;
                    }

                    if (labelI != null && labelJ != null)
                    {
                        break;
                    }
                }

                if (labelI != labelJ)
                {
                    labelI.AddRange(labelJ);
                    labelJ.Clear();
                }
            }

            return containers.Where(nc => nc.Count > 0)
                .Select(nc => new Cluster(nc.SelectMany(x => x))).ToList();
        }

        /// <summary>
        /// Sums, from each side, the ranks the other cluster gives to the neighbours ranked before
        /// it, then divides by the lower of the two mutual ranks. Example: if A ranks B at 3 and B
        /// ranks A at 2, A's neighbours at ranks 1 and 2 are looked up in B's ranking, B's
        /// neighbour at rank 1 in A's, and the sum is divided by 2.
        /// </summary>
        private static double GetDR(List<Cluster> clusters, int i, int j)
        {
            var clA = clusters[i];
            var clB = clusters[j];
            var nA = clA.OrderRanks;
            var nB = clB.OrderRanks;

            var posBinA = nB[i];
            var posAinB = nA[j];
            var dabA = GetAsymmetricalSum(posAinB, nB, clA.RankIndex);
            var dbaB = GetAsymmetricalSum(posBinA, nA, clB.RankIndex);

            var h = Math.Min(posBinA, posAinB);

            return (dabA + dbaB) / h;
        }

        /// <summary>
        /// Starts at rank 1 because rank 0 is normally the cluster itself, at distance zero.
        /// </summary>
        private static double GetAsymmetricalSum(int posBinA, int[] nB, int[] rankIndex)
        {
            var result = 0d;
            for (var p = 1; p < posBinA; p++)
            {
                var neighbour = rankIndex[p];
                var rank = nB[neighbour];

                result += rank;
            }

            return result;
        }

        /// <summary>
        /// Single-link distance: the smallest matrix entry between any member of one cluster and
        /// any member of the other.
        /// </summary>
        private static double Distance(Cluster ci, Cluster cj)
        {
            var result = double.MaxValue;
            foreach (var p in ci)
            {
                foreach (var x in cj)
                {
                    var pointDistance = p.Distances[x.Identity];
                    if (result > pointDistance)
                    {
                        result = pointDistance;
                    }
                }
            }

            return result;
        }

        private static List<Cluster> GetInitialClusters(double[][] distanceMatrix)
        {
            var n = distanceMatrix.Length;
            var result = new List<Cluster>(n);
            for (var i = 0; i < n; i++)
            {
                var dataPoint = new DataPoint(i, distanceMatrix[i]);
                result.Add(new Cluster {dataPoint});
            }

            return result;
        }

        /// <summary>
        /// Costs one Distance call per ordered pair of clusters each round. The sort compares
        /// distances only, so equal distances have no fixed order.
        /// </summary>
        private static void CalculateRanks(IReadOnlyList<Cluster> clusters)
        {
            var clustersCount = clusters.Count;
            for (var i = 0; i < clustersCount; i++)
            {
                var sortedIndices = new (int Index, double Dist)[clustersCount];
                var order = new int[clustersCount];
                var rankIndex = new int[clustersCount];
                var distances = new double[clustersCount];

                for (var j = 0; j < sortedIndices.Length; j++)
                {
                    var distance = Distance(clusters[i], clusters[j]);
                    sortedIndices[j] = (j, distance);
                    distances[j] = distance;
                }

                Array.Sort(sortedIndices, (x, y) => x.Dist.CompareTo(y.Dist));

                for (var j = 0; j < sortedIndices.Length; j++)
                {
                    // order inverts rankIndex: if cluster 5 is third nearest, rankIndex[2] = 5 and
                    // order[5] = 2.
                    order[sortedIndices[j].Index] = j;
                    rankIndex[j] = sortedIndices[j].Index;
                }

                clusters[i].RankIndex = rankIndex;
                clusters[i].OrderRanks = order;
                clusters[i].Distances = distances;
            }
        }
    }
}
