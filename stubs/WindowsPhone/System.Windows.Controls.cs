// Stand-in for the Windows Phone SDK: the Silverlight controls, images and visual tree helper that
// the app and its XAML use, with only the members that they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Controls
{
    /// <summary>
    /// Unlike Silverlight, where children in the visual tree sit inside the parts of a control
    /// template, VisualTreeHelper here reaches an element's Children, its Content or a list's items
    /// directly, with no template parts between.
    /// </summary>
    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IList VisualChildren
        {
            get { return Content is UIElement ? new[] { (UIElement)Content } : base.VisualChildren; }
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new List<UIElement>();
        }

        public IList<UIElement> Children { get; private set; }

        internal override IList VisualChildren
        {
            get { return (IList)Children; }
        }
    }

    public class Grid : Panel
    {
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = "";
        }

        public string Text { get; set; }
        public TextAlignment TextAlignment { get; set; }
    }

    public class TextBox : Control
    {
        public TextBox()
        {
            Text = "";
        }

        public string Text { get; set; }
    }

    public class Button : ContentControl
    {
    }

    public class HyperlinkButton : ContentControl
    {
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    /// <summary>
    /// The XAML of a template, with the component whose methods its events are wired to.
    /// </summary>
    public class DataTemplate
    {
        internal XElement Content;
        internal object Owner;
    }

    public class ListBox : Control
    {
        readonly List<UIElement> items = new List<UIElement>();
        IEnumerable itemsSource;

        public ListBox()
        {
            SelectedIndex = -1;
        }

        public int SelectedIndex { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Builds one element from the item template for each item, bound to that item.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            // Each item is built from ItemTemplate once, at the moment ItemsSource is set, so the
            // template has to be set first; a template set later changes nothing here, unlike
            // Silverlight's ListBox.
            set
            {
                itemsSource = value;
                items.Clear();
                foreach (object item in value ?? new object[0])
                {
                    items.Add((UIElement)XamlLoader.Create(ItemTemplate.Content, ItemTemplate.Owner, item));
                }
            }
        }

        internal override IList VisualChildren
        {
            get { return items; }
        }
    }
}

namespace System.Windows.Media
{
    public class ImageSource
    {
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference is UIElement ? ((UIElement)reference).VisualChildren.Count : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return (DependencyObject)((UIElement)reference).VisualChildren[childIndex];
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}
