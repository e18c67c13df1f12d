using UnityEngine;

public class Spawner : MonoBehaviour {



	private static Spawner instance;
	
	



	private GameObject _instancePrefab;
	private LimpSoundController musicController;

	private int _countSpawnObject;	
	private int _maxCountInstance;
	private float _timer;
	public float _timeToInstancePrafab;

	
	public int GetRemainSpawnObject
	{
		get
		{
			// Counts down from the limit as spawns happen; reads zero once the spawner has used up
			// its quota.
			return _maxCountInstance - _countSpawnObject;
		}
	}
	
	public int MaxCountInstance
	{
		set
		{
			_maxCountInstance = value;
		}	
		get
		{
			return _maxCountInstance;
		}
	}

	public float TimeToInstance
	{
		set
		{
			_timeToInstancePrafab = value;
		}
		get
		{
			return _timeToInstancePrafab;
		}
	}

	/// <summary>
	/// Lazily creates a new "Spawner" object when none is assigned, so callers never get null.
	/// </summary>
	public static Spawner Instance {
		get {
			if (instance == null)
				
				return instance = new GameObject("Spawner").AddComponent<Spawner>();

			return instance;
		}
	}

	void Awake()
	{
		_instancePrefab = (GameObject)Resources.Load("Prefabs/Humanoid/Limpich");
		// Requires an object named "LSoundManager" with a LimpSoundController in the scene, or
		// this throws.
		musicController = GameObject.Find("LSoundManager").GetComponent<LimpSoundController>();

	}

	// Use this for initialization
	void Start () {
		_timeToInstancePrafab = 4;
		_timer = 0;
	}
	
	// Update is called once per frame
	void Update () {

		// Scene index 0 never keeps a spawner; it removes itself there.
		if(Application.loadedLevel == 0)
		{
			Destroy(this.gameObject);
		}
		//если время >0 и нужно респавнить обьекты
		if(_timeToInstancePrafab != 0 && _maxCountInstance != 0)
		{
			//если кол-во созданных обьектов вышло за предел то обьект спавнера удаляется
			if(_countSpawnObject == _maxCountInstance)
			{
				// Destroy takes effect at frame end, so the rest of this frame still runs and can
				// spawn once more.
				Destroy(this.gameObject);
			}
			_timer += Time.deltaTime;
			//когда набрыается время 
			if(_timer >=_timeToInstancePrafab)
			{
				// Resetting to zero drops any overshoot, so intervals drift slightly longer than
				// set.
				_timer = 0;
				//создаем новый обьект и назначает ему имя и имя из порядкого номера
				GameObject prefObj = Instantiate(_instancePrefab,gameObject.transform.position,Quaternion.identity) as GameObject;
				// Names run Limpich_0, Limpich_1, ... in spawn order.
				prefObj.name = "Limpich_" + _countSpawnObject;
				
				_countSpawnObject++; // увеличиваем кол-во запуешенных префабов на 
				musicController.playSfx(LimpSoundController.SFX_SOUND.SFX_SPAWN);
			}	
		}

	}

	/// <summary>
	/// Resets the interval to 4 seconds, discarding any value set before the load.
	/// </summary>
	void RestartLevel()
	{
			_timeToInstancePrafab = 4;
			_timer = 0;
			Debug.Log ("levelRestat ! time to instance obj " + _timer);
	}

	void OnLevelWasLoaded()
	{
			RestartLevel ();
	}


}
