/*
 * Carries data-link modifiers over when an original linked part instance is replaced. The updated
 * part's modifiers are first renamed to a default data-link component name throughout its tree.
 * Then, if the original carries modifiers with conditions, that modifier collection is set on the
 * updated group and generic names are registered again for each current data-link component.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataModel;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    class DataLinkModifierUpdater : ILinkedPartUpdater
    {
        public void Update(LinkedPartUpdaterData data)
        {
            // When the instance is not replaced, the updated part's modifiers are left exactly as
            // they are.
            if (data.IsOriginalInstanceReplaced)
            {
                this.CopyDataLinkModifiers(data);
            }
        }

        private void CopyDataLinkModifiers(LinkedPartUpdaterData data)
        {
            DataLinkModifiers userModifiers = null;

            // userModifiers is still null at this call, so the name comes from CurrentListDLC: its
            // first entry, or an empty string when the part is not the root panel and the list is
            // null.
            string defaultDLCName = this.GetDefaultDLCName(data, userModifiers);
            
            if (!string.IsNullOrEmpty(defaultDLCName))
            {
                this.UpdateDataLinkModiferNames(data.UpdatedLinkedPart, defaultDLCName);
            }
            
            // Runs after the renaming, so the original's collection set here replaces the renamed
            // collection on the updated group itself. Its children keep their renamed modifiers.
            if (this.HasUserUpdatedModifiers(data.OriginalLinkedPart, out userModifiers))
            {
                this.UpdateModifiers(data.UpdatedLinkedPart, userModifiers, data.CurrentListDLC);
            }
        }

        /// <summary>
        /// A null entry, or an entry with a null Modifier or GroupModifier, counts as having no
        /// conditions there.
        /// </summary>
        private bool HasUserUpdatedModifiers(GroupComponent linkPart, out DataLinkModifiers mods)
        {
            bool userHasUpdatedModifiers = false;

            // The out value is set even when the method returns false; a value that is not a
            // DataLinkModifiers reads as null.
            mods = linkPart.GetValue(DataLinkComponent.DataLinkModifiers) as DataLinkModifiers;

            if (mods != null)
            {
                // Only process if there are conditions
                foreach (DataLinkModifier mod in mods)
                {
                    // If there are conditions
                    if (mod != null && mod.Modifier != null && mod.Modifier.Conditions.Count > 0)
                    {
                        userHasUpdatedModifiers = true;
                        break;
                    }
                    // If there are group conditions
                    if (mod != null && mod.GroupModifier != null && mod.GroupModifier.Conditions.Count > 0)
                    {
                        userHasUpdatedModifiers = true;
                        break;
                    }
                }
            }

            return userHasUpdatedModifiers;
        }

        /// <summary>
        /// Updates the linkPart modifiers with the modifiers passed and re-registers the generic names
        /// </summary>
        /// <param name="linkedPartInUpdatedPanel"></param>
        /// <param name="modifiers"></param>
        /// <param name="currentListDLC"></param>
        private void UpdateModifiers(GroupComponent linkedPartInUpdatedPanel, DataLinkModifiers modifiers, IList<DataLinkComponent> currentListDLC)
        {
            // Write the user set modifiers onto the updated group
            linkedPartInUpdatedPanel.SetValue(DataLinkComponent.DataLinkModifiers, modifiers);
            // Make sure generic names are re-registered
            this.RegisterGenericNames(linkedPartInUpdatedPanel, currentListDLC);
        }

        private string GetDefaultDLCName(LinkedPartUpdaterData data, DataLinkModifiers modifiers)
        {
            string defaultDLCName = string.Empty;

            // Priority order: a root panel part always takes the first current component.
            // Otherwise the name comes from the first passed modifier, then the first current
            // component, and failing both an empty string, which skips renaming.
            if (data.IsRootPanelLinkedPart)
            {
                defaultDLCName = data.CurrentListDLC[0].Name;
            }
            else if (modifiers != null && modifiers.Count > 0)
            {
                defaultDLCName = modifiers[0].Name;
            }
            else if (data.CurrentListDLC != null)
            {
                defaultDLCName = data.CurrentListDLC[0].Name;
            }

            return defaultDLCName;
        }

        private void RegisterGenericNames(Panel updPanel, IList<DataLinkComponent> currentListDLC)
        {
            // A null list registers nothing.
            if (currentListDLC != null)
            {
                foreach (var currentListDLCObj in currentListDLC)
                {
                    currentListDLCObj.RegisterGenericNames(updPanel);
                }
            }
        }

        private void UpdateDataLinkModiferNames(UIElement element, string dlcName)
        {
            Panel linkPartPanel = element as Panel;

            // A panel renames its collection only when it holds exactly one modifier, then
            // recurses into its children; a leaf renames every modifier it holds. For example, a
            // group with two modifiers keeps both names, while a leaf with two gets both set to
            // dlcName.
            if (linkPartPanel != null)
            {
                DataLinkModifiers modifiers = element.GetValue(DataLinkComponent.DataLinkModifiers) as DataLinkModifiers;
                
                if (modifiers != null && modifiers.Count==1)
                {
                    modifiers[0].Name = dlcName;
                }
                
                foreach (UIElement childElement in linkPartPanel.Children)
                {
                    this.UpdateDataLinkModiferNames(childElement, dlcName);
                }
            }
            else
            {
                DataLinkModifiers modifiers = element.GetValue(DataLinkComponent.DataLinkModifiers) as DataLinkModifiers;
                if (modifiers != null)
                {
                    foreach (DataLinkModifier modifier in modifiers)
                    {
                        modifier.Name = dlcName;                        
                    }
                }
            }
        }
    }
}
