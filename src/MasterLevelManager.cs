using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main script that executes level conditions, sets player actions, and spawns enemies
/// </summary>
public class MasterLevelManager : MonoBehaviour
{
    /// <summary>
    /// The currently active level manager
    /// </summary>

    public static MasterLevelManager activeManager;

    /// <summary>
    /// Window with the pause menu
    /// </summary>
    public GameObject pauseWindow;

    /// <summary>
    /// Coin prefab, is dropped by enemies on destroy
    /// </summary>
    public GameObject coinPrefab;
    public GameObject medalPrefab;

    /// <summary>
    /// Reference to Combo indicator text
    /// </summary>
    public ComboNumber comboText;

    /// <summary>
    /// Reference to invisible mouse blocking UI element
    /// </summary>

    public Image mouseBlocker;

    private bool mouseMoved;

    private Vector3 initialMousePos = Vector3.zero;

    /// <summary>
    /// Describes the relation between ships and ally characters
    /// </summary>
    [System.Serializable]
    public struct FollowerDescriptor
    {
        public AllyDescriptor.AType ally;
        public GameObject allyPrefab;
    }

    [System.Serializable]
    public struct PlayerShipPrefabDescriptor
    {
        public ShipDescriptor.SHIP_TYPE shipType;
        public GameObject prefab;
    }

    #region Prefabs

    /// <summary>
    /// Basic fighter that just goes forward, once per wave
    /// </summary>
    public GameObject basicFighterPrefab;
    public GameObject basicSinFighter;
    /// <summary>
    /// Fighter that goes forward and shoots once in a while
    /// </summary>
    public GameObject shootingFighterPrefab;

    /// <summary>
    /// Moving gun platform that blocks the screen
    /// </summary>
    public GameObject gunPlatformPrefab;

    /// <summary>
    /// Big ship that blocks the screen and shoots players
    /// </summary>
    public GameObject guardShipPrefab;

    /// <summary>
    /// Basic tortoise ship
    /// </summary>
    public GameObject tortoiseEnemyPrefab;

    /// <summary>
    /// Hunter enemy ships
    /// </summary>
    public GameObject hunterEnemyPrefab;

    /// <summary>
    /// Carrier enemy ships
    /// </summary>
    public GameObject carrierEnemyPrefab;

    /// <summary>
    /// Prefab for transports that drop weapons
    /// </summary>
    public GameObject transportPrefab;

    /// <summary>
    /// Stopping and shooting fighter prefab
    /// </summary>
    public GameObject stoppingShootingFighter;
    /// <summary>
    /// Red variant of the meteor prefab
    /// </summary>
    public GameObject redMeteorPrefab;

    /// <summary>
    /// Blue variant of the meteor prefab
    /// </summary>
    public GameObject blueMeteorPrefab;

    /// <summary>
    /// Space Base mine prefab, destroyable by the player
    /// </summary>
    public GameObject spaceBaseMine;

    /// <summary>
    /// A barricade prefab which stays while the player attacks it
    /// </summary>
    public GameObject shootingBarricadePrefab;

    /// <summary>
    /// Rhino basic ship, makes a slow circint
    /// </summary>
    public GameObject rhinoPrefab;

    /// <summary>
    /// Razor ship, rotates, important applicable when surrounded
    /// </summary>
    public GameObject razorShipPrefab;

    /// <summary>
    /// Double gun platform that should be avoided, mob enabled
    /// </summary>
    public GameObject doubleBarrelGunPlatformPrefab;

    /// <summary>
    /// Big ship, shoots at the player until it has no clear line of sigh
    /// </summary>
    public GameObject targetingEnemyPrefab;

    /// <summary>
    /// Score UI element prefab
    /// </summary>
    public AnimatedTextIncrease scoreText;
    public GameObject minePrefab;

    /// <summary>
    /// Explosive enemy bullet shooter, makes AOE
    /// </summary>
    public GameObject explosiveShipPrefab;

    /// <summary>
    /// FRIENDLY BULLET BLOCKER! Follows the waypoints, irritating
    /// </summary>
    public GameObject blockingShipPrefab;

    /// <summary>
    /// Turret that rotates very fast around itself
    /// </summary>
    public GameObject rotatingTurretPrefab;

    /// <summary>
    /// Missile to be used by special enemies
    /// </summary>
    public GameObject carrierMissilePrefab;

    /// <summary>
    /// Random non shooting ship to be used with the follower paths
    /// </summary>
    public GameObject waypointFollowerNonShootingFighterPrefab;

    /// <summary>
    /// Random shooting ship to be used with the follower paths
    /// </summary>
    public GameObject waypointFollowerShootingFighterPrefab;

    /// <summary>
    /// Waypoint follower rhino
    /// </summary>
    public GameObject waypointFollowerRhino;

    #endregion

    /// <summary>
    /// Is the game currently paused?
    /// </summary>
    [HideInInspector]
    public bool paused;
    public Path[] possiblePaths;

    /// <summary>
    /// The reference to Bonus handler script, a part of MasterLevelManager
    /// </summary>
    [HideInInspector]
    public BonusHandler bonusHandler;

    /// <summary>
    /// The reference to LevelEvents script, a part of MasterLevelManager
    /// </summary>
    [HideInInspector]
    public LevelEvents eventManager;

    /// <summary>
    /// Are dialogues currently shown?
    /// </summary>
    public bool showingDialogs = false;

    /// <summary>
    /// Reference to all basic game levels, other than the tutorial
    /// </summary>
    public GameObject[] gameLevels;

    /// <summary>
    /// Reference to the tutorial game object
    /// </summary>
    public GameObject tutorialLevel;

    /// <summary>
    /// Reference to currently active level's manager
    /// </summary>
    public GenericLevelManager activeLevel;

    private bool isTutorial;

    /// <summary>
    /// Reference to the session, under which the game is currently taking place
    /// </summary>
    [HideInInspector] public Session session;


    /// <summary>
    /// Stop the game and the bullet pool before loading the given scene
    /// </summary>
    /// <param name="sceneName"></param>
    internal void LoadScene(string sceneName) {
        // The timescale and bullet pool are stopped first so nothing updates or fires during the
        // scene switch.
        Time.timeScale = 0;
        UbhObjectPool.instance.turnedOn = false;
        SceneManager.LoadScene(sceneName);
    }


    private float debugCycleTime;


    /// <summary>
    /// Relative positions of followers for each ship position
    /// </summary>
    public Dictionary<ShipControls.RepositionStage, Vector3[]> allyPositions = new Dictionary<ShipControls.RepositionStage, Vector3[]>()
    {
        { ShipControls.RepositionStage.MIDDLE_POSITION, new Vector3[] { new Vector3(-20, 25), new Vector3(-20, -25) } },
        { ShipControls.RepositionStage.ARRANGED_IN_HORIZONTAL_LINE, new Vector3[] { new Vector3(-40, 0), new Vector3(-80, 0) } },
        { ShipControls.RepositionStage.ARRANGED_IN_VERTICAL_LINE,   new Vector3[] { new Vector3(0, 40) , new Vector3(0, -40) } } 
    };

    /// <summary>
    /// A description of all available ships
    /// </summary>
    public PlayerShipPrefabDescriptor[] availableShips;

    /// <summary>
    /// A description of all available ally characters
    /// </summary>
    public FollowerDescriptor[] availableFollowers;

