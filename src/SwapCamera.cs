/*
 * Moves the camera with a one-finger drag, and a Rigidbody carries on the motion after a quick
 * flick. Each frame, while the level is loaded, the position is clamped to a border rectangle. A
 * touch over a UI element cancels the drag. SetBorder builds the rectangle from the map size.
 * SetMinBorder and AddMaxBorder adjust it later; AddMaxBorder does nothing until SetMinBorder has
 * run.
 */
using UnityEngine;

public class SwapCamera : MonoBehaviour
{ 
	public float dumpSpeed = 7f;
	private Vector3 dragOrigin;
	private Vector3 dragOriginLast;
	private Vector3 dragOriginCamera;
	private Vector3 dragDelta = Vector3.zero;
	private Transform _myTransform;
	private Rigidbody rig;
	private Vector3 lastMove;
	private bool bFirstPress = true;
	
	void Awake()
	{
		_myTransform = transform;
		rig = rigidbody;
		// Drag of 5 makes the velocity left by a flick die away.
		rig.drag = 5;
	}

    private Vector3 scaleFact;
	
	void Start()
	{
		// The world position of the top-right screen corner, divided by the screen size in pixels,
		// serves as the factor from pixels to world units. The vertical factor is then multiplied
		// by 20.
		scaleFact = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));
		scaleFact = new Vector3(scaleFact.x / Camera.main.pixelWidth, scaleFact.y / Camera.main.pixelHeight);
        scaleFact.y *= 20;
	}

	void Update()
	{
		if (UICamera.hoveredObject) {
			dragDelta = Vector3.zero;
			return;
		}
		
		if (LoadTilemaps.Instance.isLevelLoaded) {
			DragCamera();
		    CheckBorderOnCamera();
		}
	}
	
	void DragCamera()
	{
		// These guards keep the flick velocity below from dividing by zero while paused or on a
		// zero-length frame.
		float timeScale = Time.timeScale;
		if (timeScale == 0)
			timeScale = 1;
		
		float deltaTime = Time.deltaTime;
		if (deltaTime == 0)
			deltaTime = 0.02f;
		
		if (Input.touchCount == 1)
		{
			try {
				Touch theTouch = Input.touches[0];
				
				switch (theTouch.phase)
				{
					case TouchPhase.Began:
						rig.velocity = Vector3.zero;
						dragOrigin = theTouch.position;
						dragOriginCamera = _myTransform.position;
						lastMove = Vector3.zero;
						dragOriginLast = theTouch.position;
						break;
						
					case TouchPhase.Stationary:
						dragOriginLast = theTouch.position;
						break;

					case TouchPhase.Moved:
						// The position is set from the touch's total offset since Began, not added
						// up frame by frame. lastMove holds only the latest frame's movement, for
						// the flick.
						Vector3 posDif = new Vector3(theTouch.position.x - dragOrigin.x, theTouch.position.y - dragOrigin.y);
						lastMove = new Vector3(theTouch.position.x - dragOriginLast.x, theTouch.position.y - dragOriginLast.y);
						
						dragOriginLast = theTouch.position;
						
                        var dragDeltaScene = new Vector3(posDif.x * scaleFact.x, posDif.y * scaleFact.y);
						_myTransform.position = dragOriginCamera - dragDeltaScene;
						break;
						
					case TouchPhase.Ended:
						// Only a final movement over 20 pixels starts a flick. For example, 30
						// pixels with a factor of 0.01 and deltaTime 0.02 gives 15, so the
						// velocity is -15. While paused, the velocity is cleared.
						if (lastMove.magnitude > 20)
						{
							dragDelta = new Vector3((lastMove.x * scaleFact.x) / deltaTime / timeScale,
                                                    (lastMove.y * scaleFact.y) / deltaTime / timeScale);
							rig.velocity = new Vector3(-dragDelta.x, -dragDelta.y);
							lastMove = Vector3.zero;
						}
						if (Time.timeScale == 0)
						{
							rig.velocity = Vector3.zero;
						}
						break;
				}
			}
			catch {
				Debug.Log ("I cant get touch and drag camera !!");
			}
		}
    }

    private void CheckBorderOnCamera()
	{
		// On y the roles are swapped: maxY is the lower limit and minY the upper one, because
		// SetBorder places maxY below the start position.
		if (_myTransform.position.y < _border.maxY) { 
			_myTransform.position = new Vector3(_myTransform.position.x, _border.maxY, 0);
			rig.velocity = new Vector3(rig.velocity.x, 0, 0);
		}
		if (_myTransform.position.y > _border.minY) {
			_myTransform.position = new Vector3(_myTransform.position.x, _border.minY, 0);
			rig.velocity = new Vector3(rig.velocity.x, 0, 0);
		}

		if (_myTransform.position.x < _border.minX) {
			_myTransform.position = new Vector3(_border.minX, _myTransform.position.y, 0);
			rig.velocity = new Vector3(0, rig.velocity.y, 0);
		}
		if (_myTransform.position.x > _border.maxX) {
			_myTransform.position = new Vector3(_border.maxX, _myTransform.position.y, 0);
			rig.velocity = new Vector3(0, rig.velocity.y, 0);
		}
    }
		
	public void SetBorder(int mapHeight, int mapWidth, float offset)
	{ 
		// Example: mapWidth 20, offset 0.32 and start x 3 give maxX = 19 * 0.32 - 3 = 3.08. With
		// mapHeight 10, maxY equals minY, so both tests below pass. The camera is then fixed at x
		// 4.5 and this component removed.
		_border.maxX = (mapWidth - 1) * offset - _myTransform.position.x;
		_border.minX = _myTransform.position.x;
		
		_border.maxY = _myTransform.position.y - (mapHeight - 10) * offset;
		_border.minY = _myTransform.position.y;
		
		if (_border.maxX <= 4.5f && _border.minY == _border.maxY)
		{
			_myTransform.position = new Vector3(4.5f, _myTransform.position.y, _myTransform.position.z);
			Destroy(this);
		}
	}
	
	private bool isMinPosSet = false;
	
	public void SetMinBorder(float minX, float minY)
	{
		_border.minX = minX;
		_border.minY = minY;
		isMinPosSet = true;
	}
	
	public void AddMaxBorder(float adderX, float adderY)
	{
		if (!isMinPosSet)
			return;
		
		// maxX grows by minX plus adderX on each call, while maxY is replaced outright by minY
		// plus adderY.
		_border.maxX += _border.minX + adderX;
		_border.maxY = _border.minY + adderY;
	}
	
	private CameraBorder2D _border;

	private struct CameraBorder2D
	{
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;
	}
}
