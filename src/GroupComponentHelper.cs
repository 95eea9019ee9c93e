/*
 * Static helpers that list, group, ungroup and dispose the contents of group components, and that
 * detect Windows Forms hosts nested inside a group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Commands;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    internal class GroupComponentHelper
    {
        public static List<UIElement> GetAllComponentsOnGroupComponent(GroupComponent group)
        {
            List<UIElement> result = new List<UIElement>();
            // Looks only at direct children. Nested groups are returned as single entries, and
            // children that DesignerHelper counts as neither visual nor group are skipped.
            var itor = group.Children.GetEnumerator();
            while (itor.MoveNext())
            {
                if (DesignerHelper.IsVisual(itor.Current) || DesignerHelper.IsGroup(itor.Current))
                {
                    result.Add((UIElement)itor.Current);
                }
            }

            return result;
        }

        public static void Group(List<UIElement> listComponents, GroupComponent group)
        {
            // Sorts the caller's list in place in inverted Z-index order before registering it,
            // then gives the group itself the default Z-index.
            listComponents.Sort(new ZIndexComparer(SortingOrder.InvertedOrder));
            group.Register(listComponents.GetEnumerator());
            Panel.SetZIndex(group, ZIndexDefinitions.DefaultZIndex);
        }

        public static void Ungroup(GroupComponent group)
        {
            group.UnRegister();
        }

        public static void Dispose(Panel panel)
        {
            if (panel == null)
            {
                return;
            }

            // Recurses into nested panels without disposing the panels themselves, and disposes
            // each IDisposable leaf. Any exception is swallowed. One thrown at this level ends the
            // loop over the remaining siblings, while one in a nested panel is caught there.
            try
            {
                foreach (UIElement element in panel.Children)
                {
                    if (element is Panel)
                    {
                        Dispose((Panel)element);
                    }
                    else if (element is IDisposable)
                    {
                        ((IDisposable)element).Dispose();
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// True when any descendant at any depth is a Windows Forms host. A group that is not a
        /// Panel, or has no children, yields false.
        /// </summary>
        public static bool IsLegacyControl(object component)
        {
            bool result = false;

            if (DesignerHelper.IsGroup(component))
            {
                Panel panel = component as Panel;

                if (panel != null && panel.Children.Count > 0)
                {
                    for (int index = 0; index < panel.Children.Count; index++)
                    {
                        result = IsLegacyControl(panel.Children[index]);

                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                result = IsWinFormHost(component);
            }

            return result;
        }

        private static bool IsWinFormHost(object component)
        {
            if (component is IWindowsFormsHost)
            {
                return true;
            }

            return false;
        }
    }
}
