/*
 * Holds the game-wide active ability and selected Limpich and pairs them: whichever of the two is
 * set second sends a SetAbility message to the selected Limpich. Ability buttons follow the choice
 * through the SetAbilityToManager and DeSelectAbility notifications posted here. The active
 * ability is dropped when an OutOfAbility notification names it, and both selections are cleared
 * when a level loads.
 */
using UnityEngine;

public class AbilityManager : MonoBehaviour
{
	private static AbilityManager instance;
	private GameObject _selectedLimpich;
	public AbilityType _activeAbility = AbilityType.NULL;

	/// <summary>
	/// instance is only assigned here, so the first access creates a new GameObject carrying this
	/// component.
	/// </summary>
	public static AbilityManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject ("AbilityManager").AddComponent<AbilityManager> ();
			}
			return instance;
		}
	}
	
	public AbilityType ActiveAbility {
		get {
			return _activeAbility;
		}
		set {
			_activeAbility = value;
			
			if(_activeAbility == AbilityType.NULL) {
				ClearSelectedAbility();
				return;
			}
			
			NotificationCenter.DefaultCenter.PostNotification(this, "SetAbilityToManager", ActiveAbility);			
			
			// With a Limpich already selected, the ability is applied at once and ClearData resets
			// both selections, so each pairing is used once.
			if (_selectedLimpich != null) {
				Debug.Log(_selectedLimpich.name);
				_selectedLimpich.SendMessageUpwards ("SetAbility", _activeAbility);
				ClearData();
			} 
		}
	}
	
	public GameObject SelectLimpich {
		get {
			return _selectedLimpich;
		}
		set {
			if (_selectedLimpich != null) {
				_selectedLimpich.SendMessageUpwards ("DeSelect");
			}
			_selectedLimpich = value;
			// value must not be null, since it is messaged here; ClearSelectedLimpich is the way
			// to clear the selection.
			_selectedLimpich.SendMessageUpwards ("Select", _selectedLimpich);
			
			NotificationCenter.DefaultCenter.PostNotification(this, "SelectLimpich", _selectedLimpich);
			
			// An ability chosen before the Limpich is applied now, and the Limpich is deselected
			// straight away.
			if (ActiveAbility != AbilityType.NULL) {
				_selectedLimpich.SendMessageUpwards ("SetAbility", _activeAbility);
				_selectedLimpich.SendMessageUpwards ("DeSelect");
				_selectedLimpich = null;
			}
		}
	}
	
	void Awake ()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OutOfAbility");
		NotificationCenter.DefaultCenter.AddObserver(this, "RestartLevel");
	}
	
	void OnLevelWasLoaded (int level) {
		ClearData ();
	}
	
	public void ClearSelectedLimpich () {
		if (_selectedLimpich) {
			_selectedLimpich.SendMessageUpwards ("DeSelect");
		}
		_selectedLimpich = null;
	}
	
	public void ClearSelectedAbility () {
		// Writes the field rather than ActiveAbility, because the property's setter calls this
		// method for NULL and would recurse.
		_activeAbility = AbilityType.NULL;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "DeSelectAbility");
	}
	
	public void ClearData () {
		ClearSelectedLimpich ();
		ClearSelectedAbility ();
	}
	
	private void OutOfAbility (Notification notifi) {
		AbilityType type = (AbilityType) notifi.data;
		if(type == ActiveAbility) {
			ActiveAbility = AbilityType.NULL;
		}
	}
}
