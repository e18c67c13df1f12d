/*
 * Plays the game's music and one-shot sound effects through this object's AudioSource. Other
 * objects call playSfx with an SFX_SOUND value, and it maps each value to a clip set in the
 * inspector, sometimes choosing by the current zone from LoadTilemaps. Update starts background
 * music once per request: the menu track in scene 0, or in scene 1 a track picked from the loaded
 * level number. bShouldStartMusic carries that request between Start, StartMenuMusic and Update,
 * and the "sound" and "music" PlayerPrefs keys switch effects and music off.
 */
using UnityEngine;

public class LimpSoundController : MonoBehaviour
{
	/// <summary>
	/// Effect identifiers passed to playSfx; each has its own case there, and several of them
	/// resolve to a different clip, or to silence, depending on the zone.
	/// </summary>
	public enum SFX_SOUND
	{
		SFX_SPAWN = 0,
		SFX_SELECTION,
		SFX_ABILITY_CLICK,	
		SFX_BUTTON_CLICK,
		SFX_BUTTON_TICK,
		SFX_DIGING,
		SFX_MINNING,
		SFX_BOMB_TICK,
		SFX_BOMB_BOOM,
		SFX_TAKE,
		SFX_PUT,
		SFX_DIE,
		SFX_LEAVE,
		SFX_TRIGGER1,
		SFX_TRIGGER2,
		SFX_DOOR,
		SFX_WIN,
		SFX_LOOS,
		SFX_TRAP,
		SFX_BELKA_SHOOT,
		SFX_SHISHKA_DROP,	
		SFX_BELKA_DEAD,
		
		SFX_FLY,
		SFX_BLOCK_BOUNCE,
		SFX_BLOCK_ACTIVATE,
		SFX_BUILD_ACTIVATE,
		SFX_PICKE_ACTIVATE,
		SFX_DIG_ACTIVATE,
		
		SFX_INDEEC_UP,
		SFX_INDEEC_SHOOT,
		SFX_INDEEC_DOWN,
		
		SFX_BOMB_TICK_MID,
		SFX_BOMB_TICK_LAST,
	};
	
	public AudioClip musicMenu;
	public AudioClip musicLevel0;
	public AudioClip musicLevel1;
	public AudioClip musicLevel2;
	public AudioClip musicLevel3;
	
	public AudioClip sfxSpawn;
	public AudioClip sfxSELECTION;
	public AudioClip sfxABILITY_CLICK;	
	public AudioClip sfxBUTTON_CLICK;
	public AudioClip sfxDIGING;
	public AudioClip sfxMINNING;
	public AudioClip sfxBOMB_TICK;
	public AudioClip sfxBOMB_BOOM;
	public AudioClip sfxTAKE;
	public AudioClip sfxPUT;
	public AudioClip sfxDIE;
	public AudioClip sfxLEAVE;
	public AudioClip sfxTRIGGER1;
	public AudioClip sfxTRIGGER2;
	public AudioClip sfxDOOR;
	public AudioClip sfxWIN;
	public AudioClip sfxLOOS;
	
	public AudioClip sfxButtonTick;
	public AudioClip sfxTrapBear;
	
	public AudioClip sfxIcecleShoot;
	public AudioClip sfxIcecleHit;
	public AudioClip sfxIcecleDead;
	public AudioClip sfxShishkaShoot;	
	public AudioClip sfxShishkaHit;	
	public AudioClip sfxShishkaDead;	
	
	public AudioClip sfxFly;
	public AudioClip sfxBlockBounce;

	public AudioClip sfxBlockActivate;	
	public AudioClip sfxBuildActivate;	
	public AudioClip sfxPikeActivate;	
	public AudioClip sfxDigActivate;	
	
	public AudioClip sfxIndeecUp;
	public AudioClip sfxIndeecShoot;
	public AudioClip sfxIndeecDown;
	
	/// <summary>
	/// Volume scale passed to PlayOneShot only for the dig-activate clip and the two later bomb
	/// tick clips; every other effect plays at full scale.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float volumeValue = 0.5f;

	public AudioClip sfxBOMB_TICK_MID;
	public AudioClip sfxBOMB_TICK_LAST;
	
	
	private bool bShouldStartMusic = true; // cтартуем музыку только после полной загрузки уровня (чтобы получить данные из NumberLoadLevel)

	void Awake () {
		
	}
	
	// Use this for initialization
	void Start ()
	{
		bShouldStartMusic = true;
	}
	
	public void StopMenuMusic()
	{
		// Stops whatever clip the source is playing; music comes back only after StartMenuMusic
		// sets the flag again and Update runs in scene 0.
		audio.Stop();
	}
	
