/*
 * Watches two units ahead for a collider tagged Limpich and, if the InstancePoint child is clear
 * of ground, starts the attack animation and plays a sound. It then waits timeToDrop seconds
 * before it can trigger again. Attack spawns a projectile chosen by ineecType and fires it along
 * the facing. SetIdle returns the animator to idle.
 */
using UnityEngine;
using System.Collections;

public class Indeec : MonoBehaviour
{
	public enum IndeecType
	{
		Indeec,
		Boy,
		Negr,
		Pushka,
	}

	public IndeecType ineecType;

	/// <summary>
	/// Direction 1 aims the sight line and projectiles toward negative x, and -1 toward positive x.
	/// </summary>
	private int _direction = 1;
	public float timeToDrop = 8;
	LimpSoundController musicController;
	
	private float _timer;
	private Transform instantiatePosition;
	private Animator anim;

	private bool isReload = true;

	public int direction
	{
		get{return _direction;}
		set
		{
			_direction = value;
			
			// Only the value -1 mirrors the x scale.
			if(direction == -1)
			{
				Vector3 theScale = transform.localScale;
				theScale.x *= -1;
				transform.localScale = theScale;
			}
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		anim = GetComponent<Animator>();
		instantiatePosition = transform.Find ("InstancePoint");
		musicController = GameObject.Find ("LSoundManager").GetComponent<LimpSoundController> ();
	}

	IEnumerator Start ()
	{
		yield return new WaitForSeconds (1);
	}

	void Update ()
	{
		if(isReload == false)
		{
			_timer += Time.deltaTime;

			// With the default of 8, the unit can trigger again 8 seconds after _timer last
			// restarted.
			if(_timer >= timeToDrop)
			{
				_timer = 0;
				isReload = true;
			}
		}

		if(isReload == true)
		{
			// Example: at x = 5 with direction 1, the line runs to x = 3.
			Vector2 rayEnd = new Vector2(transform.position.x - (2 * direction), transform.position.y);
			RaycastHit2D[] hits = Physics2D.LinecastAll(new Vector2(transform.position.x, transform.position.y), rayEnd);
			
			foreach (RaycastHit2D hit in hits)
			{
				if(hit.collider.tag == "Limpich")
				{
					Collider2D _overlap = Physics2D.OverlapPoint(instantiatePosition.position, 1 << LayerMask.NameToLayer("Ground"));
					if(_overlap == null)
					{
						isReload = false;
						anim.SetBool("IsIdle", false);
						
						musicController.playSfx (LimpSoundController.SFX_SOUND.SFX_INDEEC_UP);
					}
				}
			}
		}
	}

	private void PlaySoundOut()
	{
		musicController.playSfx (LimpSoundController.SFX_SOUND.SFX_INDEEC_DOWN);
	}

	private void Attack()
	{
		GameObject go = null;
		
		musicController.playSfx (LimpSoundController.SFX_SOUND.SFX_INDEEC_SHOOT);

		if(ineecType == IndeecType.Indeec || ineecType == IndeecType.Negr)
		{
			go = Instantiate(Resources.Load("Prefabs/Objects/Prisoska")) as GameObject;

		}
		else if(ineecType == IndeecType.Boy)
		{
			go = Instantiate(Resources.Load("Prefabs/Objects/SnowBall")) as GameObject;
			
		}
		else if(ineecType == IndeecType.Pushka)
		{
			go = Instantiate(Resources.Load("Prefabs/Objects/LightBall")) as GameObject;
			
		}

		go.GetComponent<Prisoska>().indeecType = ineecType;
		go.transform.position = instantiatePosition.position;
		// Direction 1 gives an x velocity of -4.
		go.rigidbody2D.velocity = new Vector2(-4 * direction, 0);
		
		if(direction == -1)
		{
			Vector3 theScale1 = go.transform.localScale;
			theScale1.x *= -1;
			go.transform.localScale = theScale1;
		}

		// This restarts the cooldown from the moment of the shot.
		_timer = 0;
	}

	private void SetIdle()
	{
		anim.SetBool("IsIdle", true);
	}
}
