/*
 * Pressure switch that counts the objects resting on it. AddLimpich and MinusLimpich change the
 * count at most once per object, guarded by that object's hasButtonObject flag. Each change reruns
 * CheckState, which swaps the sprite and calls StateIsUnlock or StateIsLock, so both delegates
 * must be assigned before the first change.
 */
using UnityEngine;

public class ObjectButton : MonoBehaviour {


	public delegate void ChengeState();
	public ChengeState StateIsUnlock;
	public ChengeState StateIsLock;

	LimpSoundController musicController;

	public Sprite OffImg;
	public Sprite OnImg;

	SpriteRenderer sprRender;

	public bool isUnlock = false;

	public int CountToUnlock {
		get {
			return _countToUnlock;
		}
		set {
			_countToUnlock = value;
		}
	}
	public int _countToUnlock = 1;

	public int Id;


	int _countLimpich;
	public int CountLimpichInTrigger
	{
		get {
			return _countLimpich;
		}
		set {
			_countLimpich = value;
			CheckState();
		}
	}

	void Awake(){
		sprRender = GetComponent<SpriteRenderer>();
		musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
	}

	void CheckState(){
		// Each object counts once, e.g. with CountToUnlock 2 the first object leaves the switch
		// locked and the second unlocks it.
		if (CountLimpichInTrigger>=CountToUnlock) {
			// The sound plays only on the change from off to on, not on every recount while
			// already on.
			if(sprRender.sprite != OnImg)
				musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_TRIGGER2 );

			sprRender.sprite = OnImg;
			StateIsUnlock();
		} else {
			sprRender.sprite = OffImg;
			StateIsLock();
		}
	}

	public void AddLimpich(LimpichController limp){
		if (!limp.hasButtonObject) {
			limp.hasButtonObject=true;
			CountLimpichInTrigger++;
		}
	}
	public void MinusLimpich(LimpichController limp){
		if (limp.hasButtonObject) {
			limp.hasButtonObject=false;
			CountLimpichInTrigger--;
		}
	}

}
