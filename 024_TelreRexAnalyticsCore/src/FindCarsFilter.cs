/*
 * Car search query that combines the requested fields, paging parameters and attribute filters.
 */
namespace TelreRex.Analytics.Core
{
    public class FindCarsFilter
    {
        public string[] Fields { get; set; }
        public PageRequestParameters PageParameters { get; set; }
        public CarFilters Filters { get; set; }
    }
}
