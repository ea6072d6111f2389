// Stand-in for DLToolkit.Forms.Controls.TagEntryView: a wrapping layout of tag "chips". Each
// item of TagItems gets a view made from TagItemTemplate (its BindingContext is the item); the
// views flow left to right and wrap, Spacing apart. An Entry for typing a new tag follows the
// chips while ShowEntryBox is set; with AllowKeyboardReturnToAddNewTag, Return adds its text to
// TagItems when that list accepts it.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class TagEntryView : Layout<View>
    {
        public static readonly BindableProperty TagItemsProperty =
            BindableProperty.Create(nameof(TagItems), typeof(IList), typeof(TagEntryView), null,
                propertyChanged: OnTagItemsChanged);

        public static readonly BindableProperty TagItemTemplateProperty =
            BindableProperty.Create(nameof(TagItemTemplate), typeof(DataTemplate), typeof(TagEntryView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TagEntryView)bindable).Rebuild());

        public static readonly BindableProperty ShowEntryBoxProperty =
            BindableProperty.Create(nameof(ShowEntryBox), typeof(bool), typeof(TagEntryView), true,
                propertyChanged: (bindable, oldValue, newValue) => ((TagEntryView)bindable).Rebuild());

        public static readonly BindableProperty AllowKeyboardReturnToAddNewTagProperty =
            BindableProperty.Create(nameof(AllowKeyboardReturnToAddNewTag), typeof(bool), typeof(TagEntryView), true);

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(TagEntryView), 6d,
                propertyChanged: (bindable, oldValue, newValue) => ((TagEntryView)bindable).InvalidateLayout());

        private Entry _entry;

        public TagEntryView()
        {
            Rebuild();
        }

        public IList TagItems
        {
            get { return (IList)GetValue(TagItemsProperty); }
            set { SetValue(TagItemsProperty, value); }
        }

        public DataTemplate TagItemTemplate
        {
            get { return (DataTemplate)GetValue(TagItemTemplateProperty); }
            set { SetValue(TagItemTemplateProperty, value); }
        }

        public bool ShowEntryBox
        {
            get { return (bool)GetValue(ShowEntryBoxProperty); }
            set { SetValue(ShowEntryBoxProperty, value); }
        }

        public bool AllowKeyboardReturnToAddNewTag
        {
            get { return (bool)GetValue(AllowKeyboardReturnToAddNewTagProperty); }
            set { SetValue(AllowKeyboardReturnToAddNewTagProperty, value); }
        }

        // Gap between chips, across and between rows.
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Arrange(widthConstraint, null));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, new Point(x, y));
        }

        // Flows the visible children into rows no wider than width; places them when origin is
        // given. Returns the size used.
        private Size Arrange(double width, Point? origin)
        {
            double spacing = Spacing;
            double rowX = 0;
            double rowY = 0;
            double rowHeight = 0;
            double usedWidth = 0;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                var request = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                double childWidth = Math.Min(Math.Max(request.Width, 0), width);
                double childHeight = Math.Max(request.Height, 0);

                if (rowX > 0 && rowX + childWidth > width)
                {
                    rowY += rowHeight + spacing;
                    rowX = 0;
                    rowHeight = 0;
                }

                if (origin.HasValue)
                {
                    var region = new Rectangle(origin.Value.X + rowX, origin.Value.Y + rowY, childWidth, childHeight);
                    LayoutChildIntoBoundingRegion(child, region);
                }

                usedWidth = Math.Max(usedWidth, rowX + childWidth);
                rowX += childWidth + spacing;
                rowHeight = Math.Max(rowHeight, childHeight);
            }

            return new Size(usedWidth, rowY + rowHeight);
        }

        private static void OnTagItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TagEntryView)bindable;

            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= view.OnItemsCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += view.OnItemsCollectionChanged;
            }

            view.Rebuild();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            Children.Clear();

            var items = TagItems;
            if (items != null)
            {
                foreach (var item in items)
                {
                    Children.Add(CreateTagView(item));
                }
            }

            if (ShowEntryBox)
            {
                if (_entry == null)
                {
                    _entry = new Entry { MinimumWidthRequest = 80 };
                    _entry.Completed += OnEntryCompleted;
                }
                Children.Add(_entry);
            }
        }

        private View CreateTagView(object item)
        {
            var template = TagItemTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }

            View view = null;
            if (template != null)
            {
                var content = template.CreateContent();
                view = content is ViewCell cell ? cell.View : content as View;
            }
            if (view == null)
            {
                view = new Label { Text = item?.ToString() };
            }

            view.BindingContext = item;
            return view;
        }

        private void OnEntryCompleted(object sender, EventArgs e)
        {
            var text = _entry.Text?.Trim();
            var items = TagItems;
            if (!AllowKeyboardReturnToAddNewTag || string.IsNullOrEmpty(text) || items == null
                || items.IsReadOnly || items.IsFixedSize)
            {
                return;
            }

            try
            {
                items.Add(text);
            }
            catch (ArgumentException)
            {
                // The list holds another item type; a typed tag cannot go in it.
                return;
            }

            _entry.Text = string.Empty;
            if (!(items is INotifyCollectionChanged))
            {
                Rebuild();
            }
        }
    }
}
