/*
 * Moves a particle emitter to follow the mouse or the first touch. It plays while the mouse button
 * is held or the touch moves, and stops otherwise. The mouse flag marks an ongoing mouse drag so
 * the touch branches leave the emitter running; releasing the button clears the flag and stops the
 * emitter.
 */
using UnityEngine;

public class Particle_manager : MonoBehaviour {

	public GameObject particle;
	public ParticleSystem system;
	public Camera cam;
	bool mouse;
	void Start(){
		system.Stop();
	}

	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButton(0)){
			Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
				
			particle.transform.localPosition = new Vector3(pos.x, pos.y, 0);
			if(!system.isPlaying){
				system.Play();
			}
			mouse=true;
		}
		else{
			if(Input.touchCount>0){
					if(Input.GetTouch(0).phase == TouchPhase.Moved){
						// Follows the touch's world position, with z flattened to 0.
						Vector3 pos = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
						
						particle.transform.localPosition = new Vector3(pos.x, pos.y, 0);
						if(!system.isPlaying){
							system.Play();
						}
					}else{
						if(!mouse){
						if(system.isPlaying){
							system.Stop();
						}
						}
					}
			}else{
				if(!mouse){
			if(system.isPlaying){
				system.Stop();
			}
				}
			}
		}
		if(Input.GetMouseButtonUp(0)){
			mouse=false;
			if(system.isPlaying){
				system.Stop();
			}
		}
	}
}
