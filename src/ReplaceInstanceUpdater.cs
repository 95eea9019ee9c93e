using System;
using System.Windows.Controls;
using System.Windows.Media;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using System.Windows;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// LinkedPart Updater implementation to replace original instance of linked part with
    /// updated instance of linked part.
    /// </summary>
    /// <remarks>
    /// Implements <see cref="ILinkedPartUpdater"/> interface
    /// </remarks>
    internal class ReplaceInstanceUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// Swaps the original linked part for the updated one at the same place in its parent so
        /// the z-order is kept.
        /// </summary>
        public void Update(LinkedPartUpdaterData data)
        {
            Panel panel = VisualTreeHelper.GetParent(data.OriginalLinkedPart) as Panel;
            if (panel is GroupComponent)
            {
                (panel as GroupComponent).Replace(data.OriginalLinkedPart, data.UpdatedLinkedPart);
            }
            else
            {
                // Assumes the original part has a Panel parent; a null parent would fail here.
                int index = panel.Children.IndexOf(data.OriginalLinkedPart);
                panel.Children.RemoveAt(index);
                panel.Children.Insert(index, data.UpdatedLinkedPart);
            }
        }
    }
}
