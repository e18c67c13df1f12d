/*
 * One walking group. GroupStart activates it and animates its walkers after random delays, moving
 * it right at Speed until it is within 0.05 units of CheckPoint, at which point it deactivates.
 * OnDisable lowers GroupController.ActiveGroups, balancing the increment made when the group was
 * started. Pause freezes both movement and animation.
 */
using UnityEngine;
using System.Collections;

public class WalkmanGroup : MonoBehaviour
{
		public Transform StartPoint;
		public Transform CheckPoint;

		public WalkmanController[] Walkmans;
		private bool _pause;

		public float Speed=.3f;
		
		public bool Pause{
		get{
		return _pause;
			}
		set{
		if(_pause!=value){
			_pause=value;
			foreach (WalkmanController item in Walkmans) {
				item.anim.enabled=!value;
				}
			}
		}
		}

		public IEnumerator EnableAnim (float time, WalkmanController wc)
		{
				yield return new WaitForSeconds (time);
				// _pause is read when the delay ends, so a group paused in the meantime stays
				// still.
				wc.anim.enabled = !_pause;
		}
	
		public void GroupStart ()
		{
				this.gameObject.SetActive (true);
				StartCoroutine (EnableAnim (Random.Range (0, 0.4f), Walkmans [0]));
				for (int i=1; i<Walkmans.Length; i++) {
				// Random.Range(1,4) returns 1, 2 or 3, and only 3 hides the walker, so each walker
				// after the first is hidden one time in three.
				if(2<Random.Range(1,4)){
					Walkmans[i].gameObject.SetActive(false);
				}else{
						Walkmans[i].gameObject.SetActive(true);
						StartCoroutine (EnableAnim (Random.Range (0, 0.4f), Walkmans [i]));
				}
				}
		}
		
		void Update ()
		{
				if (!Pause) {
						if ((this.transform.position - CheckPoint.position).magnitude < 0.05f) {
								this.gameObject.SetActive (false);
						}
						this.transform.Translate (Vector3.right * Time.deltaTime * Speed);
				}
		}
	
		void OnEnable ()
		{
		}
		
		void OnDisable ()
		{
				GroupController.ActiveGroups -- ;
		}
	
}
