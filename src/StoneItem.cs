/*
 * Stone that can be picked up and that holds down buttons under it. While active it adds 999 to
 * CountLimpichInTrigger of each ObjectButton overlapping its 0.3 square, and it takes the 999 off
 * again when disabled. A walker with take ability and no item picks it up, which disables it.
 */
using UnityEngine;

public class StoneItem : MonoBehaviour {

	float w = .3f;
	float h = .3f;
	
	void Awake () {
	
	}
	
	void OnEnable()
	{
		Vector2 leftP  = new Vector2(transform.position.x - w/2,transform.position.y - h/2);
		Vector2 rightP = new Vector2(transform.position.x + w/2,transform.position.y + h/2);
		     	
		Collider2D[] colls = Physics2D.OverlapAreaAll(leftP,rightP);	
		foreach(Collider2D coll in colls)
		{
			if(coll.gameObject.CompareTag("ObjectButton"))
			{
				ObjectButton but = coll.gameObject.GetComponent<ObjectButton>();
				but.CountLimpichInTrigger += 999;
			}
		}			
	}
	
	void OnDisable()
	{
		Vector2 leftP  = new Vector2(transform.position.x - w/2,transform.position.y - h/2);
		Vector2 rightP = new Vector2(transform.position.x + w/2,transform.position.y + h/2);
		     	
		Collider2D[] colls = Physics2D.OverlapAreaAll(leftP,rightP);	
		foreach(Collider2D coll in colls)
		{
			if(coll.gameObject.CompareTag("ObjectButton"))
			{
				ObjectButton but = coll.gameObject.GetComponent<ObjectButton>();
				but.CountLimpichInTrigger -= 999;
			}
		}			
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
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
			
			if(limp != null && limp.hasTakeAbility && limp.hasItem == false)
			{
				limp.TakeStoneItem(this.gameObject);
				// Deactivating runs OnDisable, so the 999 is removed from the buttons the stone
				// was lying on.
				this.gameObject.SetActive(false);
			}
		}
	}
}
