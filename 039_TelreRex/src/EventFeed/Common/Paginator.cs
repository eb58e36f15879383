/*
 * Splits a read-only list into fixed-size pages and steps forward through them from before the
 * first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.EventFeed.Common;

public class Paginator<T>
{
    private IReadOnlyList<T> Items { get; }
    public int PageSize { get; }
    /// <summary>
    /// Rounds up: 10 items with PageSize 4 give (10 + 3) / 4 = 3 pages.
    /// </summary>
    public int PageCount => (Items.Count + PageSize - 1) / PageSize;
    public int CurrentPage { get; private set; } = -1;
    public bool IsFirstPage => CurrentPage == 0;
    public bool IsLastPage => CurrentPage == PageCount - 1;

    public Paginator(IReadOnlyList<T> ids, int pageSize)
    {
        Items = ids ?? throw new ArgumentNullException(nameof(ids));
        PageSize = pageSize;
    }

    private IReadOnlyList<T> GetPage(int page)
        => Items.Skip(page * PageSize).Take(PageSize).ToList();

    public IReadOnlyList<T> GetCurrentPage() => GetPage(CurrentPage);

    public bool NextPage()
    {
        // With no items PageCount is 0, so the start value -1 already counts as last and NextPage
        // returns false at once.
        if (IsLastPage)
        {
            return false;
        }
        CurrentPage++;
        return true;
    }

    public IReadOnlyList<T> AllPages() => Items;
}
