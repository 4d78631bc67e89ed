/*
 * Contract for a condition object that fills itself from an untyped source.
 */
using UnityEngine;

public interface IABCondition
{
	void Parse (object source);
}
