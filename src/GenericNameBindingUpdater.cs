using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName;
using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.Common;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Updates the new linkedpart instance's binding sets with the old ones.
    /// </summary>
    class GenericNameBindingUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// For every leaf of the new part, rebuilds its binding sets. A generic name that the
        /// original part also holds gets that original's bindings, matched by set number. A name
        /// unknown to the original keeps the new part's own binding, or gets an empty binding.
        /// </summary>
        public void Update(LinkedPartUpdaterData data)
        {
            //Extract generic name from the original linked part and put it in a dictionary for easy retrieval later
            IDictionary<string, GenericName.GenericName> genericNameDictionary = new Dictionary<string, GenericName.GenericName>(
                GenericNameSettings.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
            this.CreateGenericNamesTable(data.OriginalLinkedPart, genericNameDictionary);

            //Extract components that have generic name from the new linked part
            foreach (UIElement element in this.ExtractComponentFromLinkedPart(data.UpdatedLinkedPart))
            {
                GenericName.GenericName targetGenericName = GenericNameComponent.GetGenericName(element);
                if(targetGenericName != null)
                {
                    //Get all the generic names in the target component and store it in a collection
                    ICollection<string> targetGnKeys = targetGenericName.GetGenericNames();
                    // The clone is taken before the bindings are cleared. It is the only source of
                    // the new part's own bindings for names the original does not know.
                    GenericName.GenericName linkedPartGenericName = targetGenericName.Clone();
                    //Clear all the bindings on the target component
                    this.ClearAllBindings(targetGenericName);
                    //Clear all existing binding set
                    targetGenericName.BindingSets.Clear();
                    
                    //Set to hold binding sets of the target component
                    Dictionary<int, BindingSet> setNumberedTargetBindingsSetsDictionary = new Dictionary<int, BindingSet>();
                    //Set to hold binding sets of the Linkedpart component (A copy will be taken from it to fill the target)
                    Dictionary<int, BindingSet> setNumberedLinkedPartBindingsSetsDictionary = new Dictionary<int,BindingSet>();
                    
                    //The list can be added the moment a generic name is created but not bound.
                    List<String> notBoundTargetGenericName = new List<string>();

                    //Loop through all the target generic names
                    foreach(string targetGnKey in targetGnKeys)
                    {
                        //If the generic name exists on the the component used to instantiate the LinkedPart
                        if (genericNameDictionary.ContainsKey(targetGnKey))
                        {
                            //Extract the binding sets of that component
                            foreach (BindingSet setInCurrentComponent in genericNameDictionary[targetGnKey].BindingSets)
                            {
                                //Get the index of the binding set in the current component
                                int setIndex = setInCurrentComponent.SetNumber;
                                //Find out if the target component has the binding set
                                BindingSet setInTargetComponent = null;
                                // The target sets are indexed by SetNumber, so sets coming from
                                // several original names merge into one target set per number.
                                setNumberedTargetBindingsSetsDictionary.TryGetValue(setIndex, out setInTargetComponent);
                                //If Target component does not have the binding set create a new one.
                                if (setInTargetComponent == null)
                                {
                                    setInTargetComponent = new BindingSet(setIndex, string.Empty, string.Empty);
                                    setNumberedTargetBindingsSetsDictionary[setIndex] = setInTargetComponent;
                                    //Add the new binding set to the target component
                                    targetGenericName.AddSet(setInTargetComponent);
                                }

                                //Goto target component, look for the generic name stored in the current component.
                                //Copy it to the new binding
                                this.CopyBindings(setInCurrentComponent, setInTargetComponent, targetGnKey);
                            }
                        }
                        else
                        {
                            // These names are filled afterwards, either from the clone or with
                            // empty bindings.
                            notBoundTargetGenericName.Add(targetGnKey);
                        }
                    }

                    //If there are generic names that are not in the target component, we need to copy it from the LinkedPart 
                    if (notBoundTargetGenericName.Count > 0)
                    {
                        //Extract the binding sets of the linked part component
                        foreach (BindingSet setInCurrentComponent in linkedPartGenericName.BindingSets)
                        {
                            //Put it into a dictionary for easy retrieval
                            setNumberedLinkedPartBindingsSetsDictionary.Add(setInCurrentComponent.SetNumber, setInCurrentComponent);
                        }
                        //If there are no generic name on the target component at all
                        if (notBoundTargetGenericName.Count == targetGnKeys.Count)
                        {
                            //Get the binding sets index of the linked part
                            foreach(int setIndex in setNumberedLinkedPartBindingsSetsDictionary.Keys)
                            {
                                //Create a binding set for the current component
                                BindingSet setInTargetComponent = new BindingSet(setIndex, string.Empty, string.Empty);
                                setNumberedTargetBindingsSetsDictionary[setIndex] = setInTargetComponent;
                                //Add the new binding set to the target component
                                targetGenericName.AddSet(setInTargetComponent);
                            }
                        }

                        //Loop through all the generic name in the current component
                        foreach (string notBoundTargetGn in notBoundTargetGenericName)
                        {
                            //For every set in the target component
                            foreach (int setIndexInTarget in setNumberedTargetBindingsSetsDictionary.Keys)
                            {
                                //If the linkedpart has the same set number
                                if (setNumberedLinkedPartBindingsSetsDictionary.ContainsKey(setIndexInTarget))
                                {
                                    //Copy the binding from that set to the target component and put it in the type set
                                    this.CopyBindings(setNumberedLinkedPartBindingsSetsDictionary[setIndexInTarget], setNumberedTargetBindingsSetsDictionary[setIndexInTarget], notBoundTargetGn);
                                }
                                else
                                {
                                    //Simply create an empty binding
                                    setNumberedTargetBindingsSetsDictionary[setIndexInTarget].Bindings.Add(new GNBinding(notBoundTargetGn, string.Empty));
                                }
                            }
                        }
                    }
                }
            }
        }

        private IList<UIElement> ExtractComponentFromLinkedPart(GroupComponent groupComponent)
        {
            List<UIElement> elementList = new List<UIElement>();
            this.PopulateUIElement(groupComponent, elementList);
            return elementList;
        }

        /// <summary>
        /// Only leaves are collected; panels themselves are not included.
        /// </summary>
        private void PopulateUIElement(UIElement element, List<UIElement> elementList)
        {
            Panel panel = element as Panel;
            if (panel != null)
            {
                // Explode group
                foreach (UIElement e in panel.Children)
                {
                    this.PopulateUIElement(e, elementList);
                }
            }
            else
            {
                elementList.Add(element);
            }
        }

        #region Helper Methods

        /// <summary>
        /// When several leaves define the same generic name, the one with the most binding sets
        /// wins. On a tie, the first one found is kept. For example, a leaf with 3 sets replaces an
        /// earlier one with 2.
        /// </summary>
        private void CreateGenericNamesTable(UIElement element, IDictionary<string, GenericName.GenericName> genericNameTable)
        {
            Panel panel = element as Panel;
            if (panel != null)
            {
                // Explode group
                foreach (UIElement child in panel.Children)
                {
                    this.CreateGenericNamesTable(child, genericNameTable);
                }
            }
            else
            {
                GenericName.GenericName genericName = GenericNameComponent.GetGenericName(element);
                if (genericName != null)
                {
                    
                    foreach (string genericNameKey in genericName.GetGenericNames())
                    {
                        if (!genericNameTable.Keys.Contains(genericNameKey))
                        {
                            genericNameTable.Add(genericNameKey, genericName);
                        }
                        else if (genericNameTable[genericNameKey].BindingSets.Count < genericName.BindingSets.Count)
                        {
                            genericNameTable.Remove(genericNameKey);
                            genericNameTable.Add(genericNameKey, genericName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A clone is added so the new part does not share binding objects with the source. A
        /// missing source binding adds nothing.
        /// </summary>
        private void CopyBindings(BindingSet sourceBindingSet, BindingSet targetBindingSet, string name)
        {
            GNBinding sourceBinding = this.GetBindingValue(name, sourceBindingSet);
            if (sourceBinding != null)
            {
                targetBindingSet.Bindings.Add(sourceBinding.Clone());
            }
        }

        /// <summary>
        /// A name comparison follows GenericNameSettings.CaseSensitive. Only the first match is
        /// returned.
        /// </summary>
        private GNBinding GetBindingValue(string name, BindingSet set)
        {
            GNBinding bindingValue = null;
            StringComparison comparisonType = GenericNameSettings.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (GNBinding binding in set.Bindings)
            {
                if (name.Equals(binding.GenericName, comparisonType))
                {
                    bindingValue = binding;
                    break;
                }
            }
            return bindingValue;
        }

        private void ClearAllBindings(GenericName.GenericName genericName)
        {
            foreach (string name in genericName.GetGenericNames())
            {
                foreach (BindingSet linkedPartBindingSet in genericName.BindingSets)
                {
                    this.ClearLinkedPartBindings(linkedPartBindingSet, name);

                }
            }

        }

        private void ClearLinkedPartBindings(BindingSet linkedPartBindingSet, string name)
        {
            if (this.GetBindingValue(name, linkedPartBindingSet) != null)
            {
                linkedPartBindingSet.RemoveBinding(name);
            }
        }

        #endregion

    }
}
