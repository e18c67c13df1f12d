/*
 * Drives one walking creature. Each physics step, FixedUpdate probes the ground and front points,
 * walks in the direction given by the sign of localScale.x and turns at walls, obstacles or when
 * it stops moving. It also runs the ability queued in _whotToDo by SetAbility messages: standing
 * as a wall, digging down, or picking forward. Dig and Pick run as coroutines that send DigSphere
 * to the terrain and raise the _isDig, _isPick and _isWork flags, which FixedUpdate checks to hold
 * or release walking. Death, falling off the left edge and reaching the exit each post a
 * notification and then destroy the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Limpich : MonoBehaviour
{
	
	/// <summary>
	/// Walking speed. Flip toggles it between exactly 1 and 0.9 using equality checks, so any other
	/// value is never toggled.
	/// </summary>
	public float moveSpeed = 2f;
	public Transform _frontPoint;
	public Transform _nextFrontPoint;
	public Transform _upPoint;
	public Transform _groundPoint;
	public Transform _nextGroundPoint;
	public Transform _myTransforme;
	public Transform _inputCollider;
	public Rigidbody2D	_rigidbody;
	public GameObject _selectedSprite;
	public Animator _anim;
	/// <summary>
	/// Busy flag set by Wall, Dig and Dead. It stops walking unless _isPick is also set.
	/// </summary>
	public bool _isWork;
	public bool _isPick;
	public bool _isDig;
	public bool isDead;
	
	private CircleCollider2D _circleCol;
	public BoxCollider2D _boxCol;
	private Collider2D	groundColl;
	private Collider2D	frontColl;
	private Collider2D	upFrontColl;
	private Collider2D	inputCollider;
	
	/// <summary>
	/// The queued ability; NULL means none. It is cleared when the ability starts, when it is
	/// refused, or when Flip hands it back.
	/// </summary>
	public AbilityType _whotToDo = AbilityType.NULL;
	/// <summary>
	/// The position the creature is pinned to each step while it stands as a wall.
	/// </summary>
	private Vector3			wallPos = Vector3.zero;
	/// <summary>
	/// The x sample from the last grounded step, used to detect being stuck. Vector3.zero means "no
	/// sample", so a creature exactly at the origin is treated as unsampled.
	/// </summary>
	private Vector3			_myOldPosition;
	
	//fly
	public bool hasFlyAbility;
	private float flyStartTime;
	private float FLY_DELTA = 0.6f;
	private float FLY_Y_SPEED = -3.5f;
	private float DEFAULT_GRAVITY = 1f;
	private bool isFlying;
	
	//bomb
	public bool hasBombAbility;
	private float bombStartTime;
	public TextMesh _bombLabel;
	private float BOMB_PERIOD = 5f;
	private bool isBombActivated;
	
	//run
	public bool isRunningMode;
	private bool isRunningModeInFly = false;
	private float runFlyStarted;
	
	//build
	public bool isBuilding;
	private float timeToNextStep = 0f;
	private float TIME_FOR_STEP = 0.8f;
	private int stepsCount = 0;
	private int STEPS_MAX_COUNT = 8;
	private GameObject _instanceStepPrefab;
	
	//take
	public bool hasTakeAbility;
	public bool hasItem = false;
	public GameObject stoneObject;
	
	/// <summary>
	/// The child transforms are looked up by name, so a missing selectSprite or bombLabel child
	/// throws here. The object registers for DeSelectLimpich notifications.
	/// </summary>
	void Awake()
	{
		_myTransforme = transform;
		_rigidbody = rigidbody2D;
		_frontPoint = transform.Find("frontCheck");
		_nextFrontPoint = transform.Find("nextFrontCheck");
		_groundPoint = transform.Find("groundCheck");
		_nextGroundPoint = transform.Find("nextGroundCheck");
		_upPoint = transform.Find("upCheck");
		
		/// selected gameObject
		this._selectedSprite = transform.Find("selectSprite").gameObject;
		this._circleCol = GetComponent<CircleCollider2D>();
		
		//STAFF FOR BUILD STUP
		_instanceStepPrefab = (GameObject)Resources.Load("Prefabs/Objects/stepObject");
		_myOldPosition = Vector3.zero;
		
		_anim = GetComponent<Animator>();
		
		_bombLabel = transform.Find("bombLabel").gameObject.GetComponent<TextMesh>();
		NotificationCenter.DefaultCenter.AddObserver(this, "DeSelectLimpich");
		
		// Stuck detection stays off for the first two seconds, so a creature that spawns at rest
		// does not turn at once.
		this.Invoke("BeginCheckFlip", 2f);
	}
	
	private void BeginCheckFlip()
	{
		this.checkFlip = true;
	}
	
	private bool checkFlip = false;
	/// <summary>
	/// The button trigger currently being touched, kept up to date by OnTriggerStay2D; Flip tells
	/// it MinusLimpich after a turn.
	/// </summary>
	private Collider2D buttonColl;
	
	// every 0.02 seconds
	// affects physics
	void FixedUpdate()
	{	
		// Passing x = -0.5 counts as death. Destroy takes effect only at the end of the frame, so
		// the rest of this step still runs.
		if(_myTransforme.position.x < -0.5f)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "LimpichDead");
			Destroy(gameObject);
		}
		
		if (this.isBombActivated)
		{ return; }
		
		// The ground probe uses radius 0.06 on the Ground layer only. The front probe uses radius
		// 0.015 on the Ground, Object and Default layers.
		groundColl = Physics2D.OverlapCircle(_groundPoint.position, 0.06f, 1 << LayerMask.NameToLayer("Ground"));
		frontColl = Physics2D.OverlapCircle(_frontPoint.position, 0.015f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Object") | 1 << LayerMask.NameToLayer("Default"));
		
		// Only Default-layer hits are scanned for the Wall tag, so a creature standing as a wall
		// turns walkers back, once however many of its colliders are hit.
		Collider2D[] frontColls = Physics2D.OverlapCircleAll(_frontPoint.position, 0.015f, 1 << LayerMask.NameToLayer("Default"));
		bool turnedAtWall = false;
		// Walking, turning and every ability run only while grounded.
		if (this.groundColl != null)
		{
			foreach (var item in frontColls) 
			{
				if (item.CompareTag("Wall"))
				{
					this.FlipNow();
					turnedAtWall = true;
					break;
				}
			}
			
			
			/// Если спереди нет коллизий и моя старая позиция прежняя то ВНИМАНИЕ!! АААААААА
			if (checkFlip)
			{
				// When grounded and idle, x moving less than 0.00001 since the last step means the
				// creature is blocked, so it turns; for example, old x 1.23 and new x 1.23 give
				// delta 0. While busy, the sample is reset so that stale positions are never
				// compared.
				if (this._myOldPosition != Vector3.zero  && !_isDig && !_isPick && !_isWork)
				{
					float delta = Mathf.Abs(_myTransforme.position.x - this._myOldPosition.x);
					if (delta < 0.00001f)
					{
						this.FlipNow();
					}
				}
				else
				{
					this._myOldPosition = Vector3.zero;
				}
				
				// Standing on a collider tagged Limpich stores no sample, so a creature standing
				// on another is not flipped for being still.
				if (!groundColl.CompareTag("Limpich"))
				{
					_myOldPosition = _myTransforme.position;
				}
				else
				{
					_myOldPosition = Vector3.zero;
				}
			}
			
			// Entering wall state happens once: the object and both colliders are retagged Wall so
			// that walkers turn back and taps take PlayerInputController's wall branch. The step
			// ends here.
			if (_whotToDo == AbilityType.Wall && !_anim.GetBool("Wall")
				&& !_isWork)
			{
				_isWork = true;
				_anim.SetBool("Wall", true);
				
				this.tag = "Wall";
				this._boxCol.tag = "Wall";
				this._inputCollider.tag = "Wall";
				
				this.rigidbody2D.velocity = Vector3.zero;
				this.wallPos = this._myTransforme.position;
				_whotToDo = AbilityType.NULL;
				return;
			}
			// While standing as a wall, the creature is snapped back to wallPos and stopped on
			// every physics step.
			if (_isWork && _anim.GetBool("Wall"))
			{
				_myTransforme.position = this.wallPos;
				this._rigidbody.velocity = Vector3.zero;
			}
			
			// Colliders turned off in the air are turned back on upon landing.
			if (!_circleCol.enabled)
			{
				_circleCol.enabled = true;
			}
			if (!_boxCol.enabled)
			{
				_boxCol.enabled = true;		
			}
			_anim.SetBool("Idle", false);
			_anim.SetBool("isGround", true);
			
			// isDead is set by a fast fall at the end of this method, so death plays out once the
			// creature lands.
			if (isDead)
			{
				StartCoroutine(Dead());
			}
			else if (_whotToDo == AbilityType.DigDown)
			{
				// Digging needs Ground-tagged ground and a creature that is not busy. If a dig is
				// already running, a newly queued DigDown is dropped without ReturnAbility.
				if (groundColl.tag == "Ground" && !_isWork)
				{	
					StartCoroutine(Dig(groundColl.gameObject));
				}
				else
				{
					if (!this._isDig)
					{
						NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
					}
					_whotToDo = AbilityType.NULL;
				}
			}
			
			if (this.frontColl != null 
				&& !isDead && !_isDig && !_isPick)
			{
				bool startedPick = false;
				// Picking starts only against Stone or Ground. startedPick then skips the turn
				// check for this step.
				if (_whotToDo == AbilityType.BacklineOrPick)
				{
					if (frontColl.tag == "Stone" || frontColl.tag == "Ground")
					{
						if (!this._isWork)
						{
							StartCoroutine(this.Pick(frontColl.gameObject));
							startedPick = true;
						}
					}
				}
				
				// Front contacts that are not buttons make the creature turn (unless it has just
				// turned at a wall), open a switch, or leave through the exit; deadly objects, other
				// creatures and trigger zones are passed through.
				if (!startedPick && (!this._isWork || !_isPick))
				{
					if (frontColl.tag != "ObjectButton")
					{
						if (frontColl.tag == "Switch")
						{
							frontColl.gameObject.GetComponent<Swith>().SwitchState = true;
						}
						else if (frontColl.tag != "Dead" 
							&& frontColl.tag != "Limpich" 
							&& frontColl.tag != "Shiska"
							&& frontColl.tag != "SquirrelTriggerZone"
							) 
						{
							if (frontColl.tag == "EndPoint")
							{
								this.TeleportLimpich();
							}
							else if (!turnedAtWall)
							{
								this.Flip();
							}
						}
					}
				}
			}
			
				// Solid ground at the upper point with nothing in front turns the creature by
				// scale directly, skipping Flip's speed toggle and button notice.
				if (Physics2D.OverlapPoint(this._upPoint.position, 1 << LayerMask.NameToLayer ("Ground")) 
					&& frontColl == null )
				{
					Vector3 scale = this.transform.localScale;
					scale.x *= -1;
					this.transform.localScale = scale;
				}
			
			//== WORK ==
			//GET THE LIMPICH MOVING
			if (!_isWork || _isPick)
			{
				if (!_isDig)
				{
					_rigidbody.velocity = new Vector2(transform.localScale.x * moveSpeed, _rigidbody.velocity.y);	
				}
			}
		}
		else
		{
			// In the air the stuck sample is dropped and both colliders are turned off.
			this._myOldPosition = Vector3.zero;
			_circleCol.enabled = false;
			_boxCol.enabled = false;
			_anim.SetBool("isGround", false);
			_anim.SetBool("Idle", true);
			// Horizontal speed is cleared in the air; the vertical speed is kept.
			_rigidbody.velocity = new Vector2(0f, _rigidbody.velocity.y);
		}
		
		// Falling faster than 5.5 units per second marks the creature as dead.
		if (_rigidbody.velocity.y < -5.5f)
		{
			isDead = true;
		}
	}
	
	private void TeleportLimpich()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "LimpichIsTeleport");
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Swings up to 11 times, every 0.5 s, each sending DigSphere just above the front point. It
	/// goes on only while the next front point (any layer) holds Ground or Stone and the creature
	/// is still grounded. _whotToDo is cleared at the start so the pick is not started again.
	/// </summary>
	IEnumerator Pick(GameObject go)
	{
		this._isPick = true;
		this._whotToDo = AbilityType.NULL;
		for (int i = 0; i < 11; i++)
		{
			_anim.SetBool("Pick", true);
			yield return new WaitForSeconds(0.5f);
			_anim.SetBool("Pick", false);
			go.SendMessageUpwards("DigSphere", new DigOptions(_frontPoint.position.x, _frontPoint.position.y + 0.07f, 26, 23, AbilityType.DigForward));
			Collider2D front = Physics2D.OverlapPoint(this._nextFrontPoint.position);
			if (front == null || (front.tag != "Ground" && front.tag != "Stone"))
				break;
			go = front.gameObject;
			yield return new WaitForSeconds(0.2f);
			if (groundColl == null)
				break;
		}
		yield return new WaitForSeconds(0.03f);
		this._isPick = false;
		this.DeSelect();
	}
	
	/// <summary>
	/// Digs down up to 11 times, one per second, freezing the body until the first hole is made.
	/// Before each dig, the next ground below is sampled so the loop can follow it; the loop ends
	/// 0.1 s after no more ground is found.
	/// </summary>
	IEnumerator Dig(GameObject go)
	{
		_isWork = true;
		_isDig = true;
		
		GameObject groundGo = null;
		// Only the Ground layer is probed, so the creature's own colliders are not taken for the
		// ground.
		Collider2D groundCol = Physics2D.OverlapPoint(new Vector2(_groundPoint.position.x, _groundPoint.position.y), 1 << LayerMask.NameToLayer("Ground"));
		if (groundCol != null && groundCol.tag == "Ground")
		{
			groundGo = groundCol.gameObject;
		}
		else
		{
			// With no Ground under the feet the dig does not start, and the creature can move and
			// work again.
			_isWork = false;
			_isDig = false;
			yield break;
		}
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.isKinematic = true;
		
		_anim.SetBool("Dig", true);
		_anim.SetBool("Idle", true);
		for (int i = 0; i < 11; i++)
		{
			/// Check for Balancing, that for other animation end, yields for regular animation
			while (!Physics2D.OverlapPoint (new Vector2(_groundPoint.position.x, _groundPoint.position.y)))
			{
				yield return null;
			}
			yield return new WaitForSeconds(1.00f);
			Collider2D nextGroundCol = Physics2D.OverlapPoint(new Vector2(_nextGroundPoint.position.x, _nextGroundPoint.position.y));
			GameObject nextGroundGO = null;
			if (nextGroundCol != null && nextGroundCol.tag == "Ground")
			{
				nextGroundGO = nextGroundCol.gameObject;
			}
			groundGo.SendMessageUpwards("DigSphere", new DigOptions(_groundPoint.position.x, 
				                                                _groundPoint.position.y, 23, 26, AbilityType.DigDown));
			groundGo = null;
			// Gravity is switched back on after the first dig, so the creature sinks into the
			// hole.
			if (_rigidbody.isKinematic)
			{
				_rigidbody.isKinematic = false;
			}
			if (nextGroundGO)
			{
				groundGo = nextGroundGO;
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
				break;
			}
		}
		_anim.SetBool("Dig", false);
		_anim.SetBool("Idle", false);
		
		_isWork = false;
		_isDig = false;
		_whotToDo = AbilityType.NULL;
		yield return null;
	}
	
	/// <summary>
	/// Reads frontColl.tag, so frontColl must not be null. Wall and Door contacts always turn the
	/// creature. Otherwise, a free upper point means no turn, and a speed of 0.9 is reset to 1 with
	/// an early return. Ground at the upper point sets speed 1 to 0.9, hands back a queued pick and
	/// turns.
	/// </summary>
	public void Flip()
	{
		if (this._isPick || this._isDig)
			return;
		
		if (frontColl.tag != "Wall" && frontColl.tag != "Door")
		{
			upFrontColl = Physics2D.OverlapPoint(this._upPoint.position, 1 << LayerMask.NameToLayer ("Ground"));
			if (!upFrontColl)
			{
				if (moveSpeed == 0.9f)
				{
					moveSpeed = 1f;
					return;
				}
			}
			else
			{
				if (moveSpeed == 1f)
				{
					moveSpeed = 0.9f;
				} 
				
				if (_whotToDo == AbilityType.BacklineOrPick)
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
					_whotToDo = AbilityType.NULL;
					_selectedSprite.SetActive(false);
				}
				this.FlipNow();
			}
		}
		else
		{
			this.FlipNow();
		}
		if (buttonColl) {
			buttonColl.SendMessage("MinusLimpich");
		}
	}
	
	private void FlipNow() {
		Vector3 scale = this.transform.localScale;
		scale.x *= -1;
		this.transform.localScale = scale;
	}
	
	/// <summary>
	/// The death sound plays only the first time, before the tag becomes Dead. It needs a scene
	/// object named LSoundManager. After 2 s the creature posts LimpichDead and is destroyed
	/// immediately.
	/// </summary>
	IEnumerator Dead()
	{
		if (this.gameObject.tag != "Dead")
		{
			LimpSoundController musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();
			musicController.playSfx (LimpSoundController.SFX_SOUND.SFX_DIE);
		}
		
		this.gameObject.tag = "Dead";
		_isWork = true;
		_anim.SetBool("isDead", true);
		
		yield return new WaitForSeconds(2f);
		
		//NOTIFICATION
		Debug.Log ("Limpich is Dead");
		NotificationCenter.DefaultCenter.PostNotification(this, "LimpichDead");
		DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// Every registered creature receives this notification and hides its highlight.
	/// </summary>
	void DeSelectLimpich(Notification notify)
	{
		Debug.Log(notify.sender.name);
		this._selectedSprite.SetActive(false);
	}
	
	private void DeSelect()
	{
		this._selectedSprite.SetActive(false);
	}
	
	///
	/// SetAbility from Notification Center
	/// Notification from PlayerInputController
	///
	/// notify is AbilityType
	/// 
	void SetAbility(object notify)
	{			
		if (this._whotToDo != (AbilityType)notify)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", (AbilityType)notify);
		}
		this._whotToDo = (AbilityType)notify;
		this._selectedSprite.SetActive(true);
	}
	
	void Select()
	{
		this._selectedSprite.SetActive(true);
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Switch")
		{
			other.gameObject.GetComponent<Swith>().SwitchState = true;
		}
		if (other.tag == "ObjectButton")
		{
			other.gameObject.SendMessageUpwards("AddLimpich");
		}
		
	}
	
	/// <summary>
	/// Any trigger other than a button that stays in contact clears the stored button.
	/// </summary>
	void OnTriggerStay2D(Collider2D other)
	{
		if (other.gameObject.tag == "ObjectButton")
		{
			this.buttonColl = other;
		}
		else 
		{
			this.buttonColl = null;
		}
	}
	
	/// <summary>
	/// Any trigger leaving clears the stored button, not only the button itself.
	/// </summary>
	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.tag == "ObjectButton")
		{
			other.gameObject.SendMessageUpwards("MinusLimpich");
		}
		if (buttonColl)
		{
			this.buttonColl = null;
		}
	}
	
	/// <summary>
	/// Leaves wall state: the tags go back to Limpich, the pin is cleared and walking resumes.
	/// </summary>
	void DoubleClick()
	{
		if (_isWork && _anim.GetBool("Wall"))
		{
			this.wallPos = Vector3.zero;
			this.tag = "Limpich";
			this._boxCol.tag = "Limpich";
			this._inputCollider.tag = "Limpich";
			_anim.SetBool("Wall", false);
			_isWork = false;
			this.DeSelect();
		}
	}
}
