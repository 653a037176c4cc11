/*
 * Holds the game's single persistent session: settings, leaderboard, ally unlock tiers and
 * relationship counts, ship unlock parts, unlock experience and, while a run is in progress, the
 * per-player run state. The first getInstance call builds fresh structures and tries to read the
 * save file. If reading fails, the old file is copied to a numbered backup and everything returns
 * to defaults. Save writes the fields in the fixed order LoadData reads them, and version checks
 * let older files load by defaulting fields they lack. Gameplay calls record deaths, pickups,
 * relationship progress and scores, which feed unlock tiers and damage and heal modifiers.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Session
{	
	/// <summary>
	/// Save-file format versions that LoadData and Settings.Load compare against the version read
	/// from the file to decide which fields are present; CURRENT_SAVE_FILE_VERSION equals the
	/// highest of them, so files written now pass every check.
	/// </summary>
	public struct Version
	{
		public const int base_level_2_objective = 0;
		public const int EXTRA_SETTINGS = 1;
		public const int EXTRA_ALLIES = 2;
		public const int SHIP_UNLOCKS = 3;
		public const int RUN_PROGRESS_SAVE = 4;
		public const int LANGUAGE_SUPPORT = 5;
		public const int DIALOGUE_SLOWDOWN = 6;
		public const int MAX_CHAR_SELECT = 7;
		public const int ACCESSIBILITY_MODE = 8;
	}

	private static Session sessionInstance = null;

	public Settings settings;
	public Leaderboard leaderboard;
	public const int MAX_PLAYER_AMOUNT = 2;
	public bool gameInProgress = false;
	public bool showIntro = true;
	/// <summary>
	/// The combo multiplier starts at 1 rather than 0, and PrepareForGame resets it to 1 for each
	/// run.
	/// </summary>
	public ulong comboMeter = 1;
	/// <summary>
	/// One remaining-parts count per ship, seeded from MAX_PARTS_TO_UNLOCK_SHIP by initStructures
	/// and fullReset and read from the file only from SHIP_UNLOCKS onward.
	/// </summary>
	public short[] partsToUnlockShip;
	public static readonly short[] MAX_PARTS_TO_UNLOCK_SHIP = new short[] { 0, 0, 0, 5, 10, 15, 15 };

	// Characters unlocked by default
	public AllyDescriptor.AllyUnlockStatus[] allyUnlockStatus;
	/// <summary>
	/// A 9x9 count matrix; advanceAllyRelationships increments both [a][b] and [b][a], and a row
	/// sum divided by the character's total phrase amount gives its unlock percentage.
	/// </summary>
	public short[][] allyProgress;

	public ulong currentScore = 0;
	public float comboFill = 0;

	/// <summary>
	/// Experience toward currentUnlockableType; AddToUnlockScore moves to the next type and zeroes
	/// this when the threshold is passed.
	/// </summary>
	public ulong accumulatedUnlockExp = 0;
	public UnlockableDescriptor.UNLOCKABLE_TYPE currentUnlockableType = 0;

	/// <summary>
	/// One list per player, matching MAX_PLAYER_AMOUNT; RemoveAlly appends only in EASY mode and
	/// ResetPlayerData clears both.
	/// </summary>
	private List<AllyDescriptor.AType>[] justDied = { new List<AllyDescriptor.AType>(), new List<AllyDescriptor.AType>() };

	/// <summary>
	/// Stays -1 until LoadData stores the file's version, which is then passed to the Settings,
	/// Leaderboard and player loaders.
	/// </summary>
	private int loadedSaveVer = -1;

	/// <summary>
	/// When true, PerformLoad skips the file and goes straight to backup and reset.
	/// </summary>
	private bool skipLoad = false;

	// Modes
	public enum DIFFICULTY_MODE : byte { EASY, NORMAL, INSANE }
	public DIFFICULTY_MODE difficultyMode;

	// Match specific
	public int levelNum;
	public int currentPlayerAmount;
	public BulletProgressHolder[] bulletProgresses;
	public PlayerDescriptor[] players;

	public static readonly string SAVE_FILE_NAME = "session";
	/// <summary>
	/// Built once at class load; the ".old" copy and the numbered ".bak" copies are written beside
	/// this path.
	/// </summary>
	public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/" + SAVE_FILE_NAME + ".sav";
	private const float SAVE_SAFETY_INTERVAL = 5.0f;
	private const int CURRENT_SAVE_FILE_VERSION = 8;

	/// <summary>
	/// Makes a Save call return at once while another is running; SaveOnDesktop clears it on both
	/// success and failure.
	/// </summary>
	private bool saveInProgress = false;
	private float lastSaveTime = -100.0f;


	/// <summary>
	/// Created on first use, and that first call runs the constructor, which reads the save file
	/// from disk.
	/// </summary>
	public static Session getInstance()
	{
		if (sessionInstance == null)
		{
			sessionInstance = new Session();
		}
		return sessionInstance;
	}

	private Session()
	{
		PerformLoad();
	}

	/// <summary>
	/// initStructures must run first so settings and players exist for Load to fill and for
	/// SetLanguage to read. On failure makeBackup runs before SetLanguage, because SetLanguage
	/// saves whenever the language differs and would overwrite the unreadable file.
	/// </summary>
	private void PerformLoad()
	{
		initStructures();

		bool loadSuccess = false;

		if (!skipLoad)
		{ 
		    loadSuccess = Load();
		}

		if (!loadSuccess)
		{
			makeBackup();
			SetLanguage(Settings.SupportedLanguage.NOT_SELECTED);
			fullReset();
		}
		else
		{
			SetLanguage(settings.currentLanguage);
		}
	}

	/// <summary>
	/// Saves only when the value changes, then maps it to a TranslationHandler code; NOT_SELECTED
	/// falls back to English.
	/// </summary>
	public void SetLanguage(Settings.SupportedLanguage newLanguage)
	{
		if (settings.currentLanguage != newLanguage)
		{
			settings.currentLanguage = newLanguage;
			Save(); // Also save to file
		}

		switch (settings.currentLanguage)
		{
			case Settings.SupportedLanguage.NOT_SELECTED:
			case Settings.SupportedLanguage.EN:
				{
				TranslationHandler.getInstance().SetLanguage("en");
				}
				break;
			case Settings.SupportedLanguage.RU:
				{
					TranslationHandler.getInstance().SetLanguage("ru");
				}
				break;
		}
	}

	/// <summary>
	/// Allocates every table anew: ally 0 starts UNLOCKED_BASIC and the other seven LOCKED.
	/// Settings and Leaderboard are replaced, discarding any loaded values. The players array
	/// starts with nulls, so ResetPlayerData creates each player with the BASIC ship.
	/// </summary>
	public void initStructures()
	{
		// First index = Y-posed
		// Second index = X-posed
		// I.e. first = player, second = ally
		allyProgress = new short[9][];
		for (int i = 0; i < 9; i++)
		{
			allyProgress[i] = new short[9];
		}

		this.players = new PlayerDescriptor[MAX_PLAYER_AMOUNT];

		// Init structures:
		allyUnlockStatus = new AllyDescriptor.AllyUnlockStatus[8];
		allyUnlockStatus[0] = AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC;
		for (int i = 1; i < allyUnlockStatus.Length; i++)
			allyUnlockStatus[i] = AllyDescriptor.AllyUnlockStatus.LOCKED;

		// Init parts to unlock for each ship
		partsToUnlockShip = new short[7];
		for (int i = 0; i < 7; i++)
			partsToUnlockShip[i] = MAX_PARTS_TO_UNLOCK_SHIP[i];

		bulletProgresses = new BulletProgressHolder[MAX_PLAYER_AMOUNT];

		settings = new Settings();
		leaderboard = new Leaderboard();

		ResetPlayerData();
	}

	/// <summary>
	/// Above 0.995 the ally goes to KNOW_ALL from any tier; at 0.5 or more it rises to KNOW_MORE
	/// only from UNLOCKED_BASIC, so a LOCKED ally stays locked. Example: 10 of 20 phrases gives
	/// 0.5, so a basic ally becomes KNOW_MORE.
	/// </summary>
	private void checkUnlockAlly(AllyDescriptor.AType ally)
	{
		float progress = getCharacterUnlockPercentage(ally);
		if (progress > 0.995f)
		{
			allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_ALL;
		}
		else if (progress >= 0.5f && allyUnlockStatus[(int)ally] == AllyDescriptor.AllyUnlockStatus.UNLOCKED_BASIC)
		{
			allyUnlockStatus[(int)ally] = AllyDescriptor.AllyUnlockStatus.KNOW_MORE;
		}
	}

	/// <summary>
	/// Passing the same ally twice increments one cell by two.
	/// </summary>
	public void advanceAllyRelationships(AllyDescriptor.AType a1, AllyDescriptor.AType a2)
	{
		allyProgress[(int)a1][(int)a2]++;
		allyProgress[(int)a2][(int)a1]++;
		checkUnlockAlly(a1);
		checkUnlockAlly(a2);
	}

	/// <summary>
	/// Existing players are reset in place and bullet progress is replaced. The player count is
	/// forced to 1, and PrepareForGame sets the real count afterwards.
	/// </summary>
	public void ResetPlayerData(bool restart = false, bool easyMode = false)
	{
		for (int i = 0; i < players.Length; i++)
		{
			if (players[i] == null)
			{
				players[i] = new PlayerDescriptor(i, ShipDescriptor.SHIP_TYPE.BASIC);
			}
			else
			{
				players[i].Reset(restart, easyMode);
			}
			bulletProgresses[i] = new BulletProgressHolder();
		}

		currentPlayerAmount = 1; // Even on restart we need at least one player

		justDied[0].Clear();
		justDied[1].Clear();

	}

	/// <summary>
	/// Starts at 1.0, or 1.5 in EASY, and adds the pickup bonuses matching allyType; pickups count
	/// only when playerNum is below currentPlayerAmount. Example: EASY, PLAYER, with both bullet
	/// pickups gives 1.5 + 0.05 + 0.10 = 1.65. An OXELG_SAMURAI on the team at KNOW_MORE or above
	/// adds another 0.25.
	/// </summary>
	public float getDamageModifiers(int playerNum, AllyDescriptor.AType allyType)
	{
		float modifier = 1.0f;
		if (difficultyMode == Session.DIFFICULTY_MODE.EASY) modifier = 1.5f;
		if (playerNum >= 0 && playerNum < currentPlayerAmount)
		{
			if (allyType == AllyDescriptor.AType.GENTLEMAN_SNAKE)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_SNAKE_DAMAGE)) modifier += 0.25f;
			}
			else if (allyType == AllyDescriptor.AType.ALLIGATOR_PRIEST)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_PRIEST_DAMAGE)) modifier += 0.5f;
			}
			else if (allyType == AllyDescriptor.AType.PLAYER)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_I)) modifier += 0.05f;
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_BULLET_DAMAGE_II)) modifier += 0.10f;
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP)) modifier += 0.25f;
			}
			else if (allyType == AllyDescriptor.AType.HUMAN_VETERAN)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.JACK_DAMAGE_BOOST)) modifier += 0.5f;
			}
			else if (allyType == AllyDescriptor.AType.OXELG_SAMURAI)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OXELG_DAMAGE_BOOST)) modifier += 0.3f;
			}
			else if (allyType == AllyDescriptor.AType.OWL_BRUTE)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.OWL_DAMAGE_BOOST)) modifier += 0.25f;
			}
			else if (allyType == AllyDescriptor.AType.UNKILLABLE_GIRL)
			{
				if (players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.GIRL_DAMAGE_BOOST)) modifier += 0.4f;
			}
		}

		if (players[playerNum].currentAllies.Contains(AllyDescriptor.AType.OXELG_SAMURAI) && allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
			modifier += 0.25f;

		return modifier;
	}

	/// <summary>
	/// Returns 1.25 once UNKILLABLE_GIRL reaches KNOW_MORE, otherwise 1.0.
	/// </summary>
	public float GetHealBonus()
	{
		float modifier = 1.0f;
		if (allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
			modifier += 0.25f;

		return modifier;
	}

	public void RemoveAlly(int playerNum, AllyDescriptor.AType aType)
	{
		players[playerNum].currentAllies.Remove(aType);
		// When UNKILLABLE_GIRL is at KNOW_MORE or above, a removed UNKILLABLE_GIRL is not recorded
		// as dead.
		if (aType != AllyDescriptor.AType.UNKILLABLE_GIRL || allyUnlockStatus[(int)AllyDescriptor.AType.UNKILLABLE_GIRL] < AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
		{
			// justDied gets the entry only in EASY mode, while deadAllies, which isAllyInUse
			// reads, gets it in every mode.
			if (difficultyMode == Session.DIFFICULTY_MODE.EASY)
			{
				justDied[playerNum].Add(aType);
			}
			players[playerNum].deadAllies.Add(aType);
		}
	}

	public void AddPickUp(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
	{
		players[playerNum].selectedPickups.Add(pType);
	}

	public bool HasPickup(int playerNum, PickupDescriptor.PICKUP_TYPE pType)
	{
		return players[playerNum].selectedPickups.Contains(pType);
	}

	/// <summary>
	/// Order matters: ResetPlayerData sets the player count to 1, and the clamped count then
	/// overrides it. Example: 3 requested players become 2. Always returns true.
	/// </summary>
	public bool PrepareForGame(int numberOfPlayers, int levelNumber, bool restart = false, bool easyMode = false)
	{
		this.gameInProgress = false;

		currentScore = 0;
		comboFill = 0;
		comboMeter = 1;

		ResetPlayerData(restart, easyMode);
		this.currentPlayerAmount = Math.Min(numberOfPlayers, Session.MAX_PLAYER_AMOUNT);
		this.levelNum = levelNumber;

		return true;
	}

	/// <summary>
	/// Starts at index 1, so ally 0, which is unlocked by default, is not counted.
	/// </summary>
	public int getUnlockedAllyAmount()
	{
		int unlockedAmount = 0;

		for (int i = 1; i < allyUnlockStatus.Length; i++)
		{
			if (allyUnlockStatus[i] > AllyDescriptor.AllyUnlockStatus.LOCKED)
				unlockedAmount++;
		}
		
		return unlockedAmount;
	}

	public bool isAllyUnlocked(AllyDescriptor.AType aType)
	{
		return allyUnlockStatus[(int)aType] > AllyDescriptor.AllyUnlockStatus.LOCKED;
	}

	/// <summary>
	/// Returns every persistent field to defaults; because it calls initStructures, settings and
	/// the leaderboard are replaced too.
	/// </summary>
	public void fullReset()
	{
		initStructures();
		gameInProgress = false;

		for (int y = 0; y < allyProgress.Length; y++)
		{
			for (int x = 0; x < allyProgress.Length; x++)
			{
				allyProgress[y][x] = 0;
			}
		}

		for (int i = 0; i < 7; i++)
			partsToUnlockShip[i] = MAX_PARTS_TO_UNLOCK_SHIP[i];

		accumulatedUnlockExp = 0;
		currentUnlockableType = UnlockableDescriptor.UNLOCKABLE_TYPE.NONE;
	}

	/// <summary>
	/// A call made while saving is dropped, not queued. The loading indicator is shown around a
	/// synchronous write.
	/// </summary>
	public void Save(bool force = false)
	{
		if (saveInProgress)
		{
			return;
		}
		this.lastSaveTime = Time.realtimeSinceStartup;
		this.saveInProgress = true;
		
		LoadingIndicator.Show(TranslationHandler.Translate("saving"));

		SaveOnDesktop();
		
		LoadingIndicator.Hide();
	}

	/// <summary>
	/// Field order here is the save format and must match LoadData read for read. Run state follows
	/// only when gameInProgress is true, with currentPlayerAmount player records. Closing the
	/// writer also closes its FileStream.
	/// </summary>
	private void WriteGameData(BinaryWriter writer)
	{
		writer.Write(CURRENT_SAVE_FILE_VERSION);

		// The TranslationHandler code string is written here, separate from
		// settings.currentLanguage, which Settings writes as a short.
		writer.Write(TranslationHandler.getInstance().language);

		settings.Save(writer);

		for (int i = 0; i < allyUnlockStatus.Length; i++)
			writer.Write((short)allyUnlockStatus[i]);

		for (int i = 0; i < allyProgress.Length; i++)
		{
			for (int j = 0; j < allyProgress.Length; j++)
				writer.Write(allyProgress[i][j]);
		}

		for (int i = 0; i < partsToUnlockShip.Length; i++)
			writer.Write(partsToUnlockShip[i]);

		writer.Write((byte)difficultyMode);
		writer.Write(accumulatedUnlockExp);
		writer.Write((byte)currentUnlockableType);

		leaderboard.Save(writer);

		writer.Write(gameInProgress);
		if (gameInProgress)
		{
			writer.Write(currentPlayerAmount);
			writer.Write(levelNum);
			writer.Write(currentScore);
			writer.Write(comboMeter);
			writer.Write(comboFill);

			for (int i = 0; i < currentPlayerAmount; i++)
			{
				players[i].Save(writer);
			}
		}

		writer.Close();
	}

	/// <summary>
	/// Copies the current file to ".old", overwriting any earlier copy. A failed copy, such as on
	/// the first save when no file exists, is only logged. FileMode.Create then truncates the save
	/// file.
	/// </summary>
	private void SaveOnDesktop()
	{
		try
		{
		  File.Copy(GetFileSavePath(), GetFileSavePath() + ".old", true);
		}	
		catch (Exception)
		{
		    Debug.Log("Could not make file backup to path: " + GetFileSavePath() + ".old");
		}
		try
		{
			BinaryWriter writer = new BinaryWriter(new FileStream(GetFileSavePath(), FileMode.Create), Encoding.UTF8);
			this.WriteGameData(writer);
			saveInProgress = false;
		}
		catch (Exception e)
		{
			Debug.Log(e);
			saveInProgress = false;
		}
	}

	/// <summary>
	/// Uses the first unused index: if "session.sav1.bak" exists, the copy goes to
	/// "session.sav2.bak", so earlier backups are never overwritten.
	/// </summary>
	private void makeBackup()
	{
		if (hasSaveFile())
		{
			int backupInd = 1;
			const string backupFileExt = ".bak";

			while (File.Exists(GetFileSavePath() + backupInd.ToString() + backupFileExt))
				backupInd++;

			File.Copy(GetFileSavePath(), GetFileSavePath() + backupInd.ToString() + backupFileExt);
		}
	}

	public bool isSaving()
	{
		return saveInProgress;
	}

	private bool LoadData(BinaryReader reader)
	{
		loadedSaveVer = reader.ReadInt32();
		string language = reader.ReadString();

		settings.Load(reader, this.loadedSaveVer);

		// Files below EXTRA_ALLIES store only entries 0 to 3; later entries become LOCKED without
		// consuming bytes.
		for (int i = 0; i < allyUnlockStatus.Length; i++)
		{
			if (this.loadedSaveVer < Version.EXTRA_ALLIES && i > 3)
			{ // Old format - no allies beyond index 3
				allyUnlockStatus[i] = AllyDescriptor.AllyUnlockStatus.LOCKED;
			}
			else
			{
				allyUnlockStatus[i] = (AllyDescriptor.AllyUnlockStatus)reader.ReadInt16();
			}
		}

		// Old files hold a 5x5 block read row by row; cells outside it are zeroed without reading.
		for (int i = 0; i < allyProgress.Length; i++)
		{
			for (int j = 0; j < allyProgress.Length; j++)
			{
				if (this.loadedSaveVer < Version.EXTRA_ALLIES)
				{
					if (i > 4 || j > 4)
					{
						allyProgress[i][j] = 0;
						continue;
					}
				}
				allyProgress[i][j] = reader.ReadInt16();
			}
		}

		// Older files keep the defaults initStructures put in partsToUnlockShip.
		if (this.loadedSaveVer >= Version.SHIP_UNLOCKS) { 
			for (int i = 0; i < partsToUnlockShip.Length; i++)
				partsToUnlockShip[i] = reader.ReadInt16();
		}

		difficultyMode = (DIFFICULTY_MODE)reader.ReadByte();
		accumulatedUnlockExp = reader.ReadUInt64();
		currentUnlockableType = (UnlockableDescriptor.UNLOCKABLE_TYPE)reader.ReadByte();
		leaderboard.Load(reader, this.loadedSaveVer);

		if (this.loadedSaveVer >= Version.RUN_PROGRESS_SAVE)
		{
			gameInProgress = reader.ReadBoolean();
			if (gameInProgress)
			{
				currentPlayerAmount = reader.ReadInt32();
				levelNum = reader.ReadInt32();

				currentScore = reader.ReadUInt64();
				comboMeter = reader.ReadUInt64();
				comboFill = reader.ReadSingle();

				// Players already exist from initStructures, so each record is loaded into the
				// existing object.
				for (int i = 0; i < currentPlayerAmount; i++)
				{
					players[i].Load(reader, this.loadedSaveVer);
				}
			}
		}
		else
		{
			gameInProgress = false;
		}

		// The stored string changes the translation here only when it is "en"; PerformLoad then
		// applies settings.currentLanguage.
		if (String.IsNullOrEmpty(language)) 
			language = "en";
		
		if (language == "en") 
			TranslationHandler.getInstance().SetLanguage("en");

		reader.Close();
		// Reached only when every read succeeded; any read error throws to LoadDesktop.
		return true;
	}

	bool LoadSwitch()
	{
		return false;
	}

	/// <summary>
	/// Returns false when no file exists, so a first launch takes the backup path, which does
	/// nothing then, and resets.
	/// </summary>
	bool LoadDesktop()
	{

		try
		{
			if (hasSaveFile())
			{
				// Any read error, including a truncated file, lands in the catch, returns false
				// and triggers the backup and reset; the file is closed before either.
				using (BinaryReader reader = new BinaryReader(new FileStream(GetFileSavePath(), FileMode.Open)))
				{
					return LoadData(reader);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Game loading error!" + ex.Message + "\n" + ex.StackTrace);
			Debug.Log(ex.Message);
		}
		return false;
	}

	bool Load()
	{
		return LoadDesktop();
	}

	private bool hasSaveFile()
	{

		return File.Exists(GetFileSavePath());
	}
	
	public static string GetFileSavePath()
	{
		return SAVE_FILE_PATH;
	}

	/// <summary>
	/// Saves before quitting so the current state and any run in progress are written.
	/// </summary>
	public static void Quit()
	{
		getInstance().Save();
		Application.Quit();
	}

	public void AddToUnlockScore(ulong score)
	{
		// Unlocks advance one type at a time until UNLOCKABLE_AMOUNT is reached; after that experience is kept
		// at zero.
		if (currentUnlockableType < UnlockableDescriptor.UNLOCKABLE_TYPE.UNLOCKABLE_AMOUNT)
		{
			accumulatedUnlockExp += score;
			// The comparison is strict and only one step happens per call. Example: with a
			// threshold of 1000 and 900 stored, adding 200 gives 1100, which advances the type and
			// discards the extra 100.
			if (accumulatedUnlockExp > UnlockableDescriptor.getNextUnlockableExp(this.currentUnlockableType))
			{
				currentUnlockableType++;
				accumulatedUnlockExp = 0;
			}
		}
		else
		{
			accumulatedUnlockExp = 0;
		}
	}

	/// <summary>
	/// The leaderboard entry is named after player 0's ship, and the same score then counts toward
	/// unlock experience.
	/// </summary>
	public void WriteDownScore()
	{
		leaderboard.Add(ShipDescriptor.GAME_SHIPS[players[0].selectedShip].name, currentScore);
		AddToUnlockScore(currentScore);
	}

	/**
	 * Check if the character is currently in the team.
	 */
	public bool isAllyInTeam(AllyDescriptor.AType aType)
	{
		// Any count other than 1 checks both players.
		if (currentPlayerAmount == 1)
		{
			return players[0].currentAllies.Contains(aType);
		}
		else
		{
			return players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType);
		}
	}
	
	/**
	 * Checks whether the ally is currently in the team or previously sacrificed
	 */
	public bool isAllyInUse(AllyDescriptor.AType aType)
	{
		// Counts both sacrificed and present allies, so a dead ally stays in use for the rest of
		// the run.
		if(currentPlayerAmount == 1)
		{
			return players[0].deadAllies.Contains(aType) || players[0].currentAllies.Contains(aType);
		}
		else
		{
			return players[0].deadAllies.Contains(aType) || players[1].deadAllies.Contains(aType) || players[0].currentAllies.Contains(aType) || players[1].currentAllies.Contains(aType);
		}
	}

	public bool isShipinUse(ShipDescriptor.SHIP_TYPE sType)
	{
		// With more than one player a ship is in use if either player selected it.
		if (currentPlayerAmount == 1)
		{
			return players[0].selectedShip == sType;
		}
		else
		{
			return players[0].selectedShip == sType || players[1].selectedShip == sType;
		}
	}

	public float getCharacterUnlockPercentage(AllyDescriptor.AType ally)
	{
		// Sums the character's row of allyProgress and divides by its total phrase count. Example:
		// 5 points of 20 gives 0.25. With a total of zero, float division gives NaN for zero
		// points and infinity otherwise.
		int maxPoints = ConversationManager.getInstance().getCharacterTotalPhraseAmount(ally);
		int curPoints = 0;

		for (int i = 0; i < allyProgress[(int)ally].Length; i++)
			curPoints += allyProgress[(int)ally][i];

		return (float)curPoints / (float)maxPoints;
	}

	public void Unmount()
	{
	}
}
