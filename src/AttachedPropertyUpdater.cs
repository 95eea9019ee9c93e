using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    #region Attached Property Updater

    /// <summary>
    /// Update the new LinkedPart instance's attached property
    /// </summary>
    class AttachedPropertyUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// Properties listed here are never copied by this updater. Position is set by
        /// AppearanceUpdater, and the layer ID and data-link modifiers have updaters of their own.
        /// </summary>
        private IList<DependencyProperty> excludeAttachedPropertyList = new List<DependencyProperty>();

        /// <summary>
        /// AttachedPropertyUpdater Constructor
        /// </summary>
        public AttachedPropertyUpdater()
        {
            // The exclusion list is filled per instance, so every updater starts from the same
            // four entries.
            this.InitializeAttachedPropertyExcludeList();
        }

        /// <summary>
        /// Initialize the attached property exclusion list
        /// </summary>
        private void InitializeAttachedPropertyExcludeList()
        {
            this.excludeAttachedPropertyList.Clear();

            this.excludeAttachedPropertyList.Add(DataLinkComponent.DataLinkModifiers);
            this.excludeAttachedPropertyList.Add(Canvas.LeftProperty);
            this.excludeAttachedPropertyList.Add(Canvas.TopProperty);
            this.excludeAttachedPropertyList.Add(ComponentProperties.LayerIDProperty);
        }

        /// <summary>
        /// Update the new LinkedPart instance's attached property
        /// </summary>
        /// <param name="data"></param>
        public void Update(LinkedPartUpdaterData data)
        {
            GroupComponent origLinkedPart = data.OriginalLinkedPart;
            GroupComponent updLinkedPart = data.UpdatedLinkedPart;

            // Get the locally set attached properties and apply to the new linked part instance.
            foreach (PropertyDescriptor propertyDescriptor in this.GetLocallySetAttachedProperties(origLinkedPart))
            {
                propertyDescriptor.SetValue(updLinkedPart, propertyDescriptor.GetValue(origLinkedPart));
            }
        }

        /// <summary>
        /// Get the locally set attached properties
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private PropertyDescriptorCollection GetLocallySetAttachedProperties(DependencyObject component)
        {
            List<PropertyDescriptor> propertyDescriptorList = new List<PropertyDescriptor>();

            // SetValues limits the descriptors to properties that currently have a value.
            // IsLocallySet still narrows that to local values only.
            var propertyFilter = new PropertyFilterAttribute(PropertyFilterOptions.Valid | PropertyFilterOptions.SetValues);
            PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(component, new Attribute[] { propertyFilter });

            if (propertyDescriptors != null)
            {
                foreach (PropertyDescriptor propertyDescriptor in propertyDescriptors)
                {
                    DependencyPropertyDescriptor dpDescriptor = DependencyPropertyDescriptor.FromProperty(propertyDescriptor);

                    // FromProperty returns null for CLR-only properties, and those are skipped.
                    if (dpDescriptor != null &&
                       this.IsWriteableAttachedProperty(dpDescriptor) &&
                       this.IsLocallySet(component, dpDescriptor.DependencyProperty) &&
                       !this.IsInExcludeList(dpDescriptor.DependencyProperty))
                    {
                        propertyDescriptorList.Add(propertyDescriptor);
                    }
                }
            }

            return new PropertyDescriptorCollection(propertyDescriptorList.ToArray());
        }

        /// <summary>
        /// Check if the descriptor is a writable attached property.
        /// </summary>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        private bool IsWriteableAttachedProperty(DependencyPropertyDescriptor descriptor)
        {
            return (descriptor.IsAttached && !descriptor.IsReadOnly);
        }

        /// <summary>
        /// Check if the dependency property is locally set
        /// </summary>
        /// <param name="component"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        private bool IsLocallySet(DependencyObject component, DependencyProperty property)
        {
            return DependencyPropertyHelper.GetValueSource(component, property).BaseValueSource == BaseValueSource.Local;
        }

        /// <summary>
        /// Check if the component is part of the attached property exclusion list
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        private bool IsInExcludeList(DependencyProperty property)
        {
            return this.excludeAttachedPropertyList.Contains(property);
        }
    }

    #endregion

}
