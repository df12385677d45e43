/*
 * Converts a value to a requested type by running it through a fixed chain of checks in which the
 * first match wins. Nullable targets are unwrapped by ChangeTypeNullable, which calls ChangeType
 * again with the underlying type, so the same rules apply to T. A type combination that matches no
 * rule returns null rather than throwing.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Framework.ApiTests
{
    /// <summary>
    /// Permet de convertir des object en d'autre type
    /// </summary>
    public static class ConvertObjectOutil
    {
        /// <summary>
        /// Converti pValue object en type pDestinationType
        /// </summary>
        public static object ChangeType(object pValue, Type pDestinationType)
        {
            // The destination is checked before the value, so a null type throws even when the
            // value is null.
            if (pDestinationType == null)
            {
                throw new ArgumentNullException(nameof(pDestinationType));
            }

            if (pValue == null)
            {
                return null;
            }
            // Text "null" in any letter case becomes null for every target, string included,
            // because this check runs before the same-type check.
            if (pValue is string valueAsString && valueAsString.Equals("null", StringComparison.CurrentCultureIgnoreCase))
            {
                return null;
            }

            if (pValue.GetType().Equals(pDestinationType))
            {
                return pValue;
            }

            // Example: "5" to int? goes to ChangeTypeNullable, then ChangeType("5", int), then the
            // primitive branch, which returns a boxed 5.
            if (pDestinationType.IsGenericType && pDestinationType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                return ChangeTypeNullable(pValue, pDestinationType);
            }

            if (pDestinationType.Equals(typeof(Guid)) && pValue is string)
            {
                return new Guid((string)pValue);
            }

            if (pDestinationType.IsPrimitive)
            {
                // The invariant culture makes "1.5" become 1.5 whatever the machine's culture is.
                return Convert.ChangeType(pValue, pDestinationType, CultureInfo.InvariantCulture);
            }

            if (pDestinationType == typeof(decimal))
            {
                return Convert.ToDecimal(pValue, CultureInfo.InvariantCulture);
            }

            if (pDestinationType.IsEnum && pValue is string)
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings.
                return Enum.Parse(pDestinationType, (string)pValue);
            }

            if (pDestinationType == typeof(DateTime) && pValue is string str)
            {
                return DateTime.Parse(str, DateTimeFormatInfo.InvariantInfo);
            }

            // Example: int 5 to string skips every branch, since string is not primitive, and so
            // returns null.
            return null;
        }

        /// <summary>
        /// Converti le type pValue en Nullable sous type + autre cas
        /// </summary>
        private static object ChangeTypeNullable(object pValue, Type pDestinationType)
        {
            if (pDestinationType == null)
            {
                throw new ArgumentNullException(nameof(pDestinationType));
            }

            if (pValue == null)
            {
                return null;
            }

            // NullableConverter supplies the T of Nullable<T>.
            NullableConverter nc = new NullableConverter(pDestinationType);

            return ChangeType(pValue, nc.UnderlyingType);
        }
    }
}
