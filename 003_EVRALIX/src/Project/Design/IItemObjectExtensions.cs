/*
 * Builds colon-separated hierarchy paths for items and objects. GetContextName returns the full
 * path including the item's own name, while GetContext returns only the path of its container.
 * Both recurse through ParentItemObject and ParentItem links until they reach an Item with no
 * parent object. That item's stored Context, with trailing colons trimmed, starts the path.
 */
namespace EVRALIX.Project.Design
{
    public static class IItemObjectExtensions
    {
        public static string GetContextName(this IItemObject iItemObject)
        {
            if (iItemObject is Item instance)
            {
                if (instance.ParentItemObject != null)
                {
                    string parentContext = GetContextName(instance.ParentItemObject);
                    if (string.IsNullOrWhiteSpace(parentContext))
                    {
                        return instance.Name;
                    }
                    else
                    {
                        return parentContext + ":" + instance.Name;
                    }
                }
                else
                {
                    // For example, Context "A:B:" with Name "R1" gives "A:B:R1". A blank context
                    // gives just the name.
                    var contex = instance.Context.TrimEnd(':');
                    if (string.IsNullOrWhiteSpace(contex))
                    {
                        return instance.Name;
                    }
                    else
                    {
                        return contex + ":" + instance.Name;
                    }
                }
            }
            else if (iItemObject is ItemObject obj)
            {
                Item parent = obj.ParentItem;

                string parentContext = parent == null ? string.Empty : GetContextName(parent);
                if (parentContext == null) parentContext = string.Empty;

                if (string.IsNullOrWhiteSpace(parentContext))
                {
                    return obj.Name;
                }
                else
                {
                    return parentContext + ":" + obj.Name;
                }
            }

            // Any other IItemObject implementation gets this placeholder instead of a path.
            return "<Unknown Item>";
        }

        public static string GetContext(this IItemObject iItemObject)
        {
            if (iItemObject is Item instance)
            {
                if (instance.ParentItemObject != null)
                {
                    // An item nested in an object gets the object's own context followed by that
                    // object's name.
                    string context = GetContext(instance.ParentItemObject);

                    if (string.IsNullOrWhiteSpace(context))
                    {
                        return instance.ParentItemObject.Name;
                    }
                    else
                    {
                        return context + ":" + instance.ParentItemObject.Name;
                    }
                }
                else
                {
                    return instance.Context.TrimEnd(':');
                }
            }
            else if (iItemObject is ItemObject obj)
            {
                Item parent = obj.ParentItem;

                // A blank parent context falls back to the parent's raw Context, or empty when
                // there is no parent. Otherwise the parent's name is appended, so a parent with
                // context "Top" and name "U1" gives "Top:U1".
                string context = parent != null ? GetContext(parent) : null;
                if (context == null) context = string.Empty;

                if (string.IsNullOrWhiteSpace(context))
                {
                    return parent?.Context ?? string.Empty;
                }
                else
                {
                    return context + ":" + parent.Name;
                }
            }

            return string.Empty;
        }


    }
}