    /// <summary>
    /// Instantiated player ship objects
    /// </summary>
    public GameObject[] playerShips;

    /// <summary>
    /// List of all current allies, index 0 of the list is always the player
    /// </summary>
    public List<Damageable>[] allies = new List<Damageable>[2];

    public const float MAX_CHARGE = 10f;

    public float[] specialCharges = new float[2];

    private bool[] formationChanged = new bool[2], specialUsed = new bool[2];

    public bool[] pickupCollected = new bool[2];

    /// <summary>
    /// The amount of time a reposition should take
    /// </summary>
    private const float SWAP_TIME = 0.15f;

    /// <summary>
    /// Is the next level already being loaded?
    /// </summary>
    private bool loadInProgress;



    /// <summary>
    /// Registers the given player in the formation system of the position and status stages
    /// This allows the player to switch position between 3 options, and switch alive status for each other, revive in other words 
    /// </summary>
    /// <param name="player"></param>
    public void RegisterFriendly(int player, Damageable ally) {
        // The list is created lazily on first registration; later removal calls treat a null list
        // as empty.
        if (allies[player] == null) {
            allies[player] = new List<Damageable>();
        }
        // Followers are marked as player-owned too, so they share the player's number.
        ally.isPlayer = true;
        ally.playerNum = player;
        allies[player].Add(ally);
    }

    public void UnregisterDeadAlly(int player, Damageable ally) {
        if (allies[player] != null) {
            allies[player].Remove(ally);
        }
    }

    /// <summary>
    /// Reset special indicator to the initial positions
    /// </summary>
    public void resetSpecialIndicator() {
        for (int i = 0; i < specialCharges.Length; i++)
        {
            specialUsed[i] = false;
            specialCharges[i] = MAX_CHARGE;
        }
    }

    /// <summary>
    /// Resets Formation change indicator to the initial state
    /// </summary>
    public void resetFormationIndicator() {
        for (int i = 0; i < 2; i++)
        {
            formationChanged[i] = false;
        }
    }

    /// <summary>
    /// Resetresets the pickup collected indicator
    /// </summary>
    public void resetPickupStatus() {
        for (int i = 0; i < 2; i++)
        {
            pickupCollected[i] = false;
        }
    }

