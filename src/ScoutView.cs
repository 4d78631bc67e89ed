/*
 * A march view that keeps the base class's scout walk model.
 */
using UnityEngine;
public class ScoutView : MarchView
{
}
