/*
 * Switch hides the static Sender window and clears it, then replays Target's scale tween from
 * (1,0,1) to (1,1,1). Nothing happens while Sender is null, and Target must be set whenever Sender
 * is.
 */
using UnityEngine;

public class WindowController : MonoBehaviour
{
		public static TweenScale Sender;
		public static TweenScale Target;

		public void Switch ()
		{
				if (Sender != null) {
						Sender.gameObject.SetActive (false);
						Sender = null;
						
						Target.ResetToBeginning ();
						Target.gameObject.SetActive (true);
			Target.from = new Vector3(1,0,1);
			Target.to = new Vector3(1,1,1);
						Target.PlayForward ();
				}
				
		}

}
