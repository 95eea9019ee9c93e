/*
 * Copies the on-screen state of an original linked part onto its replacement. Update forces a
 * layout pass on the updated group. It then either copies the original's render transform and
 * origin, or, when a Windows Forms host sits anywhere inside the updated group, folds the
 * original's transform into a corrected Canvas position instead. Visibility, IsEnabled, Focusable
 * and Tag are carried over only where the original set them locally, and failures in that copying
 * step are rethrown as LinkedPartException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Update the new LinkedPart instance's appearance
    /// </summary>
    class AppearanceUpdater : ILinkedPartUpdater
    {
        public void Update(LinkedPartUpdaterData data)
        {
            GroupComponent origLinkedPart = data.OriginalLinkedPart;
            GroupComponent updLinkedPart = data.UpdatedLinkedPart;

            // Read before anything changes. Canvas.GetLeft and GetTop return NaN when the original
            // has no position set, and the NaN checks further down rely on this.
            double refLeft = Canvas.GetLeft(origLinkedPart);
            double refTop = Canvas.GetTop(origLinkedPart);
            
            // The empty BeginInit/EndInit pair, followed by Measure, Arrange and UpdateLayout,
            // runs a full layout pass on the updated group, sized to its own Width and Height,
            // before any transform is applied.
            updLinkedPart.BeginInit();
            updLinkedPart.EndInit();
            updLinkedPart.Measure(new Size(updLinkedPart.Width, updLinkedPart.Height));
            updLinkedPart.Arrange(new Rect(updLinkedPart.DesiredSize));
            updLinkedPart.UpdateLayout();

            // Groups that hold a Windows Forms host at any depth skip transform copying and take
            // the branch below, which offsets Left and Top instead.
            if (!this.IsLegacyControl(updLinkedPart))
            {
                Transform transform = origLinkedPart.RenderTransform;
                Point transformOrigin = origLinkedPart.RenderTransformOrigin;

                if (transform != null)
                {
                    // An identity matrix would change nothing, so it is neither copied nor used to
                    // adjust the position.
                    if (!transform.Value.IsIdentity)
                    {
                        this.SetDependencyPropertyValue(updLinkedPart, 
                                                        origLinkedPart, 
                                                        UIElement.RenderTransformProperty, 
                                                        transform);
                        this.SetDependencyPropertyValue(updLinkedPart, 
                                                        origLinkedPart, 
                                                        UIElement.RenderTransformOriginProperty, 
                                                        transformOrigin);
                        updLinkedPart.UpdateLayout();
                    }
                }
            }
            else if (origLinkedPart.RenderTransform != null)
            {
                if (!origLinkedPart.RenderTransform.Value.IsIdentity)
                {
                    // The adjustment is measured around the centre (0.5, 0.5) of the original's
                    // Width and Height, going from its current transform to identity. The X and Y
                    // it returns are added to the reference Left and Top.
                    Point transformAdjustment = TransformsHelper.CalculateTransformAdjustment(new Size(origLinkedPart.Width, origLinkedPart.Height),
                                                                                              new Point(0.5, 0.5),
                                                                                              origLinkedPart.RenderTransform,
                                                                                              Transform.Identity);
                    refLeft += transformAdjustment.X;
                    refTop += transformAdjustment.Y;
                }
            }

            // Only exceptions from this copying step are wrapped; failures in the layout and
            // transform steps above propagate unchanged.
            try
            {
                SetDependencyPropertyValue(updLinkedPart, origLinkedPart, UIElement.VisibilityProperty, origLinkedPart.Visibility);
                SetDependencyPropertyValue(updLinkedPart, origLinkedPart, UIElement.IsEnabledProperty, origLinkedPart.IsEnabled);
                SetDependencyPropertyValue(updLinkedPart, origLinkedPart, UIElement.FocusableProperty, origLinkedPart.Focusable);
                SetDependencyPropertyValue(updLinkedPart, origLinkedPart, FrameworkElement.TagProperty, origLinkedPart.Tag);

                // Only set the canvas LEFT and TOP coordinates if their value is currently valid.
                if (!double.IsNaN(refLeft))
                {
                    Canvas.SetLeft(updLinkedPart, refLeft);
                }

                if (!double.IsNaN(refTop))
                {
                    Canvas.SetTop(updLinkedPart, refTop);
                }
            }
            catch (System.Exception e)
            {
                throw new LinkedPartException(e.Message, e);
            }
        }

        /// <summary>
        /// Returns true as soon as one descendant at any depth is a Windows Forms host. An empty
        /// group yields false, and a non-group component is tested directly.
        /// </summary>
        private bool IsLegacyControl(object component)
        {
            bool result = false;

            if (DesignerHelper.IsGroup(component))
            {
                Panel panel = (Panel)component;

                if (panel.Children.Count > 0)
                {
                    for (int index = 0; index < panel.Children.Count; index++)
                    {
                        result = this.IsLegacyControl(panel.Children[index]);

                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                result = this.IsWinFormHost(component);
            }

            return result;
        }

        private bool IsWinFormHost(object component)
        {
            if (component is IWindowsFormsHost)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The value is written to the updated part only when the original holds a local value.
        /// Inherited, styled or default values are not copied.
        /// </summary>
        private void SetDependencyPropertyValue(DependencyObject updated, DependencyObject original, DependencyProperty property, object value)
        {
            if (DependencyPropertyHelper.GetValueSource(original, property).BaseValueSource == BaseValueSource.Local)
            {
                updated.SetValue(property, value);
            }
        }
    }
}