    /// <summary>
    /// Did all of the players that are in game change their formation
    /// </summary>
    /// <returns></returns>
    public bool changedFormation() {
        for (int p = 0; p < session.currentPlayerAmount; p++)
        {
            if (!formationChanged[p])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Did all of the players that are in game use their special
    /// </summary>
    /// <returns></returns>
    public bool usedSpecial() {
        for (int p = 0; p < session.currentPlayerAmount; p++)
        {
            if (!specialUsed[p])
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Heal amount of HP is the number
    /// </summary>
    /// <param name="amount"></param>
    public void HealAll(float amount)
    {
        for (int i = 0; i < playerShips.Length; i++)
        {
            if (playerShips[i].activeInHierarchy)
            {
                Damageable playerDamageable = playerShips[i].GetComponent<Damageable>();
                if (playerDamageable != null && !playerDamageable.isDead)
                {
                    // The heal amount is scaled by the session heal bonus for ships and followers
                    // alike.
                    playerDamageable.Heal(amount * session.GetHealBonus());
                }
            }

            // Assumes every player index has an ally list; a ship registers itself, so the list
            // exists once a ship was instantiated.
            for (int j = 1; j < allies[i].Count; j++)
            {
                if (allies[i][j].isActiveAndEnabled)
                {
                    Damageable allyDamageable = allies[i][j].GetComponent<Damageable>();
                    if (allyDamageable != null && !allyDamageable.isDead)
                    {
                        allyDamageable.Heal(amount * session.GetHealBonus());
                    }
                }
            }
        }
    }

    void Start() {

        #region Set up initial status dependent parameters
        for (int i = 0; i < specialCharges.Length; i++)
        {
            specialCharges[i] = MAX_CHARGE;
        }

        eventManager = GetComponent<LevelEvents>();
        bonusHandler = GetComponent<BonusHandler>();
        // Player ships must be created before allies, since InstantiateAlly reads playerShips and
        // the ally list that InstantiatePlayerShip fills.
        playerShips = new GameObject[session.currentPlayerAmount];

        // One player starts centred; with two players they are split 150 units apart vertically.
        playerShips[0] = InstantiatePlayerShip(0, session.currentPlayerAmount == 1 ? new Vector3(-200, 0) : new Vector3(-200, -75));
        if (session.currentPlayerAmount == 2) {
            playerShips[1] = InstantiatePlayerShip(1, new Vector3(-200, 75));
        }

        for (int p = 0; p < session.currentPlayerAmount; p++) {
            // At most two followers are spawned because each formation stage defines only two
            // follower offsets.
            for (int i = 0; i < Mathf.Min(2, session.players[p].currentAllies.Count); i++)
            {
                InstantiateAlly(p, session.players[p].currentAllies[i], allyPositions[ShipControls.RepositionStage.MIDDLE_POSITION][i], playerShips[p].GetComponent<ShipControls>());
            }
        }

        resetPickupStatus();

        scoreText.SetPrefix(TranslationHandler.Translate("score"), false);
        scoreText.SetValue((int)session.currentScore);
        #endregion
    }

    /// <summary>
    /// Check if all living players collected their pickups
    /// </summary>
    /// <returns></returns>
    public bool collectedPickups() {
        // A dead player counts as collected, so the level can still advance when only one player
        // is alive.
        for (int p = 0; p < session.currentPlayerAmount; p++) {
            if (!pickupCollected[p] && !eventManager.playerDied[p]) {
                return false;
            }
        }
        return true;
    }

    public void RemoveFriendly(int player, Damageable ally) {
        if (allies[player] == null) {
            return;
        }
        allies[player].Remove(ally);
    }

    /// <summary>
    /// Create an instance of the player's current ship
    /// </summary>
    /// <param name="pNum">player number</param>
    /// <param name="position">spawn position</param>
    /// <returns></returns>
    public GameObject InstantiatePlayerShip(int pNum, Vector3 position)
    {
        for (int i = 0; i < availableShips.Length; i++)
        {
            if (session.players[pNum].selectedShip == availableShips[i].shipType)
            {
                GameObject pShip = Instantiate(availableShips[i].prefab, position, Quaternion.Euler(0, 0, -90));
                // The ship is registered first so it becomes index 0 of its player's ally list,
                // which followers and repositioning rely on.
                RegisterFriendly(pNum, pShip.GetComponent<Damageable>());
                pShip.GetComponent<ShipControls>().Init(pNum, new ShipControls.OnReposition(RepositionShips));
                bonusHandler.EquipWeapon(session.players[pNum].selectedWeapon, pShip.GetComponent<ShipControls>());
                return pShip;
            }
        }
        // Returns null when no ship prefab matches the selected ship type.
        return null;
    }

    /// <summary>
    /// Spawn coin or medal at position, medals are rare and accord more score
    /// </summary>
    /// <param name="position"></param>
    /// <param name="coinValue"></param>
    public void SpawnCoin(Vector3 position, ulong coinValue)
    {

        // Chance is a percentage out of 100: level 4 on difficulty byte 1 gives 1 + 2 + 4 = 7;
        // each player with the medal finder multiplies by 3/2 with integer division, so 7 becomes
        // 10, then 15.
        int medalSpawnChance = 1 + session.levelNum/2 + ((byte)session.difficultyMode*4);
        for (int i = 0; i < session.currentPlayerAmount; i++) {
            if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.MEDAL_FINDER)) {
                medalSpawnChance = (medalSpawnChance * 3) / 2;
            }
        }

        // Medals never drop in the tutorial or on levels 0 and 1, whatever the chance.
        if (Random.Range(0, 100) < medalSpawnChance && !isTutorial && session.levelNum > 1)
        {
            // The medal counter is in 0..3; Random.Range with int bounds excludes the upper bound,
            // so on level 2 or 3 it is always 0.
            int medalCounter = Mathf.Min(3, Random.Range(0, Mathf.Max(0, session.levelNum - 2)));
            var medal = IxnenexPoolManager.Create(medalPrefab, position, Quaternion.identity);
            medal.GetComponent<MedalPickup>().Init(medalCounter);
        }
        else
        {
            IxnenexPoolManager.Create(coinPrefab, position, Quaternion.identity).GetComponent<CoinPickup>().scoreValue = coinValue;
        }
    }

    /// <summary>
    /// Makes bool paused to true in a single place. Also it switches the active pause window to the one of the playerNum
    /// </summary>
    /// <param name="playerNum"></param>
    public void togglePause(int playerNum)
    {
        // Unpausing also closes an open modal question so it does not linger over gameplay.
        if (paused) {
            Cursor.visible = false;
            pauseWindow.gameObject.SetActive(false); // hide current pause menu
            if (ModalQuestionPanel.currentBox.isOpen) { // close modal box if open
                ModalQuestionPanel.currentBox.Close();
            }
            paused = false;
            Time.timeScale = 1;
        }
        else
        {
            // The cursor reappears on pause only after the mouse has moved, so controller players
            // never see it.
            if (mouseMoved) {
                Cursor.visible = true;
            }
            // make the pause menu have current player number. it configures controls rebinding window
            pauseWindow.gameObject.GetComponent<PauseMenu>().activeMenu.pNum = playerNum;
            pauseWindow.gameObject.SetActive(true);
            paused = true;
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Update link count and show extra link score if the kill resets it
    /// </summary>
    public void IncreaseScore(ulong score) {
        // Apply difficulty bonuses
        if (session.difficultyMode == Session.DIFFICULTY_MODE.NORMAL) {
            // Integer arithmetic: 5 points become 7 on normal, not 7.5; ulong math means very
            // large scores can wrap on overflow.
            score = (score * 3) / 2;
        } else if (session.difficultyMode == Session.DIFFICULTY_MODE.INSANE) {
            score *= 2;
        }

        // Apply pickup bonuses
        for (int i = 0; i < session.currentPlayerAmount; i++) {
            if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SCORE_JUNKIE)) {
                // Applied once per player with the pickup, so two players holding it give 1.2 *
                // 1.2 = 1.44 times; the float cast truncates, so 4 points stay 4.
                score = (ulong)(score * 1.2f);
            }
        }

        // GENTLEMAN_SNAKE at KNOW_MORE or above grants a further 1.2 factor on top of difficulty
        // and pickups.
        if (session.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
        {
            score = (ulong)(score*1.2f);
        }

        // The combo multiplier applies only to the awarded score; combo fill grows from the
        // pre-combo score, so 150 points add 1.5 fill and raise the meter by one, with the excess
        // discarded when fill resets to 0.
        ulong awardedScore = score * session.comboMeter;
        session.currentScore += awardedScore;
        scoreText.AddValue((int)awardedScore);
        session.comboFill += (float)score / 100f;
        if (session.comboFill >= 1)
        {
            session.comboMeter++;
            if (session.comboMeter >= 3)
            {
                comboText.Restart(session.comboMeter);
            }
            session.comboFill = 0;
        }
    }

    public void ReduceComboMeter() {
        // The penalty scales with the current meter: at meter 5 a hit removes 0.5 fill, so higher
        // combos drain faster.
        session.comboFill -= session.comboMeter * 0.1f;
        // Each borrowed point of fill costs one meter level, so a large penalty can drop several
        // levels in one call, but the meter never goes below 1 and fill never stays negative.
        while (session.comboFill < 0)
        {
            if (session.comboMeter > 1)
            {
                session.comboMeter--;
                session.comboFill += 1;
            }
            else
            {
                session.comboMeter = 1;
                session.comboFill = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Deactivates all allies upon player death
    /// </summary>
    /// <param name="playerNum"></param>
    internal void RemoveAllAllies(int playerNum)
    {
        if (allies[playerNum] == null)
        {
            return;
        }

        // start at one, ie skip player
        for (int i = 1; i < allies[playerNum].Count; i++)
        {
            allies[playerNum][i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Delegate that callsback each time the player changes the formation
    /// </summary>
    /// <param name="stage"></param>
    /// <param name="playerControls"></param>
    void RepositionShips(ShipControls.RepositionStage stage, ShipControls playerControls)
    {
        StartCoroutine(RepositionPShip(stage, playerControls));
    }

    /// <summary>
    /// Reposition all allies of the given player and make sure they're still going to follow the main ship
    /// </summary>
    /// <param name="stage"></param>
    /// <param name="playerControls"></param>
    /// <returns></returns>
    public IEnumerator RepositionPShip(ShipControls.RepositionStage stage, ShipControls playerControls)
    {
        playerControls.repositionInProgress = true;
        // Index 0 of the ally list is the player ship, so the follower count is one less than the
        // list size.
        int originalLength = allies[playerControls.playerNum].Count - 1;

        // With no followers there is nothing to move; the flag must still be cleared or further
        // repositioning would stay blocked.
        if (originalLength == 0)
        {
            playerControls.repositionInProgress = false;
            yield break;
        }

        // Init initial positions
        Vector3[] allyInitialPositions = new Vector3[originalLength];
        Vector3[] allyFinalPositions = new Vector3[originalLength];
        for (int i = 0; i < originalLength; i++)
        {
            allyInitialPositions[i] = allies[playerControls.playerNum][i + 1].transform.position;
            // allyPositions holds two offsets per stage, so more than two followers would index
            // past the array.
            allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];
        }

        float t = 0f;
        // Over SWAP_TIME seconds each follower eases from where it stood to its new offset from
        // the player; the target is recomputed every frame so followers keep up while the player
        // moves.
        while (t < SWAP_TIME)
        {
            t += Time.deltaTime;

            // Followers can die during the swap, so the count is re-read each frame; the initial
            // positions array keeps the original length, so a list shrinking only drops trailing
            // entries.
            int currentLength = allies[playerControls.playerNum].Count - 1;
            for (int i = 0; i < currentLength; i++)
            {
                allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];

                allies[playerControls.playerNum][i + 1].transform.position = Vector3.Lerp(allyInitialPositions[i], allyFinalPositions[i], Mathf.SmoothStep(0, 1, t / SWAP_TIME));
            }

            yield return null;
        }

        // Init final positions
        int finalLength = allies[playerControls.playerNum].Count - 1;
        // Snapping to the exact end position removes any overshoot from the last frame's delta,
        // and Refresh lets the follower resume tracking from the new slot.
        for (int i = 0; i < finalLength; i++)
        {
            allyFinalPositions[i] = allies[playerControls.playerNum][0].transform.position + allyPositions[stage][i];

            allies[playerControls.playerNum][i + 1].transform.position = allyFinalPositions[i];
            allies[playerControls.playerNum][i + 1].GetComponent<FollowerShip>().Refresh();
        }
        playerControls.repositionInProgress = false;
        // Set only after a finished swap, including the zero-follower early exit path not
        // counting.
        formationChanged[playerControls.playerNum] = true;
    }

    /// <summary>
    /// Instantiate a follower ship
    /// </summary>
    /// <param name="aType">ally type</param>
    /// <param name="allyPosition">local position relative to the parent</param>
    /// <param name="mainPlayer">player's ship script, will be the target to follow</param>
    public void InstantiateAlly(int pNum, AllyDescriptor.AType aType, Vector3 allyPosition, ShipControls mainPlayer)
    {
        for (int i = 0; i < availableFollowers.Length; i++)
        {
            if (availableFollowers[i].ally == aType)
            {

                var ally = Instantiate(availableFollowers[i].allyPrefab, mainPlayer.transform.position + allyPosition, mainPlayer.transform.rotation);
                // Each follower trails the last entry of the ally list, which forms a chain: the
                // first follower tracks the player, the second tracks the first.
                ally.GetComponent<FollowerShip>().RegisterTarget(allies[pNum][allies[pNum].Count - 1].gameObject.transform, playerShips[pNum].transform);
                ally.GetComponent<ShipVisuals>().sc = mainPlayer;
                ally.GetComponentInChildren<WeaponRegistrator>().Init(mainPlayer, ally.GetComponent<Damageable>(), aType);
                // Registration comes after RegisterTarget so the new ally is not chosen as its own
                // target.
                RegisterFriendly(pNum, ally.GetComponent<Damageable>());
                break;
            }
        }
    }

    void Update()
    {
        debugCycleTime += Time.deltaTime;

        if (!mouseMoved && paused)
        {
            // A 10 pixel threshold ignores jitter before treating the mouse as in use; once set it
            // stays set for the level.
            if (Vector3.Distance(Input.mousePosition, initialMousePos) > 10f) {
                mouseMoved = true;
                Cursor.visible = true;
                mouseBlocker.gameObject.SetActive(false);
            }
        }

        if (debugCycleTime > 1)
        {
            debugCycleTime = 0;
        }

        for (int i = 0; i < specialCharges.Length; i++)
        {
            // Charges fill by one per second to MAX_CHARGE, so a full recharge takes 10 seconds,
            // or 8 seconds with the faster fill pickup.
            if (specialCharges[i] < MAX_CHARGE)
            {
                specialCharges[i] += Time.deltaTime;

                if (session.players[i].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER)) {
                    specialCharges[i] += Time.deltaTime * 0.25f;
                }
                // The charged effect fires only on the frame the charge crosses the maximum,
                // because afterwards the outer check fails; it may overshoot MAX_CHARGE by one
                // frame's time.
                if (specialCharges[i] >= MAX_CHARGE && !eventManager.playerDied[i])
                {
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.specialChargedEffect, playerShips[i].transform.position, Quaternion.identity).transform.SetParent(playerShips[i].transform);
                }
            }
        }

        // load the next level once the boss appeared and all living players collected their pickups
        if (!activeLevel.avoidAutoLoad && !loadInProgress && eventManager.livingPlayers > 0 && activeLevel.bossSpawned && this.collectedPickups())
        {
            loadInProgress = true;
            session.levelNum++;
            StartCoroutine(bonusHandler.GoToNextLevel());
        }

    }

    /// <summary>
    /// Set up the session, the allies and the active level
    /// </summary>
    public void Awake() {
        Cursor.visible = false;
        initialMousePos = Input.mousePosition;
        activeManager = this;
        MusicHandler.RefreshMusicSounds();
        Time.timeScale = 1;

        session = Session.getInstance();

        if (session.currentPlayerAmount == 1) {
            // In single player, unlocked and unused allies are added in enum order starting from
            // index 1 until the battle limit is reached.
            for (int i = 1; i < session.allyUnlockStatus.Length && (session.players[0].currentAllies.Count < session.players[0].maxCharactersInBattle); i++)
            {
                if (session.isAllyUnlocked((AllyDescriptor.AType)i) && !session.isAllyInUse((AllyDescriptor.AType)i))
                {
                    session.players[0].currentAllies.Add((AllyDescriptor.AType)i);
                }
            }
        }
        else {
            for (int p = 0; p < session.currentPlayerAmount; p++) {
                // With two players each gets at most one ally, by the Min with 1, so both players
                // end up with one follower if enough are unlocked.
                for (int i = 1; i < session.allyUnlockStatus.Length && session.players[p].currentAllies.Count < Mathf.Min(1, session.players[p].maxCharactersInBattle); i++) {

                    if (session.isAllyUnlocked((AllyDescriptor.AType)i) && !session.isAllyInUse((AllyDescriptor.AType)i))
                    {
                        session.players[p].currentAllies.Add((AllyDescriptor.AType)i);
                    }
                }
            }
        }

        // The tutorial replaces the normal level and does not mark the game as in progress.
        if (Session.getInstance().settings.playTutorial)
        {
            tutorialLevel.SetActive(true);
            activeLevel = tutorialLevel.GetComponent<GenericLevelManager>();
            isTutorial = true;
        }
        else
        {
            session.gameInProgress = true;
            // levelNum indexes gameLevels directly, so it must stay below the array length.
            gameLevels[session.levelNum].SetActive(true);
            activeLevel = gameLevels[session.levelNum].GetComponent<GenericLevelManager>();
        }
    }

    /// <summary>
    /// Is the big units spawning of from last wave is over?
    /// </summary>
    /// <returns></returns>
    public bool canSpawnStrongEnemies()
    {
        // Strong enemies wait until every big unit from earlier spawns has died; the counter is
        // raised on spawn and lowered by OnBigUnitDeath.
        return this.bigUnits < 1;
    }


    #region Spawn Methods

    /// <summary>
    /// The amount of time a bonus should take to move on screen
    /// </summary>
    private const float BONUS_MOVEMENT_TIME = 3f;

    /// <summary>
    /// The amount of pickups to spawn
    /// </summary>
    public const int SPAWNED_BONUS_AMOUNT = 6;

    /// <summary>
    /// How long ships should keep a distance from the boss
    /// </summary>
    private const float GUARDSHIP_OFFSET = 64f;

    /// <summary>
    /// The amount spawned platforms are supposed to be accualy lower than the edge of the screen, relative to the player
    /// </summary>
    private const float PLATFORM_OFFSET = 80f;

    /// <summary>
    /// How far apart should the bonuses be, horizontal
    /// </summary>
    private const float BONUS_DISTANCE_H = 160f;

    /// <summary>
    /// How far apart should the bonuses be, vertical
    /// </summary>
    private const float BONUS_DISTANCE_V = 100f;

    private const int MINE_SQUARES_Y = 4;

    /// <summary>
    /// How many units are currently alive
    /// </summary>
    [HideInInspector] public int bigUnits = 0;

    /// <summary>
    /// How many units are currently alive
    /// </summary>
    [HideInInspector] public int smallUnits = 0;

    public void SpawnStraightMovingShip(GameObject shipPrefab, float x, float y, float speed, Quaternion angle)
    {
        GameObject ship = IxnenexPoolManager.Create(shipPrefab, new Vector3(x, y), angle);
        StraightEnemyMovement mover = ship.GetComponent<StraightEnemyMovement>();
        mover.Init(0, 1, speed, 0, true);
        mover.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        InitSpawnedEnemy(ship);
    }

    public void SpawnMines(int amnt) {
        int side = Random.Range(0, 2);
        // Half the mines go along the bottom edge and half along the top; an odd amount drops the
        // remainder.
        for (int i = 0; i < amnt / 2; i++)
        {

            // Mines spread over 700 units starting at -350: with amnt 4, spacing is 700/4 = 175,
            // giving x = 0 and 175 on each edge.
            GameObject mineInstance = IxnenexPoolManager.Create(minePrefab, new Vector3((700f / ((amnt/2) + 2)) * (i + 2) + -350f, -245), Quaternion.identity);
            // Each mine homes on a randomly chosen player ship.
            mineInstance.GetComponent<Mine>().Init(playerShips[Random.Range(0, playerShips.Length)].transform, 40);
            InitSpawnedEnemy(mineInstance);
        }
        for (int i = 0; i < amnt / 2; i++){
            GameObject mineInstance = IxnenexPoolManager.Create(minePrefab, new Vector3((700f / ((amnt/2) + 2))  * (i + 2) + -350f, 245), Quaternion.identity);
            mineInstance.GetComponent<Mine>().Init(playerShips[Random.Range(0, playerShips.Length)].transform, 40);
            InitSpawnedEnemy(mineInstance);

        }
    }

    public static void InitSpawnedEnemy(GameObject enemy) {
        var arrowWarn = enemy.GetComponent<EnemyArrowWarning>();
        if (arrowWarn != null) {
            arrowWarn.Init();
        }

    }

    #region Spawn enemy methods

    /// <summary>
    /// Minimal distance between meteor lanes
    /// </summary>
    const float METEOR_GAP = 80;

    public void SpawnMeteor(float x, float y)
    {
        // randomly pick a red or a blue meteor
        bool isRed = Random.Range(0, 2) > 0;
        GameObject meteor = IxnenexPoolManager.Create(isRed ? redMeteorPrefab : blueMeteorPrefab, new Vector3(x, y), Quaternion.identity);
        meteor.GetComponent<StraightEnemyMovement>().Init(-1, 0, 125, Random.Range(-5, 5), true);
    }

    public void SpawnMeteorField()
    {
        // Random.Range with ints excludes the maximum, so rows and per-row count are each 3 to 5.
        int rows = Random.Range(3, 6);
        int amntPerRow = Random.Range(3, 6);
        float baseY = Random.Range(0f, 170f);
        // create the rows of meteors
        for (int r = 0; r < rows; r++)
        {
            for (int m = 0; m < amntPerRow; m++)
            {
                // Meteors start past the right edge and step down from baseY by METEOR_GAP with
                // random jitter of up to 45.
                SpawnMeteor(350 + ((r+1) * METEOR_GAP) + Random.Range(-45, 45), baseY - ((m+1) * METEOR_GAP) - Random.Range(-45, 45));
            }

        }

    }

    public void SpawnRhinos(int amount)
    {
        // Rhinos are spaced evenly over 340 units of height: 3 rhinos get gap 85 at y -85, 0, 85.
        float gap = 340f / (amount +1);
        for (int i = 0; i < amount; i++)
        {
            GameObject go = IxnenexPoolManager.Create(rhinoPrefab, new Vector3(400, -170 + gap * (i + 1)), Quaternion.Euler(0, 0, 90));
            go.GetComponent<SinEnemyMovement>().Init(-50f, 60, 233.33333f, false, 0);
            InitSpawnedEnemy(go);
            // Counted as big units so canSpawnStrongEnemies waits for them to die.
            bigUnits++;
            go.GetComponent<Damageable>().deathCallbacks.Add(OnBigUnitDeath);
        }
    }

    /// <summary>
    /// Block player controls and use the special
    /// </summary>
    /// <param name="playerNum"></param>
    public void SpecialUsed(int playerNum)
    {
        specialUsed[playerNum] = true;

        // Ally bonus support
        if (session.players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL)) {
            for (int i = 1; i < allies[playerNum].Count; i++) {
                allies[playerNum][i].activeEffects.Add(new BuffDebuff(BuffDebuff.TYPE.SHOOTING_SPEED_CHANGE, "bullet speed", 4, 
                    new Dictionary<BuffDebuff.VALUE_TYPE, object>() { { BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY, 0.5f } }));
            }
        }
    }

    public void CreateWeaponPickups(Vector3 position) {
        // One pickup per living player, placed 60 units apart from the transport's position.
        GameObject[] spawnedObjects = new GameObject[this.eventManager.livingPlayers];
        for (int i = 0; i < this.eventManager.livingPlayers; i++) {
            spawnedObjects[i] = bonusHandler.CreateRandomWeaponPickup(position.x + (i * 60), position.y);
        }
        StartCoroutine(MoveBonuses(spawnedObjects));
    }
     /// <summary>
     /// Move all of the spawned pickups to their locations in a fancy way
     /// </summary>
     /// <param name="spawnedObjects"></param>

    public IEnumerator MoveBonuses(GameObject[] spawnedObjects) {
        var initialPos = new Vector3[spawnedObjects.Length];
        var finalPos = new Vector3[spawnedObjects.Length];
        for (int i = 0; i < initialPos.Length; i++) {
            initialPos[i] = spawnedObjects[i].transform.position;
            // Pickups end in a row from the origin, 60 units apart.
            finalPos[i] = new Vector3(i * 60, 0);
        }

        float t = 0f;
        while (t < BONUS_MOVEMENT_TIME)
        {
            t += Time.deltaTime;

            for (int i = 0; i < initialPos.Length; i++) {
                // Pickups collected during the move are skipped once destroyed.
                if (spawnedObjects[i] != null)
                {
                    spawnedObjects[i].transform.position = Vector3.Lerp(initialPos[i], finalPos[i], Mathf.SmoothStep(0, 1, t / BONUS_MOVEMENT_TIME));
                }
            }

            yield return null;
        }
    }

    private void OnBigUnitDeath(GameObject deadObject)
    {
        this.bigUnits--;
    }

    /// <summary>
    /// Spawn transport with specified callback. Hp can be reduced if needed. The transport will get into the window from the top
    /// </summary>
    /// <param name="deathCallback"></param>
    /// <param name="reducedHp"></param>
    public void SpawnTransport(Damageable.OnDeath deathCallback, bool reducedHp = false)
    {
        const float speed = 1f;
        const float spawnX = 382f;
        const float angle = 90f;
        const float spawnY = 0f;

        GameObject transport = IxnenexPoolManager.Create(transportPrefab, new Vector3(spawnX, spawnY), Quaternion.Euler(0, 0, angle));
        StraightEnemyMovement movement = transport.GetComponent<StraightEnemyMovement>();
        movement.Init(0, speed, Random.Range(20, 40), 0, true);
        movement.unitHandler.deathCallbacks.Add(this.eventManager.OnEnemyDeath);
        movement.unitHandler.deathCallbacks.Add(deathCallback);
        InitSpawnedEnemy(transport);

        if (reducedHp) {
            // Halves the current hp by subtracting half of max hp.
            movement.unitHandler.AdjustHp(-movement.unitHandler.maxhp / 2);
            movement.unitHandler.maxhp *= 2;
        }
    }

    /// <summary>
    /// Generate pickups with random weapons
    /// </summary>
    /// <param name="transport"></param>
    public void DefaultTransportDeathCallback(GameObject transport)
    {
        CreateWeaponPickups(transport.transform.position);
    }

    /// <summary>
    /// Spawn guard ships to protect the boss
    /// </summary>
    public void SpawnGuardShips()
    {
        int formation = Random.Range(0, 3);
        switch (formation)
        {
            case 0:
                SpawnGuardShip(0, 234, 0, 34);
                SpawnGuardShip(0, -234, 0, -34);
                break;

            case 1:
                SpawnGuardShip(0, 234, 175, 136);
                SpawnGuardShip(0, -234, 0, -136);
                break;
            case 2:
                SpawnGuardShip(414, 85, 175, 85);
                SpawnGuardShip(414, -85, 175, -85);
                SpawnGuardShip(414, 0, 175 + Random.Range(-15, 15), 0);
                break;
        }
    }

    /// <summary>
    /// Instantiate guard ship
    /// </summary>
    /// <param name="fromx">Where does the ship fly in from, x</param>
    /// <param name="fromy">Where does the ship fly in from, y</param>
    /// <param name="x">Where does the ship move to, x</param>
    /// <param name="y">Where does the ship move to, y</param>
    public void SpawnGuardShip(float fromx, float fromy, float x, float y)
    {
        GameObject ship = IxnenexPoolManager.Create(guardShipPrefab, new Vector3(fromx, fromy), Quaternion.Euler(0, 0, -90));
        CannonShip cship = ship.GetComponent<CannonShip>();
        cship.Init(fromx, fromy, x, y);
        cship.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        cship.platformHandler.deathCallbacks.Add(OnBigUnitDeath);

        InitSpawnedEnemy(ship);

        bigUnits++;
    }

    /// <summary>
    /// Spawn a ship that moves straight ahead in the direction of the given angle
    /// </summary>
    private void SpawnStraightEnemyMovingShip(GameObject prefab, float x, float y, float angle, float speed)
    {
        GameObject ship = IxnenexPoolManager.Create(prefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
        InitSpawnedEnemy(ship);
        StraightEnemyMovement move = ship.GetComponent<StraightEnemyMovement>();
        move.Init(0, 1, speed, 0, true);
        move.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
    }

    /// <summary>
    /// Spawn one or two slowly moving shooting barricades
    /// </summary>
    /// <param name="amount"></param>
    public void SpawnShootingBarricades(int amount = 3)
    {
        // Range excludes amount, so the default of 3 yields one or two barricades.
        int count = Random.Range(1, amount);
        switch (count)
        {
            case 1:
                switch (Random.Range(0, 3))
                {
                    case 0:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 0, 90, 35);
                        break;
                    case 1:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 113.333336f, 90, 35);
                        break;
                    case 2:
                        SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, -113.333336f, 90, 35);
                        break;
                }
                break;
            case 2:
                SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, 113.333336f, 90, 30);
                SpawnStraightEnemyMovingShip(shootingBarricadePrefab, 500, -113.333336f, 90, 30);
                break;
        }
    }

    /// <summary>
    /// Spawn one or two tortoise ships, only one on the easy difficulty
    /// </summary>
    /// <param name="amount"></param>
    public void SpawnTortoises(int amount = 3)
    {
        int count = Random.Range(1, amount);
        // Easy difficulty always gets a single, faster tortoise.
        if (session.difficultyMode == Session.DIFFICULTY_MODE.EASY)
        {
            count = 1;
        }
        switch (count)
        {
            case 1:
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, 0, 90, 60);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, 85, 90, 30);
                SpawnStraightEnemyMovingShip(tortoiseEnemyPrefab, 500, -85, 90, 30);
                break;
        }
    }

    /// <summary>
    /// Spawn one or two carriers from the sides
    /// </summary>
    public void SpawnCarriers()
    {
        // Count is 1 or 2; side picks the left or right entry for a single carrier.
        int count = Random.Range(1, 3);
        int side = Random.Range(0, 2);
        switch (count)
        {
            case 1:
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, side == 0 ? -410 : 410, side == 0 ? -127.5f : 127.5f, side == 0 ? -90 : 90, 30);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, 410, 127.5f, 90, 30);
                SpawnStraightEnemyMovingShip(carrierEnemyPrefab, -410, -127.5f, -90, 30);
                break;
        }
    }

    /// <summary>
    /// Spawn one to three hunters from the sides
    /// </summary>
    public void SpawnHunters()
    {
        int count = Random.Range(1, 4);
        int side = Random.Range(0, 2);
        switch (count)
        {
            case 1:
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, 0, side == 0 ? -90 : 90, 30);
                break;
            case 2:
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, 85, side == 0 ? -90 : 90, 30);
                SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, -85, side == 0 ? -90 : 90, 30);
                break;
            default:
                for (int i = 0; i < count; i++)
                {
                    // Three hunters are spaced evenly over 340 units: gap 85 gives y -85, 0, 85,
                    // each from a random side.
                    float gap = 340f / (count + 1);
                    side = Random.Range(0, 2);
                    SpawnStraightEnemyMovingShip(hunterEnemyPrefab, side == 0 ? -410 : 410, -170 + gap * (i + 1), side == 0 ? -90 : 90, 30);
                }
                break;
        }
    }

    /// <summary>
    /// Spawn gun platform from where, to where
    /// </summary>
    /// <param name="fromx"></param>
    /// <param name="fromy"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="travelTime"></param>
    private void SpawnGunPlatform(float fromx, float fromy, float x, float y, float travelTime = 2f)
    {
        GameObject platform = IxnenexPoolManager.Create(gunPlatformPrefab, new Vector3(fromx, fromy), Quaternion.identity);
        PlatformBaseBehavior pbehav = platform.GetComponent<PlatformBaseBehavior>();
        pbehav.InitPlatform(fromx, fromy, x, y, travelTime);
        pbehav.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        pbehav.platformHandler.deathCallbacks.Add(OnBigUnitDeath);

        InitSpawnedEnemy(platform);

        bigUnits++;
    }

    public void SpawnMovingDoubleGunPlatform(int minPathIndex, int maxPathIndex) {

        // Path index is clamped to the available paths; the upper bound is inclusive of
        // maxPathIndex.
        int randIndex = Random.Range(minPathIndex, Mathf.Min(possiblePaths.Length, maxPathIndex + 1));
        Path selectedPath = possiblePaths[randIndex];
        GameObject platform = IxnenexPoolManager.Create(doubleBarrelGunPlatformPrefab, new Vector3(400f, selectedPath.pathWaypoints[0].transform.position.y), Quaternion.Euler(0, 0, 90));
        InitSpawnedEnemy(platform);
        PlatformBaseBehavior pbehav = platform.GetComponent<PlatformBaseBehavior>();
        pbehav.InitPlatform(selectedPath, 50f);
        pbehav.platformHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        InitSpawnedEnemy(platform);
    }

    /// <summary>
    /// Spawns 3-4 gun platforms in horizontal lanes to cover all possible positions
    /// </summary>
    public void SpawnGunPlatforms()
    {
        int lanes = Random.Range(0, 3);
        switch (lanes)
        {
            case 0:
                SpawnGunPlatform(-430, 250, -58.333332f, 56.666668f, 2);
                SpawnGunPlatform(-430, -250, -58.333332f, -56.666668f, 2);
                SpawnGunPlatform(430, 250, 175, 56.666668f, 2);
                SpawnGunPlatform(430, -250, 175, -56.666668f, 2);
                break;
            case 1:
                SpawnGunPlatform(-430, 56.666668f, -58.333332f, 85, 5);
                SpawnGunPlatform(-430, 0, 0, 0, 4);
                SpawnGunPlatform(-430, -56.666668f, -58.333332f, -85, 5);
                break;
            case 2:
                SpawnGunPlatform(430, 85, 116.666664f, 85, 5);
                SpawnGunPlatform(430, 0, 0, 0, 4);
                SpawnGunPlatform(430, -85, 116.666664f, -85, 5);
                break;
        }

    }

    /// <summary>
    /// Instantiate a basic fighter in a random place in the line, angle, speed and amount can be specifiec
    /// </summary>
    /// <param name="angle">movement angle</param>
    /// <param name="speed"></param>
    /// <param name="amount">how many fighters there should be</param>
    public void SpawnFigherLine(float angle, float speed, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // Fighters start on a ring beyond the screen in the direction opposite to travel, each
            // 25 units further out than the last.
            float y = -(255f + (25 * (i + 1))) * Mathf.Sin(2 * Mathf.PI * angle / 360f);
            float x = (525f + (25 * (i + 1))) * Mathf.Cos(2 * Mathf.PI * angle / 360f);
            int gunAmount = Random.Range(3, 5);
            GameObject fighter = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
            InitSpawnedEnemy(fighter);
            StraightEnemyMovement move = fighter.GetComponent<StraightEnemyMovement>();
            move.Init(0, 1, speed, 0, true);
            move.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        }
    }

    public void SpawnFighterLines()
    {
        float speed = Random.Range(120, 150);
        float lastYPos = 100000;

        // Spawn 2 lines that are at least 100 apart vertically, every third fighter of a line shoots
        for (int i = 0; i < 2; i++)
        {
            float y = 0;
            do
            {
                y = Random.Range(-170f, 170f);
            } while (lastYPos + BONUS_DISTANCE_V > y && y > lastYPos - BONUS_DISTANCE_V);

            // Range(-1, 1) returns -1 or 0, and Sign(0) is 1, so dir is always -1 or 1.
            float dir = Mathf.Sign(Random.Range(-1, 1));
            int amnt = Random.Range(3, 5);
            for (int j = 0; j < amnt; j++)
            {
                float x = 0f;
                float angle = 90f;
                if (dir < 0)
                {
                    x = 350 + (j * 30) + 80;
                    angle = 90;
                }
                else
                {
                    x = -350 - (j * 30) - 80;
                    angle = -90;
                }
                GameObject enemy = null;
                // Only the third fighter of each line shoots.
                if (j == 2) {
                     enemy = IxnenexPoolManager.Create(shootingFighterPrefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
                }
                else {
                     enemy = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
                }
                    InitSpawnedEnemy(enemy);
                StraightEnemyMovement move = enemy.GetComponent<StraightEnemyMovement>();
                move.Init(0, Mathf.Abs(dir), speed, 0, true);
                move.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
            }
            lastYPos = y;
        }
    }

    public void SpawnRotatingTurrets()
    {
        InitSpawnedEnemy(IxnenexPoolManager.Create(rotatingTurretPrefab, new Vector3(430, 85), Quaternion.identity));
        InitSpawnedEnemy(IxnenexPoolManager.Create(rotatingTurretPrefab, new Vector3(430, -85), Quaternion.identity));
    }

    public void SpawnRandomPathFollower(GameObject[] followerPrefabs, int amount, float speed, int maxPathIndex, int minPathIndex = 0)
    {
        int randIndex = Random.Range(minPathIndex, Mathf.Min(possiblePaths.Length, maxPathIndex + 1));

        Path selectedPath = possiblePaths[randIndex];
        for (int i = 0; i < amount; i++)
        {
            float x = 350 + (25 * i) + 150;
            float angle = 90;

            GameObject enemy = IxnenexPoolManager.Create(followerPrefabs[Random.Range(0, followerPrefabs.Length)], new Vector3(x, selectedPath.pathWaypoints[0].transform.position.y), Quaternion.Euler(0, 0, angle));
            InitSpawnedEnemy(enemy);
            WaypointFollower move = enemy.GetComponent<WaypointFollower>();
            move.Init(selectedPath, speed, true);
            move.unitHandler.deathCallbacks.Add(eventManager.OnEnemyDeath);
        }
    }

    public void SpawnSinFighters(int rows, int amnt, float sinAmplitude, int rowIndex = 0) {
        float speed = Random.Range(120, 150);
        bool should2Rows = false;
        if (rows > 1 && Random.Range(0, 2) > 0) {
            should2Rows = true;
        }
        for (int i = 0; i < rows; i++) {
            // With two rows chosen at random both start at y 0 and swing in opposite phases;
            // otherwise a single offset row is used, lowered for row 1 or rowIndex 1.
            float y = should2Rows ? 0f : sinAmplitude / 2;
            if (!should2Rows) {
                if ((i == 1) || (rowIndex == 1)) {
                    y = -sinAmplitude / 2;
                }
            }
            for (int j = 0; j < amnt; j++) {
                float x = 350 + (j * 30) + 80;
                float angle = 90;

                GameObject enemy = IxnenexPoolManager.Create(basicSinFighter, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
                InitSpawnedEnemy(enemy);
                Damageable dmg = enemy.GetComponent<Damageable>();
                dmg.Init();
                dmg.deathCallbacks.Add(eventManager.OnEnemyDeath);
                enemy.GetComponent<SinEnemyMovement>().Init(-100, i == 1 ? sinAmplitude : -sinAmplitude, -1150, true, j * 0.1f);
            }
        }
    }

    public void SpawnFighterWave(int fighterAmount) {
        float speed = Random.Range(100, 120);
        for (int i = 0; i < fighterAmount; i++) {
            float y = 1f;
            // Dividing by fighterAmount / 2 needs at least two fighters, or the modulo divides by
            // zero.
            float x = 350 + ((i + 1) % (fighterAmount / 2) * 15f) + 90;
            float angle = 90;

            // Fighters are stacked 20 units apart, centred on y 0.
            float lastPos = (i - fighterAmount/2) * 20;

            GameObject enemy = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(x, lastPos), Quaternion.Euler(0, 0, angle));
            InitSpawnedEnemy(enemy);
            Damageable dmg = enemy.GetComponent<Damageable>();
            dmg.Init();
            dmg.deathCallbacks.Add(eventManager.OnEnemyDeath);
            enemy.GetComponent<StraightEnemyMovement>().Init(0, Mathf.Abs(y), speed, 0, true);
        }
    }

    public void SpawnTurningFighters(bool allowFromTheBack, float _y = -1000f)
    {
        float speed = Random.Range(120, 150);
        float lastYPos = 100000;

        // Spawn a single line of fighters that turn slightly towards the middle
        for (int i = 0; i < 1; i++)
        {
            float y = 0;
            // Any _y below -900 means none was given and a random height is picked.
            if (_y < -900)
            {

                do
                {
                    y = Random.Range(-170f, 170f);
                    if (!(lastYPos + BONUS_DISTANCE_V > y))
                    {
                        break;
                    }
                } while (y > lastYPos - BONUS_DISTANCE_V);
            }
            else
            {
                y = _y;
            }
            

            float dir = Mathf.Sign(Random.Range(-1, 1));
            if (!allowFromTheBack)
            {
                dir = -1;
            }
            int amnt = Random.Range(3, 5);
            for (int j = 0; j < amnt; j++)
            {
                float x = 0f;
                float angle = 90f;
                if (dir < 0)
                {
                    x = 350 + (j * 30) + 80;
                    angle = 90;
                }
                else
                {
                    x = -350 - (j * 30) - 80;
                    angle = -90;
                }
                GameObject enemy = null;
                if (j == 2)
                {
                    enemy = IxnenexPoolManager.Create(shootingFighterPrefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
                }
                else
                {
                    enemy = IxnenexPoolManager.Create(basicFighterPrefab, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
                }
                InitSpawnedEnemy(enemy);
                Damageable dmg = enemy.GetComponent<Damageable>();
                dmg.Init();
                dmg.deathCallbacks.Add(eventManager.OnEnemyDeath);
                // Fighters above the centre angle downward and those below angle upward, by 10
                // degrees.
                enemy.GetComponent<StraightEnemyMovement>().Init(0, Mathf.Abs(dir), speed, y > 0 ? dir * -10 : dir * 10, true);
            }
            lastYPos = y;
        }
    }

    /// <summary>
    /// A target spawner!
    /// </summary>
    /// <param name="amount"></param>
    /// <param name="startY"></param>
    /// <param name="allowBackSpawn"></param>
    public void SpawnTargetingEnemy(int amount, float startY, bool allowBackSpawn = true)
    {
        int spawnSide = 0;
        if (allowBackSpawn)
        {
            spawnSide = Random.Range(0, 2);
        }
        for (int i = 0; i < amount; i++)
        {
            // Enemies in a group are stacked 24 units apart downward from startY.
            GameObject enemy = IxnenexPoolManager.Create(targetingEnemyPrefab, new Vector3(spawnSide == 0 ? 430f : -430f, startY - (i * 24), 0), Quaternion.Euler(0, 0, spawnSide == 0 ? 90 : 270));
            InitSpawnedEnemy(enemy);
            enemy.GetComponent<TargetingEnemy>().Init(spawnSide == 0 ? -1 : 1, spawnSide == 0 ? 233.33333f : -233.33333f, 140, playerShips, true);
        }

    }

    public void SpawnQuadrant(float baseX, float baseY, float spreadX, float spreadY, int amountX, int amountY)
    {
        for (int j = 0; j < amountX; j++)
        {
            for (int i = 0; i < amountY; i++)
            {
                // Each mine lands at a random point inside its own cell, so the grid is regular
                // but not exact.
                float x = baseX + (j * spreadX) + Random.Range(0f, spreadX);
                float y = baseY + (i * spreadY) + Random.Range(0f, spreadY);

                IxnenexPoolManager.Create(spaceBaseMine, new Vector3(x, y), UIUtil.RandomAngle());

            }
        }

    }

    public void SpawnMineField(bool singleSquare = false)
    {

        int formation = Random.Range(1, 3);


        if (singleSquare)
        {
            if (Random.Range(0, 2) == 0)
            {
                SpawnQuadrant(470 + Random.Range(0, 2), -80, 30f, 30f, 3, 3);
                return;
            }
            SpawnQuadrant(470 + Random.Range(0, 1), -80, 30f, 30f, 3, 3);
            SpawnQuadrant(470 + Random.Range(0, 3),  10, 30f, 30f, 3, 3);
            return;
        }

        // a field of squares with a gap in the first and last column and an open middle column
        int firstColumnGap = Random.Range(1, 3);
        int lastColumnGap = Random.Range(1, 3);
        // All three passes spawn the same squares, tripling mine density in each cell.
        for (int pass = 0; pass < 3; pass++)
        {
            for (int column = 0; column < 3; column++)
            {
                for (int row = 0; row < MINE_SQUARES_Y; row++)
                {
                    if (column == 0 && row == firstColumnGap)
                    {
                        continue;
                    }
                    if (column == 2 && row == lastColumnGap)
                    {
                        continue;
                    }
                    // The middle column leaves rows 1 and 2 empty as the passage.
                    if (column == 1 && row > 0 && row < 3)
                    {
                        continue;
                    }
                    SpawnQuadrant(370 + 100 * column, -170 + 90 * row, 45f, 45f, 2, 2);
                }
            }
        }

    }
        #region SpawnRazors
        /// <summary>
        /// Instantiate razor ship
        /// </summary>
        /// <param name="fromx">Where does the ship fly in from, x</param>
        /// <param name="fromy">Where does the ship fly in from, y</param>
        /// <param name="x">Where does the ship move to, x</param>
        /// <param name="y">Where does the ship move to, y</param>
        private void SpawnRazorShip(float fromx, float fromy, float x, float y)
    {

        GameObject ship = IxnenexPoolManager.Create(razorShipPrefab, new Vector3(fromx, fromy), Quaternion.identity);
        ship.GetComponent<RotatingRazor>().Init(fromx, fromy, x, y);
        InitSpawnedEnemy(ship);
    }
    
    /// <summary>
    /// Spawn 1-4 rotating ships in several patterns
    /// </summary>
    public void SpawnRazorShips(int amnt)
    {
        switch (amnt)
        {
            case 1:
                SpawnRazorShip(390, 0, 233.33333f, 0);
                break;
            case 2:
                SpawnRazorShip(430, 250, 116.666664f, 56.666668f);
                SpawnRazorShip(430, -250, 116.666664f, -56.666668f);
                break;
            default:
                int pattern = Random.Range(0, 3);
                switch (pattern)
                {
                    case 0:
                        SpawnRazorShip(-430, 250, -116.666664f, 56.666668f);
                        SpawnRazorShip(-430, -250, -116.666664f, -56.666668f);
                        SpawnRazorShip(430, 250, 116.666664f, 56.666668f);
                        SpawnRazorShip(430, -250, 116.666664f, -56.666668f);
                        break;
                    case 1:
                        SpawnRazorShip(-430, 85, -116.666664f, 85);
                        SpawnRazorShip(-430, 0, -175, 0);
                        SpawnRazorShip(-430, -85, -116.666664f, -85);
                        break;
                    default:
                        SpawnRazorShip(430, 85, 175, 85);
                        SpawnRazorShip(430, 0, 175, 0);
                        SpawnRazorShip(430, -85, 175, -85);
                        break;
                }
                break;
        }

    }
        #endregion

        #endregion
    #endregion
    #region Conversations

    /// <summary>
    /// Can the active level start a conversation?
    /// </summary>
    /// <returns></returns>
    public bool canStartConversation() {
        return activeLevel.canStartConversation();
    }
    /// <summary>
    /// After making sure the boss died, this method calls a method to spawn the pickups
    /// </summary>
    public void BossDied()
    {
            List<PickupDescriptor.PICKUP_TYPE> possiblePickups = bonusHandler.CreatePossiblePickupList(SPAWNED_BONUS_AMOUNT);
            // Pickup flags are cleared here so the level advance waits for every living player to
            // collect an award.
            resetPickupStatus();
            
            for(int i =0; i < SPAWNED_BONUS_AMOUNT; i++) {
                // Six awards form two rows of three, 160 apart horizontally centred on 0, at y -75
                // and 125.
                bonusHandler.CreateLevelAwardPrefab(-BONUS_DISTANCE_H + ((i % 3) *BONUS_DISTANCE_H), -75 + (200*(i/3)), ref possiblePickups);
            }
            
    }
    #endregion
}
