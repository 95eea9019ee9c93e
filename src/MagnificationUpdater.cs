/*
 * Resizes a replacement linked part by the same ratio by which the original instance differs from
 * its recorded original size. It then regroups the replacement and moves it to the original's
 * canvas position. While the resize runs, an inherited attached flag is set on the replacement,
 * and a class-wide SizeChanged handler uses that flag to shift the Canvas position of transformed
 * children of groups. A failed resize restores the previous size and raises a warning exception;
 * other failures in Update are wrapped in LinkedPartException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using System.ComponentModel;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Used to handle linked part dynamic updation
    /// </summary>
    /// <remarks>
    /// Implements <see cref="ILinkedPartUpdater"/> interface
    /// </remarks>
    internal class MagnificationUpdater : ILinkedPartUpdater
    {
        /// <summary>
        /// Inherits makes the value flow to descendants in the element tree, so children of the
        /// replacement group also read true while its size is being changed.
        /// </summary>
        public static readonly DependencyProperty UpdatingMagnificationProperty =
            DependencyProperty.RegisterAttached("UpdatingMagnification", typeof(bool), typeof(MagnificationUpdater),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
        
        static MagnificationUpdater()
        {
            // The handler is registered for the FrameworkElement class, so it runs on size changes
            // of any FrameworkElement and filters them through IsLocationUpdateRequired.
            EventManager.RegisterClassHandler(typeof(FrameworkElement), FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(OnFrameworkElementSizeChanged));
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static bool GetUpdatingMagnification(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpdatingMagnificationProperty);
        }

        public static void SetUpdatingMagnification(DependencyObject obj, bool value)
        {
            obj.SetValue(UpdatingMagnificationProperty, value);
        }

        #region Events
        /// <summary>
        /// SizeChanged event handler on the LinkedPart's corresponding quoted component
        /// </summary>
        /// <param name="sender">FrameworkElement</param>
        /// <param name="e">SizeChangedEventArgs parameter</param>
        private static void OnFrameworkElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement component = sender as FrameworkElement;
            if(IsLocationUpdateRequired(component))
            {
                // The deltas are new size minus previous size, so growth is positive; for example,
                // going from 100x50 to 120x60 gives 20 and 10.
                double widthChange = e.NewSize.Width - e.PreviousSize.Width;
                double heightChange = e.NewSize.Height - e.PreviousSize.Height;
                UpdateComponentLocation(component, widthChange, heightChange);
            }
        }
        #endregion

        #region ILinkedPartUpdater Members
        /// <summary>
        /// Method to update respective replacement linked part when
        /// linked part is loaded for the first time and everytime linked part is updated.
        /// </summary>
        /// <param name="data">LinkedPartUpdaterData parameter</param>
        public void Update(LinkedPartUpdaterData data)
        {
            // The updated part is resized to match the original's enlargement.
            GroupComponent gcOriginal = data.OriginalLinkedPart;
            //Replacement / Quoted LinkedPart
            GroupComponent gcQuoted = data.UpdatedLinkedPart;
            // The position is read before any resizing or regrouping. Canvas.GetLeft and GetTop
            // return NaN when unset, which is why the values are applied back only when they are
            // numbers.
            LinkedPartInformation originalLinkedPartInfo = gcOriginal.Information as LinkedPartInformation;
            double leftValue = Canvas.GetLeft(gcOriginal);
            double topValue = Canvas.GetTop(gcOriginal);
            try
            {
                //Firstly, apply magnification / resize of Original LinkedPart to Quoted/Replacement LinkedPart
                this.ApplyLinkedPartMagnification(gcOriginal, originalLinkedPartInfo, gcQuoted);

                //Secondly, regroup Quoted/Replacement LinkedPart and place it at the location of Original LinkedPart
                List<UIElement> gcComponent = GroupComponentHelper.GetAllComponentsOnGroupComponent(gcQuoted);
                // The list of children is taken before Ungroup, so that Group can be called with
                // the same components afterwards.
                GroupComponentHelper.Ungroup(gcQuoted);
                GroupComponentHelper.Group(gcComponent, gcQuoted);
                if (!Double.IsNaN(leftValue))
                {
                    Canvas.SetLeft(gcQuoted, leftValue);
                }
                if (!Double.IsNaN(topValue))
                {
                    Canvas.SetTop(gcQuoted, topValue);
                }
            }
            catch(LinkedPartWarningException lpwEx)
            {
                // Warnings pass through as they are; every other exception becomes a
                // LinkedPartException that carries the original as its inner exception.
                throw lpwEx;
            }
            catch (System.Exception ex)
            {
                throw new LinkedPartException(ex.Message, ex);
            }
        }
        #endregion

        private void ApplyLinkedPartMagnification(GroupComponent gcOriginal, LinkedPartInformation originalLinkedPartInfo, GroupComponent gcQuoted)
        {
            // Resizing is skipped entirely if the replacement or any nested child, including a
            // control hosted through IWindowsFormsHost, carries CancelResizeAttribute.
            if (!ContainsAttribute(gcQuoted, new CancelResizeAttribute()))
            {
                string lpAfterMagnification = originalLinkedPartInfo.Name;
                string lpOriginal = ComponentProperties.GetName(gcOriginal);
                double width = gcQuoted.Width;
                double height = gcQuoted.Height;
                // Each ratio is the original's current size over its recorded original size. For
                // example, OriginalHeight 100 and Height 150 give yratio 1.5, so a replacement 80
                // high becomes 120. Lengths equal within 1e-10 keep the ratio at exactly 1.
                double yratio = 1.0;
                double xratio = 1.0;
                if (AreLengthEqual(gcOriginal.Height, originalLinkedPartInfo.OriginalHeight))
                {//No movement on height if the same size
                    yratio = 1.0;
                }
                else
                {
                    // If OriginalHeight is 0 while the height differs, the ratio is infinite. WPF
                    // rejects infinite or negative Height and Width values with ArgumentException,
                    // which is handled below.
                    yratio = gcOriginal.Height / originalLinkedPartInfo.OriginalHeight;
                }
                if (AreLengthEqual(gcOriginal.Width, originalLinkedPartInfo.OriginalWidth))
                {//No movement on width if the same size
                    xratio = 1.0;
                }
                else
                {
                    xratio = gcOriginal.Width / originalLinkedPartInfo.OriginalWidth;
                }
                // The flag is raised before the first size assignment so the SizeChanged handler
                // acts on children during this resize. The finally block clears it on every path.
                SetUpdatingMagnification(gcQuoted, true);
                try
                {
                    // When the replacement has no ratio attribute, height and width scale
                    // independently.
                    if (!DesignerHelper.ContainsAttribute(gcQuoted, new AutomaticResizeBasedOnRatioAttribute()))
                    {
                        gcQuoted.Height = height * yratio;
                        gcQuoted.Width = width * xratio;
                        gcQuoted.UpdateLayout();
                    }
                    else if (DesignerHelper.ContainsAttribute(gcOriginal, new AutomaticResizeBasedOnRatioAttribute()))
                    {
                        gcQuoted.Height = height * yratio;
                        gcQuoted.Width = width * yratio;
                        gcQuoted.UpdateLayout();
                    }
                    else
                    {
                        // Here the sizes are first set from yratio and laid out, then set again
                        // from xratio, so the final size follows xratio in both dimensions. For
                        // example, 80x40 with yratio 1.5 and xratio 2 passes through 120x60 and
                        // ends at 160x80.
                        gcQuoted.Height = height * yratio;
                        gcQuoted.Width = width * yratio;
                        gcQuoted.UpdateLayout();
                        gcQuoted.Height = height * xratio;
                        gcQuoted.Width = width * xratio;
                        gcQuoted.UpdateLayout();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // The size captured before scaling is restored and laid out before the warning
                    // is thrown.
                    gcQuoted.Height = height;
                    gcQuoted.Width = width;
                    gcQuoted.UpdateLayout();
                    throw new LinkedPartWarningException(string.Format(Resources.MagnificationFailedMsg, lpAfterMagnification, lpOriginal));
                }
                catch (ArgumentException)
                {
                    gcQuoted.Height = height;
                    gcQuoted.Width = width;
                    gcQuoted.UpdateLayout();
                    throw new LinkedPartWarningException(string.Format(Resources.MagnificationFailedMsg, lpAfterMagnification, lpOriginal));
                }
                finally
                {
                    SetUpdatingMagnification(gcQuoted, false);
                }
            }
        }
        private bool AreLengthEqual(double newSize, double originalSize)
        {
            // A tolerance of 1e-10 absorbs floating-point noise. NaN never compares equal, so a
            // NaN size leads to a ratio being computed.
            return Math.Abs(newSize - originalSize) < 1e-10;
        }

        /// <summary>
        /// Recurses depth-first through groups and WinForms hosts and returns true at the first
        /// leaf whose TypeDescriptor attributes match attr. An empty group gives false.
        /// </summary>
        private bool ContainsAttribute(object component, Attribute attr)
        {
            bool retValue = false;

            if (DesignerHelper.IsGroup(component))
            {
                Panel panel = (Panel)component;
                if (panel.Children.Count > 0)
                {
                    for (int i = 0; i < panel.Children.Count; i++)
                    {
                        retValue = ContainsAttribute(panel.Children[i], attr);
                        if (retValue)
                        {
                            break;
                        }
                    }
                }
            }
            else if (IsWinFormHost(component))
            {
                retValue = ContainsAttribute(((IWindowsFormsHost)component).Control, attr);
            }
            else if (TypeDescriptor.GetAttributes(component).Matches(attr))
            {
                retValue = true;
            }
            else
            {
                retValue = false;
            }

            return retValue;
        }

        private bool IsWinFormHost(object component)
        {
            if (component is IWindowsFormsHost)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Helper Functions
        private static bool IsLocationUpdateRequired(FrameworkElement element)
        {
            if (GetUpdatingMagnification(element))
            {
                // An element is moved only if all three hold: it inherited the magnification flag,
                // it has a non-identity render transform or a non-zero transform origin, and its
                // parent is a GroupComponent.
                if (!element.RenderTransform.Value.IsIdentity || element.RenderTransformOrigin.X != 0.0 || element.RenderTransformOrigin.Y != 0.0)
                {
                    if (element.Parent is GroupComponent)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void UpdateComponentLocation(FrameworkElement component, double widthChange, double heightChange)
        {
            Point point = component.RenderTransformOrigin;

            // The deltas scaled by the transform origin are mapped through the render transform,
            // and the difference is subtracted from Left and Top. For example, origin (0.5,0.5)
            // with deltas 20 and 10 gives (10,5). A 180-degree rotation maps that to (-10,-5), the
            // difference is (20,10), so Left drops by 20 and Top by 10. An identity transform
            // gives a zero difference.
            Point actualPointFromTransformOrigin = new Point(widthChange * point.X, heightChange * point.Y);

            Point newActualPointFromTransformOrigin = component.RenderTransform.Transform(actualPointFromTransformOrigin);

            actualPointFromTransformOrigin.X -= newActualPointFromTransformOrigin.X;

            actualPointFromTransformOrigin.Y -= newActualPointFromTransformOrigin.Y;

            // Canvas.Left and Canvas.Top are written through the component's property descriptors,
            // and only when the shift on that axis is non-zero. An ArgumentOutOfRangeException
            // raised while writing them is logged and not rethrown.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);

            try
            {
                if (actualPointFromTransformOrigin.X != 0)
                {
                    double leftValue = Canvas.GetLeft(component) - actualPointFromTransformOrigin.X;
                    properties.Find("Canvas.Left", false).SetValue(component, leftValue);
                }

                if (actualPointFromTransformOrigin.Y != 0)
                {
                    double topValue = Canvas.GetTop(component) - actualPointFromTransformOrigin.Y;
                    properties.Find("Canvas.Top", false).SetValue(component, topValue);
                }
            }
            catch(System.ArgumentOutOfRangeException aoEx)
            {
                Logger.Instance.Error(aoEx.Message, aoEx);
            }
        }
        #endregion
    }
}
