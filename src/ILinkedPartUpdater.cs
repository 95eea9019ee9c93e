namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Specifies the implementation a standard LinkedPartUpdater.
    /// </summary>
    /// <remarks>
    /// A LinkedPartUpdater object performs the intent of the our current
    /// 'Linked Part update' behavior.
    /// </remarks>
    internal interface ILinkedPartUpdater
    {
        /// <summary>
        /// Performs the update on the given LinkedPartUpdaterData.
        /// </summary>
        /// <param name="data">Data for the update task</param>
        void Update(LinkedPartUpdaterData data);
    }
}
