/*
 * Two-state switch. On a real change, its SwitchState setter plays the trigger sound and fires
 * StateIsUnlock; Awake subscribes CheckState to that delegate so the sprite follows the state, and
 * any other subscribers run as well.
 */
using UnityEngine;

public class Swith : MonoBehaviour
{
	public delegate void ChengeState();
	
	public ChengeState StateIsUnlock;
	
	private LimpSoundController musicController;
	
	private Sprite switchOff;
    private Sprite switchOn;
    private SpriteRenderer sprRender;
	
	
	public int Id;
    private bool isSwitchOn;
	
    
    public bool SwitchState
    {
        get 
		{
			return this.isSwitchOn;
		}
        set
        {
            if (this.isSwitchOn != value)
            {
				this.isSwitchOn = value;
				musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_TRIGGER1);
                this.StateIsUnlock();
            }
        }
    }

	void Awake(){
		switchOff = Resources.Load<Sprite>("ObjectsImg/Switch_Off");
		switchOn = Resources.Load<Sprite>("ObjectsImg/Switch_On");
		sprRender = GetComponent<SpriteRenderer>();
	
		StateIsUnlock += new ChengeState(CheckState);
		
		// Needs a scene object named LSoundManager with a LimpSoundController, and Awake must run
		// before SwitchState is set.
		musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
	}
	
	private void CheckState()
	{
		if (SwitchState){
			sprRender.sprite = switchOn;
		} else {
			sprRender.sprite = switchOff;			
		}
		
	}
	
}
