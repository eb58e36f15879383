// Stand-in for PanCardView's CarouselView (the CardsView package is not served here): it shows the
// item of ItemsSource at SelectedIndex through ItemTemplate, and a swipe moves to the next or the
// previous item.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), propertyChanged: (view, _, _) => ((CarouselView)view).ShowSelected());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay, propertyChanged: (view, _, _) => ((CarouselView)view).ShowSelected());

        public CarouselView()
        {
            var toNext = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            toNext.Swiped += (_, _) => Move(1);
            var toPrevious = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            toPrevious.Swiped += (_, _) => Move(-1);
            GestureRecognizers.Add(toNext);
            GestureRecognizers.Add(toPrevious);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CarouselView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= view.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += view.OnItemsChanged;
            view.ShowSelected();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelected();

        private void Move(int step)
        {
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            var index = SelectedIndex + step;
            if (index >= 0 && index < count)
                SelectedIndex = index;
        }

        private void ShowSelected()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }

            var content = (View)ItemTemplate.CreateContent();
            content.BindingContext = item;
            Content = content;
        }
    }
}
