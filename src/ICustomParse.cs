/*
 * Contract for a type that populates itself from an untyped content object.
 */
using UnityEngine;

public interface ICustomParse
{
	void Parse (object conent);
}
