/*
 * Keeps a 5 by 5 window of grid cells around the camera filled with pooled objects. Start fills
 * the whole window. After that, every updateInterval seconds a coroutine frees tiles that have
 * left the window and fills the edge row or column the camera moved toward, freeing first so those
 * slots can be reused. The first instance is kept in the static field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileManager : MonoBehaviour {
	public static TileManager instance;
	public Camera gameCamera;
	public float updateInterval = 0.5f;
	public float tileSize = 50;
	public float spread = 0.2f;
	public float objRotation = 30f;
	public ObjectPooler[] objPool;
	/// <summary>
	/// Cells kept on each side of the camera cell, which makes the window 5 cells wide.
	/// </summary>
	int additionalTiles = 2;
	int tileCount = (2 * 2 + 1) * (2 * 2 + 1);  // If you have bugs with tiles appearing suddenly, this value must be increased (width^2)
	/// <summary>
	/// One full row or column of the 5-wide window per update.
	/// </summary>
	int amountToFill = 5;
	Tile[] tiles;
	private int prevNumY;
	private int prevNumX;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
		else if (instance != this) {
			Destroy(gameObject);
		}

		tiles = new Tile[tileCount];
		for (int i = 0; i < tiles.Length; i++)
			tiles[i] = new Tile();
	}

	void Start() {
		CreateObjects();
		StartCoroutine(UpdateTiles());
	}

	IEnumerator UpdateTiles() {
		while (true) {
			FreeSideRowTiles();
			PopulateSideRowTiles();
			yield return new WaitForSeconds(updateInterval);
		}
	}
	
	/// <summary>
	/// Vertical movement wins over horizontal, and one row or column is filled per call. E.g. if
	/// the camera's cell y goes from 3 to 4, this fills x from cntrX-2 to cntrX+2 at y 6.
	/// </summary>
	private void PopulateSideRowTiles() {
		int cntrX = Mathf.RoundToInt(gameCamera.transform.position.x / tileSize);
		int cntrY = Mathf.RoundToInt(gameCamera.transform.position.y / tileSize);

		int x = cntrX - additionalTiles;
		int y = cntrY - additionalTiles; 

		for (int i = 0; i < amountToFill; i++) {
			if (cntrY > prevNumY) {
				PopulateTile(ObtainFreeTile(), x, cntrY + additionalTiles);
				x++;
				if (x > cntrX + additionalTiles) {
					x = cntrX - additionalTiles;
					y++;
				}
			}
			else if ( cntrY < prevNumY) {
				PopulateTile(ObtainFreeTile(), x, cntrY - additionalTiles);
				x++;
				if (x > cntrX + additionalTiles) {
					x = cntrX - additionalTiles;
					y--;
				}
			}
			
			else if (cntrX> prevNumX) {
				PopulateTile(ObtainFreeTile(), cntrX + additionalTiles, y);
				y++;
				if (y > cntrY + additionalTiles) {
					y = cntrY - additionalTiles;
					x++;
				}
			}
			
			else if (cntrX < prevNumX) {
				PopulateTile(ObtainFreeTile(), cntrX - additionalTiles, y);
				y++;
				if (x > cntrY + additionalTiles) {
					y = cntrY - additionalTiles;
					x--;
				}
			}
			
			else {
			}
		}
		prevNumY = cntrY;
		prevNumX = cntrX;
	}

	

	/// <summary>
	/// Returns the first free slot, or null when all slots are in use.
	/// </summary>
	private Tile ObtainFreeTile() {
		for (int i = 0; i < tiles.Length; i++) {
			Tile tile = tiles[i];

			if (tile.free)
				return tile;
		}

		return null;
	}

	/// <summary>
	/// Clears tiles more than additionalTiles cells away on either axis, e.g. camera cell 5 and
	/// tile x 2. Each cleared tile's cell is reset to the camera's so it is not cleared again next
	/// pass.
	/// </summary>
	private void FreeSideRowTiles() {
		int cntrX = Mathf.RoundToInt(gameCamera.transform.position.x / tileSize);
		int cntrY = Mathf.RoundToInt(gameCamera.transform.position.y / tileSize);

		for (int i = 0; i < tiles.Length; i++) {
			float dstX = Mathf.Abs(cntrX - tiles[i].x);
			float dstY = Mathf.Abs(cntrY - tiles[i].y);

			if (dstX > additionalTiles || dstY > additionalTiles) {
				ClearTiles(tiles[i]);
				tiles[i].x = cntrX;
				tiles[i].y = cntrY;
			}
		}
	}

	private void ClearTiles(Tile tile) {
		tile.free = true;

		if (tile.go != null) {
			tile.go.SetActive(false);
			tile.go = null;
		}
	}

	/// <summary>
	/// Walks all slots row by row from the window's lower-left cell. A camera x of 120 with
	/// tileSize 50 gives cell 2, so x runs from 0 to 4.
	/// </summary>
	public void CreateObjects() {
		int camPositionX = Mathf.RoundToInt(gameCamera.transform.position.x / tileSize);
		int camPositionY = Mathf.RoundToInt(gameCamera.transform.position.y / tileSize);

		int x = camPositionX - additionalTiles;
		int y= camPositionY - additionalTiles;
		
		for (int i = 0; i < tiles.Length; i++) {
			Tile tile = tiles[i];
			PopulateTile(tile, x, y);

			x++;
			if (x > camPositionX + additionalTiles) {
				x = camPositionX - additionalTiles;
				y++;
			}
		}
	}

	/// <summary>
	/// Tries a random pool, then every pool in order. If all pools are empty, the tile stays free
	/// and untouched.
	/// </summary>
	private void PopulateTile(Tile tile, int x, int y) {
		ObjectPooler objectPool = objPool[Random.Range(0, objPool.Length)];
        GameObject c = objectPool.GetFree();
        if (c == null)
        {
	        for (int i=0;i<objPool.Length;i++)
	        {
	        objectPool = objPool[i];
	        c = objectPool.GetFree();
	        if (c != null) break;
	        }
	        if (c == null)
	        {
		        return;
	        }
        }
		tile.free = false;
		tile.x = x;
		tile.y = y;
		// Jitter is up to spread*tileSize each way, 10 units with the defaults, and z keeps the
		// object's own depth.
		float range = spread*tileSize;
		c.transform.position = new Vector3(x * tileSize + Random.Range(-range, range), y * tileSize + Random.Range(-range, range), c.transform.position.z);
		// The z rotation is objRotation or objRotation+180, with even odds.
		c.transform.eulerAngles = new Vector3(c.transform.eulerAngles.x, c.transform.eulerAngles.y, objRotation + (Random.Range(0f,1f)>=0.5f?180f:0f));
        c.SetActive(true);
        tile.go = c;
	}

	private class Tile {
		public GameObject go;
		public int x, y;
		public bool free = true;
	}
}
