/*
 * Scrolls a ScrollViewer to the bottom whenever a bound collection reports a change. The
 * collection is a dependency property whose change callback moves the subscription from the old
 * collection to the new one, so only the current collection drives scrolling.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class ScrollToBottomOnNewItemBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty ObservableCollectionProperty =
            DependencyProperty.Register("ObservableCollection", typeof(INotifyCollectionChanged), typeof(ScrollToBottomOnNewItemBehavior), new PropertyMetadata(ObservableCollectionChanged));

        public INotifyCollectionChanged ObservableCollection
        {
            get { return (INotifyCollectionChanged)GetValue(ObservableCollectionProperty); }
            set { SetValue(ObservableCollectionProperty, value); }
        }

        /// <summary>
        /// A null old or new value just skips that side of the swap, so binding null unsubscribes
        /// without adding a new subscription.
        /// </summary>
        private static void ObservableCollectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is ScrollToBottomOnNewItemBehavior)) return;

            ScrollToBottomOnNewItemBehavior behavior = sender as ScrollToBottomOnNewItemBehavior;

            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= behavior.ObservableCollection_CollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += behavior.ObservableCollection_CollectionChanged;
            }
        }

        /// <summary>
        /// Every change action scrolls, including removals and resets. The behavior must be
        /// attached, because AssociatedObject is used here.
        /// </summary>
        private void ObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AssociatedObject.ScrollToBottom();
        }
    }
}
