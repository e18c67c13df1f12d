/*
 * Spawns walker groups at random intervals. FixedUpdate accumulates time and, once it passes a
 * wait of 2 to 6 whole seconds, starts a random inactive group at StartPoint. The static
 * ActiveGroups is raised here and lowered in each group's OnDisable, and the static counter limits
 * how often RunRandomGroup retries.
 */
using UnityEngine;

public class GroupController : MonoBehaviour
{
		public WalkmanGroup[] WalkmanGroups;
		public Vector3 StartPoint;
		
		public static int counter;
		public static int ActiveGroups=0;
		private float _waitTime;
		public float CountTime;

		public void RunRandomGroup ()
		{
				int index = Random.Range (0, WalkmanGroups.Length);
				if (!WalkmanGroups [index].gameObject.activeInHierarchy) {
						WalkmanGroups [index].transform.position = StartPoint;
						WalkmanGroups [index].GroupStart ();
			ActiveGroups++;
				} else {
			// Does nothing when every group is already walking; else picks again, up to 100 times
			// before counter wraps back to 0.
			if(ActiveGroups>=WalkmanGroups.Length){
				return;
			}
			if(counter<100){
				counter++;
				RunRandomGroup ();
			}
			else{
				counter=0;
				return;
			}
				}
		}
	
	
		public void FixedUpdate ()
		{
		// OnDisable stores -2, which is clamped here to -1.5, so after re-enabling, the next spawn
		// comes 1.5 s later than usual.
		if(CountTime<-1.5f){
			CountTime=-1.5f;
		}
		
			CountTime += Time.deltaTime;
			if (CountTime > _waitTime) {
			
			if(ActiveGroups<WalkmanGroups.Length){
				CountTime = 0;
					RunRandomGroup ();
			}else{
				CountTime=0;
			}	
			// The integer overload gives 2 to 6, never 7.
			_waitTime = Random.Range (2,7);
			}
		}
	
		void OnDisable(){
		CountTime = -2;
		}
		public void ChangeStateToAll(bool state){
			foreach (WalkmanGroup item in WalkmanGroups) {
				item.Pause=state;
			}
		}
	
}
