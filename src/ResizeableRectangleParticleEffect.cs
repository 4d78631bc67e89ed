/*
 * Rebuilds a rectangular outline from four particle systems by stopping them, moving and scaling
 * each to the half-extents, and playing them again.
 */
using UnityEngine;


public class ResizeableRectangleParticleEffect : MonoBehaviour
{
	public ParticleSystem left;
	public ParticleSystem right;
	public ParticleSystem top;
	public ParticleSystem bottom;

	public void Resize(int height, int width)
	{
		left.Stop();
		right.Stop();
		top.Stop();
		bottom.Stop();

		// Integer halves: width 100 and height 60 put left at x -50 and right at x 50, each scaled
		// to 30, and top at y 30 and bottom at y -30, each scaled to 50. Odd sizes round toward
		// zero.
		Utils.SetLPX(left.gameObject, -width/2);
		Utils.SetLSX(left.gameObject, height/2);

		Utils.SetLPX(right.gameObject, width/2);
		Utils.SetLSX(right.gameObject, height/2);

		Utils.SetLPY(top.gameObject, height/2);
		Utils.SetLSX(top.gameObject, width/2);

		Utils.SetLPY(bottom.gameObject, -height/2);
		Utils.SetLSX(bottom.gameObject, width/2);

		left.Play();
		right.Play();
		top.Play();
		bottom.Play();
	}
}
