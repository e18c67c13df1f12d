/*
 * Holds references for one walker; Start sets Walkman to its own transform.
 */
using UnityEngine;

public class WalkmanController : MonoBehaviour
{
		public Transform ToLeft;
		public Transform CheckPoint;
		public Transform Walkman;
		public UISpriteAnimation anim;
		
		void Start ()
		{
				Walkman = this.transform;

		}
}
