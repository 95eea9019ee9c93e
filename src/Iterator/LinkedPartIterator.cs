/*
 * Walks a graphic element tree once, at construction, and records every element it meets in a flat
 * list. It also maps each linked part to the nearest enclosing component container. The
 * constructor picks an enumerator for the root from its type, then GetElementsRecursively descends
 * through plain groups and containers. A linked part is recorded but not descended by this walk;
 * its contents come instead from an iterator built by ComponentIteratorFactory. Both results are
 * exposed only through explicit ILinkedPartIterator and IComponentIterator members, so callers
 * must hold the object through those interfaces.
 */
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator
{
    using System.Collections;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;

    /// <summary>
    /// Iterates through a graphic document and find the Linked Parts 
    /// within. 
    /// </summary>
    internal class LinkedPartIterator : ILinkedPartIterator
    {
        /// <summary>
        /// Every element met during the walk, in visiting order; the root itself is not included.
        /// </summary>
        private List<System.Windows.UIElement> AllChildren
        {
            get;
            set;
        }

        /// <summary>
        /// Maps each linked part to the container it was found in, or to null when no container
        /// encloses it below the root. Dictionary.Add throws if the same linked part is met twice.
        /// </summary>
        private Dictionary<GroupComponent, IComponentContainer> LinkedParts
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the LinkedPartIterator class with 
        /// a graphic document loaded.
        /// </summary>
        /// <param name="rootCanvas">
        /// The canvas representing the graphic document.
        /// </param>
        public LinkedPartIterator(System.Windows.UIElement rootCanvas)
        {
            AllChildren = new List<System.Windows.UIElement>();
            LinkedParts = new Dictionary<GroupComponent, IComponentContainer>();
            IEnumerator enumerator = GetEnumerator(rootCanvas);
            if (null != enumerator)
            {
                // The root is passed with a null parent even when it is itself a container, so
                // linked parts directly under the root map to null.
                GetElementsRecursively(enumerator, null);
            }
        }

        /// <summary>
        /// Returns the children enumerator for a container, a group or a Canvas, checked in that
        /// order; any other element yields null and the walk is skipped.
        /// </summary>
        private static IEnumerator GetEnumerator(System.Windows.UIElement parent)
        {
            IEnumerator enumerator = null;
            IComponentContainer containerParent = parent as IComponentContainer;
            if (null != containerParent)
            {
                return containerParent.Components.GetEnumerator();
            }
            
            IGroup groupComponentParent = parent as IGroup;
            if (null != groupComponentParent)
            {
                return groupComponentParent.Components;
            }

            System.Windows.Controls.Canvas canvasParent = parent as System.Windows.Controls.Canvas;
            if (null != canvasParent)
            {
                enumerator = canvasParent.Children.GetEnumerator();
            }

            return enumerator;
        }

        private void GetElementsRecursively(IEnumerator elementEnumerator, IComponentContainer parentContainer)
        {
            while (true == elementEnumerator.MoveNext())
            {
                System.Windows.UIElement component = elementEnumerator.Current as System.Windows.UIElement;
                
                AllChildren.Add(component);

                IGroup groupComponentInContainer = component as IGroup;
                if (null != groupComponentInContainer)
                {
                    if (true == QueryLinkedParts.IsLinkedPartElement(groupComponentInContainer as System.Windows.UIElement))
                    {
                        LinkedParts.Add(
                            groupComponentInContainer as GroupComponent, parentContainer);
                        // Non-recursive diving into the linked parts within the 'linked parts'.
                        IComponentIterator iterator
                            = ComponentIteratorFactory.CreateIterator<IComponentIterator>(component);
                        // The linked part's contents still go into AllChildren, but linked parts
                        // nested inside it are not added to LinkedParts.
                        AllChildren.AddRange(iterator.AllChildren);
                    }
                    else
                    {
                        // Plain groups pass on the current parent container, so a linked part
                        // inside a group inside container C still maps to C.
                        GetElementsRecursively(groupComponentInContainer.Components, parentContainer);
                    }
                }
                else
                {
                    IComponentContainer container = component as IComponentContainer;
                    if (null != container)
                    {
                        // A container becomes the parent for everything found beneath it.
                        GetElementsRecursively(container.Components.GetEnumerator(), container);
                    }
                }
            }
        }

        #region ILinkedPartIterator Members
        IEnumerable<GroupComponent> ILinkedPartIterator.LinkedParts
        {
            get
            {
                return LinkedParts.Keys;
            }
        }

        /// <summary>
        /// Returns null both for a top-level linked part and for one this iterator never recorded.
        /// </summary>
        IComponentContainer ILinkedPartIterator.GetParentContainer(GroupComponent linkedPart)
        {
            IComponentContainer value = null;
            if (null != linkedPart)
            {
                LinkedParts.TryGetValue(linkedPart, out value);
            }

            return value;
        }
        #endregion

        #region IComponentIterator Members

        IEnumerable<System.Windows.UIElement> IComponentIterator.AllChildren
        {
            get
            {
                return AllChildren;
            }
        }

        #endregion
    }
}
