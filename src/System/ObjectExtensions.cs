/*
 * Copy clones each object with MemberwiseClone and then replaces every field or array element of
 * non-plain type with its own recursive copy. A dictionary keyed by reference identity maps each
 * original to its copy. Primitives, enums, strings, decimals, pointers and delegates come back
 * unchanged.
 */
using System.ArrayExtensions;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// Deep copy by reflection: every field of the object, private ones included, is copied, and
    /// objects met again are copied once, so shared references and cycles stay as they were.
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary>
        /// MemberwiseClone is protected on object, so it is looked up once by reflection and can
        /// then be invoked on any instance.
        /// </summary>
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        internal static T Copy<T>(this T original)
        {
            return (T)Copy(original, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static bool IsPlain(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type.IsPointer;
        }

        private static object Copy(object original, Dictionary<object, object> copies)
        {
            if (original == null || IsPlain(original.GetType()) || original is Delegate)
                return original;
            if (copies.TryGetValue(original, out object done))
                return done;

            // The copy is registered before its contents are walked, so a path back to original
            // finds it in copies instead of recursing without end.
            object copy = CloneMethod.Invoke(original, null);
            copies.Add(original, copy);
            if (original is Array array)
            {
                // For an empty array or one with plain elements, the MemberwiseClone result is
                // already complete.
                if (array.Length > 0 && !IsPlain(array.GetType().GetElementType()))
                {
                    ArrayTraverse walk = new ArrayTraverse(array);
                    do
                    {
                        ((Array)copy).SetValue(Copy(array.GetValue(walk.Position), copies), walk.Position);
                    } while (walk.Step());
                }
                return copy;
            }

            // With DeclaredOnly, each GetFields call returns one type's own fields, so the loop
            // climbs BaseType to reach the private fields of base classes. Plain-typed fields keep
            // the values that MemberwiseClone copied.
            for (Type type = original.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsPlain(field.FieldType))
                        field.SetValue(copy, Copy(field.GetValue(original), copies));
                }
            }
            return copy;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            /// <summary>
            /// Compares by reference so an object with its own Equals is still tracked as a
            /// distinct instance; RuntimeHelpers.GetHashCode likewise ignores any GetHashCode
            /// override.
            /// </summary>
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
