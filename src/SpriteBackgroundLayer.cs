/*
 * Spawns sprite layers that scroll across the camera's view and pools the sprites as they leave.
 * InitLayer computes the view bounds, sizes a fixed slot array, sums the entry weights and can
 * prewarm one sprite on screen. Each time timer reaches interval, UpdateLayer spawns one sprite or
 * a pair. It then moves every live sprite by speed along x and returns to the pool any sprite
 * whose right edge passes the left of the view. SpawnObject fills the first empty slot starting at
 * currentFreeSpot, and GetSpriteIndex picks the sprite by weight.
 */
using UnityEngine;
using UnityToolbag;

[System.Serializable]
public struct SpriteBackgroundEntityConfig {
	public Sprite sprite;
	/// <summary>
	/// Relative chance of this entry in GetSpriteIndex; yPos is used only when
	/// randomizeObjectPositions is off.
	/// </summary>
	public int weight;
	public float yPos;
	public SpriteBackgroundEntityConfig(Sprite sprite, int weight, float yPos)
	{
		this.sprite = sprite;
		this.weight = weight;
		this.yPos = yPos;
	}
}

public class SpriteBackgroundLayer : BackgroundLayerBase {
	public float speed = -10;
	public float interval = 100;
	public float startDelay = 0;
	public float spawnChance = 1;
    public bool randomizeObjectPositions = true;
    public bool preventUsingSameSprite = true;
	public bool spawnAPair = true;
	
	[SortingLayer]
	public int sortingLayerID;
	public int sortingOrder;
	public bool preWarm;
	public bool randomizeSpriteFlips;
    public bool preventOverlap;
    public bool flipSpritesY;
	public int maxObjects = 3;
	public SpriteRenderer spritePrefab;
	public SpriteBackgroundEntityConfig[] spriteEntities;
	
	/// <summary>
	/// Fixed slots for live sprites; a null entry is a free slot.
	/// </summary>
	private SpriteRenderer[] sprites;
	private int currentSprites;
	/// <summary>
	/// Slot where the next free-slot search starts; it is moved to a slot that has just been freed.
	/// </summary>
	private int currentFreeSpot;
	/// <summary>
	/// Chance of a pair on the next spawn: 1 at start, 0 after a pair, and 0.33 higher after each
	/// single spawn.
	/// </summary>
	private float pairChance;
	private Bounds cameraBounds;
	private float timer;
	private int lastUsedSprite;
	private int totalSpriteWeights;
	private bool isInit;
	
	public override void UpdateLayer(Camera camera, float deltaTime)
	{
		if(!isInit)
		{
			return;
		}
		if(spriteEntities.Length == 0){
			return;
		}
		timer += deltaTime;
		if(timer >= interval)
		{
			//Should we try to spawn a pair of objects
			if(this.spawnAPair && UnityEngine.Random.value <= pairChance)
			{
				// The inner call spawns the first sprite and returns its slot; the outer call
				// places the second next to it. If the second fails, the chance goes back to 1,
				// even when the first succeeded.
				if(SpawnObject(false, SpawnObject()) == -1)
				{
					pairChance = 1;//Increase chance to spawn a pair
				}
				else
				{
					pairChance = 0;
				}
			}
			else
			{
				pairChance += 0.33f;
				SpawnObject();
			}
			
			timer = 0f;
		}
		
		// Movement and removal run every frame, whether or not a spawn happened.
		for(int i = 0; i < sprites.Length; i++){
			if(sprites[i] != null){
				sprites[i].gameObject.transform.Translate(new Vector2(speed*deltaTime,0));
				if(sprites[i].bounds.max.x < cameraBounds.min.x)
				{
					IxnenexPoolManager.Return(sprites[i].gameObject);
					sprites[i] = null;
					// Pointing the search at the freed slot lets the next spawn reuse it first.
					currentFreeSpot = i;
					currentSprites--;
				}
			}
		}
	}
	
	public override void InitLayer(Camera camera)
	{
		if(spriteEntities.Length == 0){
			return;
		}
		// The spawn and removal positions use these bounds, which are taken once here and not
		// updated when the camera moves.
		cameraBounds = camera.OrthographicBounds(5);
		ClearSprites();
		// The slot count is clamped to 1..100, but SpawnObject's limit test uses maxObjects
		// itself.
		this.sprites = new SpriteRenderer[Mathf.Clamp(this.maxObjects,1,100)];
		currentSprites = 0;
		currentFreeSpot = 0;
		// Starting the timer at interval - startDelay makes the first spawn come after startDelay
		// seconds; with a delay of 0 it happens on the first update.
		timer = interval - startDelay;
		lastUsedSprite = -1;
		totalSpriteWeights = 0;
		pairChance = 1;
		for(int i = 0; i < spriteEntities.Length; i++)
		{
			totalSpriteWeights += spriteEntities[i].weight;
		}

		if(preWarm)
		{
			SpawnObject(true);
		}
		
		isInit = true;
	}
	
