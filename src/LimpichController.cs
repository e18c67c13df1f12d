/*
 * Drives one walking character in a 2D tile level. On each physics step it checks map bounds,
 * ground under a foot probe, nearby wall characters and Step objects, and then either walks
 * forward or carries out the single pending command held in _whotToDo. SetAbility either sets a
 * passive mode (push, take, run, fly, bomb) at once or stores a command. FixedUpdate then starts
 * the matching coroutine (Build, Dig, Pick, doBomb) once the character is grounded. The coroutines
 * and FixedUpdate share _isWork, _rigidbody.isKinematic and limpichMoveSpeed: each coroutine sets
 * them on entry and restores them at its end. Results go out as NotificationCenter posts, and
 * death ends in Dead or DeadBomb, which retag the object "Dead" and destroy it.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Awake expects these to exist: the child transforms it looks up by name, including bombLabel and
/// LimpDeadAnimation; a scene object named LSoundManager; a ParticleSystem in the scene; and a
/// CircleCollider2D, which Dig reads.
/// </summary>
public class LimpichController : MonoBehaviour
{
    /// <summary>
    /// Horizontal speed, multiplied by the sign held in localScale.x. Run raises it to 2, Pick
    /// lowers it to 0.4, and Build, stopMovingX and doBomb set it to 0. Most exits restore it from
    /// DEFAULT_MOVE_SPEED.
    /// </summary>
    [Range(0, 2)]
    public float limpichMoveSpeed = 1.03f;
    /// <summary>
    /// Static, so every instance's Awake overwrites it with its own inspector speed, and the last
    /// character to wake sets the restore value for all of them.
    /// </summary>
    public static float DEFAULT_MOVE_SPEED = 1.03f;
    /// <summary>
    /// Gravity scale used while grounded; DEFAULT_GRAVITY_AIR replaces it once contact is lost,
    /// unless fly or run-glide zeroes gravity.
    /// </summary>
    private static float DEFAULT_GRAVITY_GROUND = 0.4f;
    private static float DEFAULT_GRAVITY_AIR = 1f;
    /// <summary>
    /// Both are passed to DigSphere as ints. Dig sends the y component before the x component, and
    /// Pick sends x before y; Pick also adds the y value, divided by 100, to a detected floor
    /// height.
    /// </summary>
    public Vector2 digRadiusInPixels = Vector2.zero;
    public Vector2 pikRadiusInPixels = Vector2.zero;

    /// <summary>
    /// Radius of the OverlapCircle at groundCheck that decides ground contact. The gizmo draws it
    /// around both ground probes.
    /// </summary>
    [Range(0f, 1f)]
    public float groundCheckRadius;
	
    /// <summary>
    /// When set, FixedUpdate skips the map border check, so the character can leave the map without
    /// dying.
    /// </summary>
    public bool InTest = false;
	
    public Transform _myTransforme;
    private Transform _wallColliderTransforme;
    public Rigidbody2D _rigidbody;
    private Animator _animator;
    public Transform _groundTransforme;
    private Transform _selectedSprite;
    private Transform _limpMarkerSprite;
    private Transform _inputCollider;
    private Transform _inputTaggedCollider;
    private Transform _nextGroundTransforme;
    private Transform _frontTransforme;
    private Transform _nextFrontTransforme;

    /// <summary>
    /// Position sampled on the previous grounded step for stuck detection. Vector3.zero means there
    /// is no sample yet, and RefreshFlipCheck resets it to that.
    /// </summary>
    private Vector3 _myOldPosition = Vector3.zero;
    /// <summary>
    /// The one pending command. NULL means plain walking, and SetAbility accepts no new command
    /// until a coroutine or the air logic clears it.
    /// </summary>
    public AbilityType _whotToDo = AbilityType.NULL;
    /// <summary>
    /// Holds a bit mask (1 shifted by the layer index), not a layer number, so it can go straight
    /// into the Physics2D overlap calls.
    /// </summary>
    private int GROUND_LAYER;
    private int OBJECT_LAYER;
    /// <summary>
    /// Every seventh moving grounded step, FixedUpdate compares x against stuckCheckX to catch slow
    /// creeping against an obstacle. FlipNow restarts this window.
    /// </summary>
    private float stuckCheckX = 0;
    private int stuckCheckCount = 0;
    private Collider2D groundCollider;
    private Collider2D frontCollider;

	/// <summary>
	/// World-space rectangle outside of which CheckBorderMap kills the character.
	/// </summary>
	private struct MapBorder
	{
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;
	}
		
	/// <summary>
	/// Filled in Awake from the tile map size; it stays at all zeros if that lookup throws.
	/// </summary>
	private MapBorder border;

    /// <summary>
    /// True while a coroutine, the wall pose or a death sequence owns the body. FixedUpdate and
    /// SetAbility use it to hold back walking and new commands.
    /// </summary>
    private bool _isWork = false;
    public bool _isDead = false;
    /// <summary>
    /// Set only by CheckBorderMap. It lets Dead stop waiting for ground and skip the second death
    /// sound.
    /// </summary>
    private bool _outOfBorder = false;
    /// <summary>
    /// True for the whole of a Pick run. FixedUpdate then keeps refreshing frontCollider, which
    /// Pick's wait loop polls.
    /// </summary>
    private bool _pickIsNow = false;
    /// <summary>
    /// Guards against starting a second Dig while one is running, because the DigDown command stays
    /// set during it.
    /// </summary>
    private bool _digIsNow = false;
    /// <summary>
    /// Latched once the fall speed passes 6.35 downward; the next landing then kills. Fly
    /// activation clears it again.
    /// </summary>
    private bool _isDeadDrop = false;

    private GameObject particleObject;
    private ParticleSystem particleSystem;

    private GameObject _limpDeadAnimation;

    /// <summary>
    /// Half-width of the thin box probed in front of the character for pick targets; the box is 0.3
    /// tall.
    /// </summary>
    private float PICK_DELTA_X = 0.03f;
    private float FLY_DELTA = 0.6f;
    /// <summary>
    /// Downward speed past which a character with hasFlyAbility switches to slow falling at
    /// FLY_Y_FALLING_SPEED with zero gravity.
    /// </summary>
    private float FLY_Y_SPEED = -6f;
    private float FLY_Y_FALLING_SPEED = -2f;
    /// <summary>
    /// Length of the bomb countdown in seconds, loaded into bombStartTime when the bomb is armed.
    /// </summary>
    private float BOMB_PERIOD = 5f;
    private float TIME_FOR_STEP = 0.8f;
    /// <summary>
    /// Number of steps one Build lays. At 0.08 up per step after a first rise of 0.07, eight steps
    /// climb 0.63, just under one 0.64 tile.
    /// </summary>
    private int STEPS_MAX_COUNT = 8;
    /// <summary>
    /// World position of the last step laid; each later step is placed relative to it.
    /// </summary>
    private Vector3 prevStep = Vector3.zero;

    private LimpSoundController musicController;
    private bool canPlayPike = false;

    public bool hasFlyAbility = false;
    private float flyStartTime;
    private bool isFlying = false;

    public bool hasBombAbility = false;
    private float bombStartTime;
    private float bombSoundTime;
    public TextMesh _bombLabel;
    private bool isBombActivated = false;

    // new fly mode - run and fly
    public bool isRunningMode = false;
    /// <summary>
    /// True while gliding straight over a gap in run mode with zero gravity. It ends after 1.28
    /// units, on landing, or on a flip.
    /// </summary>
    private bool isRunningModeInFly = false;
    /// <summary>
    /// Set on each grounded step in run mode, so a glide can only begin after touching ground;
    /// stopRunFly and stopRun clear it.
    /// </summary>
    private bool canFly = false;
    /// <summary>
    /// X position where the current glide began, used to cap its length.
    /// </summary>
    private float runFlyStarted;

    /// <summary>
    /// While true, FixedUpdate returns right after the Step scan, and the Build coroutine alone
    /// moves the character.
    /// </summary>
    public bool isBuilding = false;
    private float timeToNextStep = 0f;
    private bool isNextStepReady = false;
    private int stepsCount = 0;

    private GameObject _instanceStepPrefab = null;

    /// <summary>
    /// Recomputed on every FixedUpdate from nearby Step objects; it counts as ground for walking,
    /// picking and death checks.
    /// </summary>
    private bool isOnStep = false;

    public bool hasTakeAbility = false;
    public bool hasItem = false;
    public GameObject stoneObject = null;

    public bool hasPushAbility = false;
    public bool usedPushAbility = false;

    /// <summary>
    /// The x movement from the previous grounded step. A stuck flip needs both this and the current
    /// movement to be below 0.00007.
    /// </summary>
    private float deltaPosPrev = 0; 
    /// <summary>
    /// While true, stuck detection is skipped, and FixedUpdate starts no new RefreshFlipCheck.
    /// </summary>
    private bool _refreshFlip = false;

    /// <summary>
    /// The button trigger last reported by OnTriggerStay2D; Dead uses it to unregister from the
    /// button.
    /// </summary>
    private Collider2D buttonColl = null;
    public bool hasButtonObject = false;

    public StoneBig bigStoneColl = null;

	/// <summary>
	/// Name of the animator bool set in Dead. DieFromIndec swaps it per death cause, and
	/// "IsDeadBelka" makes Dead wait 6.5 s instead of 2 s.
	/// </summary>
	public string deadType = "isDead";

	// Use this for initialization
	void Awake () {
		// Components and child probes are cached once here; FixedUpdate, the coroutines and the
		// gizmo rely on them.
		_animator = GetComponent<Animator>();
		
		_myTransforme = transform;
        _groundTransforme = _myTransforme.FindChild("groundCheck");
        _nextGroundTransforme = _myTransforme.FindChild("nextGroundCheck");
        _frontTransforme = _myTransforme.FindChild("frontCheck");
        _nextFrontTransforme = _myTransforme.FindChild("nextFrontCheck");
        _wallColliderTransforme = _myTransforme.FindChild("WallCollider");
        _selectedSprite = _myTransforme.FindChild("selectSprite");
        _limpMarkerSprite = _myTransforme.FindChild("LimpMarkerSprite");
        _inputCollider = _myTransforme.FindChild("InputController");
        _inputTaggedCollider = _myTransforme.FindChild("InputTaggedController");
        _limpDeadAnimation = _myTransforme.FindChild("LimpDeadAnimation").gameObject;
		// The map is counted in tiles of 0.64 units and grows right and down from the origin, with
		// half a tile of margin on the left and top. For example, a 20 by 10 map gives x from
		// -0.32 to 12.8 and y from -6.4 to 0.32.
		try{
			int mapWidth = LoadTilemaps.Instance.Map.width;
			int mapHeight = LoadTilemaps.Instance.Map.height;
			border.minX = -0.32f;
			border.maxX = 0.64f*mapWidth;
			border.minY = - 0.64f*mapHeight;
			border.maxY = 0.32f;
		}catch{}
		
		
        _rigidbody = rigidbody2D;

		// Copies this instance's inspector speed into the shared restore value.
		DEFAULT_MOVE_SPEED = limpichMoveSpeed;

        _instanceStepPrefab = (GameObject)Resources.Load("Prefabs/Objects/stepObject");

        _bombLabel = transform.Find("bombLabel").gameObject.GetComponent<TextMesh>();
        // Sorting order 5 draws the countdown text above the sprites around it.
        transform.Find("bombLabel").gameObject.GetComponent<MeshRenderer>().sortingOrder = 5;

		// Whichever ParticleSystem is found first is reused; startExplosing moves it to the
		// character before playing it.
		particleSystem = FindObjectOfType<ParticleSystem>();
		particleObject = particleSystem.gameObject;

        musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();

        // Shifting converts each layer index into the mask form that the Physics2D queries expect.
        GROUND_LAYER = 1 << LayerMask.NameToLayer("Ground");
        OBJECT_LAYER = 1 << LayerMask.NameToLayer("Object");


        Debug.Log("Dpi:" + Screen.dpi);
        float dpi = Screen.dpi;
        // Screen.dpi is 0 when the device does not report it, and then the touch area keeps its
        // prefab size.
        if (dpi > 0)
        {
            // Measures how many screen pixels a 0.55 world-unit square covers, and so its physical
            // size in inches.
            Vector3 posInGameScreen = Camera.main.WorldToScreenPoint(_inputCollider.position);
            Vector3 pos2 = Camera.main.WorldToScreenPoint(_inputCollider.position + new Vector3(0.55f, 0.55f));
            Vector3 dpiSize = pos2 - posInGameScreen;
            Debug.Log("fff:"+ dpiSize);
            float devCurrentSizeInPx = dpiSize.x;
            Debug.Log("sizePix:" + devCurrentSizeInPx);
            float currentScreenSizeInInches = devCurrentSizeInPx / dpi;
            Debug.Log("inches:" + currentScreenSizeInInches);
            // Scales the input collider up so the touch target is at least half an inch. For
            // example, 80 px on a 320 dpi screen is 0.25 inch, giving k = 2. The two-argument
            // Vector3 sets the z scale to 0.
            if (currentScreenSizeInInches < 0.5)
            {
                float k = 0.5f / currentScreenSizeInInches;
                Debug.Log("k:" + k);
                _inputCollider.localScale = new Vector3(k, k);
            }
        }
	}

	/// <summary>
	/// Editor-only: shows both ground probes with the ground check radius when the object is
	/// selected.
	/// </summary>
	void OnDrawGizmosSelected(){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(transform.FindChild("groundCheck").position, groundCheckRadius);
			Gizmos.DrawSphere(transform.FindChild("nextGroundCheck").position, groundCheckRadius);
	}

	/// <summary>
	/// Moves the one shared particle system to the character and plays it; doBomb uses this just
	/// before hiding the sprite.
	/// </summary>
	private void startExplosing(){
		particleObject.transform.position = _myTransforme.position;
		particleSystem.Play();
	}

    /// <summary>
    /// Receives the AbilityType boxed as an object. Push, Take, Run, Fly and Bomb only set flags.
    /// Build is checked for footing and then stored. Any other type is stored as the pending
    /// command, and FixedUpdate acts on it later. Each accepted ability posts "LimpichUseAbility";
    /// a rejected one posts nothing.
    /// </summary>
    void SetAbility(object notify)
    {
        AbilityType type = (AbilityType)notify;
        // Once a bomb is armed, every further ability is ignored until the character explodes.
        if (hasBombAbility)
        {
            return;
        }
        // Only one command can be pending, so a second request made before the first finishes is
        // dropped.
        if (_whotToDo != AbilityType.NULL)
        {
            return;
        }
        else
        {
            // Push only arms the flag; the push itself starts when StartPush is called, which also
            // consumes the flag.
            if (type == AbilityType.Push) // push
            {
                if(!hasPushAbility)
                {
                    hasPushAbility = true;
                    NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                }
                return;
            }
            if(type == AbilityType.Take) // take
            {
                // A character already carrying a stone cannot take another; DoubleClick must drop
                // it first.
                if(!hasTakeAbility && !hasItem)
                {
                    hasTakeAbility = true;
                    NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                }
                return;
            }
            // Build needs ground on the ground layer under the foot probe, a Step the character
            // stands on, or a Step-tagged collider within 0.08 of the foot probe. Otherwise it is
            // rejected.
            if (type == AbilityType.Build && !isBuilding)
            {
                Collider2D groundUnderForBuild = Physics2D.OverlapPoint(_groundTransforme.position, GROUND_LAYER);
                if(groundUnderForBuild == null && !isOnStep)
                {
                    Collider2D[] otherColliders = Physics2D.OverlapCircleAll(_groundTransforme.position, 0.08f);
                    if(otherColliders == null)
                    {
                        return;
                    }
                    else {
                        bool isStepNear = false;
                        foreach(Collider2D c in otherColliders)
                        {
                            if(c.gameObject.CompareTag("Step"))
                            {
                                isStepNear = true;
                                break;
                            }
                        }
                        if(!isStepNear)
                        {
                            return;
                        }
                    }
                }
                // Stored rather than started: FixedUpdate starts Build on the next grounded step.
                NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                _whotToDo = type;
                return;
            }
            // Run doubles the walk speed to 2 and plays the animator at 4x speed until stopRun,
            // which any FlipNow calls. A repeat request only re-selects the character.
            if (type == AbilityType.Run)
            {
                if(!isRunningMode)
                {
                    isRunningMode = true;
                    limpichMoveSpeed = 2.0f;
                    _animator.speed = 4;
                    NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                }
                _whotToDo = AbilityType.NULL;
                Select();
                return;
            }
            // Fly stays passive until a fall passes FLY_Y_SPEED. A repeat request only re-selects
            // the character.
            if(type == AbilityType.Fly)
            {
                if(!hasFlyAbility)
                {
                    hasFlyAbility = true;
                    NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                }
                _whotToDo = AbilityType.NULL;
                Select();
                return;
            }
            if (type == AbilityType.Bomb && !hasBombAbility)
            {
                hasBombAbility = true;
                // bombSoundTime is not reset here. When it starts at zero, its first decrease in
                // FixedUpdate drops it below zero, so a mid tick also plays on the first step.
                bombStartTime = BOMB_PERIOD;
                musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BOMB_TICK);
                NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                _whotToDo = AbilityType.NULL;
                return;
            }
            // если ничего не планируем делать 
            if (_whotToDo != type && !_isWork && !_isDead)
            {
                // In run mode, stored commands such as Wall or digging are dropped without any
                // notification.
                if (isRunningMode)
                {
                    return;
                }

                NotificationCenter.DefaultCenter.PostNotification(this, "LimpichUseAbility", type);
                _whotToDo = type;
            }
        }
    }

    void CheckBorderMap(){
		// out of border
		if(_myTransforme.position.x < border.minX || _myTransforme.position.y > border.maxY
			||_myTransforme.position.x > border.maxX || _myTransforme.position.y < border.minY){
				// The sound and hiding happen only on the crossing itself. Later steps outside the
				// map just keep both flags set, and Dead then ends the character.
				if(!_isDead)
			    {
                    musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIE);
                    renderer.enabled = false;
			    }
				_outOfBorder = true;
				_isDead = true;
		}
	}

    void StopFalling()
    {
        _rigidbody.velocity = Vector2.zero;
    }
    void StartFalling()
    {
        _rigidbody.velocity = new Vector2(0, FLY_Y_FALLING_SPEED);
    }

    /// <summary>
    /// Marks the stone as carried and shows the marker. The take flag is cleared, so the character
    /// can take no other stone until the item is dropped.
    /// </summary>
    public void TakeStoneItem(GameObject go)
    {
        hasItem = true;
        hasTakeAbility = false;
        stoneObject = go;
        _limpMarkerSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Refuses a stone behind the character. For example, at x=2 facing right (+1) with the stone
    /// at x=1, dx = +1 has the facing sign, so it returns false. On success it consumes the push
    /// flag and ends run mode.
    /// </summary>
    public bool StartPush(StoneBig stone)
    {
        Debug.Log("LimpController:StartPush");
        float dx = _myTransforme.position.x - stone.transform.position.x;
        if (Mathf.Sign(dx) == Mathf.Sign(_myTransforme.localScale.x))
        {
            Debug.Log("ERRROR BY DIRECTION");
            return false;
        }
        hasPushAbility = false;
        usedPushAbility = true;
        bigStoneColl = stone;
        _animator.SetBool("IsPush", true);
        stopRun();
        return true;
    }
    /// <summary>
    /// usedPushAbility stays true here, so the next air step, flip, double click or wall start
    /// still calls stopPushing on whatever bigStoneColl holds then.
    /// </summary>
    public void StopPush()
    {
        Debug.Log("LimpController:StopPush");
        bigStoneColl = null;
        usedPushAbility = true;
        _animator.SetBool("IsPush", false);
    }

    /// <summary>
    /// On the last step (stepsCount 7 of 8) the building animation flag is cleared early.
    /// </summary>
    public void BuildingNextStep()
    {
        isNextStepReady = true;
        if(stepsCount == STEPS_MAX_COUNT - 1)
        {
            _animator.SetBool("IsBuilding", false);
        }
    }

	void FixedUpdate () {
		// Runs before the bomb check, so leaving the map is still caught while a bomb is
		// exploding.
		if(!InTest){
		    // Если вышел за карту
            CheckBorderMap();
		}

        // Set by doBomb: from then on all movement, sensing and countdown stop, and DeadBomb ends
        // the character.
        if(isBombActivated)
        {
            return;
        }
		// The lethal-fall threshold (-6.35) sits just past the fly threshold (-6), so a character
		// with fly starts floating before it reaches it.
		if(_rigidbody.velocity.y < -6.35f){
			_isDeadDrop = true;
		}
		
        // Only the ground layer counts here; Step objects are handled separately below through
        // isOnStep.
        groundCollider = Physics2D.OverlapCircle(_groundTransforme.position, groundCheckRadius, GROUND_LAYER);
        // A walker turns back when a wall character stands ahead within 0.28 in x and 0.39 in y.
        // For example, a wall at x=1.2 seen from x=1.0 facing right gives dx=+0.2 with a matching
        // sign, so it flips.
        if (!gameObject.CompareTag ("Wall")) {
            GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
            foreach(GameObject w in walls)
            {
                float dx = w.transform.position.x - _myTransforme.position.x;
                if(Mathf.Abs(dx) < 0.28f)
                {
                    if(Mathf.Sign(dx) == Mathf.Sign(_myTransforme.localScale.x))
                    {
                        float deltaY = Mathf.Abs(w.transform.position.y - _myTransforme.position.y);
                        if(deltaY < 0.39f)
                        {
                            this.FlipNow();
                            break;
                        }
                    }
                }
            }
		} else {
			BoxCollider2D wallCollider = _wallColliderTransforme.gameObject.GetComponent<BoxCollider2D>();
			if(wallCollider.size.x<0.28f){
				wallCollider.size =
					new Vector2(	wallCollider.size.x+0.01f,
					              	0.42f);
			}
				
		}
        // Cleared first so the flag reflects only the current step's Step objects.
        isOnStep = false;
        
		// A Step counts when it lies within 0.1 of the foot probe on both axes, and any one
		// checkMe returning true sets the flag.
		if(!isBuilding) // если мы строим мы не можем стоять на скотчах
        {
            GameObject[] steps = GameObject.FindGameObjectsWithTag("Step");
            float myX = _groundTransforme.position.x ;
            float myY = _groundTransforme.position.y;
            foreach (GameObject s in steps)
            {
                float dx = Mathf.Abs(myX - s.transform.position.x);
                if (dx < 0.1f )
                {
                    float dy = Mathf.Abs(myY - s.transform.position.y);
                    if (dy < 0.1f )
                    {
                        Step step = s.GetComponent<Step>();
                        isOnStep |= step.checkMe(this);
                        
                    }

                }
            }
		}

		if(isBuilding)
		{
			return;
		}
		
        // если идем то движемся если нет то выполняем команду
		if(_isDead || _whotToDo != AbilityType.NULL)
        {
			// During DigForward the character keeps pushing forward while grounded and not
			// swinging, which brings it up to the next face. Other work returns, leaving the body
			// to its coroutine or the wall pose.
			if (_isWork) {//если не копаем и не идет до горизонтали
				if (_whotToDo == AbilityType.DigForward) {
					if (!_animator.GetBool ("Pick")) {
						if (groundCollider || isOnStep) {
							_rigidbody.velocity = new Vector2 (_myTransforme.localScale.x * limpichMoveSpeed, _rigidbody.velocity.y);
						}
					}
				} else {
					return;
				}
			}
		}
        // Dead itself waits until the character is grounded, on a step or out of the map before
        // playing the death.
        if(_isDead && !_isWork)
        {
            StartCoroutine(Dead());
        }
        // A Step counts as ground, so landing on one ends a fall, a glide or a fly just as terrain
        // does.
        if (groundCollider || isOnStep)
        {
            // Landing ends a glide, and running on ground re-arms canFly for the next edge.
            if(this.isRunningModeInFly)
            {
                stopRunFly();
            }
            if(this.isRunningMode)
            {
                canFly = true;
            }

            // A fast drop that was not turned into a fly kills on the first landing.
            if(_isDeadDrop)
            {
                this._isDead = true;
                StartCoroutine(Dead());
            }
			// при любых условиях если стоит 
		    _animator.SetBool("isGround", true);
            
            // Landing switches flight off and sets ground gravity.
            if(isFlying)
            {
                isFlying = false;
                _animator.SetBool("Fly", false);
                _rigidbody.gravityScale = DEFAULT_GRAVITY_GROUND;
            }
            _rigidbody.gravityScale = DEFAULT_GRAVITY_GROUND;
            // Build sets _isWork on entry, so it starts only once per command.
            if (_whotToDo == AbilityType.Build && !_isWork) // если строить 
            {
                StartCoroutine(Build());
            }

            // пришли задачи по добаче 
            if (_whotToDo == AbilityType.DigForward && !_isWork)
            {
                // если находимся в состоянии 
                frontCollider = Physics2D.OverlapArea(new Vector2(_frontTransforme.position.x - PICK_DELTA_X, _frontTransforme.position.y + 0.15f),
                                             new Vector2(_frontTransforme.position.x + PICK_DELTA_X, _frontTransforme.position.y - 0.15f),
                                             GROUND_LAYER);
                // The probe is the box 2*PICK_DELTA_X wide and 0.3 tall centered on frontCheck, on
                // the ground layer only.
                Debug.Log("DigForward:" + frontCollider+";"+_pickIsNow);
                // Ground or Stone in front starts Pick. Other ground-layer objects return the
                // ability and clear the command. With nothing in front, the command waits while
                // the character walks on.
                if ((frontCollider) && !_pickIsNow)
                {

                    if (frontCollider.tag == "Ground" || frontCollider.tag == "Stone")
                    {
                        // Started by name so that the air branch can cancel it with
                        // StopCoroutine("Pick").
                        StartCoroutine("Pick", frontCollider.gameObject);
                    }
                    else
                    {
                        NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
                        _whotToDo = AbilityType.NULL;
                    }
                }
            }
        else if (_pickIsNow){
        	// While Pick runs, the front probe is refreshed each step so Pick can wait for the
        	// next face.
        	frontCollider = Physics2D.OverlapArea(new Vector2(_frontTransforme.position.x - PICK_DELTA_X, _frontTransforme.position.y + 0.15f),
                                             new Vector2(_frontTransforme.position.x + PICK_DELTA_X, _frontTransforme.position.y - 0.15f),
                                             GROUND_LAYER);
        }
            // A standing wall keeps itself kinematic and skips all movement until OnClick releases
            // it.
            if (_whotToDo == AbilityType.Wall && _isWork)
            {
                if (_rigidbody.isKinematic == false)
                {
                    _rigidbody.isKinematic = true;
                }
                return;
            }
            else if (_whotToDo == AbilityType.Wall && !_isWork)
            {
                // Turning into a wall: any push ends, the root and both input colliders are tagged
                // "Wall" so walkers flip on them, the body freezes, and a button 0.2 above the
                // character center is pressed.
                this._isWork = true;
                if(usedPushAbility)
                {
                    usedPushAbility = false;
                    if(bigStoneColl != null)
                    {
                        bigStoneColl.stopPushing(this);
                    }
                }
                _animator.SetBool("Wall", true);
                this.musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BLOCK_ACTIVATE);
                transform.tag = "Wall";
                _inputCollider.tag = "Wall";
                _inputTaggedCollider.tag = "Wall";
                _rigidbody.isKinematic = true;
                _wallColliderTransforme.gameObject.SetActive(true);
                
				// Starts the wall collider thin; the wall branch near the top widens it step by
				// step.
				_wallColliderTransforme.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(0.02f, 0.42f);
                this._rigidbody.velocity = Vector3.zero;

                Collider2D buttonColl = Physics2D.OverlapPoint(new Vector2(_myTransforme.position.x,_myTransforme.position.y+0.2f),OBJECT_LAYER);
                if(buttonColl != null)
                {
                    if(buttonColl.CompareTag("ObjectButton"))
                    {
                        buttonColl.gameObject.GetComponent<ObjectButton>().AddLimpich(this);
                    }
                }

                return;
            }

            // Stuck detection runs only with a previous sample, outside a refresh window, and when
            // not working.
            if(_myOldPosition != Vector3.zero && !_refreshFlip && !_isWork)
            {
                float dx = Mathf.Abs(_myTransforme.position.x - _myOldPosition.x);
                float dy = Mathf.Abs(_myTransforme.position.y - _myOldPosition.y);
                // Flips when x moved less than 0.00007 on two steps in a row and y barely changed,
                // meaning the character is pressed against something.
                if(dx < 0.00007f && deltaPosPrev < 0.00007f && dy < 0.0007f)
                {
                    this.FlipNow();
                }
                else
                {
                    stuckCheckCount ++;
                    // Slow creep: if x moved less than 0.02 over seven steps, for example 0.002
                    // per step giving 0.014, the character flips.
                    if(stuckCheckCount == 7)
                    {
                        float dxSinceCheck = Mathf.Abs(_myTransforme.position.x - stuckCheckX);
                        if (dxSinceCheck < 0.02f && dy < 0.0007f)
                        {
                            this.FlipNow();
                        }
                        stuckCheckCount = 0;
                        stuckCheckX = _myTransforme.position.x;
                    }
                }
                this.deltaPosPrev = dx;
            }
            else
            {
                _myOldPosition = Vector3.zero;
            }
			// The sample is always refreshed here, so the reset just above matters only for the
			// next step's check.
			_myOldPosition = _myTransforme.position;

            // если есть задача по копанию вниз
            if (_whotToDo == AbilityType.DigDown)
            {
                // если еще не копаем
                if (_digIsNow == false)
                {
                    // Dig sets _digIsNow on entry; while the command stays DigDown, later steps
                    // just return here.
                    StartCoroutine(Dig());
                }
                return;
            }
            
            
			// Walking speed takes the facing sign from localScale.x and is cut to 70% while
			// sliding down faster than 0.5. For example, speed 1.03 facing left gives -1.03, or
			// -0.721 on a slope.
			if(!_isWork){
				float changeSpeed = 1f;
				if(_rigidbody.velocity.y < -0.5f){
					changeSpeed = 0.7f;
				}
				_rigidbody.velocity = new Vector2(_myTransforme.localScale.x * limpichMoveSpeed*changeSpeed, _rigidbody.velocity.y);
			}
        }
        else
        {
            // if is sky and wall - return ability
            if (_whotToDo == AbilityType.Wall)
            {
                // A wall command given in mid-air is handed back once the fall passes 1 unit per
                // second.
                if(_rigidbody.velocity.y < -1f)
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
                    _whotToDo = AbilityType.NULL;
                }
            }
            // if build stick something 
            if (_whotToDo == AbilityType.Build)
            {
                // jump or falling
                if (_rigidbody.velocity.y < -1.5f)
                {
                    // A build command given in mid-air is handed back once the fall passes 1.5
                    // units per second.
                    NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
                    _whotToDo = AbilityType.NULL;
                }
            }
            // Flight and glide keep gravity at zero; otherwise air gravity applies.
            if (!isFlying && !isRunningModeInFly)
            {
                _rigidbody.gravityScale = DEFAULT_GRAVITY_AIR;
            }

            // Leaving the ground ends any push in progress.
            if (usedPushAbility)
            {
                usedPushAbility = false;
                if (bigStoneColl != null)
                {
                    bigStoneColl.stopPushing(this);
                }
            }

            // In run mode, leaving an edge with no ground within 0.1 of nextGroundCheck starts a
            // straight glide at walking speed with zero gravity. The return skips the rest of the
            // step.
            if (this.isRunningMode)
            {
                if (!isRunningModeInFly && canFly)
                {
                    Debug.Log("start Fly?");
                    // Определяем начнет ли проваливаться
                    Collider2D nextGroundCol = Physics2D.OverlapCircle(new Vector2(_nextGroundTransforme.position.x, _nextGroundTransforme.position.y), 0.1f, GROUND_LAYER);
                    Debug.Log("nextGroundCol=" + nextGroundCol);
                    if (nextGroundCol == null)
                    {
                        isRunningModeInFly = true;
                        runFlyStarted = this._rigidbody.transform.position.x;
                        _rigidbody.gravityScale = 0f;
                        this._rigidbody.velocity = new Vector2(transform.localScale.x * limpichMoveSpeed, 0);
                        return;
                    }
                }
                else if (isRunningModeInFly)
                {
                    // A glide ends after 1.28 units (two tiles), and hitting ground at frontCheck
                    // flips the character. The flip also ends run mode through stopRun.
                    float dx = Mathf.Abs(runFlyStarted - this._rigidbody.transform.position.x);
                    if (dx > 1.28f)
                    {
                        stopRunFly();
                    }

                    Collider2D frontWall = Physics2D.OverlapPoint(_frontTransforme.position, GROUND_LAYER);
                    if (frontWall)
                    {
                        FlipNow();
                    }
                }
            }
            // Restarted as long as the character is airborne, so stuck detection resumes at most
            // 0.5 s after landing.
            if (!_refreshFlip)
            {
                StartCoroutine(this.RefreshFlipCheck(0.5f));
            }
            // A body left kinematic by wall or work would hang in the air, so the air branch
            // releases it.
            if (_rigidbody.isKinematic)
            {
                _rigidbody.isKinematic = false;
            }
            // Losing ground cancels a forward dig outright: the command, the state flags, the
            // coroutine, the animation and the speed are all reset.
            if (_whotToDo == AbilityType.DigForward)
            {
                _whotToDo = AbilityType.NULL;
                _isWork = false;
                _pickIsNow = false;
                StopCoroutine("Pick");
                _animator.SetBool("Pick", false);
                limpichMoveSpeed = DEFAULT_MOVE_SPEED;
            }
            // isGround stays true during flight, a glide or while on a step.
            if (!isFlying && !isRunningModeInFly && !isOnStep)
            {
                _animator.SetBool("isGround", false);
            }

            // Falling past FLY_Y_SPEED switches a fly-enabled character to a slow fall and clears
            // the lethal-drop latch.
            if (this.hasFlyAbility && this.isFlying == false)
            {
                // начать падать
                if (_rigidbody.velocity.y < FLY_Y_SPEED)
                {
                    this.isFlying = true;
                    _animator.SetBool("Fly", true);
                    this.musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_FLY);
                    _rigidbody.gravityScale = 0f;
                    _rigidbody.velocity = new Vector2(0, FLY_Y_FALLING_SPEED);
                    _isDeadDrop = false;

                }
            }
        }


        // обытовая логика которая отрабатыват всегда 

        if (this.hasBombAbility)
        {
            // Reached only when no earlier return fired in this step. Example: bombStartTime 3.4
            // shows 4. The label counts down, a mid tick plays each second while more than 1.5 s
            // remain and a last tick plays after that, and below 0 doBomb starts.
            bombStartTime -= Time.deltaTime;
            bombSoundTime -= Time.deltaTime;
		    if(bombSoundTime < 0f)
		    {
			    if(bombStartTime > 1.5f)
				    musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BOMB_TICK_MID);
			    else
				    musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BOMB_TICK_LAST);
			    
			    bombSoundTime = 1f;
		    }
            int displayNumber = (int)bombStartTime + 1;
            _bombLabel.text = string.Empty + displayNumber;
            if (bombStartTime < 0f)
            {
                hasBombAbility = false;
                StartCoroutine(doBomb());
                return;
            }
        }
    }

    /// <summary>
    /// Blocks stuck flips for the given time, then clears the old position so detection restarts
    /// from a fresh sample.
    /// </summary>
    IEnumerator RefreshFlipCheck(float timeToBeginCheck)
    {
        this._refreshFlip = true;
        _myOldPosition = Vector3.zero;
        yield return new WaitForSeconds(timeToBeginCheck);
        this._refreshFlip = false;
    }

    /// <summary>
    /// The speed stays 0 until something restores DEFAULT_MOVE_SPEED, such as stopRun, the end of
    /// Build or Pick, or a DigForward abort in the air.
    /// </summary>
    public void stopMovingX()
    {
        _rigidbody.velocity = Vector2.zero;
        this.limpichMoveSpeed = 0f;
        if(this.isRunningModeInFly)
        {
            stopRunFly();
        }
    }

    /// <summary>
    /// Has an effect only in run mode: it restores normal animation and walking speed, disarms
    /// gliding and ends a glide in progress.
    /// </summary>
    void stopRun()
    {
        if(this.isRunningMode)
        {
            isRunningMode = false;
            _animator.speed = 1;
            limpichMoveSpeed = DEFAULT_MOVE_SPEED;
            this.canFly = false;
            if(this.isRunningModeInFly)
            {
                stopRunFly();
            }
        }
    }

    /// <summary>
    /// Ends a glide and sets air gravity; FixedUpdate sets ground gravity once the character lands.
    /// </summary>
    void stopRunFly()
    {
        Debug.Log("stopRunFly");
        this.isRunningModeInFly = false;
        _rigidbody.gravityScale = DEFAULT_GRAVITY_AIR;
        this.canFly = false;
    }


    /// <summary>
    /// Waits until the character is grounded, on a step or outside the map. It then posts
    /// "LimpichDead" unless the character was already working, unregisters from a button, plays the
    /// chosen death animation and destroys the object.
    /// </summary>
    IEnumerator Dead()
    {
        while (!groundCollider && !isOnStep && !_outOfBorder)
        {
            yield return null;
        }
        if(!_isWork)
        {
            Debug.Log("Limpich is Dead");
            NotificationCenter.DefaultCenter.PostNotification(this, "LimpichDead");
        }

        if(buttonColl)
        {
            buttonColl.gameObject.GetComponent<ObjectButton>().MinusLimpich(this);
            buttonColl = null;
        }
        // Setting _isWork stops FixedUpdate from starting more work and makes its Dead check
        // false.
        _isWork = true;
        // An out-of-map death already played its sound in CheckBorderMap, and a "Dead" tag means a
        // sound has already played.
        if (this._isDeadDrop && !_outOfBorder && gameObject.tag != "Dead")
        {
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIE);
		}

        if (usedPushAbility)
        {
            usedPushAbility = false;
            if (bigStoneColl != null)
            {
                bigStoneColl.stopPushing(this);
            }
        }

        gameObject.tag = "Dead";
		_animator.SetBool (deadType, true);
		// Death animations hold the object for 2 s before destruction; the "IsDeadBelka" animation
		// holds it for 6.5 s.
		float yieldtime = 2.0f;
		if (deadType.CompareTo ("IsDeadBelka") == 0) {
			yieldtime = 6.5f;
		}
		yield return new WaitForSeconds (yieldtime);
		Destroy (gameObject);
    }

    /// <summary>
    /// Reaching the exit plays a sound, posts "LimpichIsTeleport" and removes the character at
    /// once, with no death sequence.
    /// </summary>
    void limpExit()
    {
        musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_LEAVE);
        NotificationCenter.DefaultCenter.PostNotification(this, "LimpichIsTeleport");
        Destroy(gameObject);
    }

    /// <summary>
    /// Reverses facing by negating localScale.x, which every walking, building and digging step
    /// reads as its direction. It also ends run mode and any push, and restarts the creep window.
    /// </summary>
    public void FlipNow()
    {
        Vector3 tmp = transform.localScale;
        tmp.x *= -1f;
        transform.localScale = tmp;

        this.stopRun(); 

        // Negating both the label's scale and its local position cancels the parent's flip, so the
        // countdown stays readable and keeps the same world offset.
        _bombLabel.transform.localScale = new Vector3(_bombLabel.transform.localScale.x * -1f, _bombLabel.transform.localScale.y, _bombLabel.transform.localScale.z);

        _bombLabel.transform.localPosition = new Vector3(_bombLabel.transform.localPosition.x * -1f, _bombLabel.transform.localPosition.y, _bombLabel.transform.localPosition.z);

        if (usedPushAbility)
        {
            usedPushAbility = false;
            if (bigStoneColl != null)
            {
                bigStoneColl.stopPushing(this);
            }
        }

        this.stuckCheckCount = 0;
        this.stuckCheckX = this._myTransforme.position.x;
    }

    /// <summary>
    /// Only sets the flag; FixedUpdate then starts Dead.
    /// </summary>
    public void Die()
    {
        _isDead = true;
    }

	public void HideAnim(){
		_limpDeadAnimation.renderer.enabled = false; 
	}

	/// <summary>
	/// Chooses the death animation for the cause. Every cause except Pushka also freezes the body
	/// so it stays where it was hit.
	/// </summary>
	public void DieFromIndec(Indeec.IndeecType indeecType){
		Die();
        this.musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIE);
		if (indeecType == Indeec.IndeecType.Pushka) {
			deadType = "isDeadElectro";
		}
		
		if (indeecType == Indeec.IndeecType.Boy) {
			this._rigidbody.isKinematic = true;
			deadType = "IsDeadSnowball";
		}
		if (indeecType == Indeec.IndeecType.Indeec || indeecType == Indeec.IndeecType.Negr) {
			this._rigidbody.isKinematic = true;
			deadType = "IsDeadPrisoska";
		}
	}

    /// <summary>
    /// Hides the character's sprite and plays the separate dead-animation child instead. The root
    /// and any Limpich-tagged children are untagged, so they no longer carry the Limpich tag.
    /// </summary>
    public void DieFromTrap(Trap.TrapType trapType)
    {
        Die();
        _rigidbody.isKinematic = true;
        this.renderer.enabled = false;
        _limpDeadAnimation.SetActive(true);
        if(trapType == Trap.TrapType.TRAP_TRAP)
        {
            _limpDeadAnimation.GetComponent<Animator>().SetBool("IsDrop", true);
        }
        if(trapType == Trap.TrapType.TRAP_BEAR)
        {
            _limpDeadAnimation.GetComponent<Animator>().SetBool("IsDropBear", true);
        }
        if (trapType == Trap.TrapType.TRAP_MUMMY)
        {
            _limpDeadAnimation.GetComponent<Animator>().SetBool("IsDropMummy", true);
        }
        if (trapType == Trap.TrapType.TRAP_SAW)
        {
            _limpDeadAnimation.GetComponent<Animator>().SetBool("IsDropSaw", true);
        }

        gameObject.tag = "Untagged";
        foreach (Transform ch in _myTransforme)
        {
            if (ch.gameObject.CompareTag("Limpich"))
            {
                ch.gameObject.tag = "Untagged";
            }
        }
    }

    // === СОБЫТИЯ === //

    void OnTriggerEnter2D(Collider2D other)
    {
        // Each matching tag below is handled separately, and reaching an EndPoint removes the
        // character at once.
        if(other == null)
        {
            return;
        }
        if (other.CompareTag("Switch"))
        {
            other.gameObject.GetComponent<Swith>().SwitchState = true;
        }

        if(other.CompareTag("ObjectButton"))
        {
            Debug.Log("OnTriggerEnter2D:" + other.gameObject.tag);
            other.gameObject.GetComponent<ObjectButton>().AddLimpich(this);
        }

        if (other.CompareTag("EndPoint"))
        {
            limpExit();
        }
    }

    /// <summary>
    /// Every stay callback overwrites buttonColl, so another overlapping trigger can set it back to
    /// null while still on a button.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.tag == "ObjectButton")
        {
            buttonColl = other;
        }
        else
        {
            buttonColl = null;
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "ObjectButton")
        {
            Debug.Log("OnTriggerExit2D:" + other.gameObject.tag);
            other.gameObject.GetComponent<ObjectButton>().MinusLimpich(this);
        }

        // Any trigger exit clears the remembered button, whatever its tag.
        if (buttonColl)
        {
            buttonColl = null;
        }
    }

    /// <summary>
    /// Shows the selection sprite and plays a sound; SetAbility calls it after Run and Fly.
    /// </summary>
    void Select()
    {
        _selectedSprite.gameObject.SetActive(true);
        musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_SELECTION);
    }

    void DeSelect()
    {
        _selectedSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only while the character is a standing wall. It restores the walker tags, unfreezes the
    /// body, hides the wall collider, releases a button 0.2 above the center and flips, so the
    /// character walks back the way it faced.
    /// </summary>
    void OnClick()
    {
        if(_isWork && _animator.GetBool("Wall"))
        {
            // close wall
            musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BLOCK_ACTIVATE);
            _myTransforme.tag = "Limpich";
            _inputCollider.tag = "GameController";
            _inputTaggedCollider.tag = "Limpich";
            this._rigidbody.isKinematic = false;
            _animator.SetBool("Wall", false);
            _isWork = false;
            _whotToDo = AbilityType.NULL;
            _wallColliderTransforme.gameObject.SetActive(false);

            Collider2D buttonColl = Physics2D.OverlapPoint(new Vector2(_myTransforme.position.x, _myTransforme.position.y + 0.2f), OBJECT_LAYER);
            if (buttonColl)
            {
                if (buttonColl.CompareTag("ObjectButton"))
                {
                    buttonColl.gameObject.GetComponent<ObjectButton>().MinusLimpich(this);
                }
            }

            this.FlipNow();



            return;
        }
    }

    /// <summary>
    /// Ends any push. A carried stone is put back 0.12 above the character's center and made active
    /// again, which frees the character to take another.
    /// </summary>
    void DoubleClick()
    {
        if (usedPushAbility)
        {
            usedPushAbility = false;
            if (bigStoneColl != null)
            {
                bigStoneColl.stopPushing(this);
            }
        }
        if(hasItem)
        {
            stoneObject.transform.position = new Vector3(_myTransforme.position.x,_myTransforme.position.y + 0.12f);
            stoneObject.SetActive(true);
            hasItem = false;
            _limpMarkerSprite.gameObject.SetActive(false);
        }
    }

    // === КОРУТИНЫ === //

    IEnumerator Build()
    {
        // The body is frozen and speed zeroed for the whole build; FixedUpdate returns early while
        // isBuilding is set.
        isBuilding = true;
        limpichMoveSpeed = 0f;
		_rigidbody.velocity = Vector2.zero;
		
        isNextStepReady = true;
        _isWork = true;
        _rigidbody.isKinematic = true;
        musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BUILD_ACTIVATE);
        stepsCount = 0;
        
        while(stepsCount < STEPS_MAX_COUNT)
        {
            // The first step is placed right away; each later one waits for half a second of the
            // building animation.
            if(stepsCount > 0)
            {
                _animator.SetBool("IsBuilding", true);
                _animator.Play("Building");
                
                yield return new WaitForSeconds(0.5f);
            }

            float stepdY = 0.08f;
            float stepdX = 0.16f * transform.localScale.x;
            Vector3 newPos;
            
            // The first step is offset half a stride (0.08) and rises 0.07; later steps go 0.16
            // across and 0.08 up from the previous one. Facing right from (1,0), this gives
            // (1.08,0.07), then (1.24,0.15), then (1.40,0.23).
            if(stepsCount == 0)
            {
                stepdX = stepdX/2;
                stepdY = stepdY - 0.01f;
                newPos = new Vector3(transform.position.x + stepdX, transform.position.y+stepdY, 0);
            } else {
                newPos = new Vector3(prevStep.x + stepdX, prevStep.y+stepdY, 0);
            }
            
            // определение возможности построить ступень
            // проверяем заступает ли появляющаяся ступень за препятствие
            Collider2D tmpC = Physics2D.OverlapPoint(new Vector3(newPos.x + 0.1f * _myTransforme.localScale.x, newPos.y), GROUND_LAYER);
            // If the point 0.1 beyond the new step is inside ground, the step slides back 0.02 at
            // a time until that point is clear. The character then flips, so the next steps head
            // the other way.
            if(tmpC != null)
            {
                while(tmpC != null)
                {
                    newPos = new Vector3(newPos.x - 0.02f * _myTransforme.localScale.x, newPos.y, 0);
                    tmpC = Physics2D.OverlapPoint(new Vector3(newPos.x + 0.1f * _myTransforme.localScale.x, newPos.y), GROUND_LAYER);
                }
                this.FlipNow();
            }
            // Ground 0.5 above the character's center means no headroom, and the build ends early.
            tmpC = Physics2D.OverlapPoint(new Vector2(transform.position.x, transform.position.y+0.5f), GROUND_LAYER);
            if (tmpC != null)
            {
                break;
            }
            prevStep = newPos;
            GameObject newStep = Instantiate(_instanceStepPrefab, newPos, Quaternion.identity) as GameObject;
            // Each step records its builder.
            newStep.GetComponent<Step>().limpOwner = this;
            yield return new WaitForSeconds(0.2f);
            // After 0.2 s the character moves onto the new step's x position and rises by that
            // step's height.
            transform.position = new Vector3(newPos.x, transform.position.y + stepdY);
            // The end-of-step animation plays only between the first and last steps.
            if(stepsCount > 0 && stepsCount < STEPS_MAX_COUNT - 1)
            {
                _animator.SetBool("IsBuildingEnd", true);
                yield return new WaitForSeconds(0.3f);
            }
            _animator.SetBool("IsBuildingEnd", false);
            stepsCount = stepsCount + 1;
        }
        // Cleanup runs both after all eight steps and after a headroom stop. The character flips
        // and sets off walking at full speed.
        _animator.SetBool("IsBuildingEnd", false);
        _animator.SetBool("IsBuilding", false);
        isBuilding = false;
        _isWork = false;
        _whotToDo = AbilityType.NULL;
        limpichMoveSpeed = DEFAULT_MOVE_SPEED;
        this.FlipNow();
        _rigidbody.velocity = new Vector2(_myTransforme.localScale.x * limpichMoveSpeed, _rigidbody.velocity.y);

        _rigidbody.isKinematic = false;
        yield return null;
    }

    IEnumerator Dig()
    {
        Debug.Log("Start DIG!");
        // The box runs from 0.13 left of the foot probe at foot height to 0.13 right and 0.08 up.
        // Any ground-layer collider there not tagged Ground cancels the dig and returns the
        // ability.
        float radiusToDigChek = 0.13f;
        Vector2 leftLeg = new Vector2(_groundTransforme.position.x - radiusToDigChek, _groundTransforme.position.y);
        Vector2 rightLeg = new Vector2(_groundTransforme.position.x + radiusToDigChek, _groundTransforme.position.y + 0.08f);
        Collider2D[] groundColls = Physics2D.OverlapAreaAll(leftLeg, rightLeg, GROUND_LAYER);
        foreach (Collider2D item in groundColls)
        {
            if (!item.CompareTag("Ground"))
            {
                Debug.Log("Stand on the block whose tag is not ground. Abort Dig and return ability");
                NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
                _whotToDo = AbilityType.NULL;
                yield break;
            }
        }
        // The body's own circle radius sets how far below the feet a Ground tile must be found to
        // dig into.
        float radius = this.GetComponent<CircleCollider2D>().radius;
        Collider2D digGroundCol = Physics2D.OverlapCircle(new Vector2(_groundTransforme.position.x, _groundTransforme.position.y), radius, GROUND_LAYER);
        GameObject digGroundGO = digGroundCol ? digGroundCol.gameObject : null;
        if (digGroundCol == null || digGroundCol.tag != "Ground")
        {
            Debug.Log("Nothing to dig !!! digGroundCol == null or type is not Ground");
            try
            {
                Debug.Log("Obj tag == " + digGroundCol.tag);
            }catch{}
            NotificationCenter.DefaultCenter.PostNotification(this, "ReturnAbility", _whotToDo);
            _whotToDo = AbilityType.NULL;
            yield break;
        }


        // The body is frozen during each swing and released after the tile is cut, so the
        // character drops into the hole it just dug.
        _isWork = true;
        _digIsNow = true;
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.isKinematic = true;
		Vector3 _nextDigposition = Vector3.zero;
        musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIGING);
        _animator.SetBool("Dig", true);
        // если это не первый проход мы должны проверить нет ли препятствия слева-справа
        // делаем длинный прямоугольник между ног
         int tryCount = 0;

        // top
         float firstDigY = _groundTransforme.position.y;

         // At most 8 passes. Each pass waits for ground under the feet, stops on a jump of more
         // than 0.1 from the expected spot or a sink deeper than 1.92 (three tiles), swings for 1
         // s, cuts the tile and continues only while a Ground tile lies at nextGroundCheck.
         for (int i = 0; i < 8; i++ )
         {
             // wait orBreak
             leftLeg = new Vector2(_groundTransforme.position.x - radiusToDigChek, _groundTransforme.position.y);
             rightLeg = new Vector2(_groundTransforme.position.x + radiusToDigChek, _groundTransforme.position.y + 0.08f);
             while (Physics2D.OverlapArea(leftLeg, rightLeg, GROUND_LAYER) == null)
             {
                 leftLeg = new Vector2(_groundTransforme.position.x - radiusToDigChek, _groundTransforme.position.y);
                 rightLeg = new Vector2(_groundTransforme.position.x + radiusToDigChek, _groundTransforme.position.y + 0.08f);
                 // Counted only while the game is not paused. The count is not reset between
                 // passes, so 250 unpaused frames of waiting in total end the dig.
                 if(Time.timeScale != 0f)
			         tryCount++;
                 if(tryCount < 250)
                 {
                     yield return null;
                 } else {
                     break;
                 }
                 
             }
             groundColls = Physics2D.OverlapCircleAll(_groundTransforme.position, 0.02f, GROUND_LAYER);
             foreach (Collider2D item in groundColls)
             {
                 if (!item.CompareTag("Ground"))
                 {
                     break;
                 }
             }

             // After the first pass the feet should reach the spot recorded at nextGroundCheck,
             // and a difference of more than 0.1 stops the dig.
             if(_nextDigposition != Vector3.zero)
            {
			float delta = (_nextDigposition - _groundTransforme.position).magnitude;
			if(delta > 0.1f)
                {
                    break;
                }
            }
            // защита если провалились глубже чем 2 блока
            if(firstDigY - _groundTransforme.position.y > 1.92f)
            {
                break;
            }
            
        
			if(tryCount >=250) {
				Debug.Log("Break by try count");
				break;
			}
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_DIGING);
			_animator.SetBool("Dig", true);
			_rigidbody.isKinematic = true;
			yield return new WaitForSeconds(1f);
			_animator.SetBool("Dig", false);
			Collider2D nextGroundCol = Physics2D.OverlapCircle (new Vector2 (_nextGroundTransforme.position.x, _nextGroundTransforme.position.y), radius, GROUND_LAYER);
			GameObject nextGroundGO = null;
			if (nextGroundCol != null) {
				if (nextGroundCol.tag == "Ground") {
					nextGroundGO = nextGroundCol.gameObject;
					_nextDigposition = _nextGroundTransforme.position;
				}
			}
			// The cut is centered on the foot probe and sent to the current tile and its parents.
			digGroundGO.SendMessageUpwards ("DigSphere", new DigOptions (_groundTransforme.position.x, _groundTransforme.position.y, (int)digRadiusInPixels.y, (int)digRadiusInPixels.x, AbilityType.DigDown));
			
			if(_rigidbody.isKinematic){
				_rigidbody.isKinematic = false;
				
			}
			// The next pass works on the tile found below; without one, the dig waits 0.15 s and
			// ends.
			if (nextGroundGO) {
				digGroundGO = nextGroundGO;
				yield return new WaitForSeconds (0.03f);
			} else {
				yield return new WaitForSeconds (0.15f);
				break;
			}
		}
		// All exits from the loop pass through here, so the body is always released and the
		// command cleared.
		if(_rigidbody.isKinematic){
			_rigidbody.isKinematic = false;
			
		}
        _animator.SetBool("Dig", false);
        _isWork = false;
        _digIsNow = false;
        _whotToDo = AbilityType.NULL;
        yield return null;
    }

    IEnumerator Pick(GameObject go)
    {
        Debug.Log("Pick():" + go);
        // The character is frozen and slowed to 0.4. Between swings FixedUpdate keeps walking it
        // into the next face, because _isWork is set while the command is DigForward.
        _pickIsNow = true;
        _isWork = true;
        _rigidbody.isKinematic = true;
        this.canPlayPike = true;
        this.limpichMoveSpeed = 0.4f;
        int tryCount = 0;
        float firstPickeY = 0f;
		float firstPickeX = 0;
        float lastPickX = this._myTransforme.position.x;
        bool breakByDeltaY = false;
        float initY = this._myTransforme.position.y;
        float floorY = 0;

        bool bFindFloor = false;

        int row = -1;
		// Floor search runs only when standing still vertically. It reads the tile texture under
		// the feet to find the top solid pixel, so the first cut can sit level with the real
		// floor.
		if(Mathf.Abs (_rigidbody.velocity.y) < 0.05f){
	        Vector2 pointToCheck = new Vector2(_groundTransforme.position.x,_groundTransforme.position.y + 0.04f );
	        GameObject floorObject = LoadTilemaps.Instance.getLevelCell(pointToCheck.x, pointToCheck.y);
	        if (floorObject != null)
	        {           
	            SpriteRenderer sr = floorObject.GetComponent<SpriteRenderer>();
	            Color[] masCol = sr.sprite.texture.GetPixels();
	            // Tiles are 64x64 pixels at 100 pixels per unit, and the tile's bottom-left corner
	            // lies 0.32 left and below its position. For example, a point 0.20 up and 0.10
	            // across gives row 20, column 10, index 20*64+10 = 1290.
	            row = (int)((pointToCheck.y - (floorObject.transform.position.y - 0.32f)) * 100);
	            int colum = (int)((pointToCheck.x - (floorObject.transform.position.x - 0.32f)) * 100);
	            // Scans down from that row while pixels are nearly transparent (alpha below 0.1)
	            // to reach solid floor.
	            while(masCol[row*64+colum].a < 0.1f)
	            {
	                row--;
	                if (row < 0)
	                {
	                    break;
	                }
	            }
	
	        }
	
	        // If that tile has no solid pixel below the probe, the tile 0.64 lower is scanned from
	        // its top row 63.
	        if (floorObject == null || row < 0)
	        {
	            row = 63;
	            pointToCheck = new Vector2(_groundTransforme.position.x, _groundTransforme.position.y + 0.04f - 0.64f);
	            floorObject = LoadTilemaps.Instance.getLevelCell(pointToCheck.x, pointToCheck.y);
	            if (floorObject != null)
	            {
	                SpriteRenderer sr = floorObject.GetComponent<SpriteRenderer>();
	                Color[] masCol = sr.sprite.texture.GetPixels();
	                int colum = (int)((pointToCheck.x - (floorObject.transform.position.x - 0.32f)) * 100);
	                while (masCol[row * 64 + colum].a < 0.1f)
	                {
	                    row--;
	                    if (row < 0)
	                    {
	                        break;
	                    }
	                }
	            }
	        }
	        if (floorObject != null && row >= 0)
	        {
	            bFindFloor = true;
	            // row++ moves to the first clear pixel above the solid one. For example, a tile
	            // whose bottom is at -0.64 with solid row 40 gives floorY = -0.64 + 0.41 = -0.23.
	            row++;
	            floorY = floorObject.transform.position.y - 0.32f + row / 100f;
	        }
       }

       if (bFindFloor)
        {
            // A floor more than 0.16 from the feet, or standing on a Step, disables the floor
            // alignment.
            if (Mathf.Abs(_groundTransforme.position.y - floorY) > 0.16f || isOnStep )
            {
                // это получается что мы идем по наклонному полу
                bFindFloor = false;
            }
        }


        // начинаем
        int pickCountMax = 10;
        // Normally 10 swings; the checks at i == 9 and i == 10 can raise the limit to 12.
        for (int i = 0; i < pickCountMax; i++)
        {
            // Waits for FixedUpdate's front probe to find the next face. It gives up after moving
            // more than 0.32 vertically from the start or horizontally from the last cut, or after
            // more than 250 unpaused frames.
            while (!frontCollider)
            {
                if (Mathf.Abs(initY - this._myTransforme.position.y) > 0.32f)
                {
                    breakByDeltaY = true;
                    break;
                }
				if (Mathf.Abs (lastPickX - this._myTransforme.position.x) > 0.32f) {
					breakByDeltaY = true;
					break;
				}

                if(Time.timeScale != 0f)
			        tryCount++;
                if(tryCount > 250)
                {
                    break;
                }
                yield return null;
            }
            if (tryCount > 250 || breakByDeltaY)
            {
                Debug.Log("Break pick by tryCount:" + breakByDeltaY);
                break;
            }
            // play pike sound
            if(i%2 == 0)
            {
                // The mining sound plays on every other swing.
                musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_MINNING);
                canPlayPike = false;
            }

            // запускаем анимацию копания
            _animator.SetBool("Pick", true);
            // Stops stuck detection from flipping the character while it stands against the face.
            StartCoroutine(this.RefreshFlipCheck(0.55f));
            yield return new WaitForSeconds(0.5f);
            _animator.SetBool("Pick", false);
            if(_rigidbody.isKinematic)
            {
                _rigidbody.isKinematic = false;
            }

            // Cut height is the front probe's y truncated to 0.01 plus 0.06. For example, 1.237
            // becomes 1.23 + 0.06 = 1.29.
            float pickNewY = (int)(_frontTransforme.position.y * 100)/100f + 0.06f;
            // The first cut only uses the detected floor plus the vertical pick radius, when one
            // was found.
            if (bFindFloor)
            {
                pickNewY = floorY  + (int)pikRadiusInPixels.y/100f;
                bFindFloor = false;
            }
            // Later cuts within 0.05 of the first height snap to it, keeping the tunnel level.
            if (i == 0)
            {
                firstPickeY = pickNewY;
                firstPickeX = _frontTransforme.position.x;
            }
            else
            {
                // если высоты не менялись и глубина не увеличивается то и мы не меняемся
                if (Mathf.Abs(firstPickeY - pickNewY) < 0.05f)
                    pickNewY = firstPickeY;
            }
            lastPickX = _frontTransforme.position.x;
            // Besides the cut, the message carries the facing sign and the character's x, with the
            // same height twice.
            go.SendMessageUpwards("DigSphere", 
                                  new DigOptions(_frontTransforme.position.x, 
                           pickNewY, 
                           (int)pikRadiusInPixels.x, 
                           (int)pikRadiusInPixels.y, 
                           AbilityType.DigForward, 
                           (int)_myTransforme.localScale.x,
                           _myTransforme.position.x,
                           pickNewY
                           )
                           );
            // смотрим на слеующую точку может мы слишком близко подошли к стене
            Collider2D front = Physics2D.OverlapArea(new Vector2(_nextFrontTransforme.position.x - PICK_DELTA_X, _nextFrontTransforme.position.y + 0.15f),
                                                     new Vector2(_nextFrontTransforme.position.x + PICK_DELTA_X, _nextFrontTransforme.position.y - 0.15f),
                                                     GROUND_LAYER);
            
            // Picking stops when nextFrontCheck finds no Ground or Stone ahead, or when the
            // character is neither on ground nor on a step.
            if (front == null || (front.tag != "Ground" && front.tag != "Stone"))
            {
                break;
            }
            else
            {
                if (groundCollider == null && !isOnStep)
                {
                    break;
                }
                else
                {
                    go = front.gameObject;
                }
            }
            yield return new WaitForSeconds(0.1f);

            // If ten swings covered less than 1.92 units (three tiles) since the first cut, one
            // more swing is allowed, and the same check at i == 10 allows a twelfth.
            if(i == 9)
            {
                float dxPicke = Mathf.Abs(firstPickeX - _frontTransforme.position.x);
                if (dxPicke < 1.92f)
                {
                    pickCountMax = 11;
                }
            }
            if(i==10)
            {
                float dxPicke = Mathf.Abs(firstPickeX - _frontTransforme.position.x);
                if (dxPicke < 1.92f)
                {
                    pickCountMax = 12;
                }
            }
        }
        // Restores walking and clears the command. A Pick cancelled from the air never reaches
        // this line, so the air branch resets the same state itself.
        limpichMoveSpeed = DEFAULT_MOVE_SPEED;
        _isWork = false;
        _pickIsNow = false;
        _whotToDo = AbilityType.NULL;
    }

    /// <summary>
    /// Tags the bomb can blast: Stone, Ground and Metal.
    /// </summary>
    private bool isApplicableForDig(Collider2D grounds)
    {
        if (grounds.tag == "Stone")
        {
            return true;
        }
        if (grounds.tag == "Ground")
        {
            return true;
        }
        if (grounds.tag == "Metal")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finds something to blast under the feet, widening the search from the foot point to a 0.1
    /// circle and then a 0.34 circle. It freezes the character, waits 0.3 s, sends a 34 by 34
    /// DigSphere 0.14 above the feet and then explodes and removes the character.
    /// </summary>
    IEnumerator doBomb()
    {
        _isWork = true;
        GameObject groundGo = null;
        // These queries take no layer mask, so any collider can come back, and isApplicableForDig
        // picks out blastable tags.
        Collider2D grounds = Physics2D.OverlapPoint(new Vector2(_groundTransforme.position.x, _groundTransforme.position.y));
        if (grounds == null || !isApplicableForDig(grounds))
        {
            grounds = Physics2D.OverlapCircle(new Vector2(_groundTransforme.position.x, _groundTransforme.position.y), 0.1f);
        }
        if (grounds == null || !isApplicableForDig(grounds))
        {
            Collider2D[] allGrounds = Physics2D.OverlapCircleAll(new Vector2(_groundTransforme.position.x, _groundTransforme.position.y), 0.34f);
            foreach (Collider2D grd in allGrounds)
            {
                if (isApplicableForDig(grd))
                {
                    grounds = grd;
                    break;
                }
            }
        }

        _bombLabel.text = string.Empty;
        _animator.SetBool("Idle", true);
        _animator.SetBool("isGround", false);
        // From here FixedUpdate returns at once on every step.
        this.isBombActivated = true;

        limpichMoveSpeed = 0f;
        yield return new WaitForSeconds(0.3f);
        if (grounds != null)
        {
            groundGo = grounds.gameObject;
            Debug.Log("groundGo:" + groundGo + ";");
            try
            {
                // Sent only to the found collider's own object, unlike Dig and Pick, which also
                // send to its parents.
                groundGo.SendMessage("DigSphere", new DigOptions(_groundTransforme.position.x, _groundTransforme.position.y + 0.14f, 34, 34, AbilityType.Bomb));
            }
            catch
            {
            }
            groundGo = null;
        }

        _isWork = false;
        _whotToDo = AbilityType.NULL;
		// Particles play at the character, the sprite hides, and DeadBomb ends the character.
		startExplosing();
		hideLimpich();
		StartCoroutine(DeadBomb());
        yield return null;
		
    }
	void hideLimpich(){
		renderer.enabled = false;
	}
	/// <summary>
	/// Plays the boom unless the character is already tagged Dead. After 0.2 s it posts
	/// "LimpichDead" and destroys the object immediately.
	/// </summary>
	IEnumerator DeadBomb(){
		if(gameObject.tag != "Dead")
		{
			musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_BOMB_BOOM);
		}
		gameObject.tag = "Dead";
		_isWork = true;
		yield return new WaitForSeconds(0.2f);
		NotificationCenter.DefaultCenter.PostNotification(this, "LimpichDead");
		DestroyImmediate(gameObject);
		yield return null;
	}

}
