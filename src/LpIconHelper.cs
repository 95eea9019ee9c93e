using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileSystem;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{

    /// <summary>
    /// Helper class to generate and save Linked Part icons
    /// </summary>
    public class LpIconHelper
    {
        /// <summary>
        /// The icon sits beside the part file with the same name and this extension.
        /// </summary>
        private static readonly string ICON_FILE_EXTENSION = ".png";

        /// <summary>
        /// Generate the linked part icon
        /// </summary>
        /// <param name="lpFullPathName">Full path to the linked part file</param>
        /// <param name="target">Linked part object</param>
        /// <returns>True if successful</returns>
        /// <exception cref="GraphicSystemException">Failed to generate icon</exception>
        public static bool UpdateLinkedPartIcon(Uri lpFullPathName, Panel target)
        {
            // validate arguments
            if (lpFullPathName == null)
            {
                throw new ArgumentNullException("lpFullPathName");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // The panel is copied through XAML so that registering it with a dummy designer,
            // resizing and changing alignment leave the caller's panel untouched.
            Panel clonedPanel = CloneObject(target) as Panel;
            IDesignerSurface designer = null;
            if (!DesignerManager.Instance.HasDesigner(clonedPanel))
            {
                designer = CreateDummyDesigner(clonedPanel);
            }

            bool retstatus = true;
            try
            {
                // designer is set only when the copy has no designer, which a new copy is expected not
                // to have; otherwise this line would pass null.
                BitmapSource newBitmap = GetImageSourceFromVisual(designer.Surface, clonedPanel);

                //we are done, save the icon file to disk
                if (newBitmap == null)
                {
                    //no visual content, so delete existing icon (if any)
                    retstatus = DeleteExistingIcon(lpFullPathName.LocalPath);
                }
                else
                {
                    //save icon
                    SaveIconFile(lpFullPathName.LocalPath, newBitmap);
                }
            }
            finally
            {
                //clean up dummy designer, also when saving the icon fails
                if (designer != null)
                {
                    RemoveDummyDesigner(designer, clonedPanel);
                    designer = null;
                }
                GroupComponentHelper.Dispose(clonedPanel);
            }
            return retstatus;
        }

        /// <summary>
        /// Deep clone a panel object
        /// </summary>
        /// <param name="target">The panel object</param>
        /// <returns>A deep copy clone of the object</returns>
        private static object CloneObject(object target)
        {
            // Round-trip through XAML: anything XAML serialization does not write is not carried
            // into the copy.
            return XamlParser.Load(XmlReader.Create(new StringReader(XamlParser.Save(target))));
        }

        /// <summary>
        /// Remove the dummy designer
        /// </summary>
        /// <param name="dummyDesigner">Dummy designer surface</param>
        /// <param name="panel">Parent/Root panel of the dummy designer</param>        
        private static void RemoveDummyDesigner(IDesignerSurface dummyDesigner, Panel panel)
        {
            DesignerManager.Instance.RemoveDesigner(dummyDesigner);
        }

        /// <summary>
        /// Create a dummy designer
        /// </summary>
        /// <param name="panel">Parent/Root panel of the dummy designer</param>        
        /// <returns>New dummy designer object.</returns>
        private static IDesignerSurface CreateDummyDesigner(Panel panel)
        {
            IDesignerSurface dummyDesigner = DesignerManager.Instance.CreateDesigner();

            //use a dummy canvas as some methods require panel.Children to exist.
            Canvas canvas = new Canvas();
            // The canvas takes the panel's size so the surface matches the area being drawn.
            canvas.Width = panel.Width;
            canvas.Height = panel.Height;
            dummyDesigner.RootCanvas = canvas;
            dummyDesigner.Register(canvas, panel);

            return dummyDesigner;
        }

        /// <summary>
        /// Return a bitmap of the visual
        /// </summary>
        /// <param name="designerSurface">Dummy designer </param>
        /// <param name="panel">The panel control to take snapshot</param>
        /// <returns>BitmapSource</returns>
        private static BitmapSource GetImageSourceFromVisual(Panel designerSurface, Panel panel)
        {
            // Returns null for an empty panel, which the caller reads as "delete the icon".
            if (panel.Children.Count == 0)
            {
                return null;
            }

            //Canvas and Bitmao cannot be empty
            if (panel.Height < 1)
            {
                panel.Height = 1;
            }
            if (panel.Width < 1)
            {
                panel.Width = 1;
            }

            //Canvas must start at origin
            HorizontalAlignment ha = panel.HorizontalAlignment;
            VerticalAlignment va = panel.VerticalAlignment;
            // Left and top alignment place the panel at the origin so the snapshot is not offset;
            // the old values are put back afterwards.
            panel.HorizontalAlignment = HorizontalAlignment.Left;
            panel.VerticalAlignment = VerticalAlignment.Top;

            //Take the visual snapshot
            BitmapSource visualSourceToReturn = null;
            generatorWindow = CreateImageGeneratorWindow();
            if (generatorWindow != null)
            {
                generatorWindow.AddComponent(designerSurface);

                // The capture runs on the panel's dispatcher and Wait blocks until it ends;
                // calling this from that same dispatcher thread can block it.
                DispatcherOperation result = panel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(CaptureVisual), panel);
                result.Wait();
                visualSourceToReturn = result.Result as BitmapSource;

                generatorWindow.RemoveComponent(designerSurface);
            }

            //restore alignment
            panel.HorizontalAlignment = ha;
            panel.VerticalAlignment = va;

            //clean up
            panel.InvalidateVisual();

            return visualSourceToReturn;
        }

        //work on a clone panel and return the bmp to caller
        private static object CaptureVisual(object target)
        {
            FrameworkElement originalPanel = target as FrameworkElement;

            // Uses the set Width and Height, not ActualWidth, so a panel whose size is not set
            // gives NaN here.
            Size actualSize = new Size(originalPanel.Width, originalPanel.Height);

            Rectangle currentPanel = new Rectangle();
            currentPanel.Width = actualSize.Width;
            currentPanel.Height = actualSize.Height;
            // Drawing a rectangle filled with a VisualBrush means the panel is not put under a new
            // parent.
            currentPanel.Fill = new VisualBrush(originalPanel);

            //refresh and update layout
            currentPanel.BeginInit();
            currentPanel.EndInit();
            currentPanel.Measure(actualSize);
            currentPanel.Arrange(new Rect(actualSize));
            currentPanel.UpdateLayout();

            //scale panel to standard icon size 1024x1024
            double ratio = ComputeScaleFactor(actualSize.Width, actualSize.Height);
            Viewbox viewbox = new Viewbox();
            viewbox.MaxWidth = actualSize.Width * ratio;
            viewbox.MaxHeight = actualSize.Height * ratio;
            viewbox.Stretch = System.Windows.Media.Stretch.Uniform;
            viewbox.Child = currentPanel;
            Size scaledSize = new Size(viewbox.MaxWidth, viewbox.MaxHeight);
            viewbox.Measure(scaledSize);
            viewbox.Arrange(new Rect(scaledSize));
            viewbox.UpdateLayout();

            //now save snapshot
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)viewbox.ActualWidth, (int)viewbox.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(viewbox);

            return bmp;
        }

        //ensure the icon is within the size limit
        private static double ComputeScaleFactor(double width, double height)
        {
            double ratio = 1;

            // Width is limited first; if the scaled height is still too large the height limit
            // replaces it. Example: 500x4096 gives 0.25, so 125x1024.
            if (width > MaxBitmapSize)
            {
                ratio = MaxBitmapSize / width;
            }
            if (ratio * height > MaxBitmapSize)
            {
                ratio = MaxBitmapSize / height;
            }

            return ratio;
        }

        /// <summary>
        /// Get the image generator
        /// </summary>
        /// <returns>IImageGeneratorWindow</returns>
        private static IImageGeneratorWindow CreateImageGeneratorWindow()
        {
            // One window per thread, kept open and reused for later icons on the same thread.
            if (generatorWindow == null)
            {
                generatorWindow = Builder.Designer.Component.ImageGeneratorWindowFactory.CreateImageGeneratorWindow();
                if (generatorWindow != null)
                {
                    generatorWindow.OpenWindow();
                }
            }
            return generatorWindow;
        }

        /// <summary>
        /// Method to delete an existing icon file.
        /// </summary>
        /// <param name="filePath">Path of the file.</param>
        /// <returns>bool; true if icon file was deleted, else false</returns>
        private static bool DeleteExistingIcon(string filePath)
        {
            // Returns true only when a file was actually removed; failures are logged and give
            // false.
            if (filePath != null)
            {
                try
                {
                    string iconPath = System.IO.Path.ChangeExtension(filePath, ICON_FILE_EXTENSION);
                    if (File.Exists(iconPath))
                    {
                        File.Delete(iconPath);
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Instance.Warn("Failed to Delete Icon File", ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Method to Save Icon with the name of GR Module in fast saveing mode.
        /// </summary>
        /// <param name="filePath">File path to save</param>
        /// <param name="bitmap">Bitmap generated</param>
        /// <exception cref="GraphicSystemException"> Raise exception if it failed to save bitmapimage.</exception>
        private static void SaveIconFile(string filePath, BitmapSource bitmap)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create overwrites an existing icon.
                fs = new FileStream(System.IO.Path.ChangeExtension(filePath, ICON_FILE_EXTENSION),
                                    FileMode.Create);
                PngBitmapEncoder encoder = new PngBitmapEncoder
                {
                    Frames = { BitmapFrame.Create(bitmap) }
                };
                encoder.Save(fs);
                fs.Flush();
            }
            catch (GraphicSystemException)
            {
                // GraphicSystemException is passed on unchanged; any other error is wrapped into
                // one.
                throw;
            }
            catch (System.Exception ex)
            {
                throw new GraphicSystemException(ex.Message, ex);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// ThreadStatic keeps the cached window per thread, since WPF objects belong to the thread
        /// that made them.
        /// </summary>
        [ThreadStatic]
        private static IImageGeneratorWindow generatorWindow;

        //100dpi screen 1024x1024 = 10.24 inches square
        private const double MaxBitmapSize = 1024;
    }
}
