/*
 * A door that slides up by 0.64 world units, one 64-pixel tile, when a Swith or ObjectButton with
 * the same Id reports an unlock. It slides back when an ObjectButton reports a lock. Start links
 * the door to those controls after a short delay, and the two handlers play a TweenPosition
 * between the two heights.
 */
using UnityEngine;
using System.Collections;

public class Door : MonoBehaviour {

    public int Id = 0;
    private int countLockSwitch = 0;

    private TweenPosition twPos;

    private bool _isUnlock = false;
	private LimpSoundController musicController;

    // Use this for initialization
    IEnumerator Start()
    {
        twPos = GetComponent<TweenPosition>();
        twPos.from = transform.position;
        twPos.to = transform.position;
        twPos.to.y = twPos.to.y + 0.64f;

        // Only switches and buttons still locked 0.4 s after start are subscribed; any already
        // unlocked by then are ignored.
        yield return new WaitForSeconds(0.4f);
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Switch");
        foreach (GameObject go in gos)
        {
            Swith sw = go.GetComponent<Swith>();
            if (sw.Id == this.Id && sw.SwitchState == false)
            {
                countLockSwitch++;
                sw.StateIsUnlock += new Swith.ChengeState(SwithStateIsUnlock);
            }
        }
        if (countLockSwitch > 0)
        {
            // This only waits one frame; the button search below still runs.
            yield return null;
        }

        gos = GameObject.FindGameObjectsWithTag("ObjectButton");
        foreach (GameObject go in gos)
        {
            ObjectButton oB = go.GetComponent<ObjectButton>();
            if (oB.Id == this.Id && oB.isUnlock == false)
            {
                countLockSwitch++;
                oB.StateIsUnlock += new ObjectButton.ChengeState(SwithStateIsUnlock);
                oB.StateIsLock += new ObjectButton.ChengeState(SwithStateIsLock);
            }
        }
        // The count only drives this warning; SwithStateIsUnlock opens the door on any single
        // unlock event.
        if (countLockSwitch <= 0)
        {
            Debug.LogWarning("Door " + gameObject.name + " Dont have any locks");
        }
		musicController = GameObject.Find ("LSoundManager").GetComponent<LimpSoundController> ();
    }

    void SwithStateIsUnlock()
    {       
        if (twPos == null)
            return;
        twPos.PlayForward();
		// The sound plays only on the change from locked to unlocked, not on repeated unlock
		// events.
		if(!_isUnlock)
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DOOR);
        _isUnlock = true;
    }
    void SwithStateIsLock()
    {
        if (twPos == null)
            return;
        twPos.PlayReverse();
        _isUnlock = false;
    }
}
