/*
 * Builds a playable level from an XML tile map stored as a Unity resource. Assigning
 * NumberLoadLevel parses the level number, derives a zone from 0 to 3 and calls StartDrawLevel.
 * StartDrawLevel parses the XML into a MapInfo, whose constructor also pushes skill counts and the
 * time limit into the scene, and then hands it to CreateMap. CreateMap places the background, the
 * ground tiles (kept in curLevelMap by row and column) and the gameplay objects, whose prefab is
 * picked by gid and zone. getLevelCell maps positions back to cells of curLevelMap using the same
 * 0.64 grid step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class LoadTilemaps : MonoBehaviour {
	/// <summary>
	/// Collision layer values that pick the tag of a ground tile in CreateMap; any other value
	/// leaves the "Ground" tag.
	/// </summary>
	private const int GROUND_ID = 1;
	private const int STONE_ID = 2;
	private const int METAL_ID = 3;
	private const int CRYSTAL_ID = 4;
	
	/// <summary>
	/// Objects layer gids for single-cell objects; CreateMap compares raw gids to these values and
	/// does not subtract any tileset's firstgid.
	/// </summary>
	private const int SPAWN_ID = 17;
	private const int PORTAL_ID = 18;
	private const int TRAP_ID = 19;
	private const int SQ_ID = 20;
	/// <summary>
	/// DOOR_ID, TRIGER10_ID and TRIGER20_ID start ranges: a gid from the base to base +
	/// COUNT_TRIGER inclusive (ten values) creates an object whose Id is gid minus base, 0 to 9.
	/// </summary>
	private const int DOOR_ID = 161;
	private const int TRIGER10_ID = 129;
	private const int TRIGER20_ID = 145;
	
	private const int COUNT_TRIGER = 9;
	
	private const int INDEEC_RIGHT_ID = 23;
	private const int INDEEC_LEFT_ID = 24;
	private const int BIG_STONE_ID = 21;
	private const int SMALL_STONE_ID = 22;
	
	private static LoadTilemaps instance = null;
	public int zoneNum = 0;
	public bool isLevelLoaded = false;

	/// <summary>
	/// Lazy singleton: when no instance is stored, or the stored one was destroyed (Unity objects
	/// then test false), a new "MapGenerator" GameObject is created with this component attached.
	/// </summary>
	public static LoadTilemaps Instance {
		get {
			if (!instance)
				instance = new GameObject("MapGenerator").AddComponent<LoadTilemaps>();
			
			return instance;
		}
	}
	

	/// <summary>
	/// Converts a world position to a cell; scaling by 100 and dividing by 64 equals dividing by
	/// 0.64. Half a cell is added because tiles are centred on their cell. Example: x = 1.28, y =
	/// -0.64 gives Col = 160 / 64 = 2 and Row = -96 / -64 = 1, so index width + 2. Cells without a
	/// ground tile hold null.
	/// </summary>
	public GameObject getLevelCell(float x, float y) {
		int Col = (int)((x + _offset / 2f) * 100f) / 64;
		int Row = (int)((y - _offset / 2f) * 100f) / -64;
		return curLevelMap[Row * Map.width + Col];
	}
	
	/// <summary>
	/// Uses the same row-major index as CreateMap, so Map.width must match the ground layer width.
	/// </summary>
	public GameObject getLevelCell(int col, int row) {
		return curLevelMap[row * Map.width + col];
	}
	
	/// <summary>
	/// Writing this field directly stores the text only; only the NumberLoadLevel setter starts a
	/// load.
	/// </summary>
	public string _numberLoadLevel;
	public string NumberLoadLevel {
		get {
			return _numberLoadLevel; 
		}
		// A parse failure is swallowed, so NumberLoadLevelInt keeps its old value, which starts at
		// -1. Zone: levels 1 to 10 give 0, 11 to 20 give 1, 21 to 30 give 2, and 31 and above are
		// capped at 3. Example: "25" gives 24 / 10 = 2. For -1, integer division truncates toward
		// zero, so (-2) / 10 = 0.
		set { 
			_numberLoadLevel = value; 
			try{
				NumberLoadLevelInt = int.Parse(_numberLoadLevel);
			}
			catch {
				
			}
			
			zoneNum = (NumberLoadLevelInt - 1) / 10;
			
			if (zoneNum > 3) 
				zoneNum = 3;
			
			// The whole level is built synchronously inside the setter, and assigning the same
			// value again builds it again.
			StartDrawLevel();
		}
	}
	
	/// <summary>
	/// The resource path uses the raw string, not the parsed number, so "05" and "5" name different
	/// files.
	/// </summary>
	void StartDrawLevel(){
		TextAsset tmpMap = (TextAsset)Resources.Load(string.Format("Levels/level{0}", _numberLoadLevel));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(tmpMap.text);
		// Map is assigned before CreateMap runs because getLevelCell reads Map.width. The MapInfo
		// constructor also sets the skill counts and the Timer as side effects.
		Map = new MapInfo(doc);
		if(CreateMap(Map) == false)
			Debug.LogError("Cant Create the map!!!");
		// The notification is posted whether or not CreateMap succeeded.
		NotificationCenter.DefaultCenter.PostNotification(this, "LevelBuildComplite");

		isLevelLoaded = true;
	}
	
	public int NumberLoadLevelInt = -1;
	public GameObject[] curLevelMap = null;
	public MapInfo Map = null;
	/// <summary>
	/// Cell size in world units. With _startDrawPosition at zero, the cell at row i, column j is
	/// centred at (0.64 j, -0.64 i).
	/// </summary>
	float _offset = 0.64f;
	Vector2 _startDrawPosition = Vector2.zero;

	List<GameObject> spritePrefabs = new List<GameObject>();
	/// <summary>
	/// Only a UnityException is caught and turned into false; other exceptions, such as index or
	/// null errors, leave this method and StartDrawLevel.
	/// </summary>
	public bool CreateMap(MapInfo map){
		try{
			int numberOfLevel = NumberLoadLevelInt;
			Camera.main.GetComponent<SwapCamera>().SetBorder(map.height, map.width, _offset);
			List<int> SpriteNumber = new List<int>();
			MapLayerStruct GroundLayer = new MapLayerStruct();
			MapLayerStruct ObjectsLayer = new MapLayerStruct();
			MapLayerStruct CollisionLayer = new MapLayerStruct();
			//объединение слоев
		
			for(byte i = 0; i < map.mapLayers.Count; i++){
				if(map.mapLayers[i].name == "GroundLayer"){
					GroundLayer = map.mapLayers[i];
				}else if(map.mapLayers[i].name == "ObjectsLayer"){
					ObjectsLayer = map.mapLayers[i];
				}else if(map.mapLayers[i].name == "CollisionLayer"){
					CollisionLayer = map.mapLayers[i];
				}
			}
		
			//Извлекаем информацию о тайлах
			TileMapStruct subMap = new TileMapStruct();
			// The last tileset named "Ground" wins. Without one, subMap keeps firstGidNumber 0 and
			// a null sourcePath.
			foreach (TileMapStruct item in map.tileMaps)
			{
				if(item.nameLeyer == "Ground"){
					subMap = item;
				}
			}
		
			// Collects each distinct non-zero gid used by the ground layer; gIter walks the flat
			// gids array in step with the two loops.
			int gIter = 0;
			for (int i = 0; i < GroundLayer.height; i++){
				for (int j = 0; j < GroundLayer.width; j++){
					if (GroundLayer.gids[gIter] != 0) {
						int s = GroundLayer.gids[gIter];
						if (!SpriteNumber.Contains(s)) {
							SpriteNumber.Add(s);
						}
					}
					gIter++;
				}
			}
			
			//Сортриуем уникальные спрайты
			SpriteNumber.Sort();
		
			//Загружаем префабы в соответствии с уникальными спрайтами из Ground
			spritePrefabs.Clear();
			// Loads one prefab per distinct gid in ascending order; the loop bounds only index
			// SpriteNumber. Example: ground gids {7, 3, 7, 12} give SpriteNumber [3, 7, 12] and
			// load sprite3, sprite7 and sprite12 from the tileset's folder. Prefab names use the
			// raw gid.
			for (int i = subMap.firstGidNumber; i < subMap.firstGidNumber + SpriteNumber.Count; ++i) {
				// spritePrefabs is a field, emptied above, so a second load holds only the
				// prefabs of its own tileset.
				spritePrefabs.Add((GameObject)Resources.Load(string.Format("Levels/" + subMap.sourcePath + "/prefabs/sprite{0}", SpriteNumber[i - subMap.firstGidNumber])));
			}

			//Загружаем фон в соответствии с номером уровня
			try{
				// Level 5 always uses the sky prefab. Other levels first try bg_level{N}, then
				// fall back to a prefab named by zone, width bucket and height. canDraw is set
				// only in the first and last cases, so a level-specific background keeps its
				// prefab scale.
				GameObject bgPrefab = null;
				bool canDraw = false;
			
				if(NumberLoadLevelInt == 5){
					bgPrefab = Instantiate(Resources.Load("Prefabs/BackGround/bg_sky_2_1"), new Vector3(4.8f,-4.48f, 0), Quaternion.identity) as GameObject;
					canDraw = true;
				}else{
					// Centre of the map in world units. Example: width 20 and height 10 give X =
					// 6.4 and Y = 3.2 - 0.32 = 2.88, so the fallback is placed at (6.4, -2.88).
					float offsetDrawBG_X = map.width * _offset / 2.0f;
					float offsetDrawBG_Y = map.height * _offset / 2.0f - _offset / 2.0f;
				
					// Width buckets: up to 15 gives 15, 16 to 30 gives 30, and over 30 gives 45;
					// only the 45 bucket shifts the background 4.8 units left.
					int s_width = 15;
					if(map.width> 15 && map.width <= 30){
						s_width = 30;
					}
					if(map.width > 30){
						s_width = 45;
					}
					if(s_width == 45){
						offsetDrawBG_X -= 4.8f;
					}
				
					try{
						// Resources.Load returns null when the prefab is absent, and Instantiate
						// throws on null; the catch leaves bgPrefab null so the fallback runs.
						bgPrefab = Instantiate(Resources.Load("Prefabs/BackGround/bg_level" +_numberLoadLevel), new Vector3(0 - _offset/2.0f,_offset/2.0f, 0), Quaternion.identity) as GameObject;
					}catch{
				
					}
				
					if(bgPrefab == null){
						bgPrefab = Instantiate(Resources.Load("Prefabs/BackGround/bg_" + zoneNum + "_" + s_width + "_" + map.height), new Vector3(offsetDrawBG_X, -offsetDrawBG_Y, 0), Quaternion.identity) as GameObject;
						canDraw = true;
					}
				}
			
				if(bgPrefab != null && canDraw){
					if(NumberLoadLevelInt == 25){
						bgPrefab.transform.localScale = new Vector3(2.6f,2.0f,1);
					}else{
						bgPrefab.transform.localScale = new Vector3(2.4f,2.0f,1);
					}
				}
			}catch{
			
			}
			//========================================================
		
			GameObject f = new GameObject();
			// All ground tiles are parented under this object.
			f.name = "LavelMap";
			// Sized from the ground layer, one slot per cell; empty cells stay null.
			curLevelMap = new GameObject[GroundLayer.height * GroundLayer.width];
			// заполняем карту из объединенного слоя
			gIter = 0;
			for (int i = 0; i < GroundLayer.height; i++){
				for (int j = 0; j < GroundLayer.width; j++){
					
					int gid = GroundLayer.gids[gIter];
					if (gid != 0){
						// The prefab is found by its "sprite{gid}" name among those loaded above.
						GameObject TMP_GO = Instantiate(spritePrefabs[GetIndexSpriteInMas(gid, spritePrefabs)], new Vector3(_startDrawPosition.x + _offset * j, _startDrawPosition.y - _offset * i, 0), Quaternion.identity) as GameObject;
						TMP_GO.transform.parent = f.transform;
					
						//добавление коллайдера
						TMP_GO.layer = LayerMask.NameToLayer("Ground");
					
						// "Ground" is the default tag. CollisionLayer is read with the same gIter,
						// so it must be at least as large as the ground layer.
						TMP_GO.tag = "Ground";
					
					
						switch(CollisionLayer.gids[gIter]){
						case GROUND_ID:
							TMP_GO.tag = "Ground";
							break;
						case STONE_ID:
							TMP_GO.tag = "Stone";
							break;
						case METAL_ID:
							TMP_GO.tag = "Metal";
							break;
						case CRYSTAL_ID:
							TMP_GO.tag = "Crystal";
							break;
						default:
							break;
					}
					
					// gType is keyed by the tile's index inside the tileset, gid - firstGidNumber.
					// Type 0 removes both collider components; Unity's Destroy takes effect at the
					// end of the frame.
					if(subMap.gType[gid - subMap.firstGidNumber] == 0) { // объект без коллайдера :)
						Destroy(TMP_GO.GetComponent<Create2DCollider>());
						Destroy(TMP_GO.GetComponent<PolygonCollider2D>());
					}
					
						curLevelMap[gIter] = TMP_GO;
					}
					gIter++;				
				}
			}
			//==================================================================================
			
			//Заполняем карту объектами
			gIter = 0;
			// Objects are placed at their cell centre plus a fixed per-type offset. The
			// BIG_STONE_ID test stands alone; the else-if chain starts at SMALL_STONE_ID, and a
			// big stone matches none of its branches.
			for (int i = 0; i < ObjectsLayer.height; i++){
				for (int j = 0; j < ObjectsLayer.width; j++){
					int s = ObjectsLayer.gids[gIter];
					if (s != 0){

						
						//Загружаем объект в соответсвии с его значением кодировки в ObjectsLayer из XML
						if (s == BIG_STONE_ID) {
							GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/BigStoneObject")) as GameObject;
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i - 0.055f, 0);
							// In zone 1 the stone and its animation child both get the ice block
							// sprite.
							if(zoneNum == 1)
							{
								TMP_GO.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ObjectsImg/ice_block_52");
								
								GameObject TMP_anim = TMP_GO.transform.FindChild("BigStoneAnimationObj").gameObject;
								TMP_anim.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ObjectsImg/ice_block_52");
							}
						}
					
						if (s == SMALL_STONE_ID) {
							GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/StoneItem")) as GameObject;
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i - 0.25f, 0);
						}else //Ставим индейца носителя факела
					if (s == INDEEC_RIGHT_ID || s == INDEEC_LEFT_ID) {
						// Each zone gets its own carrier prefab, and every one of them must carry
						// an Indeec component. The right id sets direction -1 and the left id sets
						// 1.
						GameObject TMP_GO = null;
						if(zoneNum == 0)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Indeec")) as GameObject;
						if(zoneNum == 1)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Boy")) as GameObject;
						if(zoneNum == 3)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Negr")) as GameObject;
						if(zoneNum == 2)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Pushka")) as GameObject;
						
						if(s == INDEEC_RIGHT_ID)
							TMP_GO.GetComponent<Indeec>().direction = -1;
						else
							TMP_GO.GetComponent<Indeec>().direction = 1;
						
						
						TMP_GO.tag = "Indeec";
						TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j, _startDrawPosition.y - _offset * i, 0f); 
					}
					else if (s == SPAWN_ID) {//Ставим спаун бельчат
							// The Spawner singleton is moved to this cell and spawns at most
							// limp_count walkers; an Enter marker is placed slightly above the
							// cell.
							Spawner.Instance.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i, 0);
							Spawner.Instance.TimeToInstance = 4;
							Spawner.Instance.MaxCountInstance = map.levelProperty.limpichInLevel;							
							
							GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Enter")) as GameObject;
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i + 0.261f, 0);
					}else if (s == PORTAL_ID) {//Ставим дом бельчат
						GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Exit")) as GameObject;
						
						TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j  - 0.251f,  _startDrawPosition.y - _offset * i + 0.128f, 0);
					}else if (s == SQ_ID) {//Ставим бельчат с шишками
							// Zones 1 to 3 override shishkaType; zone 0 keeps the Belka prefab's
							// own value.
							GameObject TMP_GO = null;
							if(zoneNum == 0)
								TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Belka")) as GameObject;
							else if(zoneNum == 1){
								TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Icicle")) as GameObject;
								TMP_GO.GetComponent<Squirrel>().shishkaType = Squirrel.BelkaType.Icicle;
							}else if(zoneNum == 2){
								TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Electrod")) as GameObject;
								TMP_GO.GetComponent<Squirrel>().shishkaType = Squirrel.BelkaType.Electrod;
							}else if(zoneNum == 3){
								TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Zeus")) as GameObject;
								TMP_GO.GetComponent<Squirrel>().shishkaType = Squirrel.BelkaType.Zeus;
							}
							
							TMP_GO.tag = "Belka";
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i, 0);
					}else if (s == TRAP_ID) {//Появление ловушки
						GameObject TMP_GO = null;
						if(zoneNum == 0)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Trap")) as GameObject;
						if(zoneNum == 1)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/TrapBeer")) as GameObject;
						if(zoneNum == 2)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/TrapSaw")) as GameObject;
						if(zoneNum == 3)
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/TrapMummy")) as GameObject;
					
						
						TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i, 0);
					}else if (s >= TRIGER10_ID && s <= TRIGER10_ID + COUNT_TRIGER) {//Появление выключателя
						
						// Switch Id is 0 to 9, for gids 129 to 138.
						GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Switch")) as GameObject;
						TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i, 0);
						
						TMP_GO.GetComponent<Swith>().Id = s - TRIGER10_ID;
					}else if (s >= TRIGER20_ID && s <= TRIGER20_ID + COUNT_TRIGER) {//Появление выключателя
						GameObject TMP_GO = null;
						// Offsets 0 to 4 make a small button and 5 to 9 a big one. CountToUnlock
						// is 1 for offsets 0 to 3, 2 for 4 to 7, and 3 for 8 and 9. Example: gid
						// 150 gives offset 5, a big button with CountToUnlock 2.
						if(s-TRIGER20_ID<5){
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/button_small")) as GameObject;
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i-0.38f, 0);
							
							TMP_GO.GetComponent<ObjectButton>().Id = s - TRIGER20_ID;
						}else{
							TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/button_big")) as GameObject;
							TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i-0.38f, 0);
							
							TMP_GO.GetComponent<ObjectButton>().Id = s - TRIGER20_ID;
						}
						
						TMP_GO.GetComponent<ObjectButton>().CountToUnlock = 1;
						if(s-TRIGER20_ID>3){
							TMP_GO.GetComponent<ObjectButton>().CountToUnlock = 2;
						}
						if(s-TRIGER20_ID>7){
							TMP_GO.GetComponent<ObjectButton>().CountToUnlock = 3;
						}
					}else if(s >= DOOR_ID && s <= DOOR_ID + COUNT_TRIGER){
						GameObject TMP_GO = Instantiate(Resources.Load("Prefabs/Objects/Door")) as GameObject;
						TMP_GO.transform.position = new Vector3(_startDrawPosition.x + _offset * j,  _startDrawPosition.y - _offset * i, 0);
						TMP_GO.GetComponent<Door>().Id = s - DOOR_ID;
						// The door sprite is chosen by zone through "door_{zone}".
						TMP_GO.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ObjectsImg/door_" + zoneNum);
					}
				}
				// gIter advances for every cell, empty or not, so it stays equal to row * width +
				// column.
				gIter++;
				}
			}
		}catch(UnityException e){
			Debug.Log(e.Message);
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Linear search by prefab name. It returns -1 when nothing matches, and the caller uses the
	/// result directly as an index.
	/// </summary>
	int GetIndexSpriteInMas(int numberSprite, List<GameObject> mas){
		for(int i = 0; i < mas.Count; i++){
			if(mas[i].name ==  string.Format("sprite{0}", numberSprite))
				return i;
		}
		return -1;
	}
}

/// <summary>
/// Holds a parsed level: map size, tilesets, layers and level properties.
/// </summary>
public class MapInfo 
{
	/// <summary>
	/// Number of skill_N scene objects updated and of abilities raised by the cheat flag: indices 0
	/// to 8.
	/// </summary>
	public const int COUNT_ABILITY = 9;
    public string orientation { get; set; }

	/// <summary>
	/// Length of both ability arrays, for ability0 to ability9.
	/// </summary>
	private const int COUNT_LIMPICH_PROPERTY = 10;
	private const int LEVEL_TIME_PROPERTY = 11;
	private const int ABILITY_MIN_PROPERTY = 12;
	private const int COUNT_MIN_PROPERTY = 22;
	private const int TIME_MIN_PROPERTY = 23;
    public int height { get; set;}
    public int width { get; set; }
    public int cellWidth { get; set; }
    public int cellHeight { get; set; }
	public List<TileMapStruct> tileMaps = null; 
	public List<MapLayerStruct> mapLayers  = null;   
	public BaseLevelProperty levelProperty;
	/// <summary>
	/// Builds an empty map; levelProperty is a struct field, so its members are set in place.
	/// </summary>
	public MapInfo(){
		orientation = "orthogonal";
		width = 0;
		height = 0;
		cellWidth = 0; 
		cellHeight = 0;
		tileMaps = new List<TileMapStruct>(2);
		mapLayers = new List<MapLayerStruct>(2);
		levelProperty.limpichInLevel = 0;
		levelProperty.time = 0;
		levelProperty.properties = new int[COUNT_LIMPICH_PROPERTY];
		levelProperty.propertiesMin = new int[COUNT_LIMPICH_PROPERTY];
	}

	/// <summary>
	/// Nothing is read unless the root element is "map"; otherwise lists and arrays stay null. A
	/// missing required attribute or a missing properties element throws.
	/// </summary>
	public MapInfo(XmlDocument levelXml) {
		if (levelXml.DocumentElement.Name == "map") {
			orientation = levelXml.DocumentElement.Attributes ["orientation"].Value;
			width = Convert.ToInt32(levelXml.DocumentElement.Attributes ["width"].Value);
			height = Convert.ToInt32(levelXml.DocumentElement.Attributes ["height"].Value);
			cellWidth = Convert.ToInt32(levelXml.DocumentElement.Attributes ["tilewidth"].Value);
			cellHeight = Convert.ToInt32(levelXml.DocumentElement.Attributes ["tileheight"].Value);

			//properties

			levelProperty.properties = new int[COUNT_LIMPICH_PROPERTY];
			levelProperty.propertiesMin = new int[COUNT_LIMPICH_PROPERTY];
			XmlNodeList XMLProps = levelXml.DocumentElement.SelectSingleNode("properties").SelectNodes("property");

			// Each property is matched by exact name. Unknown names are ignored, and a repeated
			// name overwrites the earlier value.
			for(int i = 0; i < XMLProps.Count; ++i) {
				XmlNode s = XMLProps.Item(i);
				if(s.Attributes["name"].Value.CompareTo("limp_count")==0){
					levelProperty.limpichInLevel = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("limp_count_min")==0){
					levelProperty.limpichInLevelMin = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("time_limit")==0){
					levelProperty.time = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("time_limit_min")==0){
					levelProperty.timeMin = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability0")==0){
					levelProperty.properties[0] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability1")==0){
					levelProperty.properties[1] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability2")==0){
					levelProperty.properties[2] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability3")==0){
					levelProperty.properties[3] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability4")==0){
					levelProperty.properties[4] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability5")==0){
					levelProperty.properties[5] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability6")==0){
					levelProperty.properties[6] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability7")==0){
					levelProperty.properties[7] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability8")==0){
					levelProperty.properties[8] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability9")==0){
					levelProperty.properties[9] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				
				//мин
				if(s.Attributes["name"].Value.CompareTo("ability0_min")==0){
					levelProperty.propertiesMin[0] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability1_min")==0){
					levelProperty.propertiesMin[1] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability2_min")==0){
					levelProperty.propertiesMin[2] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability3_min")==0){
					levelProperty.propertiesMin[3] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability4_min")==0){
					levelProperty.propertiesMin[4] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability5_min")==0){
					levelProperty.propertiesMin[5] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability6_min")==0){
					levelProperty.propertiesMin[6] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability7_min")==0){
					levelProperty.propertiesMin[7] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability8_min")==0){
					levelProperty.propertiesMin[8] = Convert.ToInt32(s.Attributes["value"].Value);
				}
				if(s.Attributes["name"].Value.CompareTo("ability9_min")==0){
					levelProperty.propertiesMin[9] = Convert.ToInt32(s.Attributes["value"].Value);
				}
			}
			
			// When the "cheat" preference is 1, abilities 0 to 8 each get 30 more.
			if(PlayerPrefs.GetInt("cheat",0)==1){
				for(int i=0;i<COUNT_ABILITY;i++){
					levelProperty.properties[i]+=30;
				}
			}
			// Pushes counts to scene objects named skill_0 to skill_8; a missing object or Ability
			// component is skipped silently.
			for(int i = 0; i < COUNT_ABILITY; i++) {
				try{
					GameObject.Find(string.Format("skill_{0}", i)).GetComponent<Ability>().Count = levelProperty.properties[i];
				}catch{}
			}
			// The Timer gets the time_limit value, or 0 when the file has none.
			Timer.Instance.SetTime(levelProperty.time);
			
			//tilesets
			
			XmlNodeList XMLTilesets = levelXml.DocumentElement.SelectNodes("tileset");
			int count = XMLTilesets.Count;
			XmlNode tileMapNode = null;
			
			tileMaps = new List<TileMapStruct>(count);
			for (int i = 0; i < count; i++) {
				tileMapNode = XMLTilesets[i];
				TileMapStruct X = new TileMapStruct();
				X.nameLeyer = tileMapNode.Attributes["name"].Value;
				X.firstGidNumber = Convert.ToInt32(tileMapNode.Attributes["firstgid"].Value);
				X.spriteWidth = Convert.ToInt32(tileMapNode.Attributes["tilewidth"].Value);
				X.spriteHeight = Convert.ToInt32(tileMapNode.Attributes["tileheight"].Value);
				// The tileset's first child node is read as its image element.
				X.tileMapWidth = Convert.ToInt32(tileMapNode.ChildNodes[0].Attributes["width"].Value);
				X.tileMapHeight = Convert.ToInt32(tileMapNode.ChildNodes[0].Attributes["height"].Value);
				X.sourcePath = tileMapNode.ChildNodes[0].Attributes["source"].Value;
				// удаляем расширение
				X.sourcePath = X.sourcePath.Remove(X.sourcePath.Length - 4);
				if(X.nameLeyer == "Ground"){
					// One entry per tile: (imageWidth / tileWidth) * (imageHeight / tileHeight).
					// Example: a 256x128 image with 64-pixel tiles gives 4 * 2 = 8 keys, 0 to 7.
					// Each value comes from the first property of the tile node that follows the
					// image, and tiles are assumed to be in order.
					X.gType = new Dictionary<int, int>(X.tileMapWidth/X.spriteWidth*(X.tileMapHeight/X.spriteHeight));
					for(int j = 0; j < X.tileMapWidth/X.spriteWidth*(X.tileMapHeight/X.spriteHeight); j++) {
						X.gType.Add(j, Convert.ToInt32(tileMapNode.ChildNodes[1+j].FirstChild.FirstChild.Attributes["value"].Value));
					}
				}
				tileMaps.Add(X);
			}
			
			XmlNodeList XMLLayers = levelXml.DocumentElement.SelectNodes("layer");
			int layerCount = XMLLayers.Count;
			
			tileMapNode = null;
			
			mapLayers = new List<MapLayerStruct>();
			for (int i = 0; i < layerCount; i++) {
				tileMapNode = XMLLayers[i];
				MapLayerStruct X = new MapLayerStruct();
				X.name = tileMapNode.Attributes["name"].Value;
				X.width = Convert.ToInt32(tileMapNode.Attributes["width"].Value);
				X.height = Convert.ToInt32(tileMapNode.Attributes["height"].Value);
				X.gids = new int[X.height * X.width];
				// Tiles are read in row-major order. A tile without a gid, or a layer with fewer
				// tiles than cells, leaves 0 (empty) because the exception is swallowed.
				XmlNodeList XMLLayersTiles = tileMapNode.SelectNodes("data/tile");
				int k = 0;
				for (int j = 0; j < X.height; j++) {
					for (int n = 0; n < X.width; n++) {
						try{
							X.gids[k] = Convert.ToInt32(XMLLayersTiles[k].Attributes["gid"].Value);
						}catch{}
						k++;
						
					}
				}
				mapLayers.Add(X);
			}
		}
	}
}

/// <summary>
/// One tileset of a map file: its name, first gid, tile and image sizes, image path without the
/// extension, and for the Ground tileset each tile's collider type (0 means no collider).
/// </summary>
public struct TileMapStruct
{
	public string nameLeyer;
	public int firstGidNumber;
	public int spriteWidth;
	public int spriteHeight;
	public int tileMapWidth;
	public int tileMapHeight;
	public string sourcePath;
	/// <summary>
	/// Keys are 0-based tile indices within this tileset, so CreateMap looks tiles up with gid -
	/// firstGidNumber.
	/// </summary>
	public Dictionary<int, int> gType;
}

/// <summary>
/// One tile layer of a map file: its name, size in cells and the gid of every cell, row by row.
/// </summary>
public struct MapLayerStruct
{
	public string name;
	public int width;
	public int height;
	/// <summary>
	/// Length is width * height, indexed by row * width + column; 0 marks an empty cell.
	/// </summary>
	public int[] gids;
}

/// <summary>
/// The level's properties from the map file: walkers, time limit in minutes and skill counts, each
/// with its minimum.
/// </summary>
public struct BaseLevelProperty
{
	/// <summary>
	/// Read from limp_count; CreateMap passes it to Spawner.MaxCountInstance.
	/// </summary>
	public int limpichInLevel;
	public int limpichInLevelMin;
	public int time;
	public int timeMin;
	/// <summary>
	/// Indexed by ability number, filled from ability0 to ability9.
	/// </summary>
	public int[] properties;
	public int[] propertiesMin;
}
