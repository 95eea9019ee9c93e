/*
 * Supplies the component iterator factory with LinkedPartIterator instances; each call walks the
 * given root at once, since the iterator does its whole scan in its constructor.
 */
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator
{
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;

    /// <summary>
    /// Provides concrete implementation to create LinkedPartIterator.
    /// </summary>
    public class LinkedPartIteratorProvider : IComponentIteratorProvider
    {
        #region IComponentIteratorProvider Members

        public IComponentIterator CreateIterator(System.Windows.UIElement rootElement)
        {
            return new LinkedPartIterator(rootElement);
        }

        #endregion
    }
}
