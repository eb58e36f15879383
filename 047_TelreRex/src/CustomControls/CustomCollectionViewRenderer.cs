/*
 * Mirrors the native list's scroll state onto the bound GroupsCustomCollectionView element and
 * pauses FFImageLoading work while the list moves, resuming it once scrolling stops.
 * OnElementChanged keeps a reference to the new element and hands it a SetHasIds callback.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using CustomControls;
using FFImageLoading;
using TelreRex.MobileApp.Infrastructure;
using Xamarin.Forms.Platform.Android;

namespace CustomControls
{
    public class CustomCollectionViewRenderer : CollectionViewRenderer
    {
        private GroupsCustomCollectionView _enhancedCollectionView;

        public CustomCollectionViewRenderer(Context context) : base(context)
        {
        }

        public override void OnScrollStateChanged(int state)
        {
            // RecyclerView reports 0 for idle, so dragging and settling both count as scrolling
            // here. Element must be a GroupsCustomCollectionView, or the cast throws.
            if (state != 0)
            {
                ConsoleD.WriteLine("IsScrolling = true");
                ((GroupsCustomCollectionView) Element).IsScrolling = true;
                ImageService.Instance.SetPauseWork(true, false);
            }
            else
            {
                ConsoleD.WriteLine("IsScrolling = false");
                ((GroupsCustomCollectionView) Element).IsScrolling = false;
                ImageService.Instance.SetPauseWork(false, false);
            }

            base.OnScrollStateChanged(state);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ItemsView> elementChangedEvent)
        {
            base.OnElementChanged(elementChangedEvent);
            // Only elements of the grouped type get the callback; other ItemsView elements are
            // left untouched.
            if (elementChangedEvent.NewElement is GroupsCustomCollectionView groupsCustomCollectionView)
            {
                _enhancedCollectionView = groupsCustomCollectionView;
                _enhancedCollectionView.SetHasIds = SetHasIds;
            }
        }

        private void SetHasIds(bool hasIds)
        {
        }
    }
}
