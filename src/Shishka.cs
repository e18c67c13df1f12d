/*
 * A falling object whose kind, set through shishkaType, picks its sprite and the death it causes.
 * Electrod swaps to the electrod sprite at once, and Zeus swaps to it about 0.1 s later in Update.
 * A Limpich-tagged contact stops that character, plays two sounds, records a death type and sends
 * "Dead" upward. Other contacts, apart from two ignored tags, freeze an Icicle for its break
 * animation or destroy the object.
 */
using UnityEngine;
using static Squirrel;

public class Shishka : MonoBehaviour
{
	public Sprite electrod;
	public Animator _anim;

	private LimpSoundController musicController;	
    private BelkaType _shishkaType;
	private float initTime;
	/// <summary>
	/// Cleared after the Zeus sprite swap, so Update stops doing work.
	/// </summary>
	private bool bNeedRefreshSprite = true;

	void Update()
	{
		if (bNeedRefreshSprite && _shishkaType == BelkaType.Zeus)
		{
			// Zero means the timer has not started. If the first check is at 2.0 s, the swap
			// happens on the first frame after 2.1 s.
			if(initTime == 0)
			{
				initTime = Time.time;
			}

			if(Time.time - initTime > 0.1f)
			{
				bNeedRefreshSprite = false; 
				GetComponent<SpriteRenderer>().sprite = electrod;
			}
		}
	}

    public BelkaType shishkaType
    {
        get { return _shishkaType; }
        set { 
        
            _shishkaType = value;

            if (_shishkaType == BelkaType.Electrod)
            {
                GetComponent<SpriteRenderer>().sprite = electrod;
            }
        }
    }

	private void Awake()
	{
		_anim = GetComponent<Animator>();	
        musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
	}

	// for moving BELKA
	void OnTriggerEnter2D(Collider2D other)
	{
        // This returns first, so the squirrel trigger zone neither kills nor destroys anything.
        if (other.gameObject.tag == "SquirrelTriggerZone") return;

		if (other.gameObject.tag == "Limpich")
		{
            //останавливаем белку
			LimpichController limpichController;
			// A collider with a parent has its LimpichController read from that parent, and
			// otherwise from itself.
			if (other.transform.parent)
			{
				limpichController = other.transform.parent.GetComponent<LimpichController>();
			}
			else
			{
				limpichController = other.GetComponent<LimpichController>();
			}
            limpichController.stopMovingX();

			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_SHISHKA_DROP);
            musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BELKA_DEAD);

			//ANIMATION FOR ICE
			if (_shishkaType == BelkaType.Icicle)
			{
				if (_anim != null)
				{
					// Zero gravity and velocity hold the icicle in place while its break animation
					// plays.
					rigidbody2D.gravityScale = 0;

					rigidbody2D.velocity = Vector3.zero;

					_anim.SetBool("IsBroken", true);
				}
				limpichController.deadType = "isDeadIce";
			}
			
			//ANIMATION FOR ZEUS
			if (_shishkaType == BelkaType.Zeus)
			{
				limpichController.deadType = "isDeadZeus";
			}

			//ANIMATION FOR ELECTRO
			if (_shishkaType == BelkaType.Electrod)
			{
				limpichController.deadType = "isDeadElectro";
			}

            //ANIMATION FOR BELKA
            if (_shishkaType == BelkaType.Shiska)
            {
                limpichController.deadType = "IsDeadBelka";
            }
			
			// "Dead" starts from the same object the controller came from and travels to its
			// ancestors.
			if (other.transform.parent)
			{
				other.transform.parent.SendMessageUpwards("Dead");
			}
			else
			{
				other.gameObject.SendMessageUpwards("Dead");
			}
				
		}
		else
		{
			//if not hit toys remove all
			if (other.gameObject.CompareTag("GameController"))  return;
						
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_SHISHKA_DROP);
			if ( _shishkaType == BelkaType.Icicle)
			{
				if (_anim != null)
				{
				rigidbody2D.gravityScale = 0;
				rigidbody2D.velocity = Vector3.zero;
				_anim.SetBool("IsBroken", true);
				}	
			}
            else 
            {
			    // Every kind except Icicle is removed on its first contact that is not ignored.
			    Destroy (gameObject); //уничтожаем белку
            }
		}	
	}	
	
	/// <summary>
	/// Destroyes the shishka.
	/// </summary>
	public void DestroyShishka()
	{
		Destroy(gameObject);
	}
}
