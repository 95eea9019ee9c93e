using System.Windows.Controls;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Interfaces
{
    /// <summary>
    /// Hook that runs on an EDF file's main canvas during an update.
    /// </summary>
    public interface IPostProcessUpdateEdf
    {
        /// <summary>
        /// The post processing tasks of edf file during update process.
        /// </summary>
        void DoPostProcess(string edfFile, Canvas maincanvas);
    }
}
