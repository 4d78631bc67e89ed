using System;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Helpers of the data tables.
/// </summary>
public static class DatabaseUtils
{
    /// <summary>
    /// An estimate of the memory that count rows of the type take: the sizes of its instance
    /// fields (a reference counts as a pointer), plus the object header.
    /// </summary>
    public static long GetMemorySize(Type type, long count)
    {
        long size = 2 * IntPtr.Size;
        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        for (int i = 0; i < fields.Length; i++)
        {
            Type fieldType = fields[i].FieldType;
            if (fieldType.IsPrimitive)
                size += Marshal.SizeOf(fieldType);
            else if (fieldType.IsEnum)
                size += Marshal.SizeOf(Enum.GetUnderlyingType(fieldType));
            else
                size += IntPtr.Size;
        }
        return size * count;
    }
}
