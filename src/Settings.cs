/*
 * Holds player-facing options and serializes them inside the session save. Save writes every field
 * unconditionally, while Load takes the file's version and reads only fields present since that
 * version, leaving defaults for the rest. Session writes and reads this block at the same stream
 * position, so field order here is part of the save format.
 */
using System;
using System.IO;
using UnityEngine;
using TMPro;

public class Settings
{
	/// <summary>
	/// Stored as a short; Session.SetLanguage treats NOT_SELECTED as English.
	/// </summary>
	public enum SupportedLanguage : short
	{
		NOT_SELECTED = 0,
		EN = 1,
		RU = 2
	}

	public static string SCREEN_SHAKE_STR_OFF = "generic_disabled";
	public const string SCREEN_SHAKE_STR_FORMAT = "F0%";

	public bool isFullscreen = false;
	public int screenW;
	public int screenH;
	public bool musicOn = true;
	public bool soundOn = true;
	public float soundVolume = 0.25f; 
	public float musicVolume = 0.15f;
	public bool screenshakeEnabled = true;
	public float screenshakeAmount = 0.75f;
	public bool playTutorial = true;

	public bool[] controlAcceleration;
	public bool[] gamepadStickLimitsMovement;
	public float[] vibrationAmount;
	public short dialogueDuration = 1;
	public bool skipDeathAnim = false;
	public bool skipPlotConversations = false;
	public bool accessibilityMode = false;
	public bool dialogueSlowdown = true;

	public SupportedLanguage currentLanguage;

	/// <summary>
	/// Starts from the live screen mode and resolution, with two control entries, one per player.
	/// </summary>
	public Settings()
	{
		this.isFullscreen = Screen.fullScreen;
		this.screenW = Screen.currentResolution.width;
		this.screenH = Screen.currentResolution.height;

		controlAcceleration = new bool[2];
		gamepadStickLimitsMovement = new bool[2];
		vibrationAmount = new float[2];

		currentLanguage = SupportedLanguage.NOT_SELECTED;

		for (int i = 0; i < 2; i++)
		{
			controlAcceleration[i] = false;
			gamepadStickLimitsMovement[i] = true;
			vibrationAmount[i] = 1.0f;
		}
	}

	public void Load(BinaryReader reader, int saveVer)
	{
		this.musicOn = reader.ReadBoolean();
		this.musicVolume = reader.ReadSingle();

		this.soundOn = reader.ReadBoolean();
		this.soundVolume = reader.ReadSingle();

		this.isFullscreen = reader.ReadBoolean();
		this.screenW = reader.ReadInt32();
		this.screenH = reader.ReadInt32();
		// Non-positive dimensions from the file fall back to 1920x1080.
		if (screenW <= 0 || screenH <= 0)
		{
			screenW = 1920;
			screenH = 1080;
		}

		this.screenshakeEnabled = reader.ReadBoolean();
		this.screenshakeAmount = reader.ReadSingle();
		this.playTutorial = reader.ReadBoolean();

		for (int i = 0; i < 2; i++)
		{
			controlAcceleration[i] = reader.ReadBoolean();
			gamepadStickLimitsMovement[i] = reader.ReadBoolean();
			// Files older than EXTRA_SETTINGS have no vibration value, so it stays at full
			// strength.
			if (saveVer >= Session.Version.EXTRA_SETTINGS) vibrationAmount[i] = reader.ReadSingle();
			else vibrationAmount[i] = 1.0f;
		}

		if (saveVer >= Session.Version.EXTRA_SETTINGS)
		{
			dialogueDuration = reader.ReadInt16();
		}
		else
		{
			dialogueDuration = 1;
		}

		skipDeathAnim = reader.ReadBoolean();

		// For older files currentLanguage keeps its existing value, NOT_SELECTED for a fresh
		// Settings.
		if (saveVer >= Session.Version.LANGUAGE_SUPPORT)
		{
			currentLanguage = (SupportedLanguage)reader.ReadInt16();
		}

		if (saveVer >= Session.Version.DIALOGUE_SLOWDOWN)
		{
			dialogueSlowdown = reader.ReadBoolean();
		}

		if (saveVer >= Session.Version.ACCESSIBILITY_MODE)
		{
			accessibilityMode = reader.ReadBoolean();
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(musicOn);
		writer.Write(musicVolume);

		writer.Write(soundOn);
		writer.Write(soundVolume);

		writer.Write(isFullscreen);
		// We care about the fullscreen resolution, but how about windowed?
		if (isFullscreen)
			writer.Write(screenW);
		else
			writer.Write(Screen.width);

		// In windowed mode the live Screen width and height are written instead of the stored
		// fields, so a reload picks up the current window size.
		if (isFullscreen)
			writer.Write(screenH);
		else
			writer.Write(Screen.height);

		writer.Write(screenshakeEnabled);
		writer.Write(screenshakeAmount);

		writer.Write(playTutorial);

		for (int i = 0; i < 2; i++)
		{
			writer.Write(controlAcceleration[i]);
			writer.Write(gamepadStickLimitsMovement[i]);
			writer.Write(vibrationAmount[i]);
		}

		writer.Write(dialogueDuration);
		writer.Write(skipDeathAnim);
		// Written as a short to match ReadInt16 in Load.
		writer.Write((short)currentLanguage);

		writer.Write(dialogueSlowdown);
		writer.Write(accessibilityMode);
	}
}
