/*
 * While the native list is moving, selects the item at the middle of the visible range on the
 * bound DateTimePickerCollectionView, so the picker follows the scroll.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using CustomControls;
using TelreRex.MobileApp.Infrastructure;
using Xamarin.Forms.Platform.Android;

namespace CustomControls
{
    public class DateTimePickerCustomCollectionViewRenderer : CollectionViewRenderer
    {
        public override void OnScrollStateChanged(int state)
        {
            if (state != 0)
            {
                var first = ((LinearLayoutManager) GetLayoutManager()).FindFirstVisibleItemPosition();
                var last = ((LinearLayoutManager) GetLayoutManager()).FindLastVisibleItemPosition();
                // Integer midpoint of the visible positions: first 3 and last 8 give 3 + 5 / 2 =
                // 5. The layout manager must be a LinearLayoutManager for these casts to succeed.
                var middle = first + (last - first) / 2;
                ConsoleD.WriteLine("IsScrolling = true");
                ((DateTimePickerCollectionView) Element).SelectItem(middle);
            }
            else
            {
                ConsoleD.WriteLine("IsScrolling = false");
            }

            base.OnScrollStateChanged(state);
        }

        public DateTimePickerCustomCollectionViewRenderer(Context context) : base(context)
        {
        }
    }
}
