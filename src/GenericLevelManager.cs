/*
 * Base class for level managers: it holds spawn settings and scene references, sets the camera
 * color and parallax in Start, and through Init fixes the session and starting wave count.
 * Subclasses call Init and read the difficulty-scaled delays and limits.
 */
using UnityEngine;

public class GenericLevelManager : MonoBehaviour {
	public ParallaxBackground activeParallax;
	public Color bgColor;

	public GameObject bossPrefab;
	[HideInInspector]
	public GameObject spawnedBossReference;

	public float minorSpawnDelay = 3f;
	public float majorSpawnDelay = 12f;

	public float normalModeSlowdown = 2f;

	public MasterLevelManager masterLevelManager;
	public LevelEvents eventManager;

	protected Session session;

	protected float lastMajorSpawn;
	protected float lastMinorSpawn;

	public bool avoidAutoLoad;

	public int levelWaveAmount;
	[HideInInspector]
	public int wavesLeft;
	[HideInInspector]
	public bool bossSpawned;

	// Use this for initialization
	protected void Start () {
		EffectDirector.activeDirector.camera.GetComponent<Camera>().backgroundColor = bgColor;
		activeParallax.gameObject.SetActive(true);
	}
	
	void Update () {

	}

	/// <summary>
	/// wavesLeft gets one extra wave on normal or insane and another when the owl brute is unlocked
	/// and in the team, so 10 can become 12.
	/// </summary>
	protected virtual void Init() {
		session = Session.getInstance();
		wavesLeft = levelWaveAmount;
		if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
			wavesLeft++;
		if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
			wavesLeft++;
		if (session.allyUnlockStatus[(int)AllyDescriptor.AType.OWL_BRUTE] >= AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC &&
			Session.getInstance().isAllyInTeam(AllyDescriptor.AType.OWL_BRUTE))
			wavesLeft++;
	}

	public bool canSpawnStrongEnemies() {
		return wavesLeft > 0 && masterLevelManager.canSpawnStrongEnemies();
	}
	public float getMinorSpawnDelay() {
		// Multiplies by normalModeSlowdown outside insane mode and doubles again with no unlocked
		// allies: 3 * 2 * 2 = 12 seconds.
		return minorSpawnDelay * (session.difficultyMode != Session.DIFFICULTY_MODE.INSANE ? normalModeSlowdown : 1) * (session.getUnlockedAllyAmount() == 0 ? 2 : 1);
	}
	public float getMajorSpawnDelay() {
		return majorSpawnDelay * (session.difficultyMode != Session.DIFFICULTY_MODE.INSANE ? normalModeSlowdown : 1);
	}
	public int getSmallUnitAmountLimit() {
		// Inits lazily in case this is called before Init.
		if (session == null)
			Init();
		if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE)
			return 8;
		if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL)
			return 4;
		return 1;
	}

	public bool canStartConversation() {
		// Conversations only start with no big units and at most one small unit.
		return masterLevelManager.bigUnits <= 0 && masterLevelManager.smallUnits < 2;
	}
}
