using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;
using Welbetor.IA.iPCS.Platform.View.Graphic.FunctionLink.Control;
using System.ComponentModel;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;


namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Seperate Class to hold Nonvisual component of 1 Panel
    /// </summary>
    /// <remarks>
    /// One instance of this class contains the nonvisual components of one Panel
    /// </remarks>
	internal class NonVisualComponentsData
	{
        GenericNameComponent currentGNC = null;
        IList<DataLinkComponent> currentListDLC = null;
        private FunctionLinkControl currentFLC = null;
        private Panel rootPanel = null;
        private bool initialized = false;
        private bool temporaryDlcCreated = false;
        /// <summary>
        /// Name given to the temporary DataLinkComponent created for a linked part root panel
        /// without one.
        /// </summary>
        private readonly string DefaultDataLinkComponentName = "DataLink0";

        public NonVisualComponentsData(Panel rootPanel)
        {
            this.rootPanel = rootPanel;
            // Components are gathered on construction; the initialized flag keeps a second call
            // from searching again.
            this.InitializeNonVisualComponents();
        }

        public bool IsRootPanelLinkedPart
        {
            get
            {
                bool retValue = false;
                if (this.rootPanel != null)
                {
                    retValue = QueryLinkedParts.IsLinkedPartElement(this.rootPanel);
                }
                return retValue;
            }
        }

		public IList<DataLinkComponent> CurrentListDLC
		{
			get { return this.currentListDLC; }
		}

		public FunctionLinkControl CurrentFLC
		{
			get { return this.currentFLC; }
		}

		public GenericNameComponent CurrentGNC
		{
			get { return this.currentGNC; }
		}

        /// <summary>
        /// Method to Create NonVisual components for the received panel as the parameter.
        /// </summary>
		public void InitializeNonVisualComponents()
        {
            if (!this.initialized)
            {
                this.CreateNonVisualComponentList(rootPanel);
                this.initialized = true;
            }
        }

        /// <summary>
        /// Method to do the cleanup for the non visual components.
        /// </summary>
        public void CleanUp()
        {
            // Only linked part roots get temporary components, so cleanup is skipped for other
            // panels.
            if (this.IsRootPanelLinkedPart)
            {
                this.ClearComponentList();
            }
        }
		
        /// <summary>
        /// Method to create the nonvisual components for the received panel.
        /// </summary>
        /// <param name="rootPanel">Panel parameter</param>
        private void CreateNonVisualComponentList(Panel rootPanel)
        {
            // Cleared before and after setting design mode; the first call removes any previous
            // temporary components while the flag is still false.
            this.ClearComponentList();
            // In order to create the "virtual" DataLinkComponent at the initialization of RootPanel, 
            // even if the DataLinkComponent is not in the RootPanel in the designer.
            DesignerProperties.SetIsInDesignMode(rootPanel, true);

            this.ClearComponentList();

            // Search all components, GenericNameComponent, FunctionLinkControl, and DataLinkComponents.
            SearchForNonVisualComponents(rootPanel);

            // For Linked Part, a new DataLinkComponent will be created if not appears in the LinkedPart.
            if (currentListDLC != null)
            {
                //Need to Relink these nonvisual components
                foreach (DataLinkComponent nonVisualDLC in currentListDLC)
                {
                    nonVisualDLC.SetControlContainer(rootPanel);
                    nonVisualDLC.SetGenericName(currentGNC);
                }
            }
            else if (this.IsRootPanelLinkedPart)
            {
                // A linked part root without its own DataLinkComponent gets a temporary set of
                // components added as children of the root panel.
                this.CreateTemporaryDLC(rootPanel);
            }
        }
        private void CreateTemporaryDLC(Panel rootPanel)
        {
            // Created in design mode and wired together before being added to the panel.
            currentGNC = new GenericNameComponent();
            DesignerProperties.SetIsInDesignMode(currentGNC, true);

            currentFLC = new FunctionLinkControl();
            DesignerProperties.SetIsInDesignMode(currentFLC, true);

            currentFLC.SetGenericNameComponent(currentGNC);

            DataLinkComponent newDLC = new DataLinkComponent(rootPanel, DefaultDataLinkComponentName);
            DesignerProperties.SetIsInDesignMode(newDLC, true);

            newDLC.SetGenericName(currentGNC);
            currentListDLC = new List<DataLinkComponent>();
            currentListDLC.Add(newDLC);

            rootPanel.Children.Add(newDLC);
            rootPanel.Children.Add(currentGNC);
            rootPanel.Children.Add(currentFLC);
            this.temporaryDlcCreated = true;
        }
        /// <summary>
        /// Detaches the temporary components and unlinks them so the panel no longer references
        /// them; expects the list and FunctionLinkControl created by CreateTemporaryDLC.
        /// </summary>
        private void CleanupTemporaryDlc(Panel rootPanel)
        {
            rootPanel.Children.Remove(currentFLC);
            rootPanel.Children.Remove(currentGNC);
            rootPanel.Children.Remove(currentListDLC[0]);

            currentListDLC[0].SetGenericName(null);
            currentFLC.SetGenericNameComponent(null);

            currentListDLC[0] = null;
            this.temporaryDlcCreated = false;
        }

        /// <summary>
        /// Method to retreive the nonvisual components.
        /// </summary>
        /// <param name="rootPanel">Panel parameter</param>
        private void SearchForNonVisualComponents(Panel rootPanel)
        {
            foreach (UIElement childElement in rootPanel.Children)
            {
                if (childElement is INonVisualComponent)
                {
                    try
                    {
                        // Only the first GenericNameComponent and FunctionLinkControl are kept;
                        // every DataLinkComponent is collected.
                        if ((currentGNC == null) && (childElement is GenericNameComponent))
                        {
                            currentGNC = childElement as GenericNameComponent;
                            currentGNC.SetContainer(rootPanel);
                        }
                        else if (childElement is DataLinkComponent)
                        {
                            if (currentListDLC == null)
                            {
                                currentListDLC = new List<DataLinkComponent>();
                            }

                            currentListDLC.Add(childElement as DataLinkComponent);
                        }
                        else if ((currentFLC == null) && (childElement is FunctionLinkControl))
                        {
                            currentFLC = childElement as FunctionLinkControl;
                            FunctionLinkControl.SetFunctionLink(rootPanel, currentFLC);
                        }
                    }
                    catch (System.Reflection.AmbiguousMatchException ambigEx)
                    {
                        throw new LinkedPartException(ambigEx.Message, ambigEx);
                    }
                    catch (ArgumentNullException nullEx)
                    {
                        throw new LinkedPartException(nullEx.Message, nullEx);
                    }
                }
            }

            // Linked after the search, so a GenericNameComponent later in the child order is used too.
            if (currentFLC != null)
            {
                currentFLC.SetGenericNameComponent(currentGNC);
            }
        }
		
        /// <summary>
        /// Method to clear the non visual components.
        /// </summary>
        private void ClearComponentList()
        {
            // Only temporary components that CreateTemporaryDLC added are removed, and only once;
            // a panel's own components stay in it.
            if (this.temporaryDlcCreated)
            {
                CleanupTemporaryDlc(rootPanel);
            }

            currentListDLC = null;
            currentFLC = null;
            if (currentGNC != null)
            {
                // The GenericNameComponent is disposed here whether it was found in the panel or
                // created temporarily.
                currentGNC.Dispose();
                currentGNC = null;
            }
        }
	}

}
