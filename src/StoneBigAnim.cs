/*
 * Animation end hook on the drop child; tells the parent StoneBig to finish.
 */
using UnityEngine;

public class StoneBigAnim : MonoBehaviour {

public 	void AnimFinished()
{
		StoneBig owner =  transform.parent.gameObject.GetComponent<StoneBig>();
		owner.DropFinished();
}
}
