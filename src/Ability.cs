/*
 * Drives one ability button in the UI: it keeps the number of uses left for its AbilityType, shows
 * that number on its Label child and greys the button out when no uses remain. Clicking toggles
 * AbilityManager.ActiveAbility between this type and NULL. The manager answers with
 * SetAbilityToManager or DeSelectAbility notifications, which show or hide the SelectedSprite
 * child. LimpichUseAbility and ReturnAbility notifications that carry a matching type take away or
 * give back one use. Running out posts OutOfAbility so the manager can drop the selection.
 */
using UnityEngine;

public class Ability : MonoBehaviour
{
	private UISprite icon;
	private GameObject selectedSprite;
	public AbilityType myType;
	
	/// <summary>
	/// Assign through Count rather than _count: only the property refreshes the label and the
	/// enabled state.
	/// </summary>
	public int _count = 0;
	private LimpSoundController musicController;
	
	public int Count {
		get {
			return _count;
		}
		set {
			_count = value;
			SetCountTextToChildLabel();
		}
	}
	
	void Awake() {
		NotificationCenter.DefaultCenter.AddObserver(this, "LimpichUseAbility");
		NotificationCenter.DefaultCenter.AddObserver(this, "SetAbilityToManager");
		NotificationCenter.DefaultCenter.AddObserver(this, "DeSelectAbility");
		NotificationCenter.DefaultCenter.AddObserver(this, "ReturnAbility");
		
		// Find returns null when no object named LSoundManager exists, and the GetComponent call
		// then throws.
		musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
	}
	
	// Use this for initialization
	void Start ()
	{
		icon = transform.FindChild("Icon").GetComponent<UISprite> ();
		selectedSprite = transform.FindChild("SelectedSprite").gameObject;
		
		// Only the disabled look is applied here; a positive Count leaves the button as the scene
		// set it up.
		if(Count <= 0) {
			SetAbilityEnabled(false);
		}
		
		transform.FindChild("Label").GetComponent<UILabel>().text = Count.ToString();	
	}

	void OnClick ()
	{
		if(AbilityManager.Instance.ActiveAbility == myType) {
			AbilityManager.Instance.ActiveAbility = AbilityType.NULL;
		} else {
			AbilityManager.Instance.ActiveAbility = myType;
		}
	}
	
	private void SetAbilityEnabled (bool active) {
		if(active == true) {
			GetComponent<UIButton>().isEnabled = true;
			transform.parent.GetComponent<UIPanel>().alpha = 1f;
			icon.spriteName = gameObject.name;
		} else {
			GetComponent<UIButton>().isEnabled = false;
			transform.parent.GetComponent<UIPanel>().alpha = 0.4f;
			icon.spriteName = gameObject.name + "_d";
			
			// Posted on every disable, so each time Count is set to zero or below, not only when
			// it first drops.
			NotificationCenter.DefaultCenter.PostNotification(this, "OutOfAbility", myType);
		}
	}
	
	private void SetCountTextToChildLabel () {
		transform.FindChild("Label").GetComponent<UILabel>().text = Count.ToString();
		if(Count <= 0) {
			SetAbilityEnabled(false);
		} else {
			SetAbilityEnabled(true);
		}
		
	}

	
	private void LimpichUseAbility (Notification notifi) {
		if(myType == AbilityType.NULL) return;
		AbilityType type = (AbilityType)notifi.data;
		// The Count > 0 check keeps uses from going negative. For example, Count 1 becomes 0,
		// which disables the button and posts OutOfAbility.
		if(type == myType && Count > 0 ) {
			Count--;
			gameObject.animation.Play();
		}
	}
	
	private void SetAbilityToManager (Notification notifi) {
		AbilityType type = (AbilityType)notifi.data;
		if(type == myType) {
			selectedSprite.SetActive(true);
			// Only DigDown and Pick have an activation sound; other types just show the selected
			// sprite.
			if(type == AbilityType.DigDown) {
				musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIG_ACTIVATE);
			}
			if(type == AbilityType.Pick) {
				musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_PICKE_ACTIVATE);
			}				
		} else {
			selectedSprite.SetActive(false);
		}

	}
	
	private void ReturnAbility (Notification notifi)
	{
		// Adds a use for a matching type even at zero, and the setter then re-enables the button.
		if(myType == (AbilityType)notifi.data) {
			Count++;
		}
	}
	
	private void DeSelectAbility () {
		if(selectedSprite != null) {
			selectedSprite.SetActive(false);
		}
	}
}