	private int SpawnObject(bool preWarm = false, int pairIndex = -1)
	{
		// Returns -1 when the layer is full or the spawnChance roll fails; a spawnChance of
		// exactly 1 skips the roll.
		if(currentSprites >= maxObjects || (spawnChance != 1 && UnityEngine.Random.value > spawnChance)){
			return -1;
		}
		int arrayIterator = 0;
		for(int i = 0; i < sprites.Length; i++){
			// Cyclic scan from currentFreeSpot; for example, 3 slots starting at 2 check 2, 0, 1.
			arrayIterator = (i + currentFreeSpot) % sprites.Length;
			if(sprites[arrayIterator] == null){
				int spriteIndex = GetSpriteIndex();
				sprites[arrayIterator] = IxnenexPoolManager.Create(spritePrefab.gameObject,Vector3.zero,Quaternion.identity).GetComponent<SpriteRenderer>();
				
				sprites[arrayIterator].sprite = spriteEntities[spriteIndex].sprite;
				sprites[arrayIterator].sortingLayerID = sortingLayerID;
				sprites[arrayIterator].sortingOrder = sortingOrder;
				if(randomizeSpriteFlips)
				{
					sprites[arrayIterator].flipX = UnityEngine.Random.value <= 0.5f;
					sprites[arrayIterator].flipY = UnityEngine.Random.value <= 0.5f;
				}
				// This block always sets flipY, so the random flip above only lasts for flipX.
				if(flipSpritesY)
				{
					sprites[arrayIterator].flipY = true;
				}
				else
				{
					sprites[arrayIterator].flipY = false;
				}
				Vector3 spriteExtent = sprites[arrayIterator].bounds.extents;
				// Prewarm places the sprite anywhere inside the view, kept two extents from each
				// side. Otherwise its centre is one extent past the right edge, so it starts fully
				// off screen, plus up to one more extent at random. The y value is random within
				// the view, inset by 0.9 extents, or the entry's yPos.
				sprites[arrayIterator].gameObject.transform.position = new Vector2(
					preWarm ? UnityEngine.Random.Range(cameraBounds.min.x+spriteExtent.x*2, cameraBounds.max.x-spriteExtent.x*2):
					cameraBounds.max.x + spriteExtent.x + (randomizeObjectPositions ? UnityEngine.Random.Range (0,spriteExtent.x) : 0),
					randomizeObjectPositions ? UnityEngine.Random.Range(cameraBounds.min.y+spriteExtent.y*0.9f, cameraBounds.max.y-spriteExtent.y*0.9f) :
					 spriteEntities[spriteIndex].yPos);
                if (spawnAPair && pairIndex > -1 && pairIndex < sprites.Length && sprites[pairIndex] != null)
				{
					// The second sprite of a pair goes 2.1 of its own extents to the right of the
					// first, at the average of the two heights.
					sprites[arrayIterator].gameObject.transform.position = new Vector2(
						sprites[pairIndex].gameObject.transform.position.x+spriteExtent.x * 2.1f,
						(sprites[pairIndex].gameObject.transform.position.y+sprites[arrayIterator].gameObject.transform.position.y)/2);
				}

				// Advances from the spot where the search started, not from the slot that was
				// filled.
				currentFreeSpot = ((currentFreeSpot+1) % sprites.Length);
				currentSprites++;
				
				return arrayIterator;
			}
        }
		return -1;
	}
	
	private int GetSpriteIndex()
	{
		// Weighted pick. For example, weights 2 and 3 give a total of 5 and values 0 to 4: values
		// 0 to 1 pick entry 0, and 2 to 4 pick entry 1. If the pick equals the last sprite, the
		// next entry is used instead, wrapping to 0. With a single entry, that sprite repeats.
		int randomValue = UnityEngine.Random.Range (0,totalSpriteWeights);
		int sum = 0;
		bool usedLastOnRepeatPrevention = false;
		int i;
		for(i = 0; i < spriteEntities.Length; i++)
		{
			sum += spriteEntities[i].weight;
			if(randomValue < sum)
			{
				if(preventUsingSameSprite && i == lastUsedSprite)
				{	
					usedLastOnRepeatPrevention = true;
					continue;
				}
				else
				{
					lastUsedSprite = i;
					return i;
				}
			}
			//We were supposed to use the repeat prevention 
			else if(usedLastOnRepeatPrevention)
			{
				lastUsedSprite = i;
				return i;
			}
		}
		// Reached only when repeat prevention skipped the last matching entry, so i equals Length
		// and wraps to 0. It is also reached when all weights are zero, since no entry then
		// matches.
		lastUsedSprite = i%spriteEntities.Length;
		return lastUsedSprite;
	}
	
	private void ClearSprites()
	{
		if(sprites != null){
			for(int i =0; i < sprites.Length; i++)
			{
				if(sprites[i] != null){
                    // Clears the slot whether or not its object still exists, so nothing stale is
                    // kept.
                    if (sprites[i].gameObject!=null)
                    {
                        IxnenexPoolManager.Return(sprites[i].gameObject);
                        sprites[i] = null;
                    }
                    else
                    {
                        sprites[i] = null;
                    }
				}
			}
		}
	}
}
