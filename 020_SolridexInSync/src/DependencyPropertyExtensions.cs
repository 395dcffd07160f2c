/*
 * Searches the WPF visual tree around an element: it collects descendants of a type, finds the
 * nearest ancestor of a type, or tests whether any ancestor has one of several exact types.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;

namespace Solridex.InSync
{
    static public class DependencyPropertyExtensions
    {
        static public List<T> GetChildrenOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            List<T> children = new List<T>();

            // A null element gives an empty list.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    // A matching child is collected but not searched, so an element of type T
                    // nested inside another T is not returned. Non-matching children are searched
                    // recursively, depth first, in child order.
                    if (child is T )
                        children.Add(child as T);
                    else
                    {
                        var list = child.GetChildrenOfType<T>();
                        if (list != null)
                            children.AddRange(list);
                    }
                }
            }
            return children;            
        }

        static public T GetParentOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                var obj = depObj;

                do
                {
                    // The walk starts at the parent, so the element itself never counts as a
                    // match. It ends when GetParent returns null at the root.
                    obj = VisualTreeHelper.GetParent(obj);

                    if (obj != null && obj is T)
                    {
                        return obj as T;
                    }
                }
                while (obj != null);
            }
            return null;
        }

        static public bool HasParentOfType(this DependencyObject depObj, params Type[] types)
        {
            if (depObj != null)
            {
                var obj = depObj;

                do
                {
                    obj = VisualTreeHelper.GetParent(obj);

                    if (obj != null)
                    {
                        foreach (var t in types)
                        {
                            // This is an exact type comparison, so an ancestor whose type derives
                            // from a listed type does not match. An empty type list always returns
                            // false.
                            if (obj.GetType() == t)
                                return true;
                        }
                    }
                }
                while (obj != null);
            }
            return false;
        }
    }
}
