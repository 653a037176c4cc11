using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial: the robot asks for one thing at a time (move, shoot, change formation, use the
/// special, collect the pickup) and wavesLeft counts the steps left. At the end the tutorial
/// setting is turned off and the next level loads with levelNum unchanged, so level 1 follows.
/// bossSpawned stays false, so MasterLevelManager never loads on its own here.
/// </summary>
public class TutorialLevelManager : GenericLevelManager
{
	private static readonly string[] STEP_LINES = { "tutorial_move", "tutorial_shoot", "tutorial_formation", "tutorial_special", "tutorial_collect" };
	private const int TARGET_AMOUNT = 3;
	private const float MOVE_DISTANCE = 50f;

	private bool stepStarted;
	private int targetsDown;
	private Vector3[] startPositions;

	private void Awake()
	{
		session = Session.getInstance();
		wavesLeft = levelWaveAmount = STEP_LINES.Length;
	}

	private void Start()
	{
		base.Start();
		MusicHolder.instance.PlayRandomSoundtrack();
	}

	public void Update()
	{
		if (masterLevelManager.showingDialogs || wavesLeft <= 0)
			return;

		int step = STEP_LINES.Length - wavesLeft;
		if (!stepStarted)
		{
			stepStarted = true;
			StartStep(step);
		}
		else if (StepDone(step))
		{
			stepStarted = false;
			wavesLeft--;
			if (wavesLeft == 0)
			{
				session.settings.playTutorial = false;
				// GoToNextLevel saves the session, the setting with it, and loads the battle scene.
				StartCoroutine(masterLevelManager.bonusHandler.GoToNextLevel());
			}
		}
	}

	private void StartStep(int step)
	{
		eventManager.StartConversation(new ConversationManager.Converastion(new ConversationManager.ConversationLine[]{
			new ConversationManager.ConversationLine("robo_name", "robo_normal", STEP_LINES[step])
		}));

		switch (step)
		{
			case 0:
				startPositions = new Vector3[masterLevelManager.playerShips.Length];
				for (int p = 0; p < startPositions.Length; p++)
					startPositions[p] = masterLevelManager.playerShips[p].transform.position;
				break;

			case 1:
				targetsDown = 0;
				SpawnTargets();
				break;

			case 2:
				// A formation change counts only with followers, so a player without allies gets
				// two tutorial wingmen.
				for (int p = 0; p < masterLevelManager.playerShips.Length; p++)
				{
					if (!eventManager.playerDied[p] && masterLevelManager.allies[p].Count == 1)
					{
						for (int i = 0; i < 2; i++)
						{
							masterLevelManager.InstantiateAlly(p, AllyDescriptor.AType.TUTORIAL, masterLevelManager.allyPositions[ShipControls.RepositionStage.MIDDLE_POSITION][i], masterLevelManager.playerShips[p].GetComponent<ShipControls>());
						}
					}
				}
				masterLevelManager.resetFormationIndicator();
				break;

			case 3:
				masterLevelManager.resetSpecialIndicator();
				break;

			default:
				masterLevelManager.resetPickupStatus();
				List<PickupDescriptor.PICKUP_TYPE> pickups = new List<PickupDescriptor.PICKUP_TYPE> { PickupDescriptor.PICKUP_TYPE.TUTORIAL_END };
				masterLevelManager.bonusHandler.CreateLevelAwardPrefab(0f, 0f, ref pickups);
				break;
		}
	}

	private bool StepDone(int step)
	{
		switch (step)
		{
			case 0:
				for (int p = 0; p < startPositions.Length; p++)
				{
					if (Vector3.Distance(startPositions[p], masterLevelManager.playerShips[p].transform.position) > MOVE_DISTANCE)
						return true;
				}
				return false;

			case 1:
				// Targets that fly off unharmed come back until enough are shot down.
				if (targetsDown < TARGET_AMOUNT && masterLevelManager.smallUnits == 0)
					SpawnTargets();
				return targetsDown >= TARGET_AMOUNT;

			case 2:
				return masterLevelManager.changedFormation();

			case 3:
				return masterLevelManager.usedSpecial();

			default:
				return masterLevelManager.collectedPickups();
		}
	}

	private void SpawnTargets()
	{
		for (int i = 0; i < TARGET_AMOUNT; i++)
		{
			GameObject target = IxnenexPoolManager.Create(masterLevelManager.basicFighterPrefab, new Vector3(400f, (i - 1) * 80f), Quaternion.Euler(0, 0, 90));
			MasterLevelManager.InitSpawnedEnemy(target);
			StraightEnemyMovement move = target.GetComponent<StraightEnemyMovement>();
			move.Init(0, 1, 60, 0, true);
			move.unitHandler.deathCallbacks.Add(TargetDown);
		}
	}

	private void TargetDown(GameObject target)
	{
		targetsDown++;
	}
}
