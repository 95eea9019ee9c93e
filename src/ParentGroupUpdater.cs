using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// LinkedPart Updater implementation to recursively update the size and position of 
    /// existing linked part's parent groups.
    /// </summary>
    /// <remarks>
    /// Implements <see cref="ILinkedPartUpdater"/> interface
    /// </remarks>
    internal class ParentGroupUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// Method to update parent group of linked part when
        /// linked part is loaded for the first time and everytime linked part is updated.
        /// </summary>
        /// <param name="data">LinkedPartUpdaterData parameter</param>
        public void Update(LinkedPartUpdaterData data)
        {
            // Runs only after the replacement updater has swapped instances, because it starts
            // from the updated part's parent.
            if (data.IsSizeChanged && data.IsOriginalInstanceReplaced) //for magnification and external changes
            {
                this.UpdateParentGroup(data.UpdatedLinkedPart);            
            }
        }

        private void UpdateParentGroup (GroupComponent group)
        {
                GroupComponent parentGC = VisualTreeHelper.GetParent(group) as GroupComponent;
            bool isLegacy = GroupComponentHelper.IsLegacyControl(group);
            // Stops at linked part groups so their own layout is not refitted.
            if (parentGC != null && !(QueryLinkedParts.IsLinkedPartElement(parentGC)))//if parent gc is not lp
                {
                    double currentLeft = Canvas.GetLeft(parentGC);
                    double currentTop = Canvas.GetTop(parentGC);
                // For legacy groups the offset that the render transform has about the centre is
                // added to left and top to keep the group in place, and the transform is then removed.
                if (isLegacy) //if group is legacy, an additional offset added to calculate the adjusted L/T
                {
                    Point offset = TransformsHelper.CalculateTransformAdjustment(new Size(parentGC.Width, parentGC.Height),
                        new Point(0.5, 0.5), parentGC.RenderTransform, Transform.Identity);
                    //Remove render transform and RenderTransform Components to get the right initial values as left and top
                    parentGC.SetValue(UIElement.RenderTransformProperty, DependencyProperty.UnsetValue);
                    currentLeft += offset.X;
                    currentTop += offset.Y;
                }
                        // Design mode is set before regrouping the parent, so that the group is
                        // refitted around its changed child.
                        System.ComponentModel.DesignerProperties.SetIsInDesignMode(parentGC, true);
                        List<UIElement> gcComponent = GroupComponentHelper.GetAllComponentsOnGroupComponent(parentGC);
                        GroupComponentHelper.Ungroup(parentGC);
                        GroupComponentHelper.Group(gcComponent, parentGC);
                        Canvas.SetLeft(parentGC, currentLeft);
                        Canvas.SetTop(parentGC, currentTop);
                        // Repeats for the next enclosing group so every level is refitted to the
                        // new size.
                        UpdateParentGroup(parentGC);
                    }
                }            
    }
}
