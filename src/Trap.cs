/*
 * A floor trap that kills the first creature tagged Limpich found in a small box above it, or is
 * blocked by a BigStone that lands in it. After a one-second delay, Start strips colliders from
 * other objects at its spot and fixes the detection box. Update then checks that box every frame
 * until isBroken is set. The saw child's animation calls HideOriginlaLimpich through TrapSawAnim,
 * and DestroyTrap swaps in the stone sprite and removes the component.
 */
using UnityEngine;
using System.Collections;

public class Trap : MonoBehaviour {
    
	public enum TrapType{
		TRAP_TRAP = 0,
		TRAP_BEAR = 1,
		TRAP_SAW = 2,
		TRAP_MUMMY = 3
	};
	public TrapType trapType;
    public Sprite activeTrap;
	public Sprite activeTrapStone;
	public Animator _anim;

    private bool isBroken;

    private Vector2 leftP;
    private Vector2 rightP;
    LimpSoundController musicController;
	LimpichController limpOwner;
    
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);
        // Removes the Collider2D of every other object overlapping the trap's centre, except
        // squirrel trigger zones.
        Collider2D[] enterCollider = Physics2D.OverlapPointAll(transform.position);
        foreach (Collider2D coll in enterCollider)
        {
            if ((coll.gameObject != gameObject) && (!coll.gameObject.CompareTag("SquirrelTriggerZone")))
            {
                Destroy(coll.gameObject.collider2D);
            }
        }

        // The detection box spans ±0.3 in x around the trap, and from +0.3 to +0.36 above it in y.
        leftP   =   new Vector2( transform.position.x - 0.3f, transform.position.y + 0.36f );
        rightP  =   new Vector2( transform.position.x + 0.3f, transform.position.y + 0.3f );
    }
	
	void Awake(){
		_anim = GetComponent<Animator>();
        musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
        if(isBroken){
			return;
		}
		// Физический контакт
		Collider2D[] cols = Physics2D.OverlapAreaAll(leftP, rightP);
		if(cols != null){
			foreach(Collider2D col in cols){
                if (col.tag == "Limpich")
                {
                    LimpichController limp;
                    if (col.transform.parent != null)
                    {
                        limp = col.transform.parent.GetComponent<LimpichController>();   // для скачущего лимпича
                    }
                    else    // иначе обычный лимпич
                    {
                        limp = col.GetComponent<LimpichController>();
                    }
					// Kept so HideOriginlaLimpich can reach the victim later.
					limpOwner = limp;
					limp.DieFromTrap(trapType);
                    musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_TRAP);
					// Setting isBroken stops all further checks, so the trap fires only once.
					isBroken = true;
                    this.GetComponent<SpriteRenderer>().sprite = activeTrap;
					this.collider2D.isTrigger = false;
					// Removes only this component after 3.5 s; the GameObject and its sprite stay.
					Destroy( this, 3.5f);		
					if(this._anim != null){
						this._anim.SetBool("IsAction",true);
                        // With an animator present, the creature's own renderer is hidden while
                        // the trap animates.
                        limp.renderer.enabled = false;
					}

					if(trapType==TrapType.TRAP_SAW)
					{     // пила
						GameObject sawObj = transform.FindChild("TrapSowAnim").gameObject;   // пила анимация
						sawObj.GetComponent<Animator>().SetBool("IsAction",true);
					}
                    // Only one collider is handled per trigger; the rest are ignored.
                    break;
                }
                else
                {
                    if (col.tag == "BigStone")
                    {
                        if (_anim != null)
                        {
                            this._anim.enabled = false;
                        }
                        isBroken = true;
                        collider2D.isTrigger = false;
                        // The stone takes over from here and receives this trap.
                        col.gameObject.GetComponent<StoneBig>().DropToTrap(this);
                        break;
                    }
                }
			}
		}
	}
	
	
	/// <summary>
	/// Hides the originlal limpich.
	/// </summary>
	public void HideOriginlaLimpich(){
		limpOwner.HideAnim();
	}
	
	/// <summary>
	/// Destroies the trap.
	/// </summary>
	public void DestroyTrap()
	{
        this.GetComponent<SpriteRenderer>().sprite = activeTrapStone;
		
		if( trapType == TrapType.TRAP_SAW)
		{     // пила
			GameObject sawObj = transform.FindChild("TrapSowAnim").gameObject;   // пила анимация
			sawObj.SetActive(false);
        }
		Destroy(this);	
	}
}
