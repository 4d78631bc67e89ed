/*
 * Declares the field-only Config attribute whose Name and flags the config row classes set on
 * their fields; it holds data and no parsing logic.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class ConfigAttribute : Attribute
{
	public ConfigAttribute()
	{
	}

	public string Name { get; set; }

	public bool IsArray { get; set; }

	public int ArraySize { get; set; }

	public bool IsTimeSpan { get; set; }

	public bool CustomParse { get; set; }

	public Type CustomType { get; set; }

	public bool IsArrayList { get; set; }

	public bool NeedValueSort { get; set; }

	public string ParseFuncKey { get; set; }
}
