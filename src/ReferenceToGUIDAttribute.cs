/*
 * Field attribute carrying a Type, for an inspector drawer to read.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ReferenceToGUIDAttribute : PropertyAttribute
{
	public Type type;
	
	public ReferenceToGUIDAttribute(Type type)
	{
		this.type = type;
	}
}
