/*
 * Pushes the original linked part's layer ID down to the updated part and to every element nested
 * inside it.
 */
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    #region LayerId Updater

    /// <summary>
    /// Update the new LinkedPart instance's layerID
    /// </summary>
    class LayerIdUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// Update the new LinkedPart instance's layerID
        /// </summary>
        /// <param name="data"></param>
        public void Update(LinkedPartUpdaterData data)
        {
            GroupComponent origLinkedPart = data.OriginalLinkedPart;

            // Read from the original's top-level group only; the IDs of the original's children
            // are not consulted.
            string layerID = ComponentProperties.GetLayerID(origLinkedPart);

            // A null or empty layer ID leaves the updated part untouched.
            if (!string.IsNullOrEmpty(layerID))
            {
                this.UpdateLayerId(data.UpdatedLinkedPart, layerID);
            }
        }

        /// <summary>
        /// Update the linkedPart's layerID
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="layerId"></param>
        private void UpdateLayerId(Panel panel, string layerId)
        {
            // Sets the ID on the panel itself and recurses through nested panels, so every group
            // and leaf at any depth ends up with the same value.
            ComponentProperties.SetLayerID(panel, layerId);
            foreach (System.Windows.UIElement child in panel.Children)
            {
                Panel childPanel = child as Panel;
                if (childPanel != null)
                {
                    this.UpdateLayerId(childPanel, layerId);
                }
                else
                {
                    ComponentProperties.SetLayerID(child, layerId);
                }
            }
        }
    }

    #endregion

}
