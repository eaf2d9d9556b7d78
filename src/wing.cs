/*
 * Pushes its own or the nearest parent's rigidbody with a force proportional to speed squared. The
 * coefficient is set per chosen car and weakens as the manager's CarCondition falls.
 */
using UnityEngine;

public class Wing : MonoBehaviour
{
	private int size = 8;
	private Rigidbody body;
	private Terrain terr;
	private int hmWidth;
	private int hmHeight;
	private int posXInTerrain;
	private int posYInTerrain;
	private float desiredHeight;
	public float liftCoefficient;
	private mManager mmn;
	void Start ()
	{
		terr = Terrain.activeTerrain;
		hmHeight = terr.terrainData.heightmapHeight;
		
		Transform parentTransform = transform;
		while (parentTransform != null && parentTransform.rigidbody == null)
		{
			parentTransform = parentTransform.parent;
		}
		if (parentTransform != null)
			body = parentTransform.rigidbody;

        mmn = GameObject.Find("ControlCenter").GetComponent<mManager>();
	}
	
	void FixedUpdate ()
	{
		if(body != null)
		{
			// Full condition gives downforce, and damage raises the coefficient: car 1 at
			// condition 70 gives −5 + 30/15 = −3 and turns to lift below condition 25. Other car
			// numbers keep the last value.
			switch (mmn.choosenCar)
			 {case 1:     
				  liftCoefficient = -5.0f+(100f - mmn.CarCondition)/15.0f;
				  break;
              case 2:     
				  liftCoefficient = -8.0f+(100f - mmn.CarCondition)/10.0f;
				  break;
              case 3:     
				   liftCoefficient = -12.0f+(100f - mmn.CarCondition)/6.0f;
                   break;
              case 4:     
				   liftCoefficient = -2.0f+(100f - mmn.CarCondition)/20.0f;
                   break;
             default:
                   break;
              }
			// At 20 m/s a coefficient of −3 gives −1200 along the wing's up.
			float lift = liftCoefficient * body.velocity.sqrMagnitude;
			body.AddForceAtPosition(lift * transform.up, transform.position);
		}
	}
}
