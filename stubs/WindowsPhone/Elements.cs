// Stands in for the Windows Phone platform: Silverlight's elements, controls and brushes, as far as ShutterTimer uses them.
// Nothing is drawn: elements hold their properties, and the phone host shows them as text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Devices;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct GridLength
    {
        public static GridLength Auto
        {
            get { return new GridLength(); }
        }
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        /// <summary>
        /// This does nothing in the stub. In Silverlight it runs a layout pass so that sizes and
        /// positions are up to date, but here nothing is measured or drawn.
        /// </summary>
        public void UpdateLayout()
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public DependencyObject Parent { get; internal set; }

        public object FindName(string name)
        {
            object found;
            Names.TryGetValue(name, out found);
            return found;
        }
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        readonly Panel owner;

        internal UIElementCollection(Panel owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            ((FrameworkElement)item).Parent = owner;
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        // Rows and columns only place children on the screen, which the stand-in does not draw.
        public static void SetRow(UIElement element, int row)
        {
        }

        public static void SetColumn(UIElement element, int column)
        {
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Canvas : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; } = "";
        public event RoutedEventHandler LostFocus;

        public void LoseFocus()
        {
            LostFocus?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }
    }

    public class ItemsControl : FrameworkElement
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        public void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ContentControl
    {
        bool? isChecked = false;

        public event RoutedEventHandler Checked;

        public bool? IsChecked
        {
            get { return isChecked; }
            // Only Checked is raised, and only on a change to true. Silverlight's ToggleButton
            // also has Unchecked and Indeterminate events, which this stub lacks.
            set
            {
                bool was = isChecked == true;
                isChecked = value;
                if (value == true && !was)
                    OnChecked();
            }
        }

        protected virtual void OnChecked()
        {
            Checked?.Invoke(this, new RoutedEventArgs());
        }

        public virtual void Tap()
        {
            IsChecked = IsChecked != true;
        }
    }

    public class CheckBox : ToggleButton
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        /// <summary>
        /// Only radio buttons that are children of the same Panel and have an equal GroupName are
        /// unchecked. Silverlight groups buttons that have a GroupName across the whole visual
        /// tree, and groups buttons without one by their parent.
        /// </summary>
        protected override void OnChecked()
        {
            if (Parent is Panel panel)
                foreach (RadioButton other in panel.Children.OfType<RadioButton>())
                    if (other != this && other.GroupName == GroupName)
                        other.IsChecked = false;
            base.OnChecked();
        }

        public override void Tap()
        {
            IsChecked = true;
        }
    }
}

namespace System.Windows.Media
{
    public class Brush : DependencyObject
    {
        public Transform RelativeTransform { get; set; }
    }

    public class VideoBrush : Brush
    {
        public void SetSource(Camera camera)
        {
            camera.Start();
        }
    }

    public class Transform : DependencyObject
    {
    }

    public class CompositeTransform : Transform
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Rotation { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}
