/*
 * NPC mode contract that receives its setup through an untyped parameter.
 */
using UnityEngine;

public interface INPCMode
{
	void SeedData(object param);
}
