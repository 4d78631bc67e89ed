/*
 * Hides a hero and three infantry figures on Start, and provides TestWalk, a coroutine that walks
 * one figure toward random nearby points without end while setting its Animator velocity.
 */
using UnityEngine;
using System.Collections;

public class CityPeople3D : MonoBehaviour
{
	public GameObject mHero;
	public GameObject mInfantry;
	public GameObject mInfantry2;
	public GameObject mInfantry3;

	private void Start()
    {
		mHero.SetActive( false );
		mInfantry.SetActive(false);
		mInfantry2.SetActive(false);
		mInfantry3.SetActive(false);
	}
	
	IEnumerator TestWalk( GameObject person )
	{
		while( true )
		{
			Vector3 newSpot = person.transform.position;
			newSpot.x += Utils.RndRange(-100,100);
			newSpot.y += Utils.RndRange(-100,100);
			
			float walkTime = Utils.RndRange( 3, 8 );
			Vector3 normWalk = (newSpot - person.transform.position).normalized;
			person.GetComponent<Animator>().SetFloat("Velocity", 0.1f );
			
			// The heading in degrees comes from Atan2 of the x and y offsets and is applied as a
			// rotation about the Y axis.
			float rotAngle = 180.0f / Mathf.PI * Mathf.Atan2( newSpot.x - person.transform.position.x, newSpot.y - person.transform.position.y );
			person.transform.eulerAngles = new Vector3(0, rotAngle, 0);
			
			while( walkTime > 0 )
			{
				yield return 0;
				// Moves 12 units per second along the fixed direction until walkTime runs out,
				// then idles 3 seconds before choosing a new point.
				person.transform.position += normWalk * Time.deltaTime * 12.0f;			
				walkTime -= Time.deltaTime;
			}
			
			person.GetComponent<Animator>().SetFloat("Velocity", 0);
			yield return new WaitForSeconds(3);
		}
	}
	
}
