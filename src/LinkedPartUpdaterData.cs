using System.Collections.Generic;
using System.Windows.Controls;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;
using Welbetor.IA.iPCS.Platform.View.Graphic.FunctionLink.Control;
using Welbetor.IA.iPCS.Platform.View.Graphic.GenericName;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
	/// <summary>
	/// Carries the state for one linked part refresh: the instance being replaced, its replacement,
	/// the root panel and that panel's non-visual components.
	/// </summary>
	internal class LinkedPartUpdaterData
	{
		private Panel rootPanel;
		private GroupComponent originalLinkedPart;
		private GroupComponent updatedLinkedPart;
		private NonVisualComponentsData nonVisualComponentsData;
		private IComponentContainer container;

		public LinkedPartUpdaterData(Panel rootPanel, NonVisualComponentsData nonVisualComponentsData, GroupComponent originalLinkedPart, GroupComponent updatedLinkedPart)
		{
			this.rootPanel = rootPanel;
			this.nonVisualComponentsData = nonVisualComponentsData;
			this.originalLinkedPart = originalLinkedPart;
			this.updatedLinkedPart = updatedLinkedPart;
		}

		public GroupComponent OriginalLinkedPart
		{
			get { return this.originalLinkedPart; }
		}

		public GroupComponent UpdatedLinkedPart
		{
			get { return this.updatedLinkedPart; }
		}

		public Panel RootPanel
		{
			get { return this.rootPanel; }
		}

		public IComponentContainer Container
		{
			get { return this.container; }
			set { this.container = value; }
		}

		/// <summary>
		/// Size counts as changed only after the swap, and then either when the new instance
		/// differs from its stored original size or when the stored original size itself changed
		/// between the two versions.
		/// </summary>
		public bool IsSizeChanged
		{
			get
			{
				return this.IsOriginalInstanceReplaced && (this.IsMagnificationApplied() || this.IsOriginalSizeChanged());
			}
		}

        /// <summary>
        /// Verifies that the magnification is applied. 
        /// </summary>
        /// <returns>true or false depending upon condition</returns>
		private bool IsMagnificationApplied()
		{
			// False when the updated part has no LinkedPartInformation, so such parts never count
			// as magnified.
			bool retValue = false;

            // First checks whether it is possible to case the UpdatedLinkedPart information to LinkedPartInformation.
			LinkedPartInformation afterMagnificationLinkedPartInfo = this.updatedLinkedPart.Information as LinkedPartInformation;
            if (afterMagnificationLinkedPartInfo != null)
            {
                // If the above condition is true, then it checks whether the OriginalWidth and Width 
                // of UpdatedLinkedPart is not equal
                // or OriginalHeight and Height of UpdatedLinkedPart is not equal and return the result
                retValue = (afterMagnificationLinkedPartInfo.OriginalWidth != this.updatedLinkedPart.Width
                    || afterMagnificationLinkedPartInfo.OriginalHeight != this.updatedLinkedPart.Height);
            }

			return retValue;
		}
        /// <summary>
        /// Verifies whether the size is changed
        /// </summary>
        /// <returns>true or false depending upon condition</returns>
		private bool IsOriginalSizeChanged()
		{
			// Compares the stored original sizes of the two versions, not their current sizes, so
			// it detects a change in the linked part source rather than a user resize.
			bool retValue = false;

            // First checks whether it is possible to cast the OriginalLinkedPart information to LinkedPartInformation.
            LinkedPartInformation lpInfoOriginal = this.originalLinkedPart.Information as LinkedPartInformation;
            // Second checks whether it is possible to cast the UpdatedLinkedPart information to LinkedPartInformation.
            LinkedPartInformation lpInfoUpdated = this.updatedLinkedPart.Information as LinkedPartInformation;
            if (lpInfoOriginal != null && lpInfoUpdated != null)
            {
                // If the above condition is true, then it checks whether the OriginalWidth
                // of both LinkedPartInformation is not equal
                // or OriginalHeight of both LinkedPartInformation is not equal and return the result
                retValue = (lpInfoOriginal.OriginalWidth != lpInfoUpdated.OriginalWidth
                    || lpInfoOriginal.OriginalHeight != lpInfoUpdated.OriginalHeight);
            }

            return retValue;
		}

        /// <summary>
        ///  Verifies whether the Original Instance got Replaced or not.
        /// </summary>
		public bool IsOriginalInstanceReplaced
		{
			// Relies on the swap detaching the old instance and attaching the new one; before the
			// replacement step runs this is false.
			get { return this.originalLinkedPart.Parent == null && this.updatedLinkedPart.Parent != null; }
		}

		public bool IsRootPanelLinkedPart
		{
			get { return this.nonVisualComponentsData.IsRootPanelLinkedPart; }
		}

		public IList<DataLinkComponent> CurrentListDLC
		{
			get { return this.nonVisualComponentsData.CurrentListDLC; }
		}

		public FunctionLinkControl CurrentFLC
		{
			get { return this.nonVisualComponentsData.CurrentFLC; }
		}

		public GenericNameComponent CurrentGNC
		{
			get { return this.nonVisualComponentsData.CurrentGNC; }
		}
	}
}
