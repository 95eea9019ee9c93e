// Stand-ins for the non-visual components of the host graphic builder: data links with their
// modifiers, generic names with their binding sets, and function links. They keep what they are
// given.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataModel
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// The conditions of a modifier.
    /// </summary>
    public class Modifier
    {
        private readonly List<string> conditions = new List<string>();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<string> Conditions
        {
            get { return this.conditions; }
        }
    }

    /// <summary>
    /// A modifier of a data link, with the conditions set on it and on its group.
    /// </summary>
    public class DataLinkModifier
    {
        public string Name { get; set; }

        public Modifier Modifier { get; set; } = new Modifier();

        public Modifier GroupModifier { get; set; }
    }

    public class DataLinkModifiers : List<DataLinkModifier>
    {
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.DataLink
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
    using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName;

    /// <summary>
    /// Links the components of a panel to data.
    /// </summary>
    public class DataLinkComponent : FrameworkElement, INonVisualComponent
    {
        /// <summary>
        /// The modifiers attached to a component.
        /// </summary>
        public static readonly DependencyProperty DataLinkModifiers =
            DependencyProperty.RegisterAttached("DataLinkModifiers", typeof(DataModel.DataLinkModifiers), typeof(DataLinkComponent));

        private readonly List<Panel> registeredPanels = new List<Panel>();

        private Panel controlContainer;

        private GenericNameComponent genericName;

        public DataLinkComponent()
        {
        }

        public DataLinkComponent(Panel controlContainer, string name)
        {
            this.controlContainer = controlContainer;
            this.Name = name;
        }

        public static DataModel.DataLinkModifiers GetDataLinkModifiers(UIElement element)
        {
            return (DataModel.DataLinkModifiers)element.GetValue(DataLinkModifiers);
        }

        public static void SetDataLinkModifiers(UIElement element, DataModel.DataLinkModifiers value)
        {
            element.SetValue(DataLinkModifiers, value);
        }

        public void SetControlContainer(Panel container)
        {
            this.controlContainer = container;
        }

        public void SetGenericName(GenericNameComponent component)
        {
            this.genericName = component;
        }

        public void RegisterGenericNames(Panel panel)
        {
            if (!this.registeredPanels.Contains(panel))
            {
                this.registeredPanels.Add(panel);
            }
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public static class GenericNameSettings
    {
        /// <summary>
        /// Whether generic names are told apart by case.
        /// </summary>
        public static bool CaseSensitive { get; set; }
    }

    /// <summary>
    /// The value bound to a generic name.
    /// </summary>
    public class GNBinding
    {
        public GNBinding()
        {
        }

        public GNBinding(string genericName, string value)
        {
            this.GenericName = genericName;
            this.Value = value;
        }

        public string GenericName { get; set; }

        public string Value { get; set; }

        public GNBinding Clone()
        {
            return new GNBinding(this.GenericName, this.Value);
        }
    }

    /// <summary>
    /// A numbered set of bindings.
    /// </summary>
    public class BindingSet
    {
        private readonly List<GNBinding> bindings = new List<GNBinding>();

        public BindingSet()
        {
        }

        public BindingSet(int setNumber, string name, string comment)
        {
            this.SetNumber = setNumber;
            this.Name = name;
            this.Comment = comment;
        }

        public int SetNumber { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<GNBinding> Bindings
        {
            get { return this.bindings; }
        }

        public void RemoveBinding(string genericName)
        {
            StringComparison comparison = GenericNameSettings.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            this.bindings.RemoveAll(binding => string.Equals(binding.GenericName, genericName, comparison));
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
    using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.Common;

    /// <summary>
    /// The generic names of a component: its binding sets, and the names that they bind.
    /// </summary>
    public class GenericName
    {
        private readonly List<BindingSet> bindingSets = new List<BindingSet>();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<BindingSet> BindingSets
        {
            get { return this.bindingSets; }
        }

        /// <summary>
        /// Every name bound in a set, once each.
        /// </summary>
        public ICollection<string> GetGenericNames()
        {
            List<string> names = new List<string>();
            StringComparer comparer = GenericNameSettings.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            foreach (BindingSet set in this.bindingSets)
            {
                foreach (GNBinding binding in set.Bindings)
                {
                    if (!names.Exists(name => comparer.Equals(name, binding.GenericName)))
                    {
                        names.Add(binding.GenericName);
                    }
                }
            }

            return names;
        }

        public void AddSet(BindingSet set)
        {
            this.bindingSets.Add(set);
        }

        public GenericName Clone()
        {
            GenericName clone = new GenericName();
            foreach (BindingSet set in this.bindingSets)
            {
                BindingSet setClone = new BindingSet(set.SetNumber, set.Name, set.Comment);
                set.Bindings.ForEach(binding => setClone.Bindings.Add(binding.Clone()));
                clone.AddSet(setClone);
            }

            return clone;
        }
    }

    /// <summary>
    /// Holds the generic names of a panel; each component carries its own in an attached property.
    /// </summary>
    public class GenericNameComponent : FrameworkElement, INonVisualComponent, IDisposable
    {
        public static readonly DependencyProperty GenericNameProperty =
            DependencyProperty.RegisterAttached("GenericName", typeof(GenericName), typeof(GenericNameComponent));

        private Panel container;

        public static GenericName GetGenericName(UIElement element)
        {
            return (GenericName)element.GetValue(GenericNameProperty);
        }

        public static void SetGenericName(UIElement element, GenericName value)
        {
            element.SetValue(GenericNameProperty, value);
        }

        public void SetContainer(Panel panel)
        {
            this.container = panel;
        }

        public void Dispose()
        {
            this.container = null;
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.FunctionLink.Control
{
    using System.Windows;
    using System.Windows.Controls;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
    using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName;

    /// <summary>
    /// Links the functions of a panel; the panel carries it in an attached property.
    /// </summary>
    public class FunctionLinkControl : FrameworkElement, INonVisualComponent
    {
        public static readonly DependencyProperty FunctionLinkProperty =
            DependencyProperty.RegisterAttached("FunctionLink", typeof(FunctionLinkControl), typeof(FunctionLinkControl));

        private GenericNameComponent genericNameComponent;

        public static void SetFunctionLink(Panel panel, FunctionLinkControl value)
        {
            panel.SetValue(FunctionLinkProperty, value);
        }

        public void SetGenericNameComponent(GenericNameComponent component)
        {
            this.genericNameComponent = component;
        }
    }
}
