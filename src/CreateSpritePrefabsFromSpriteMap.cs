/*
 * Editor tool that runs while Bake is ticked in the inspector. It walks the level XML files from
 * numberLoadLevel up to LevelsCount and reads each level's Ground tile set through GetGroundInfo.
 * It then cuts the matching tile-sheet texture into square tiles. With create set to CreateSprites
 * it writes each tile as a numbered PNG under the level's sprites folder; with CreatePrefabs it
 * builds a temporary object for each existing PNG, with a sprite renderer, DestroyBlock and
 * Create2DCollider, then destroys it. Numbering starts at the tile set's first gid, so file names
 * follow tile ids.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;


[ExecuteInEditMode]
public class CreateSpritePrefabsFromSpriteMap : MonoBehaviour {

	public bool Bake = false;
	public bool GenerateStandartCollider = false;
	public int numberLoadLevel = 1;
	public int LevelsCount;
	public float progress = 1.1f;
	public int spriteSize = 64;
	public WhatToDo create;

	void Update()
	{

		if(Bake)
		{
			progress = 0;
			Debug.Log("Start whis level = " + numberLoadLevel + " total count levels  " + LevelsCount);
			for(int i = 0; i < LevelsCount; i++)
			{
				// Levels are numbered from numberLoadLevel, and the loop stops once that number
				// passes LevelsCount, so starting at 3 with LevelsCount 5 handles levels 3, 4 and
				// 5.
				if(numberLoadLevel > this.LevelsCount )
				{
					break;
				}
				
				
				TextAsset levelXmlT = null;
				
				try{
					// The cast throws if the asset is not a TextAsset; the catch then leaves
					// levelXmlT null, so the check below skips the level.
					levelXmlT = (TextAsset)Resources.Load (string.Format ("Levels/level{0}",numberLoadLevel));
				}catch
				{
					Debug.Log("Cant load level to path " + string.Format("Levels/level{0}",numberLoadLevel));
				}
				
				
				
				// A level that failed to load is skipped.
				if(levelXmlT == null)
				{
					Debug.Log("No level " + numberLoadLevel);
					numberLoadLevel++;
					continue;
				}
				XmlDocument levelXml = new XmlDocument ();
				levelXml.LoadXml (levelXmlT.text);
				TileMapStruct mapStruct = GetGroundInfo (levelXml);
				
				
				
				
				// Files are written under Assets/Resources so Resources.Load can read them later
				// through loadFolder, a path relative to that folder.
				string createFolderSprites = "Assets/Resources/Levels/" + mapStruct.sourcePath;
				
				string loadFolder = "Levels/" + mapStruct.sourcePath +"/sprites";
				string spriteFolder	= createFolderSprites + "/sprites";
				string prefFolder =  createFolderSprites + "/prefabs";
					
				Texture2D groundTextureSprite = Resources.Load<Texture2D>("Levels/" + mapStruct.sourcePath);
				
				if(groundTextureSprite == null)
				{
					Debug.Log("Can't load tileMap " + "Levels/" + mapStruct.sourcePath + ", level num:" + numberLoadLevel);
				}
				else
				{
					Debug.Log("Level " + numberLoadLevel + " use tile map = " + groundTextureSprite.name + " begin " + create);
				}
				if(groundTextureSprite)
				{
					
					int gidNumberForSprite = mapStruct.firstGidNumber;
					
					//create folders
					if(!Directory.Exists(createFolderSprites))
					{
						Directory.CreateDirectory(createFolderSprites);
					}
					if(!Directory.Exists(spriteFolder))
					{
						Directory.CreateDirectory(spriteFolder);
					}
					if(!Directory.Exists(prefFolder))
					{
						Directory.CreateDirectory(prefFolder);
					}
					
					
					// Only whole tiles count: a 512 by 256 sheet with spriteSize 64 gives 8 tiles
					// per row and 4 rows, and any leftover strip is ignored.
					int tilesInOneRow  = groundTextureSprite.width / spriteSize;
					int rowsOfTiles = groundTextureSprite.height / spriteSize;
					
					List<GameObject> objects = new List<GameObject>(tilesInOneRow * rowsOfTiles);
					
					switch(create)
					{
						case WhatToDo.CreateSprites:
							// GetPixels counts rows from the bottom, so starting at the top row
							// numbers tiles left to right, top to bottom: with first gid 1 and an
							// 8 by 4 sheet, the top-left tile is sprite1 and the bottom-right one
							// sprite32.
							for(int y = rowsOfTiles - 1; y >= 0; y--)
							{
								for(int x = 0; x < tilesInOneRow; x++)
								{
									
									
									// Existing PNGs are kept, so a rerun writes only the missing
									// tiles; the counter still advances for every tile to keep
									// names matched to positions.
									if(!File.Exists(spriteFolder+"/sprite"+gidNumberForSprite + ".png"))
									{
										
										Color[] sprC = groundTextureSprite.GetPixels(x * spriteSize,y * spriteSize,spriteSize,spriteSize);
										Texture2D sprTex = new Texture2D(spriteSize,spriteSize,TextureFormat.ARGB32,false);
										sprTex.SetPixels(sprC);
										sprTex.Apply();
										byte[] bytes = sprTex.EncodeToPNG();
										File.WriteAllBytes(spriteFolder+"/sprite"+gidNumberForSprite+ ".png", bytes);	
										
										
									}
									gidNumberForSprite++;
								}
							}
						break;
						
						case WhatToDo.CreatePrefabs:
								int progr = 0;
								for(int y = rowsOfTiles - 1; y >= 0; y--)
								{
									for(int x = 0; x < tilesInOneRow; x++)
									{
										// Only tiles that already have a PNG and no prefab file
										// are handled, so CreateSprites must have run for the
										// level first.
										if(File.Exists(spriteFolder+"/sprite"+gidNumberForSprite + ".png") && !File.Exists(prefFolder+"/sprite"+gidNumberForSprite + ".prefab"))
										{
											
											GameObject groundOb = new GameObject("sprite" + gidNumberForSprite.ToString());
											
											Sprite tileSprite =  Resources.Load<Sprite>(loadFolder +"/"+groundOb.name);
											groundOb.AddComponent<SpriteRenderer>().sprite = tileSprite;
											groundOb.AddComponent<DestroyBlock>();
											
											
											Create2DCollider colliderBaker = groundOb.AddComponent<Create2DCollider>();
											// With GenerateStandartCollider set, a plain
											// PolygonCollider2D is added and baking is switched
											// off; otherwise Create2DCollider is asked to bake and
											// the loop waits on its isCompliteBake flag.
											if(this.GenerateStandartCollider)
											{
												colliderBaker.isBake = false;
												groundOb.AddComponent<PolygonCollider2D>();
											}
											else
											{
												colliderBaker.isBake = true;
												while(colliderBaker.isCompliteBake == false)
												{}
											}
											
											DestroyImmediate(groundOb); 
										}
										gidNumberForSprite++;
										progr++;
									}
									
								}
						break;
						default:
							break;	
					}

					

					

				}
			numberLoadLevel++;
				
		}
		Bake = false;
		numberLoadLevel = 1;
		progress = 1.1f;
	}
	}
		#region GetDate
		
		// get sprite information from Tile map
		TileMapStruct GetGroundInfo(XmlDocument levelXml){
			// Returns data for the first tileset element named Ground, reading the sheet's width,
			// height and source from its first child node; if there is none, a new TileMapStruct
			// is returned with none of these fields set.
			XmlNodeList nodeTileSet = levelXml.DocumentElement.SelectNodes ("tileset");
			int countTileSetNodes = nodeTileSet.Count;
			XmlNode nodeSetForGround = null;
			//iterate all tile maps
		
			for(int i = 0; i < countTileSetNodes; i++)
			{
				nodeSetForGround = nodeTileSet[i];
				{	
					TileMapStruct tileMapStruct = new TileMapStruct();
					tileMapStruct.nameLeyer = nodeSetForGround.Attributes["name"].Value;
					if(tileMapStruct.nameLeyer == "Ground")
					{
						tileMapStruct.firstGidNumber = Convert.ToInt32(nodeSetForGround.Attributes["firstgid"].Value);
						tileMapStruct.spriteWidth = Convert.ToInt32(nodeSetForGround.Attributes["tilewidth"].Value);
						tileMapStruct.spriteHeight = Convert.ToInt32(nodeSetForGround.Attributes["tileheight"].Value);
						tileMapStruct.tileMapWidth = Convert.ToInt32(nodeSetForGround.ChildNodes[0].Attributes["width"].Value);
						tileMapStruct.tileMapHeight = Convert.ToInt32(nodeSetForGround.ChildNodes[0].Attributes["height"].Value);
						tileMapStruct.sourcePath = nodeSetForGround.ChildNodes[0].Attributes["source"].Value;
						// Drops the last four characters, the extension with its dot, because
						// Resources.Load takes paths without one: "ground.png" becomes "ground".
						tileMapStruct.sourcePath = tileMapStruct.sourcePath.Remove(tileMapStruct.sourcePath.Length - 4);
						return tileMapStruct;
					}
				}
			}
			
			
			return new TileMapStruct();
		}
		#endregion	
}

public enum WhatToDo
{
	CreateSprites,
	CreatePrefabs
}
