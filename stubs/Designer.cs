// Stand-ins for the designer of the host graphic builder: its designers, helpers, groups,
// component properties, connection points and component iterators. They hold what they are
// given and do the plain work that the linked part library asks of them.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;

    /// <summary>
    /// A component that holds other components, such as a container placed by the user.
    /// </summary>
    public interface IComponentContainer
    {
        IEnumerable Components { get; }
    }

    /// <summary>
    /// A designer: a root canvas with the panels registered on it.
    /// </summary>
    public interface IDesignerSurface
    {
        Panel Surface { get; }

        Canvas RootCanvas { get; set; }

        void Register(Canvas rootCanvas, Panel panel);
    }

    /// <summary>
    /// Keeps the open designers.
    /// </summary>
    public sealed class DesignerManager
    {
        private static readonly DesignerManager instance = new DesignerManager();

        private readonly List<IDesignerSurface> designers = new List<IDesignerSurface>();

        public static DesignerManager Instance
        {
            get { return instance; }
        }

        public bool HasDesigner(Panel panel)
        {
            return this.designers.Exists(designer => designer.RootCanvas != null
                && (designer.RootCanvas == panel || designer.RootCanvas.Children.Contains(panel)));
        }

        public IDesignerSurface CreateDesigner()
        {
            IDesignerSurface designer = new DesignerSurface();
            this.designers.Add(designer);
            return designer;
        }

        public void RemoveDesigner(IDesignerSurface designer)
        {
            if (designer.RootCanvas != null)
            {
                designer.RootCanvas.Children.Clear();
            }

            this.designers.Remove(designer);
        }

        private class DesignerSurface : IDesignerSurface
        {
            public Panel Surface
            {
                get { return this.RootCanvas; }
            }

            public Canvas RootCanvas { get; set; }

            public void Register(Canvas rootCanvas, Panel panel)
            {
                rootCanvas.Children.Add(panel);
            }
        }
    }

    /// <summary>
    /// Tells the kinds of components apart.
    /// </summary>
    public static class DesignerHelper
    {
        public static bool IsGroup(object component)
        {
            return component is IGroup;
        }

        /// <summary>
        /// True for an element that is drawn, that is, any element but a non-visual component.
        /// </summary>
        public static bool IsVisual(object component)
        {
            return component is UIElement && !(component is INonVisualComponent);
        }

        public static bool ContainsAttribute(object component, Attribute attribute)
        {
            return TypeDescriptor.GetAttributes(component).Contains(attribute);
        }
    }

    /// <summary>
    /// Works with render transforms.
    /// </summary>
    public static class TransformsHelper
    {
        /// <summary>
        /// How far the top left corner of the bounds of an element of the given size moves when its
        /// transform about the relative origin is changed from one transform to the other.
        /// </summary>
        public static Point CalculateTransformAdjustment(Size size, Point origin, Transform from, Transform to)
        {
            Rect fromBounds = TransformedBounds(size, origin, from);
            Rect toBounds = TransformedBounds(size, origin, to);
            return new Point(fromBounds.Left - toBounds.Left, fromBounds.Top - toBounds.Top);
        }

        private static Rect TransformedBounds(Size size, Point origin, Transform transform)
        {
            Point center = new Point(size.Width * origin.X, size.Height * origin.Y);
            Matrix matrix = Matrix.Identity;
            matrix.Translate(-center.X, -center.Y);
            matrix.Append(transform == null ? Matrix.Identity : transform.Value);
            matrix.Translate(center.X, center.Y);
            Rect bounds = new Rect(size);
            bounds.Transform(matrix);
            return bounds;
        }
    }

    /// <summary>
    /// Tells which components a kind of container accepts. This stand-in knows no container
    /// kinds of the host, so every container accepts every component.
    /// </summary>
    public static class ContainerSupportedHelper
    {
        public static bool IsComponentSupported(Type containerType, UIElement component)
        {
            return true;
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Commands
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public enum SortingOrder
    {
        NormalOrder,
        InvertedOrder
    }

    /// <summary>
    /// Orders elements by Z-index, lowest first, or highest first in inverted order.
    /// </summary>
    public class ZIndexComparer : IComparer<UIElement>
    {
        private readonly SortingOrder order;

        public ZIndexComparer(SortingOrder order)
        {
            this.order = order;
        }

        public int Compare(UIElement x, UIElement y)
        {
            int result = Panel.GetZIndex(x).CompareTo(Panel.GetZIndex(y));
            return this.order == SortingOrder.InvertedOrder ? -result : result;
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A component that groups others.
    /// </summary>
    public interface IGroup
    {
        IEnumerator Components { get; }
    }

    /// <summary>
    /// A component that is not drawn, such as a data link.
    /// </summary>
    public interface INonVisualComponent
    {
    }

    /// <summary>
    /// A component that hosts a Windows Forms control.
    /// </summary>
    public interface IWindowsFormsHost
    {
        object Control { get; }
    }

    /// <summary>
    /// Marks a component that must not be resized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CancelResizeAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a component that keeps its aspect ratio when resized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AutomaticResizeBasedOnRatioAttribute : Attribute
    {
    }

    public static class ZIndexDefinitions
    {
        public const int DefaultZIndex = 0;
    }

    /// <summary>
    /// A group of components, fitted around them. Resizing the group scales what it holds.
    /// </summary>
    public class GroupComponent : Canvas, IGroup
    {
        private bool fitting;

        public object Information { get; set; }

        public string DisplayName { get; set; }

        IEnumerator IGroup.Components
        {
            get { return this.Children.GetEnumerator(); }
        }

        /// <summary>
        /// Adds the components, given in the parent's coordinates, and fits the group around them.
        /// </summary>
        public void Register(IEnumerator components)
        {
            List<FrameworkElement> elements = new List<FrameworkElement>();
            double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
            while (components.MoveNext())
            {
                FrameworkElement element = (FrameworkElement)components.Current;
                elements.Add(element);
                left = Math.Min(left, Position(GetLeft(element)));
                top = Math.Min(top, Position(GetTop(element)));
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                right = Math.Max(right, Position(GetLeft(element)) + Length(element.Width, element.DesiredSize.Width));
                bottom = Math.Max(bottom, Position(GetTop(element)) + Length(element.Height, element.DesiredSize.Height));
            }

            if (elements.Count == 0)
            {
                return;
            }

            foreach (FrameworkElement element in elements)
            {
                SetLeft(element, Position(GetLeft(element)) - left);
                SetTop(element, Position(GetTop(element)) - top);
                this.Children.Add(element);
            }

            SetLeft(this, left);
            SetTop(this, top);
            this.fitting = true;
            this.Width = right - left;
            this.Height = bottom - top;
            this.fitting = false;
        }

        /// <summary>
        /// Takes the drawn components out of the group, each placed in the parent's coordinates.
        /// </summary>
        public void UnRegister()
        {
            double left = Position(GetLeft(this));
            double top = Position(GetTop(this));
            List<UIElement> elements = new List<UIElement>();
            foreach (UIElement element in this.Children)
            {
                if (DesignerHelper.IsVisual(element))
                {
                    elements.Add(element);
                }
            }

            foreach (UIElement element in elements)
            {
                this.Children.Remove(element);
                SetLeft(element, Position(GetLeft(element)) + left);
                SetTop(element, Position(GetTop(element)) + top);
            }
        }

        /// <summary>
        /// Puts a component in the place of another.
        /// </summary>
        public void Replace(UIElement oldComponent, UIElement newComponent)
        {
            int index = this.Children.IndexOf(oldComponent);
            this.Children.RemoveAt(index);
            this.Children.Insert(index, newComponent);
        }

        /// <summary>
        /// A width or height changed from one set value to another scales the children on that axis.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            bool horizontal = e.Property == WidthProperty;
            if (!this.fitting && (horizontal || e.Property == HeightProperty) && (double)e.OldValue > 0 && (double)e.NewValue > 0)
            {
                double ratio = (double)e.NewValue / (double)e.OldValue;
                DependencyProperty position = horizontal ? LeftProperty : TopProperty;
                DependencyProperty length = horizontal ? WidthProperty : HeightProperty;
                foreach (UIElement element in this.Children)
                {
                    Scale(element, position, ratio);
                    Scale(element, length, ratio);
                }
            }
        }

        private static void Scale(UIElement element, DependencyProperty property, double ratio)
        {
            if (!double.IsNaN((double)element.GetValue(property)))
            {
                element.SetValue(property, (double)element.GetValue(property) * ratio);
            }
        }

        private static double Position(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        private static double Length(double value, double actualValue)
        {
            return double.IsNaN(value) ? actualValue : value;
        }
    }

    /// <summary>
    /// Properties that the designer attaches to components.
    /// </summary>
    public static class ComponentProperties
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(ComponentProperties));

        public static readonly DependencyProperty LayerIDProperty =
            DependencyProperty.RegisterAttached("LayerID", typeof(string), typeof(ComponentProperties));

        public static string GetName(UIElement element)
        {
            return (string)element.GetValue(NameProperty);
        }

        public static void SetName(UIElement element, string value)
        {
            element.SetValue(NameProperty, value);
        }

        public static string GetLayerID(UIElement element)
        {
            return (string)element.GetValue(LayerIDProperty);
        }

        public static void SetLayerID(UIElement element, string value)
        {
            element.SetValue(LayerIDProperty, value);
        }
    }

    /// <summary>
    /// A window, kept out of sight, in which panels are laid out to be rendered as images.
    /// </summary>
    public interface IImageGeneratorWindow
    {
        void OpenWindow();

        void AddComponent(Panel component);

        void RemoveComponent(Panel component);
    }

    public static class ImageGeneratorWindowFactory
    {
        public static IImageGeneratorWindow CreateImageGeneratorWindow()
        {
            return new ImageGeneratorWindow();
        }

        private class ImageGeneratorWindow : Window, IImageGeneratorWindow
        {
            private readonly Canvas canvas = new Canvas();

            public ImageGeneratorWindow()
            {
                this.Content = this.canvas;
                this.WindowStyle = WindowStyle.None;
                this.ShowInTaskbar = false;
                this.ShowActivated = false;
                this.SizeToContent = SizeToContent.WidthAndHeight;
                this.Left = -32000;
                this.Top = -32000;
            }

            public void OpenWindow()
            {
                this.Show();
            }

            public void AddComponent(Panel component)
            {
                this.canvas.Children.Add(component);
                this.UpdateLayout();
            }

            public void RemoveComponent(Panel component)
            {
                this.canvas.Children.Remove(component);
            }
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component.Connector
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// A point of a component to which connectors attach.
    /// </summary>
    public class ConnectionPointInformation
    {
        public Guid Guid { get; set; }
    }

    public class ConnectionPointCollection : List<ConnectionPointInformation>
    {
    }

    /// <summary>
    /// A line that joins two connection points.
    /// </summary>
    public interface IConnector
    {
        Guid FirstConnectionPointGuid { get; set; }

        Guid SecondConnectionPointGuid { get; set; }
    }

    public static class ConnectorProperties
    {
        public static readonly DependencyProperty ConnectionPointsProperty =
            DependencyProperty.RegisterAttached("ConnectionPoints", typeof(ConnectionPointCollection), typeof(ConnectorProperties));

        public static ConnectionPointCollection GetConnectionPoints(UIElement element)
        {
            return (ConnectionPointCollection)element.GetValue(ConnectionPointsProperty);
        }

        public static void SetConnectionPoints(UIElement element, ConnectionPointCollection value)
        {
            element.SetValue(ConnectionPointsProperty, value);
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;

    /// <summary>
    /// Lists the components under a root.
    /// </summary>
    public interface IComponentIterator
    {
        IEnumerable<UIElement> AllChildren { get; }
    }

    /// <summary>
    /// Makes an iterator of one kind.
    /// </summary>
    public interface IComponentIteratorProvider
    {
        IComponentIterator CreateIterator(UIElement rootElement);
    }

    /// <summary>
    /// Makes iterators by the kind asked for, through the provider registered for that kind; the
    /// plain IComponentIterator lists every element under the root.
    /// </summary>
    public static class ComponentIteratorFactory
    {
        private static readonly Dictionary<Type, Type> providers = new Dictionary<Type, Type>();

        public static void RegisterIterator<TIterator, TProvider>()
            where TIterator : IComponentIterator
            where TProvider : IComponentIteratorProvider, new()
        {
            lock (providers)
            {
                providers[typeof(TIterator)] = typeof(TProvider);
            }
        }

        public static T CreateIterator<T>(UIElement rootElement)
            where T : IComponentIterator
        {
            Type providerType;
            lock (providers)
            {
                providers.TryGetValue(typeof(T), out providerType);
            }

            if (providerType == null)
            {
                return (T)(IComponentIterator)new ComponentIterator(rootElement);
            }

            IComponentIteratorProvider provider = (IComponentIteratorProvider)Activator.CreateInstance(providerType);
            return (T)provider.CreateIterator(rootElement);
        }

        private class ComponentIterator : IComponentIterator
        {
            private readonly List<UIElement> allChildren = new List<UIElement>();

            public ComponentIterator(UIElement rootElement)
            {
                this.Collect(rootElement);
            }

            public IEnumerable<UIElement> AllChildren
            {
                get { return this.allChildren; }
            }

            private void Collect(UIElement parent)
            {
                IEnumerator children = null;
                if (parent is IComponentContainer)
                {
                    children = ((IComponentContainer)parent).Components.GetEnumerator();
                }
                else if (parent is IGroup)
                {
                    children = ((IGroup)parent).Components;
                }
                else if (parent is Panel)
                {
                    children = ((Panel)parent).Children.GetEnumerator();
                }

                while (children != null && children.MoveNext())
                {
                    UIElement child = children.Current as UIElement;
                    if (child != null)
                    {
                        this.allChildren.Add(child);
                        this.Collect(child);
                    }
                }
            }
        }
    }
}
