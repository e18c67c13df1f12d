/*
 * An empty component whose constructor and DropAnimCompleted do nothing.
 */
using UnityEngine;

public class LimpichDieController : MonoBehaviour
{
	public LimpichDieController ()
	{
		
	}
	public void DropAnimCompleted()
	{
		
	}
}
