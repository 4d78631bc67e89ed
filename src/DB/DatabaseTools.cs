/*
 * Turns loosely typed server values into typed fields. UpdateData reports whether a field really
 * changed, CheckAndParseOrgData accepts a row either as an object or as JSON text, and the private
 * TryConvert handles the type coercion behind both. A value that cannot be converted leaves the
 * field untouched instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// Reads the fields of the server's rows (Hashtables decoded from JSON) into typed fields.
    /// </summary>
    public static class DatabaseTools
    {
        /// <summary>
        /// Writes data[key] into value, converted to the field's type. Returns true only when the
        /// key is there, converts, and changes the value, so a decoder can tell a real change
        /// from a repeat of the same data.
        /// </summary>
        public static bool UpdateData<T>(Hashtable data, string key, ref T value)
        {
            if (data == null || key == null || !data.ContainsKey(key))
                return false;
            object converted;
            if (!TryConvert(data[key], typeof(T), out converted))
                return false;
            T newValue = (T)converted;
            // The default comparer compares references for class types. A List<T> that TryConvert
            // builds fresh therefore always counts as a change.
            if (EqualityComparer<T>.Default.Equals(value, newValue))
                return false;
            value = newValue;
            return true;
        }

        /// <summary>
        /// Gives orgData as a T: the object itself, or the object that its JSON text decodes to.
        /// </summary>
        public static bool CheckAndParseOrgData<T>(object orgData, out T data) where T : class
        {
            data = orgData as T;
            if (data == null)
            {
                // A non-empty string is treated as JSON text and decoded with Utils.Json2Object.
                // Other types, and empty text, give false.
                string text = orgData as string;
                if (!string.IsNullOrEmpty(text))
                    data = Utils.Json2Object(text, true) as T;
            }
            return data != null;
        }

        private static bool TryConvert(object raw, Type type, out object result)
        {
            result = null;
            // Null only converts for reference types, where it becomes null. For value types it
            // fails.
            if (raw == null)
                return !type.IsValueType;
            // A value that already has the target type is returned as it is, with no copy.
            if (type.IsInstanceOfType(raw))
            {
                result = raw;
                return true;
            }
            try
            {
                if (type == typeof(string))
                {
                    result = Convert.ToString(raw, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type == typeof(bool))
                {
                    // Accepts "true" or "false" in any case and with surrounding spaces. Anything
                    // else is read as a number, so "1" gives true and "0.0" gives false.
                    string text = raw.ToString().Trim().ToLowerInvariant();
                    if (text == "true" || text == "false")
                        result = text == "true";
                    else
                        result = Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0;
                    return true;
                }
                if (type.IsEnum)
                {
                    string text = raw.ToString();
                    long number;
                    // Numeric text becomes the enum value with that number through Enum.ToObject,
                    // even when no member is defined for it. Other text is matched to a member
                    // name without regard to case.
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                        result = Enum.ToObject(type, number);
                    else
                        result = Enum.Parse(type, text, true);
                    return true;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    if (raw is string && (type == typeof(int) || type == typeof(long) || type == typeof(short)
                        || type == typeof(byte) || type == typeof(uint) || type == typeof(ulong)))
                    {
                        // "12.0" comes for whole numbers too.
                        decimal number = decimal.Parse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture);
                        // For example, "12.0" parses to 12m and becomes the int 12. Text that is
                        // not a number throws FormatException, and a value out of range throws
                        // OverflowException; both are caught below and give false.
                        result = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                        return true;
                    }
                    // Numbers that already have some other type, such as a double reaching an int
                    // field, are converted by Convert.ChangeType.
                    result = Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && raw is IList)
                {
                    Type itemType = type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in (IList)raw)
                    {
                        object convertedItem;
                        // Each element is converted by the same rules, and one failing element
                        // fails the whole list.
                        if (!TryConvert(item, itemType, out convertedItem))
                            return false;
                        list.Add(convertedItem);
                    }
                    result = list;
                    return true;
                }
                if (raw is string && (type == typeof(Hashtable) || type == typeof(ArrayList)))
                {
                    result = Utils.Json2Object((string)raw, true);
                    // This succeeds only when the JSON decodes to exactly the requested collection
                    // type.
                    return type.IsInstanceOfType(result);
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            catch (ArgumentException)
            {
            }
            // This point is reached by unsupported target types and by the exceptions caught
            // above. Either way the caller's field is left unchanged.
            return false;
        }
    }
}
