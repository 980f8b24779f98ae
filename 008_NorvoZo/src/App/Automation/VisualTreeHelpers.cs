/*
 * Static lookups over the WPF visual tree, driven by VisualTreeHelper parent and child walks: the
 * topmost ancestor, layout offsets summed up a parent chain, a depth-first search by element name
 * from the tree's root, and an ancestor test.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace App.Automation
{ 
    internal class VisualTreeHelpers
    {     
        /// <summary>
        /// Returns d itself when it has no parent, and null when d is null.
        /// </summary>
        internal static DependencyObject GetRootObject(DependencyObject d)
        {
            DependencyObject root = d;

            for (DependencyObject temp = d; temp != null; temp = VisualTreeHelper.GetParent(temp))
            {
                root = temp;
            }

            return root;
        }

        /// <summary>
        /// Expects relativeTo to be postion or one of its ancestors; offsets of postion and each
        /// visual below relativeTo are summed, relativeTo's own is not, and equal arguments give a
        /// zero vector.
        /// </summary>
        internal static Vector GetOffsetBetween(DependencyObject postion, DependencyObject relativeTo)
        {
            Vector vec = new Vector();

            DependencyObject temp = postion;

            while (temp != relativeTo)
            {
                if (temp is Visual)
                {
                    Vector offset = VisualTreeHelper.GetOffset((Visual)temp);

                    vec.X += offset.X;
                    vec.Y += offset.Y;
                }

                temp = VisualTreeHelper.GetParent(temp);
            }

            return vec;
        }  

        /// <summary>
        /// Searches the whole tree containing parent, not just its subtree, so a match elsewhere in
        /// the window can be returned.
        /// </summary>
        internal static FrameworkElement FindByName(FrameworkElement parent, string name)
        {
            return FindElementByName(GetRootObject(parent), name);            
        }

        private static FrameworkElement FindElementByName(DependencyObject parent, string name)
        {
            FrameworkElement found = null;

            if (parent != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(parent);
          
                // Pre-order depth-first search that stops at the first match, so the earliest
                // match in child order wins; the starting object's own name is never compared.
                for (int idx = 0; idx < count && found == null; idx++)
                {
                    DependencyObject temp = VisualTreeHelper.GetChild(parent, idx);

                    found = (temp is FrameworkElement && string.Equals(((FrameworkElement) temp).Name, name)) ?
                            found = (FrameworkElement)temp :
                            FindElementByName(temp, name);
                }
            }

            return found;
        }

        /// <summary>
        /// Starts from child's parent, so an object is not reported as its own ancestor.
        /// </summary>
        internal static bool IsAncestorOf(DependencyObject parent, DependencyObject child)
        {
            for (DependencyObject temp = VisualTreeHelper.GetParent(child);
                temp != null;
                temp = VisualTreeHelper.GetParent(temp))
            {
                if (temp == parent)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
