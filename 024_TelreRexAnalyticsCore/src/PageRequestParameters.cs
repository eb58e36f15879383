/*
 * Optional paging offset and limit; either one may be left null.
 */
namespace TelreRex.Analytics.Core
{
    public class PageRequestParameters
    {
        public int? Offset { get; set; }

        public int? Limit { get; set; }
    }
}
