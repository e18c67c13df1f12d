/*
 * Turns single-finger taps that are not on UI into selection and click messages. On touch-began,
 * the first collider tagged GameController or Wall at the tap point is handled. A tap that hits no
 * such collider clears the current selection. A double-click timer, kept in real time, decides
 * whether a second tap counts as DoubleClick.
 */
using UnityEngine;

public class PlayerInputController : MonoBehaviour 
{
	public float timer = 0f;
	public float veightDoubleClick = 0.75f;
	private bool isClick = false;
	private bool isSecondClick = false;
	private float prevTime = 0f;
	
	// Update is called once per frame
	void Update () 
	{
		/*
		UICamera.hoveredObject == null -> ClickLimpich but not UI
		*/
		
		if (Input.touchCount == 1 && UICamera.hoveredObject == null) 
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				Vector2 touchPos = new Vector2(pos.x, pos.y);
				
				Collider2D[] cols = Physics2D.OverlapPointAll(touchPos);
				
				if (cols != null && cols.Length > 0)
				{
					foreach (Collider2D item in cols) 
					{
						if (item.CompareTag("GameController") 
							|| item.CompareTag("Wall"))
						{
							WorkWithCollider2D(item);
							return;
						}
					}
					//nype was collider script -> delete real and my prevratki
					AbilityManager.Instance.ClearSelectedLimpich();
				}
				else
				{
					//nype was collider
					AbilityManager.Instance.ClearSelectedLimpich();
				}
			}
		}
		
		// Real time is used, so the window does not depend on Time.timeScale. The timer runs only
		// after a first tap and resets once it passes veightDoubleClick. For example, taps at 0 s
		// and 0.5 s give 0.5 ≤ 0.75, which is a double click.
		float currentDeltaTimeForTime = Time.realtimeSinceStartup - prevTime;
		prevTime = Time.realtimeSinceStartup;
		
		if (this.isClick)
		{
			this.timer += currentDeltaTimeForTime;
			
			if (timer > this.veightDoubleClick)
			{
				this.isClick = false;
				this.isSecondClick = false;
				this.timer = 0f;
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Every tap on a creature selects it, and a second tap within the window also sends
	/// DoubleClick. On a wall, the first tap sends OnClick and a second tap within the window sends
	/// DoubleClick, which Limpich uses to leave wall state.
	/// </summary>
	private void WorkWithCollider2D(Collider2D col)
	{
		if (col.CompareTag("GameController"))
		{
			if (!this.isClick)
			{
				this.isClick = true;
			}
			else 
			{
				this.isSecondClick = true;
			}
			
			if (this.isSecondClick && this.timer <= this.veightDoubleClick)
			{
				col.SendMessageUpwards("DoubleClick");
				this.isClick = false;
				this.isSecondClick = false;
				this.timer = 0f;
			}
			
			AbilityManager.Instance.SelectLimpich = col.gameObject;
		}
		else if (col.CompareTag("Wall"))
		{
			if (!this.isClick)
			{
				this.isClick = true;
			}
			else 
			{
				this.isSecondClick = true;
			}
			
			if (this.isSecondClick)
			{
				if (this.timer <= this.veightDoubleClick)
				{
					col.SendMessageUpwards("DoubleClick");
					this.isClick = false;
					this.isSecondClick = false;
					this.timer = 0f;
				}
			}
			else if (this.isClick)
			{
				col.SendMessageUpwards("OnClick");
			}
		}
	}
}