	public void StartMenuMusic()
	{
		bShouldStartMusic = true;
	}
	
	void LimpichDead()
	{
		
	}
	
	public void playSfx(SFX_SOUND snd)
	{
		// A stored "sound" value of 0 mutes every effect; a missing key counts as 1, so effects
		// are on by default.
		if (PlayerPrefs.GetInt ("sound", 1) == 0) {
			return;
		}
		
		
		
		switch(snd)
		{
			case SFX_SOUND.SFX_SPAWN:
				audio.PlayOneShot(sfxSpawn);
				break;
			case SFX_SOUND.SFX_SELECTION:
				audio.PlayOneShot(sfxSELECTION);
				break;
			case SFX_SOUND.SFX_ABILITY_CLICK:
				audio.PlayOneShot(sfxABILITY_CLICK);
				break;
			case SFX_SOUND.SFX_BUTTON_CLICK:
				audio.PlayOneShot(sfxBUTTON_CLICK);
				break;
			case SFX_SOUND.SFX_BUTTON_TICK:
				audio.PlayOneShot(sfxButtonTick);
				break;
			case SFX_SOUND.SFX_DIGING:
				audio.PlayOneShot(sfxDIGING);
				break;
			case SFX_SOUND.SFX_MINNING:
				audio.PlayOneShot(sfxMINNING);
				break;
			case SFX_SOUND.SFX_BOMB_TICK:
				audio.PlayOneShot(sfxBOMB_TICK);
				break;
			case SFX_SOUND.SFX_BOMB_BOOM:
				audio.PlayOneShot(sfxBOMB_BOOM);
				break;
			case SFX_SOUND.SFX_TAKE:
				audio.PlayOneShot(sfxTAKE);
				break;
			case SFX_SOUND.SFX_PUT:
				audio.PlayOneShot(sfxPUT);
				break;
			case SFX_SOUND.SFX_DIE:
				audio.PlayOneShot(sfxDIE);
				break;
			case SFX_SOUND.SFX_LEAVE:
				audio.PlayOneShot(sfxLEAVE);
				break;
			case SFX_SOUND.SFX_TRIGGER1:
				audio.PlayOneShot(sfxTRIGGER1);
				break;
			case SFX_SOUND.SFX_TRIGGER2:
				audio.PlayOneShot(sfxTRIGGER2);
				break;
			case SFX_SOUND.SFX_DOOR: 
				audio.PlayOneShot(sfxDOOR);
				break;
			case SFX_SOUND.SFX_WIN:
				// Stopping first cuts the level music so the win sound is heard alone; the loss
				// case below does the same.
				audio.Stop();
				audio.PlayOneShot(sfxWIN);
				break;
			case SFX_SOUND.SFX_LOOS:
				audio.Stop();
				audio.PlayOneShot(sfxLOOS);
				break;
			
			case SFX_SOUND.SFX_TRAP:
				// Zone 1 uses the bear trap sound, zones 0, 2 and 3 reuse the death sound, and any
				// other zone plays nothing.
				if(LoadTilemaps.Instance.zoneNum == 0){
					audio.PlayOneShot(sfxDIE);
				}
				if(LoadTilemaps.Instance.zoneNum == 1){
					audio.PlayOneShot(sfxTrapBear);
				}
				if(LoadTilemaps.Instance.zoneNum == 2){
					audio.PlayOneShot(sfxDIE);
				}
				if(LoadTilemaps.Instance.zoneNum == 3){
					audio.PlayOneShot(sfxDIE);
				}
				break;
			// Only zones 0 and 1 have a projectile sound, and in other zones this case is silent;
			// SFX_SHISHKA_DROP below follows the same split.
			case SFX_SOUND.SFX_BELKA_SHOOT:
				if(LoadTilemaps.Instance.zoneNum == 0){
					audio.PlayOneShot(sfxShishkaShoot);
				}
				if(LoadTilemaps.Instance.zoneNum == 1){
					audio.PlayOneShot(sfxIcecleShoot);
				}
				break;
			case SFX_SOUND.SFX_SHISHKA_DROP:
				if(LoadTilemaps.Instance.zoneNum == 0){
					audio.PlayOneShot(sfxShishkaHit);
				}
				if(LoadTilemaps.Instance.zoneNum == 1){
					audio.PlayOneShot(sfxIcecleHit);
				}
				break;
			case SFX_SOUND.SFX_BELKA_DEAD:
				if(LoadTilemaps.Instance.zoneNum == 0){
					audio.PlayOneShot(sfxShishkaDead);
				}
				if(LoadTilemaps.Instance.zoneNum == 1){
					audio.PlayOneShot(sfxIcecleDead);
				}
				if(LoadTilemaps.Instance.zoneNum == 2 || LoadTilemaps.Instance.zoneNum == 3){
					audio.PlayOneShot(sfxDIE);
				}
				break;
			// The INDEEC sounds are limited by zone as well: up and down play only in zones 0 and
			// 3, and the shot also plays in zone 1.
			case SFX_SOUND.SFX_INDEEC_UP:
				if(LoadTilemaps.Instance.zoneNum == 0 || LoadTilemaps.Instance.zoneNum == 3){
					audio.PlayOneShot(sfxIndeecUp);
				}
				break;
			case SFX_SOUND.SFX_INDEEC_SHOOT:
				if(LoadTilemaps.Instance.zoneNum == 0 || LoadTilemaps.Instance.zoneNum == 1 || LoadTilemaps.Instance.zoneNum == 3){
					audio.PlayOneShot(sfxIndeecShoot);
				}
				break;
			case SFX_SOUND.SFX_INDEEC_DOWN:
				if(LoadTilemaps.Instance.zoneNum == 0 || LoadTilemaps.Instance.zoneNum == 3){
					audio.PlayOneShot(sfxIndeecDown);
				}
				break;
				
			case SFX_SOUND.SFX_FLY:
				audio.PlayOneShot(sfxFly);
				break;
			case SFX_SOUND.SFX_BLOCK_BOUNCE:
				audio.PlayOneShot(sfxBlockBounce);
				break;
			case SFX_SOUND.SFX_BLOCK_ACTIVATE:
				audio.PlayOneShot(sfxBlockActivate);
				break;
			case SFX_SOUND.SFX_BUILD_ACTIVATE:
				audio.PlayOneShot(sfxBuildActivate);
				break;
			case SFX_SOUND.SFX_PICKE_ACTIVATE:
				audio.PlayOneShot(sfxPikeActivate);
				break;
			case SFX_SOUND.SFX_DIG_ACTIVATE:
				// These three effects are scaled by volumeValue, so 0.5 plays the clip at half of
				// the source volume.
				audio.PlayOneShot(sfxDigActivate, volumeValue);
				break;
				
			case SFX_SOUND.SFX_BOMB_TICK_MID:
				audio.PlayOneShot(sfxBOMB_TICK_MID, volumeValue);
				break;
			case SFX_SOUND.SFX_BOMB_TICK_LAST:
				audio.PlayOneShot(sfxBOMB_TICK_LAST, volumeValue);
				break;
			
				
			default:
				break;
		}	
		
	}
	// Update is called once per frame
	void Update()
	{
		// Запускаем музыку 
		if (Application.loadedLevel == 0 && bShouldStartMusic) {
			// The flag is cleared even when the "music" setting is 0, so turning music on later
			// needs StartMenuMusic again.
			if(PlayerPrefs.GetInt("music", 1) == 1){
				audio.clip = musicMenu;
				audio.Play();
			}
			bShouldStartMusic = false;
		}
			
		//for zones sound
		
		/*
		 Zone 1 (первая локация) 01-10
		Zone 2 (вторая локация) 11-20
		Zone 3 (третья локация) 21-30
		Zone 4 (четвертая локация) 31-38
		*/
		
		
		if (Application.loadedLevel == 1 && bShouldStartMusic) {
			string nlstr = LoadTilemaps.Instance.NumberLoadLevel;
			// While NumberLoadLevel is null the flag stays set, and the check repeats on the next
			// frame.
			if (nlstr != null) {
				try {
					if(PlayerPrefs.GetInt("music", 1) == 1){
						int nlevel = int.Parse(nlstr);
						// Levels map to tracks in blocks of ten: "7" picks musicLevel0, "15" picks
						// musicLevel1, "25" picks musicLevel2, and 31 or higher picks musicLevel3.
						if(nlevel <= 10){
							audio.clip = musicLevel0;
						}else if(nlevel <= 20){
							audio.clip = musicLevel1;
						}else if(nlevel <= 30){
							audio.clip = musicLevel2;
						}else {
							audio.clip = musicLevel3;
						}
					
						audio.Play();
					}		
					// This runs only if parsing succeeded or music is off; a parse exception skips
					// it, so the flag stays set and Update tries again.
					bShouldStartMusic = false;
				} catch (System.Exception) { // если каким-то образом = "", не прокатит
				}
			}
		}		
		
	}
}
