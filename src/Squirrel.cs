/*
 * Squirrel enemy that throws a projectile chosen by its type, then waits timeToDrop seconds before
 * it can throw again. One second after start it casts down to the ground and places a
 * SquirrelTriggerZone there. The zone is sized to how far a walker moves while a projectile falls
 * and the throw animation plays. StartAttack plays the shot sound and, for Icicle, calls Attack at
 * once; other types set the Attack animator flag instead. Attack clears isReload, which starts the
 * reload timer in Update.
 */
using UnityEngine;
using System.Collections;



public class Squirrel : MonoBehaviour {

	public float timeToDrop = 8;


	public enum BelkaType
	{
		Shiska,
		Electrod,
		Icicle,
		Zeus
	}

	private BelkaType _belkaType;
	public BelkaType shishkaType
	{
		set
		{
			_belkaType = value;
               
		}

		get
		{
			return _belkaType;
		}
	}

	private float _timer;
     
	private SquirrelTriggerZone zone;
     
	LimpSoundController musicController;
	private bool bNeedResetFlag;
	private bool isReload = true;

	Transform instantiatePosition;

	Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
		instantiatePosition = transform.Find("InstancePoint");
        
		this.musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();		
	}

     
     
	IEnumerator  Start()
	{
		yield return new WaitForSeconds (1);
		// Searches from one to ten units below the squirrel along its local down direction, on the
		// Ground layer only; with no hit, no zone is made.
		RaycastHit2D hit = Physics2D.Linecast(transform.position + transform.up * -1,transform.position + transform.up * -10,1 << LayerMask.NameToLayer("Ground"));
		if(hit)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/Objects/SquirrelTriggerZone")) as GameObject;
			go.transform.position = hit.point;

			zone = go.GetComponent<SquirrelTriggerZone>();
               
			// Traced: a drop of 4.9 gives t = sqrt(0.5), about 0.71, and a Shiska adds 0.4 for
			// 1.11, while Icicle adds nothing. r is that time multiplied by
			// LimpichController.DEFAULT_MOVE_SPEED, and the zone box is 2r wide and 2r tall.
			float s = Mathf.Abs (hit.point.y - instantiatePosition.position.y);
			float t = Mathf.Sqrt(s/9.8f);
			float animTime = 0;
			if(this.shishkaType == BelkaType.Shiska)
				animTime = 0.4f;
               
			if(this.shishkaType == BelkaType.Electrod)
				animTime = 1.1f;


			if(this.shishkaType == BelkaType.Zeus)
				animTime = 1.0f;

			t+= animTime;
			float r = t * LimpichController.DEFAULT_MOVE_SPEED;

            
			zone.GetComponent<BoxCollider2D>().size = new Vector2(r*2,r*2);
			zone.SetSquirrelObj = gameObject;
               
		}
          
	}
     
     
	void stopIceAnim()
	{
		if(_belkaType == BelkaType.Icicle || _belkaType == BelkaType.Zeus)
		{
			anim.SetBool("IsGrown",false);
		}
	}

     
     
     
	// Update is called once per frame
	void Update () {
		if(!isReload)
		{
			_timer += Time.deltaTime;
			if(_timer >= this.timeToDrop)
			{
				_timer = 0;
				isReload = true;
			}
		}
	}
     
     
	void StartAttack()
	{
		//если не перезарядились то ничего не делаем
		if(!isReload) return;
          
          
		if (!anim.GetBool("Attack"))
		{
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BELKA_SHOOT);
			if(_belkaType == BelkaType.Icicle)
			{
				Attack();
			}
			else
			{
				anim.SetBool("Attack",true);
			}
		}
	}

	void StopAttack()
	{
		anim.SetBool("Attack",false);
	}
     
     
	void Attack()
	{
		// начинаем атачку, называем что перезарядка
		if(!isReload) return;
		isReload = false;
          
		if(_belkaType == BelkaType.Shiska || _belkaType == BelkaType.Electrod)
		{
			StopAttack();
		}
          
		GameObject shishka = null;
		if(_belkaType == BelkaType.Icicle)
		{
			anim.SetBool("IsGrown",true);
			this.bNeedResetFlag = true;
			shishka = Instantiate(Resources.Load("Prefabs/Objects/iceshishka")) as GameObject;
		}
		else if(_belkaType == BelkaType.Zeus)
		{
			anim.SetBool("IsGrown",true);
			this.bNeedResetFlag = true;
			shishka = Instantiate(Resources.Load("Prefabs/Objects/Lightning")) as GameObject;
		}
		else
		{
			shishka = Instantiate(Resources.Load("Prefabs/Objects/shishka")) as GameObject;
		}
          
		shishka.GetComponent<Shishka>().shishkaType = _belkaType;
		shishka.transform.position = instantiatePosition.position;
          
		StopAttack();
	}

}
