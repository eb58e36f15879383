/*
 * Holds a CollectionView reference for the length of a using block and drops it when disposed.
 */
using System;
using System.Windows.Data;

namespace TelreRex.Client.VirtualTree.ViewCollections;

public class DeferHelper : IDisposable
{
    private CollectionView _collectionView;

    public DeferHelper(CollectionView collectionView)
    {
        _collectionView = collectionView;
    }

    /// <summary>
    /// A second call does nothing more, because the reference is already null.
    /// </summary>
    public void Dispose()
    {
        if (_collectionView != null)
        {
            _collectionView = null;
        }

        GC.SuppressFinalize(this);
    }
}
