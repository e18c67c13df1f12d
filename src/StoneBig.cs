/*
 * Pushable big stone. A walker with push ability that enters its trigger while the stone rests
 * becomes its pusher and turns it into a light dynamic body. Leaving the trigger, or stopPushing,
 * makes it heavy again, and FixedUpdate freezes it once it stops with no pusher. DropToTrap hides
 * the stone, removes its colliders and plays a drop animation whose end calls DropFinished, which
 * removes the trap and the stone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StoneBig : MonoBehaviour
 {
	GameObject _bigStoneAnimationObj;

	float w = 0.3f;
	float h = 0.3f;
	
	public Trap trapOwner;
	LimpichController limpOwner;
	
	void Awake()
	{
		_bigStoneAnimationObj = transform.FindChild("BigStoneAnimationObj").gameObject;

		//	Обрезывает углы

			PolygonCollider2D pol = gameObject.GetComponent<PolygonCollider2D>();
			
			// Replaces the collider shape with a 0.5 square whose corners are cut by 0.06, giving
			// an eight-point outline.
			List<Vector2[]> points = new List<Vector2[]>();
			float radius = 0.25f;
			float cornerSide = 0.06f;
			
			//Vertical and Horisont sides
			points.Add(new Vector2[]{new Vector2(-radius, -radius + cornerSide),
										new Vector2(-radius + cornerSide, -radius),
										
										new Vector2(radius - cornerSide, -radius),
										new Vector2(radius, -radius + cornerSide),
										
										new Vector2(radius, radius - cornerSide),
										new Vector2(radius - cornerSide, radius),
										
										new Vector2(-radius + cornerSide, radius),
										new Vector2(-radius, radius - cornerSide)
		});
	
	
				
		try
		{
			pol.pathCount = points.Count;
			for(int i = 0; i < points.Count(); i++)
			{
				pol.SetPath(i, points[i]);
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("Cant add path to polygon collider " + e.Message);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		// Only a resting, kinematic stone can be taken up by a new pusher.
		if(rigidbody2D.isKinematic == false) return;

		if(other.gameObject.CompareTag("Limpich"))
		{
			LimpichController limp;
			if(other.transform.parent)
			{
				limp = other.transform.parent.GetComponent<LimpichController>();
			}
			else
			{
				limp = other.gameObject.GetComponent<LimpichController>();
			}
			
			if(limp != null && limp.hasPushAbility && limp.StartPush(this))
			{
				limpOwner = limp;
				
				rigidbody2D.isKinematic = false;
				rigidbody2D.mass = 1;
			}
		}
	}
	
	public void FixedUpdate()
	{
		if(rigidbody2D.isKinematic == false && limpOwner == null)
		{
			// Both speeds must be within 0.01 before the stone is frozen, so it settles fully
			// after it is released.
			if(Mathf.Abs(rigidbody2D.velocity.x) <= 0.01f)
			{
				if(Mathf.Abs(rigidbody2D.velocity.y) <= 0.01f)
				{
					rigidbody2D.isKinematic = true;
				}
			}
		}
	}
	
	public void DropToTrap(Trap _trapOwner)
	{
		trapOwner = _trapOwner;
		
		renderer.enabled = false;
		rigidbody2D.isKinematic = true;
		
		Destroy(gameObject.collider2D);
		Destroy(gameObject.GetComponent<PolygonCollider2D>());
	
		_bigStoneAnimationObj.SetActive(true);
		
		// A stone its pusher has released can still drop in, with no pusher to stop.
		if(limpOwner != null)
			limpOwner.StopPush();
					
		// A pusher facing left, with negative x scale, plays the left drop; every other case,
		// including no pusher, plays the default drop.
		if(limpOwner != null && limpOwner.transform.localScale.x < 0)
		{
			_bigStoneAnimationObj.GetComponent<Animator>().SetBool("IsDropLeft",true);
		}
		else
		{
			_bigStoneAnimationObj.GetComponent<Animator>().SetBool("IsDrop",true);
		}
	
		limpOwner = null;
	}
	
	public void DropFinished()
	{
		trapOwner.DestroyTrap();
		
		Destroy(this.gameObject);
	}
	
	public void stopPushing(LimpichController limp)
	{
		limp.StopPush();
		
		// The heavy mass makes the stone hard to shove until FixedUpdate freezes it.
		rigidbody2D.mass = 1000;
		
		limpOwner = null;
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if(rigidbody2D.isKinematic == true) return;
	
		if(other.gameObject.CompareTag("Limpich"))
		{
			LimpichController limp;
			if(other.transform.parent)
			{
				limp = other.transform.parent.GetComponent<LimpichController>();
			}
			else
			{
				limp = other.gameObject.GetComponent<LimpichController>();
			}
			
			if(limp != null && limp.bigStoneColl == this)
			{
				stopPushing(limp);
			}
		}
	}

}
