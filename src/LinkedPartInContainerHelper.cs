/*
 * Decides whether a linked part holds any child component that a given container type does not
 * support, and remembers each answer. ContainsUnsupportedComponent looks up or fills a cache kept
 * per container type and keyed by the linked part's name. It runs CheckUnsupportedComponent only
 * when that cache has no entry. IsCheckedAlready reads the same cache without computing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    internal class LinkedPartInContainerHelper
    {
        /// <summary>
        /// The outer key is the container type and the inner key is the linked part name, compared
        /// case-insensitively, so "Pump" and "PUMP" share one cached answer for each container
        /// type.
        /// </summary>
        private Dictionary<Type, Dictionary<string, bool>> linkedPartInContainerCache
            = new Dictionary<Type, Dictionary<string, bool>>();

        public bool ContainsUnsupportedComponent(GroupComponent linkedPart, Type containerType)
        {
            bool retValue = false;
            // A null part, or a part whose Information is not LinkedPartInformation, returns false
            // and is not cached.
            if (linkedPart != null)
            {
                LinkedPartInformation lpInfo = linkedPart.Information as LinkedPartInformation;
                if (lpInfo != null)
                {
                    string lpName = lpInfo.Name;
                    Dictionary<string, bool> lpCache = null;
                    if (!this.linkedPartInContainerCache.TryGetValue(containerType, out lpCache))
                    {
                        lpCache = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
                        this.linkedPartInContainerCache.Add(containerType, lpCache);
                    }

                    // The inner dictionary is created on first use for a type, so only the name
                    // lookup can miss here. The computed result is stored even when it is false.
                    if (!lpCache.TryGetValue(lpName, out retValue))
                    {
                        if (this.CheckUnsupportedComponent(linkedPart, containerType))
                        {
                            retValue = true;
                        }
                        lpCache.Add(lpName, retValue);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Returns true only if a result for this type and name pair is cached, with that result in
        /// isUnSupported; otherwise isUnSupported stays false.
        /// </summary>
        public bool IsCheckedAlready(Type containerType, string lpName, out bool isUnSupported)
        {
            isUnSupported = false;
            Dictionary<string, bool> lpCache = null;
            return (this.linkedPartInContainerCache.TryGetValue(containerType, out lpCache)
                && lpCache.TryGetValue(lpName, out isUnSupported));
        }

        private bool CheckUnsupportedComponent(GroupComponent linkedPart, Type containerType)
        {

            bool retValue = false;
            IComponentIterator excludeChildIterator =
                ComponentIteratorFactory.CreateIterator<IComponentIterator>(linkedPart);

            // Walks the children that the iterator yields and stops at the first one the container
            // type does not support.
            foreach (UIElement child in excludeChildIterator.AllChildren)
            {
                if (!Builder.Designer.ContainerSupportedHelper.IsComponentSupported(containerType, child))
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }
    }
}
