/*
 * Moves as a hazard that is destroyed after drifting more than 2.56 units in x from its start, or
 * on touching any trigger except SquirrelTriggerZone and GameController. On a Limpich-tagged
 * collider it first fetches LimpichController from the parent or from the object itself, then
 * passes indeecType to DieFromIndec.
 */
using UnityEngine;

public class Prisoska : MonoBehaviour {

	private static float MAX_DISTANCE = 2.56f;
	
	
	Vector3 startPos;
	public Indeec.IndeecType indeecType;
	
	Transform mTransform;
	
	// Use this for initialization
	void Start () 
	{
		mTransform = transform;
		startPos = mTransform.position;
	}
	
	void FixedUpdate () 
	{
		float dist = Mathf.Abs(startPos.x - mTransform.position.x);
		if(dist > MAX_DISTANCE)
		{
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{	
		if (other.gameObject.tag == "SquirrelTriggerZone")
		{
			return;
		}
		if (other.gameObject.CompareTag("GameController"))
		{
			return;
		}
		Debug.Log(other.gameObject.tag);
		if(other.gameObject.tag == "Limpich")
		{
			LimpichController limpichController;
			
			if (other.transform.parent)
			{
				limpichController = other.transform.parent.GetComponent<LimpichController>();
			}
			else 
			{
				limpichController = other.GetComponent<LimpichController>();
			}
				// Mathf.Sign returns 1 for zero. A projectile at scale.x 1 hitting a creature at
				// -1 flips that creature so both signs match.
				if (Mathf.Sign(transform.localScale.x) != Mathf.Sign(limpichController._myTransforme.localScale.x))
				{
					limpichController.FlipNow();
				}
			limpichController.DieFromIndec(indeecType);
		}
		
		Destroy(gameObject);
	}
}
