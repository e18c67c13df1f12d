/*
 * Relays the saw animation's start to the parent Trap.
 */
using UnityEngine;

public class TrapSawAnim : MonoBehaviour {

	public void AnimStarted()
    {
		Trap thisTrap = transform.parent.gameObject.GetComponent<Trap>();
		thisTrap.HideOriginlaLimpich();
	}
}
