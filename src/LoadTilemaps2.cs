/*
 * Builds a level scene from a Tiled-style XML map stored as a Resources text asset. Setting
 * NumberLoadLevel raises reloadAndCommit. The next Update clears the previous prefab lists, loads
 * "Levels/level{N}", parses it in ImportTiledXML and instantiates it through GenerateTilemap and
 * DrowLevel. Parsing fills _layers, the map size and _levelData, and also pushes ability counts to
 * the "skill_{n}" scene objects and the time limit to Timer. Layer 0 holds terrain tiles and layer
 * 1 holds object markers; both are placed on a grid spaced by _offset, and the level number
 * decides which gid numbering is matched.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
/// <summary>
/// Этот скрипт является загрузчиком уровней.
/// Он позволяет:
/// 		Генерировать карты по xml файлу тайлмапа
/// </summary>
public class LoadTilemaps2 : MonoBehaviour {
	#region Private Constants
	/// <summary>
	/// Gid values matched in the map; for level numbers 4 and above DrowLevel compares against the
	/// *_NEW variants instead of the plain ones.
	/// </summary>
	private const int	   GROUND_ID = 257;
	private const int	   STONE_ID = 258;
	private const int	   METAL_ID = 259;
	private const int	   CRYSTAL_ID = 260;
	private const int	   SPAWN_ID = 273;
	private const int	   SPAWN_ID_NEW = 17;
	private const int	   PORTAL_ID = 274;
	private const int	   PORTAL_ID_NEW = 18;
	private const int	   TRAP_ID = 275;
	private const int	   TRAP_ID_NEW = 19;
	private const int	   SQ_ID = 276;
	private const int	   SQ_ID_NEW = 20;
	private const int	   DOOR_ID = 417;
	private const int	   DOOR_ID_NEW = 161;	
	/// <summary>
	/// Compared in DrowLevel at every level; there is no _NEW counterpart for it there.
	/// </summary>
	private const int	   TRIGER10_ID_OLD = 385;
	private const int      TRIGER20_ID = 145;
	
	/// <summary>
	/// ImportTiledXML reads properties by position: entries 0 to 8 are abilities, entry 9 is not
	/// read, and entries 10 and 11 follow, so a map needs at least 12 property nodes in this order.
	/// </summary>
	private const int      COUNT_ABILITY = 9;	// количестов умений всего = 9
	private const int      LIMPICH_PROPERTY = 10;	// id property = 10
	private const int      TIME_PROPERTY = 11;	// id property = 11	
	#endregion

	#region Private Static Attributes
	/// <summary>
	/// Backing field for the lazily created Instance.
	/// </summary>
	private static LoadTilemaps2 instance;
	#endregion

	#region Public Members
	/// <summary>
	/// When true, the next Update rebuilds the level and then clears the flag, so each request
	/// loads once.
	/// </summary>
	public bool 		reloadAndCommit;
	public TextAsset		tiledXMLFile;
	public List<GameObject>		spritePrefabs;		// префабы спрайтов из которых создается уровень
	/// <summary>
	/// Distinct ids in ascending order; entry i pairs with spritePrefabs[i], and NumberSprite
	/// relies on that pairing.
	/// </summary>
	public List<int>		sequenceOfSprites;		// порядок id спрайтов в префабах из xml файла
	/// <summary>
	/// A struct field, so Awake must allocate properties before ImportTiledXML writes into it.
	/// </summary>
	public BaseLevelData		_levelData;
	#endregion
	
	#region Privates Members
	/// <summary>
	/// Must hold an integer string by the time a map is generated, because GenerateTilemap and
	/// DrowLevel pass it to Convert.ToInt32.
	/// </summary>
	public string _numberLoadLevel = string.Empty;
	/// <summary>
	/// Write-only; assigning schedules the load for the next Update instead of loading at once.
	/// </summary>
	public string  NumberLoadLevel{
		set {
			_numberLoadLevel = value;
			reloadAndCommit = true;
			Debug.Log ("_levelToLoad " + _numberLoadLevel);
		} 
	}
	
	private List<TilelayerData> 	_layers;	// тайлмап для отрисовки
	private XmlDocument 		_xml;
	private float			_offset = 0.639f; // Смещение между тайлами
	private int			_layersCount;
	private int			_tilemapWidth;
	private int			_tilemapHeight;	
	private Vector2			_startDrawPosition;
	#endregion
	
	#region Properties
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static LoadTilemaps2 Instance
	{
		get
		{
			// The first read creates a "MapGenerator" object carrying this component; later reads
			// return the same one.
			return instance ?? (instance = new GameObject("MapGenerator").AddComponent<LoadTilemaps2>());
		}
	}
	#endregion

	#region MonoBehaviour's methods
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		// Keeps this object across scene loads.
		DontDestroyOnLoad(this);
		_levelData.limpichInLevel = 0;
		_levelData.time = 0;
		// Its length COUNT_ABILITY matches the loop in ImportTiledXML that fills it.
		_levelData.properties = new int [COUNT_ABILITY];
		_xml = new XmlDocument ();
		spritePrefabs = new List<GameObject>();
		sequenceOfSprites = new List<int>();
		// A level number set before Awake still triggers a load on the first Update.
		if(_numberLoadLevel != string.Empty)
		{
			reloadAndCommit = true;
		}
	}
	
	/// <summary>
	/// Resets per-level state. Clearing tiledXMLFile means Update always fetches the asset from
	/// Resources again, and clearing spritePrefabs keeps its indexes aligned with the rebuilt
	/// sequenceOfSprites.
	/// </summary>
	void ClearAllData()
	{
		_startDrawPosition = Vector2.zero;
		spritePrefabs.Clear();
		sequenceOfSprites.Clear();
		tiledXMLFile = null;
	}
	
	void Update()
	{
		if( reloadAndCommit )
		{
			ClearAllData();
			if (_xml == null)
			{
				_xml = new XmlDocument();
			}
			if(tiledXMLFile == null)
			{ 
				// For example, level "5" loads the asset at "Levels/level5".
				tiledXMLFile = (TextAsset)Resources.Load (string.Format("Levels/level{0}", this._numberLoadLevel));  // загружаем нужный уровень из ресурсов
			}		
			// If the asset is missing, nothing is built and the flag is still cleared, so no retry
			// happens until a level number is set again.
			if( tiledXMLFile != null ) // проверка на существования файла
			{
				ImportTiledXML();		// читаем xml
				GenerateTilemap();		// генерация уровня
			}
			if( reloadAndCommit )
			{
				reloadAndCommit = false;
			}
		}
	}
	#endregion

	#region Private Methods	
	/// <summary>
	/// Loads the tiled xml.
	/// </summary>
	/// <returns><c>true</c>, if tiled xml was loaded, <c>false</c> otherwise.</returns>
	private bool LoadTiledXML ()
	{
		try
		{
			// A null resolver stops XmlDocument from fetching external DTDs or entities.
			_xml.XmlResolver = null;
			_xml.LoadXml (tiledXMLFile.text);
			return true;
		}
		catch	
		{}
		
		// Any parse exception is swallowed and reported only as false, and ImportTiledXML then
		// skips all parsing.
		return false;
	}
	
	
	private void ImportTiledXML ()
	{
		// The root must be <map>; otherwise the size, layers and level data keep their previous
		// values.
		if (LoadTiledXML () && _xml.DocumentElement.Name == "map")
		{
			XmlNodeList propertyNodesList;
			
			_tilemapWidth = Convert.ToInt32 (_xml.DocumentElement.Attributes ["width"].Value);
			_tilemapHeight = Convert.ToInt32 (_xml.DocumentElement.Attributes ["height"].Value);
						
			propertyNodesList 	=	_xml.DocumentElement.SelectSingleNode("properties").SelectNodes("property"); 
			for( int num = 0 ; num < COUNT_ABILITY ; num++)	// заполняем данные по умениям
			{
				_levelData.properties[num] = Convert.ToInt32(propertyNodesList[num].Attributes["value"].Value);
				// Each count is also written to the Ability on the scene object "skill_{num}", so
				// those objects must exist before a level loads.
				GameObject.Find( string.Format( "skill_{0}", num) ).GetComponent<Ability>().Count = _levelData.properties[num];
			}
			// заполняем данные о количестве лимпичей
			_levelData.limpichInLevel = Convert.ToInt32(propertyNodesList[LIMPICH_PROPERTY].Attributes["value"].Value);
			// заполняем данные о времени
			_levelData.time = Convert.ToInt32(propertyNodesList[TIME_PROPERTY].Attributes["value"].Value);
			// The time property is taken as whole minutes; Timer.SetTime(int) sets the seconds to
			// zero.
			Timer.Instance.SetTime(_levelData.time);
			
			XmlNodeList layerNodesList 	= _xml.DocumentElement.SelectNodes("layer");
			_layersCount 						= layerNodesList.Count;
			XmlNode layerNode 					= null;
			_layers							= new List<TilelayerData>();
			
			for (int i = 0; i < _layersCount; i++)
			{
				layerNode = layerNodesList [i];
				TilelayerData layer = new TilelayerData();
				layer.name = layerNode.Attributes ["name"].Value;
				
				// Tiles are listed row by row, so node index = y * width + x; a 20 by 10 map needs
				// 200 tile nodes per layer.
				XmlNodeList tilesNodesList = layerNode.SelectNodes ("data/tile");
				
				layer.gids = new int[_tilemapHeight, _tilemapWidth];
				
				int tilesCount = 0;
				for (int y = 0; y < _tilemapHeight; y++)
				{
					for (int x = 0; x < _tilemapWidth; x++)
					{
						// A gid of 0 marks an empty cell, and the drawing loops skip it.
						layer.gids [y, x] = Convert.ToInt32 (tilesNodesList [tilesCount].Attributes ["gid"].Value);
						tilesCount ++;
					}
				}		
				// Always equals width * height once the loops finish.
				layer.countSpriteInLayer = tilesCount;
				_layers.Add (layer);
			}	
		}
	}
	
	private void GenerateTilemap ()
	{
		// Генерируем последовательность спрайтов из которых создаем уровень
		sequenceOfSprites.Clear();
		// Example: for level "5" the shift is 257, so terrain gid 258 becomes id 1; for level "3"
		// the shift stays 0 and gid 258 is kept.
		int shift=0;  // способ 2
		// в карте еще не в конце, идут кубики - в новую нумерацию их ID изменились - решение - смещение id
		if ((Convert.ToInt32(this._numberLoadLevel) > 3) && (Convert.ToInt32(this._numberLoadLevel) < PORTAL_ID_NEW))
		{
			shift = GROUND_ID;
		}		
		
		for( int Y=0 ; Y < _tilemapHeight ; Y++)
		{
			for( int X = 0 ; X < _tilemapWidth ; X++)
			{
				if( _layers[0].gids[Y,X] != 0)
				{
					int id = _layers[0].gids[Y,X];
					id -= shift;
					if( sequenceOfSprites.Contains(id) == false ){
						sequenceOfSprites.Add(id);
					}
				}
			}
		}
		// Sorting fixes the index each id gets, so spritePrefabs is filled in the same order.
		sequenceOfSprites.Sort();
		
		// Загружает ресурсы из списка последовательности спрайтов
		int count = 0;
		// For level 4 and above, prefab number = id + 1: level 5 id 1 loads "sprite2", while level
		// 3 gid 257 loads "sprite257".
		if((Convert.ToInt32(this._numberLoadLevel) >= 4))
		{
			count = 1;
		}
		for( int i = 0 ; i < sequenceOfSprites.Count ; i++)
		{
			// Resources.Load returns null for a missing prefab, and that null is still added,
			// which keeps indexes aligned.
			spritePrefabs.Add( (GameObject)Resources.Load( string.Format("Prefabs/Sprites/sprite{0}",sequenceOfSprites[i]+count)));
		}
		
		// Drawing needs spritePrefabs filled, so it runs last.
		DrowLevel();
	}
	
	
	/// <summary>
	/// Draws the tilemap based on layer's gids property
	/// </summary>
	private void DrowLevel ()
	{	
		// Создание бэкграунда уровня
		try
		{
			// The background is optional; if the prefab is missing, Instantiate throws on null and
			// the exception is caught, so the terrain is still drawn.
			Instantiate (Resources.Load("Prefabs/BackGround/bg_level"+this._numberLoadLevel), new Vector3 (-0.41f, 0.35f, 0), Quaternion.identity); 
		}
		catch{}
		// Parent for every terrain sprite, which keeps them grouped under one object.
		GameObject ground = new GameObject();
		ground.name="GroundLayer";
		
		int shift=0;
		// Uses the same shift rule as GenerateTilemap; both must agree, or NumberSprite would not
		// find the shifted id.
		if((Convert.ToInt32(this._numberLoadLevel) > 3)  && (Convert.ToInt32(this._numberLoadLevel) < PORTAL_ID_NEW))
		{
			shift = GROUND_ID;
		}
		
		// Создание ландшафта
		for( int hei = 0 ; hei < _tilemapHeight ; hei++)
		{
			for(int wi = 0 ; wi < _tilemapWidth ; wi++)
			{	
				int processID = _layers[0].gids[hei,wi];
				if( processID != 0)  // т.е. в этой точке есть спрайт
				{
					
					processID -= shift;
					// Column wi and row hei map to x = start.x + 0.639·wi and y = start.y −
					// 0.639·hei, so rows run downward; column 3, row 2 lands at (1.917, −1.278)
					// from the origin.
					GameObject sprite = Instantiate ( spritePrefabs[NumberSprite(processID)], new Vector3 (_startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei), Quaternion.identity) as GameObject;
					sprite.transform.parent = ground.transform;
				}
			}
		}

		// Создание объектов (Ducks, Trigers)
		for( int hei = 0 ; hei < _tilemapHeight ; hei++)
		{
			for(int wi = 0 ; wi < _tilemapWidth ; wi++)
			{	
				// Object markers on layer 1 are compared as raw gids, with no shift.
				int processID = _layers[1].gids[hei,wi];
				if( processID != 0)
				{ 
					int Spawn=SPAWN_ID;
					int Portal=PORTAL_ID;
					int Sq=SQ_ID;
					int Trap=TRAP_ID;
					int Door=DOOR_ID;					
					
					if((Convert.ToInt32(this._numberLoadLevel) >= 4) )
					{
							Spawn=SPAWN_ID_NEW;
							Portal=PORTAL_ID_NEW;
							Sq=SQ_ID_NEW;
							Trap=TRAP_ID_NEW;
							Door=DOOR_ID_NEW;
					}					
					
					if( processID == Spawn)  // здесь стоит гусеничка - спавнер
					{
						// The spawner moves to the marker cell, and its instance limit is the
						// creature count read from the map.
						Spawner.Instance.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei, 0 );
						Spawner.Instance.TimeToInstance = 4;
						Spawner.Instance.MaxCountInstance = _levelData.limpichInLevel;
						
						GameObject animEnter = Instantiate( Resources.Load ("Prefabs/Objects/Enter")) as GameObject;
						// The entrance animation sits 0.261 above the cell.
						animEnter.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei + 0.261f, 0); 
					}
					else if( processID == Portal )
					{
						GameObject animExit = Instantiate( Resources.Load ("Prefabs/Objects/Exit")) as GameObject;
						// The exit animation is shifted 0.251 left and 0.128 up from the cell.
						animExit.transform.position = new Vector3( _startDrawPosition.x + _offset * wi -0.251f , _startDrawPosition.y - _offset * hei + 0.128f, 0); // !! 0.128f - высота
					}
					else if( processID == Sq )
					{
						GameObject belka = Instantiate( Resources.Load ("Prefabs/Objects/Belka")) as GameObject;
						belka.name = "Belka";
						belka.tag = "Belka";
						belka.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei, 0); 
					}
					else if( processID == Trap)
					{
						GameObject trap = Instantiate( Resources.Load ("Prefabs/Objects/Trap")) as GameObject;
						trap.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei, 0); 
					}
					else if( processID == TRIGER10_ID_OLD )
					{
						GameObject Switch_St = Instantiate( Resources.Load ("Prefabs/Objects/Switch")) as GameObject;
						Switch_St.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei, 0); 
						Switch_St.GetComponent<Swith>().Id = 0;
					}
					else if( processID == Door)
					{
						GameObject doorHome = Instantiate( Resources.Load ("Prefabs/Objects/Door")) as GameObject;
						doorHome.transform.position = new Vector3( _startDrawPosition.x + _offset * wi, _startDrawPosition.y - _offset * hei, 0);
					}
				}
			}
		}
		
		// Hands the grid size and tile spacing to the camera once everything has been placed.
		Camera.main.GetComponent<SwapCamera>().SetBorder(_tilemapHeight,_tilemapWidth,_offset);
	}
	
	/// <summary>
	/// Using sequenceOfSprites to find number of sprite in spritePrefabs 
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="id">Identifier.</param>
	private int NumberSprite(int id )
	{
		// Linear search; returns -1 when id is not in sequenceOfSprites.
		for( int i = 0 ; i < sequenceOfSprites.Count ; i++)
		{
			if( sequenceOfSprites[i] == id)
				return i;
		}
		return -1;
	}
	#endregion

	/// <summary>
	/// One parsed map layer; gids are indexed [row, column].
	/// </summary>
	private struct TilelayerData
	{
		public int countSpriteInLayer;
		public string name;				// layer name
		public int[,] gids;				// ground ids
	}
		
	/// <summary>
	/// Level settings taken from the map's property list.
	/// </summary>
	public struct BaseLevelData
	{
		public int limpichInLevel;				// количество лимпичей в текущем уровне
		public int time; 													// врем на прохождения уровня
		public int[] properties;									// персонажи лимпичей в каджом уровне
	}

}
