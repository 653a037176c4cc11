/*
 * Fills the camera's view with tiles in InitLayer and scrolls them in UpdateLayer. Any tile that
 * leaves the trailing side jumps by the strip's total width to the other end. InitLayer steps
 * through tileEntities in order and places each tile from the left and bottom of the view. It sums
 * the widths into screenTilingSizes.x until the next position passes the right or top edge. With
 * neither tileX nor tileY set, a single tile is placed at x 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityToolbag;
[System.Serializable]
public struct TileBackgroundEntityConfig {
	public GameObject tile;
	public float yPos;
    public Vector2 tileExtent;
	public TileBackgroundEntityConfig(GameObject tile, float yPos, Vector2 tileExtent)
	{
		this.tile = tile;
		this.yPos = yPos;
        this.tileExtent = tileExtent;
    }
}

public class TileBackgroundLayer : BackgroundLayerBase {
	public float speed = -10;
	public bool tileX = true;
	public bool tileY;
	[SortingLayer]
	public int sortingLayer;
	public int sortingOrder;
    public bool flipY = false;
    public int cameraBoundsAdjust = 0;
    public int tileSpacing = 0;
    public TileBackgroundEntityConfig[] tileEntities;

    /// <summary>
    /// Tiles in placement order; UpdateLayer uses each index to find the entry the tile was made
    /// from.
    /// </summary>
    public List<GameObject> tiles = new List<GameObject>();
	private int currentTile = 0;
	private Bounds cameraBounds;
	private Vector2 screenTilingSizes;
	private int tilesX;
	private int tilesY;

	public override void UpdateLayer(Camera camera, float deltaTime)
	{
		if(tileEntities.Length == 0){
			return;
		}
		for(int i = tiles.Count-1; i>-1; i--)
		{
			tiles[i].transform.Translate(new Vector3(speed * deltaTime, 0,0));
			//Has the tile left the view? Wrap it around to the other side
			// Tile i was made from entry (i + 1) % Length, as InitLayer advances the index before
			// each placement.
			if((speed < 0 && tiles[i].transform.position.x + cameraBoundsAdjust + tileEntities[(i + 1) % tileEntities.Length].tileExtent.x < cameraBounds.min.x)
				|| (speed > 0  && (tiles[i].transform.position.x - tileEntities[(i + 1) % tileEntities.Length].tileExtent.x) > cameraBounds.max.x))
			{
				// Example with one entry of half-width 20 in a view from -50 to 50: tiles start at
				// -50, -10, 30 and 70, giving a strip 160 wide. The tile at -50 jumps 160 to the
				// right once its x drops below -70.
				tiles[i].transform.Translate(new Vector3(Mathf.Sign(-speed)*screenTilingSizes.x,0,0));
			}
		}
    }
    public override void InitLayer(Camera camera)
    {
        if (tileEntities.Length == 0)
        {
            return;
        }
        cameraBounds = camera.OrthographicBounds(5);
        screenTilingSizes = new Vector2();
        ClearTiles();
        // A setting of 0 means the axis is tiled; 1 means a single row or column.
        tilesX = tileX ? 0 : 1;
        tilesY = tileY ? 0 : 1;
        float xPos = tileX ? cameraBounds.min.x : 0;
        float yPos = tileY ? cameraBounds.min.y : 0;
        bool stop = false;
        do
        {
            if (!tileY && !tileX)
            {
                stop = true;
            }
            currentTile = (currentTile + 1) % tileEntities.Length;
            if (flipY)
            {
                // This sets flipY on the configured tile object before it is passed to
                // IxnenexPoolManager.Create.
                tileEntities[currentTile].tile.GetComponent<SpriteRenderer>().flipY = true;
            }
            else
            {
                tileEntities[currentTile].tile.GetComponent<SpriteRenderer>().flipY = false;
            }

            tiles.Add(IxnenexPoolManager.Create(
                tileEntities[currentTile].tile,
                new Vector3(xPos, yPos + tileEntities[currentTile].yPos, 0), Quaternion.identity));
            if (tileY)
            {
                // Vertical tiling stacks tiles one full height apart. Once a column passes the
                // top, it starts a new column one width to the right, or stops if only Y is tiled.
                yPos += tileEntities[currentTile].tileExtent.y * 2;
                if (yPos > cameraBounds.max.y)
                {
                    if (tileX)
                    {
                        //Did it on last pass, force escape loop
                        if (xPos > cameraBounds.max.x)
                        {
                            stop = true;
                        }
                        xPos += tileEntities[currentTile].tileExtent.x * 2;
                        yPos = cameraBounds.min.y;
                        screenTilingSizes.x += tileEntities[currentTile].tileExtent.x * 2;
                        screenTilingSizes.y += (yPos - cameraBounds.min.y);
                    }
                    else
                    {
                        stop = true;
                    }
                }
            }
            else if (tileX)
            {
                // The strip width counts each full tile width plus the spacing, which is the
                // distance UpdateLayer moves a tile when it wraps.
                screenTilingSizes.x += tileEntities[currentTile].tileExtent.x * 2 + tileSpacing;
                int entCount = tileEntities.Length;
                if (entCount == 1)
                {
                    xPos += tileEntities[currentTile].tileExtent.x * 2;
                }
                else if (entCount > 1)
                {
                    // Centres are half this tile's width plus half the next entry's width apart,
                    // with the next entry wrapping to 0, so tiles of different widths just meet.
                    xPos += (currentTile == entCount - 1) ? tileEntities[currentTile].tileExtent.x + tileEntities[0].tileExtent.x : tileEntities[currentTile].tileExtent.x + tileEntities[currentTile + 1].tileExtent.x;
                    xPos += tileSpacing;
                }
                // Stops once the next tile's left edge, less twice cameraBoundsAdjust, lies past
                // the right of the view.
                if ((xPos - cameraBoundsAdjust * 2 - tileEntities[currentTile].tileExtent.x) > cameraBounds.max.x)
                {
                    stop = true;
                }
            }
        } while (!stop);
    }
	
	private void OnDestroy()
	{
	}

    private void ClearTiles()
    {
    }
}
