/*
 * Forwards a Limpich-tagged collider's presence to the squirrel object: StartAttack on enter and
 * on every stay callback, StopAttack on exit. SetSquirrelObj must be assigned before any such
 * contact.
 */
using UnityEngine;

public class SquirrelTriggerZone : MonoBehaviour {
	
	public GameObject SetSquirrelObj
	{
		private get;
		set;
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.tag == "Limpich"){					
			SetSquirrelObj.SendMessageUpwards("StartAttack");
		}
	}
	
	void OnTriggerStay2D(Collider2D other)
	{	
		if (other.gameObject.tag == "Limpich"){
			SetSquirrelObj.SendMessageUpwards("StartAttack");
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.tag == "Limpich"){					
			SetSquirrelObj.SendMessageUpwards("StopAttack");
		}
	}
	
}
