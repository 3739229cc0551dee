/*
 * Writes an object's properties as indented "Name: value" lines into a StringBuilder. An optional
 * formatter is tried first for each value, and built-in cases handle string collections, other
 * collections and bool properties. Properties are found from the static type T, not the runtime
 * type. Interfaces also contribute their base interfaces, and classes contribute their base
 * classes. Duplicate names are listed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using JetBrains.Collections.Viewable;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.DebuggerOptions
{
    public static class ReflectionDumper
    {
        /// <summary>
        /// Returns true when it has written the value itself, which skips the built-in formatting.
        /// The indent lets it line up nested blocks.
        /// </summary>
        public delegate bool CustomFormatter(StringBuilder sb, object value, in int indent);

        public static StringBuilder AppendProperties<T>(StringBuilder      sb,
                                                        T                  instance,
                                                        CustomFormatter    customFormatter = null,
                                                        int                indent          = 0) where T : class
        {
            // A null instance produces a single indented "<null>" line and no property lines.
            if (instance == null)
            {
                sb.Append(' ', indent);
                sb.AppendLine("<null>");
                return sb;
            }
            // typeof(T) is the compile-time type. Properties that exist only on the instance's
            // runtime type are not listed.
            foreach (var p in GetAllProperties(typeof(T)))
            {
                var value = p.GetValue(instance);
                sb.Append(' ', indent);
                sb.Append(p.Name + ": ").AppendValue(value, customFormatter, indent);
                sb.AppendLine();
            }

            return sb;
        }

        private static StringBuilder AppendValue(this StringBuilder sb,
                                                 object             value,
                                                 CustomFormatter    customFormatter = null,
                                                 int                indent          = 0)
        {
            if (value == null)
            {
                sb.Append("<null>");
                return sb;
            }

            // The formatter is consulted before the built-in cases, even for collections. A null
            // formatter, or one returning false, falls through to the switch.
            if (customFormatter?.Invoke(sb, value, in indent) ?? false)
            {
                return sb;
            }

            switch (value)
            {
                // Case order matters. A string list matches here first and shows its count plus
                // items, passing 256 and an ellipsis to AppendLogFriendly. Other object lists show
                // only a count.
                case IReadOnlyCollection<string> stringCollection:
                    sb.Append($"Count = {stringCollection.Count}");
                    if (stringCollection.Count > 0)
                    {
                        sb.Append(": ");
                        sb.AppendLogFriendly(stringCollection, 256, "…");
                    }

                    return sb;
                case IReadOnlyList<object> readOnlyList:
                    sb.Append($"Count = {readOnlyList.Count}");
                    return sb;
                case ISet<string> set:
                    sb.Append($"Count = {set.Count}");
                    return sb;
                case IReadonlyProperty<bool> p:
                    // Shows the property's current value, or "<no value>" while it has none.
                    sb.Append(p.Maybe.HasValue
                        ? $"{p.Maybe.Value}"
                        : "<no value>");
                    return sb;
                default:
                    sb.Append(value);
                    return sb;
            }
        }

        private static IEnumerable<PropertyInfo> GetAllProperties(Type type)
        {
            if (type.IsInterface)
            {
                // GetProperties on an interface omits inherited interface members, hence the
                // concatenation with GetInterfaces. Keeping the first of each name lists a shared
                // name once.
                return type.GetInterfaces()
                    .Concat(new[] { type })
                    .SelectMany(i => i.GetProperties())
                    .GroupBy(p => p.Name)
                    .Select(g => g.First());
            }
            var list = new List<PropertyInfo>();
            // Walks from the type up to object with DeclaredOnly. Derived properties come first,
            // so for a hidden property the most derived one is kept.
            for (var t = type; t != null; t = t.BaseType)
                list.AddRange(t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
            return list.GroupBy(p => p.Name)
                .Select(g => g.First());
        }
    }
}
