/*
 * Small step that lifts a walker onto it: checkMe tests the walker's ground point against a 0.2 by
 * 0.08 box fixed at Awake.
 */
using UnityEngine;

public class Step : MonoBehaviour {

	private float w = 0.2f;
	private float h = 0.08f;

	Vector2 leftP;
	Vector2 rightP;
	public LimpichController limpOwner;
	
	void Awake()
	{
		leftP = new Vector2(transform.position.x - w/2,transform.position.y - h/2);
		rightP = new Vector2(transform.position.x + w/2,transform.position.y + h/2);
	}
	
	public bool checkMe(LimpichController limp)
	{
		Vector3 p = limp._groundTransforme.position;
		if(p.x >=leftP.x && p.x <= rightP.x)
		{
			// Example: a top edge at 0.04 and feet at -0.06 give s = 0.1, so the walker rises by s
			// - h/2 = 0.06 and any downward speed is set to zero.
			float s = rightP.y - p.y;
			if( s > 0.02f && s < 0.14f)
			{
				limp._myTransforme.position = new Vector3(limp._myTransforme.position.x,limp._myTransforme.position.y + s - h/2);
				float velo = limp._rigidbody.velocity.y;
				if(velo < 0)
				{
					velo = 0;
				}

				limp._rigidbody.velocity = new Vector2(limp._rigidbody.velocity.x,velo);
				return true;
			}
		}
		return false;
	}	
	
}
