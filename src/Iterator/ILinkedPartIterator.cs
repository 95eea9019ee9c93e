namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;

    /// <summary>
    /// Specifies the interface for classes that iterates through graphic component
    /// to find the Linked Parts within.
    /// </summary>
    public interface ILinkedPartIterator : IComponentIterator
    {
        /// <summary>
        /// Gets the all Linked Parts.
        /// </summary>
        IEnumerable<GroupComponent> LinkedParts { get; }

        /// <summary>
        /// Gets the parent container in which a HierarchicalGroup is contained in.
        /// </summary>
        /// <param name="linkedPart">The Linked Part to be queried for.</param>
        /// <returns>
        /// Returns the parent container for the HierarchicalGroup provided.
        /// If there is none, it will return null.
        /// </returns>
        IComponentContainer GetParentContainer(GroupComponent linkedPart);
    }
}
