/*
 * Reads one player's input each frame and turns it into movement, firing, formation changes,
 * pickup use, the ship's special and pause. Init must run first, since it supplies the Session
 * that Update reads, the Rewired player, the starting engine scale and the formation callback.
 * Update adds a small wobble, moves the ship, clamps it inside padded camera bounds and sizes the
 * engine flame from speedSum, and OnRenderObject takes the wobble back. Movement is by stick (with
 * an optional acceleration ramp) or toward the mouse in accessibility mode. Weapons and ship
 * scripts plug in through the fire list, the turn lists and onSpecialButtonPressed.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class ShipControls : MonoBehaviour
{
    private const float BASE_PLAYER_ROTATION = -90;

    /// <summary>
    /// Holds the direction last held on each axis (−1, 0 or 1). The movement methods compare it
    /// with the new input to tell when to restart the acceleration ramp.
    /// </summary>
    float accelerationDX = 0;
    float accelerationDY = 0;

    /// <summary>
    /// Weapons register here. Every callback is invoked on every frame the fire button is held, not
    /// just once per press.
    /// </summary>
    List<onShipFire> fireControls = new List<onShipFire>();

    Vector3 targetPos = Vector3.zero;
    public float maxSpeed = 300;
    public float ACCELERATION_TIME = 0.5f;

    float lifetime = 0;

    [HideInInspector] public bool canControl = true;

    public delegate void OnDirectionChange();
    /// <summary>
    /// These lists are driven only by vertical input, and only when acceleration is on. They are
    /// invoked on every frame the state lasts, not only when it changes.
    /// </summary>
    public List<OnDirectionChange> onLeftTurn = new List<OnDirectionChange>();
    public List<OnDirectionChange> onRightTurn = new List<OnDirectionChange>();
    public List<OnDirectionChange> onNoTurn = new List<OnDirectionChange>();


    /// <summary>
    /// This offset is added to the position in Update and subtracted in OnRenderObject. The bob is
    /// therefore seen on screen but does not build up in the ship's position.
    /// </summary>
    Vector3 artisticShiftVector = Vector3.zero;

    public delegate void OnSpecial();
    /// <summary>
    /// Holds a single delegate, which each ship script assigns with = rather than +=, so the last
    /// one assigned is the one called.
    /// </summary>
    public OnSpecial onSpecialButtonPressed;

    /// <summary>
    /// Seconds since the bounds were last refreshed; Update refreshes them once this passes 2.
    /// </summary>
    float lastBoundCheck = 10;

    Session session;
    public int playerNum = 0;
    public Player inputHandler = null;
    public WeaponPickup activePickup = null;

    Vector3 engineScale;
    /// <summary>
    /// Disabled ships report a scale of one, so the flame does not shrink to the idle 0.3 while
    /// control is off.
    /// </summary>
    public Vector3 getEngineScale()
    {
        if (canControl)
        {
            return engineScale;
        }
        else
        {
            return Vector3.one;
        }
    }

    public enum RepositionStage { ARRANGED_IN_HORIZONTAL_LINE, MIDDLE_POSITION, ARRANGED_IN_VERTICAL_LINE };

    RepositionStage currentStage = RepositionStage.MIDDLE_POSITION;

    public delegate void OnReposition(RepositionStage stage, ShipControls controls);
    /// <summary>
    /// Called with each new formation stage. While it is null, the reposition button only advances
    /// the cheat combo.
    /// </summary>
    OnReposition repositionCallback;

    public bool repositionInProgress = false;

    /// <summary>
    /// Must run before the first Update: session is only set here, and Update reads
    /// session.settings on every controllable frame. The engine starts at the idle scale and the
    /// formation at MIDDLE_POSITION.
    /// </summary>
    public void Init(int playerNum, OnReposition _repositionCallback)
    {
        session = Session.getInstance();

        engineScale = new Vector3(MIN_ENGINE_SCALE, MIN_ENGINE_SCALE, 1);

        inputHandler = ReInput.players.GetPlayer(playerNum);

        currentStage = RepositionStage.MIDDLE_POSITION;
        this.playerNum = playerNum;
        this.repositionCallback = _repositionCallback;
    }

    public void SetPickup(WeaponPickup _currentPickup)
    {
        // The previous pickup is told it is no longer active before being replaced. Passing null
        // just clears it.
        if (activePickup != null)
        {
            activePickup.MarkPickupAsActive(this, false);
        }
        activePickup = _currentPickup;
        if (activePickup != null && activePickup.gameObject != null && activePickup.transform != null)
        {
            activePickup.MarkPickupAsActive(this, true);
        }
    }

    /// <summary>
    /// Only the first WeaponRegistrator among the children is removed. It is deactivated first
    /// because Destroy only takes effect at the end of the frame.
    /// </summary>
    public void ClearWeapons()
    {
        if (transform.GetComponentInChildren<WeaponRegistrator>() != null)
        {
            Component weapon = transform.GetComponentInChildren<WeaponRegistrator>();
            weapon.gameObject.SetActive(false);
            Destroy(weapon.gameObject);
        }
    }

    Vector3 movementVector = Vector3.zero;

    Bounds cameraBounds;

    const float CAMERA_BORDER_PADDING = 15;
    const float MIN_ENGINE_SCALE = 0.3f;
    int cheatComboIndex = 0;
    /// <summary>
    /// Reposition, Reposition, Pickup, Pickup, Reposition, Pickup. A wrong button resets the index
    /// to 0, and so does firing.
    /// </summary>
    static int[] sequence = new int[] { 0, 0, 1, 1, 0, 1 }; // 0 is Reposition button, 1 is repair.

    Damageable mainShipComponent;

    void Start()
    {
        RefreshBounds();
        inputHandler = ReInput.players.GetPlayer(playerNum);
        mainShipComponent = GetComponent<Damageable>();
        // Random.Range with ints excludes the upper bound, giving a start phase of 1 to 6 so each
        // ship bobs out of step.
        lifetime = Random.Range(1, 7);
    }

    void RefreshBounds()
    {
        // Each side of the orthographic view is pulled in by 15 units; for example, a view
        // spanning x from −400 to 400 clamps the ship to −385 to 385.
        cameraBounds = Camera.main.OrthographicBounds();
        cameraBounds.min = cameraBounds.min + new Vector3(CAMERA_BORDER_PADDING, CAMERA_BORDER_PADDING);
        cameraBounds.max = cameraBounds.max - new Vector3(CAMERA_BORDER_PADDING, CAMERA_BORDER_PADDING);
        lastBoundCheck = 0;
    }

    void CreateMovementVector()
    {
        // Only a magnitude per axis is produced here (0, |tilt| or 1); the sign comes from the
        // axis reads in the movement methods.
        float ax = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(playerNum));
        if (Mathf.Abs(ax) > PlayerInputAxes.DEAD_ZONE)
        {
            if (!session.settings.gamepadStickLimitsMovement[playerNum])
            {
                ax = 1;
            }
            else
            {
                ax = Mathf.Abs(ax);
            }
        }
        else
        {
            ax = 0;
        }

        float ay = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(playerNum));
        if (Mathf.Abs(ay) > PlayerInputAxes.DEAD_ZONE)
        {
            if (!session.settings.gamepadStickLimitsMovement[playerNum])
            {
                ay = 1;
            }
            else
            {
                ay = Mathf.Abs(ay);
            }
        }
        else
        {
            ay = 0;
        }

        if (session.settings.accessibilityMode)
        {
            // The mouse target keeps the ship's own z, so MoveTowards only moves it in the plane.
            targetPos = Camera.main.ScreenToWorldPoint(ReInput.controllers.Mouse.screenPosition);
            targetPos = new Vector3(targetPos.x, targetPos.y, transform.position.z);
        }

        movementVector = new Vector3(ax, ay);
        // Stops diagonals from being faster. Full tilt on both axes gives (1, 1), length 1.41,
        // clamped to length 1 as (0.71, 0.71). Tilts of 0.3 and 0.4 give length 0.5, under the 0.7
        // limit, so they stay as they are.
        movementVector = Vector3.ClampMagnitude(movementVector, Mathf.Min(ax + ay, 1));
    }

    void Update()
    {
        // This runs even while dead or disabled, so the bounds stay current for EnableControl and
        // CheckBorders.
        lastBoundCheck += Time.deltaTime;
        if (lastBoundCheck > 2)
        {
            RefreshBounds();
        }

        // This early return also skips the pause check at the end, so a dead or disabled ship
        // cannot toggle pause.
        if (mainShipComponent.isDead || !canControl)
        {
            // No wobble was added this frame, so OnRenderObject must take none back.
            artisticShiftVector = Vector3.zero;
            return;
        }

        if (!MasterLevelManager.activeManager.paused)
        {
            lifetime += Time.deltaTime;

            // The ship bobs ±0.5 units in x and ±0.25 in y, at different rates so it traces a
            // loose loop.
            artisticShiftVector = new Vector3(0.5f * Mathf.Sin(lifetime * 2), 0.25f * Mathf.Cos(lifetime * 3));
            transform.position += artisticShiftVector;

            // Reset each frame, then added to by the movement methods before the engine scale is
            // read.
            speedSum = 0;
            CreateMovementVector();

            if (!session.settings.accessibilityMode)
            {
                ProcessHorizontalMovement(Time.deltaTime);
                ProcessVerticalMovement(Time.deltaTime);
            }
            else
            {
                // Moves at most one frame's distance at the current max speed, landing exactly on
                // the cursor once it is within reach.
                Vector3 newpos = Vector3.MoveTowards(transform.position, targetPos, getMaxSpeed() * Time.deltaTime);
                // Full speed while the cursor is farther than one frame's flight.
                if (Vector3.Distance(transform.position, targetPos) > getMaxSpeed() * Time.deltaTime)
                    speedSum = 1;
                transform.position = newpos;
            }

            // Runs after all movement so that no path, stick or mouse, can leave the padded view.
            CheckBorders();



            // speedSum adds the acceleration ramps (or, without acceleration, the tilts) of both
            // axes, from 0 to 2. It is clamped to 0.3–1 for the engine flame size.
            float targetEngineScale = Mathf.Max(MIN_ENGINE_SCALE, Mathf.Min(1, speedSum));
            engineScale = new Vector3(targetEngineScale, targetEngineScale);

            // GetButton, not GetButtonDown, so held fire calls every weapon each frame.
            if (inputHandler.GetButton(PlayerInputAxes.GetFireButtonName(playerNum)) ||
                (session.settings.accessibilityMode && ReInput.controllers.Mouse.GetButton(0)))
            {
                cheatComboIndex = 0;
                for (int i = 0; i < fireControls.Count; i++)
                {
                    fireControls[i]();
                }
            }

            if (inputHandler.GetButtonDown(PlayerInputAxes.GetFormationChangeButton(playerNum)) ||
                (session.settings.accessibilityMode && ReInput.controllers.Mouse.GetButtonDown(2)))
            {
                // Reposition is correct at combo positions 0, 1 and 4; anywhere else it sends the
                // combo back to 0.
                if (sequence[cheatComboIndex] == 0) // If we press Reposition button on position 0
                {
                    cheatComboIndex++; 
                }
                else
                {
                    cheatComboIndex = 0; // Reset
                }

                // Skipped while a formation change is still running, so presses during it only
                // affect the combo.
                if (!repositionInProgress && this.repositionCallback != null)
                {
                    RepositionFleet();
                }
            }

            if (inputHandler.GetButtonDown(PlayerInputAxes.GetPickupButton(playerNum)))
            {
                if (sequence[cheatComboIndex] == 1) // If we press Pickup button on position 1
                {
                    cheatComboIndex++;
                    // The index reaches 6 only here, on the final Pickup press, so the sequence is
                    // never read past its end.
                    if (cheatComboIndex >= sequence.Length)
                    {
                        // (test) repair 10hp if the full combo is used.
                        mainShipComponent.AdjustHp(10);
                        cheatComboIndex = 0; // Reset
                    }
                }
                else
                {
                    cheatComboIndex = 0; // Reset
                }

                if (activePickup != null && activePickup.gameObject != null) { activePickup.OnPickupApproved(this); }
            }

            // In accessibility mode the current pickup is accepted every frame without a button
            // press.
            if (session.settings.accessibilityMode && activePickup != null && activePickup.gameObject != null)
            {
                activePickup.OnPickupApproved(this);
            }

            if (inputHandler.GetButtonDown(PlayerInputAxes.GetSpecialButtonName(playerNum)) ||
                (session.settings.accessibilityMode && ReInput.controllers.Mouse.GetButtonDown(1)))
            {
                if (onSpecialButtonPressed != null)
                {
                    onSpecialButtonPressed();
                }
            }
        }
        else
        {
            artisticShiftVector = Vector3.zero;
        }

        // Checked even while paused, so the same button can unpause.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName(playerNum)))
        {
            MasterLevelManager.activeManager.togglePause(playerNum);
        }
    }

    void RepositionFleet()
    {
        // The stage goes MIDDLE_POSITION → ARRANGED_IN_HORIZONTAL_LINE → MIDDLE_POSITION, and
        // ARRANGED_IN_VERTICAL_LINE also goes to the horizontal line. The callback receives the
        // new stage.
        if (currentStage == RepositionStage.MIDDLE_POSITION)
        {
            currentStage = RepositionStage.ARRANGED_IN_HORIZONTAL_LINE;
        }
        else if (currentStage == RepositionStage.ARRANGED_IN_VERTICAL_LINE)
        {
            currentStage = RepositionStage.ARRANGED_IN_HORIZONTAL_LINE;
        }
        else if (currentStage == RepositionStage.ARRANGED_IN_HORIZONTAL_LINE)
        {
            currentStage = RepositionStage.MIDDLE_POSITION;
        }

        repositionCallback(currentStage, this);
    }

    void FixedUpdate()
    {
    }

    void ProcessHorizontalMovement(float delta)
    {
        float ax = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis(playerNum));

        if (session.settings.controlAcceleration[playerNum])
        {
            if (Mathf.Abs(ax) > 0.1)
            {
                float sign = Mathf.Sign(ax);

                // The ramp restarts from zero when the axis was idle or the direction has just
                // reversed. Holding one way keeps it growing.
                if (Mathf.Abs(accelerationDX) < 0.1 || (accelerationDX < -0.1 && sign > 0.1) || (accelerationDX > 0.1 && sign < -0.1))
                {
                    accelerationXStart = 0;
                }

                accelerationDX = sign;
                accelerationXStart += delta;
            }
            else
            {
                accelerationXStart = 0;
                accelerationDX = 0;
            }

            if (Mathf.Abs(accelerationDX) > 0.1)
            {
                // The ramp fraction caps at 1. With ACCELERATION_TIME 0.5, holding for 0.25 s
                // gives 0.5, so the ship moves at half its max speed that frame.
                float percentage = Mathf.Min(accelerationXStart / ACCELERATION_TIME, 1);
                speedSum += percentage;
                // movementVector.x is a non-negative magnitude and accelerationDX gives the
                // direction. Movement needs the tilt to pass both this 0.1 test and
                // PlayerInputAxes.DEAD_ZONE.
                transform.position += new Vector3(getMaxSpeed() * delta * movementVector.x * accelerationDX * percentage, 0);
            }
        }
        else
        {
            if (Mathf.Abs(ax) > 0.1)
            {
                if (!session.settings.gamepadStickLimitsMovement[playerNum])
                {
                    // Without the limit, any tilt beyond 0.1 counts as full speed. With it, the
                    // tilt is used twice, so a 0.5 tilt on one axis moves at 0.5 × 0.5 = 0.25 of
                    // max speed.
                    ax = Mathf.Sign(ax);
                }
                // Without the ramp the flame follows the tilt at once.
                speedSum += Mathf.Abs(ax);
                transform.position += new Vector3(getMaxSpeed() * ax * movementVector.x * delta, 0);
            }
        }
    }

    float accelerationXStart = 0;
    float speedSum = 0;
    float accelerationYStart = 0;
    void ProcessVerticalMovement(float delta)
    {
        float ay = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis(playerNum));

        if (session.settings.controlAcceleration[playerNum])
        {
            if (Mathf.Abs(ay) > 0.1)
            {
                float sign = Mathf.Sign(ay);

                // As in the horizontal method, this restarts the ramp when idle or reversing.
                // Steady input in one direction keeps accumulating.
                if (Mathf.Abs(accelerationDY) < 0.1 || (accelerationDY < 0.1 && sign > 0.1) || (accelerationDY > 0.1 && sign < -0.1))
                {
                    accelerationYStart = 0;
                }

                accelerationDY = sign;

                accelerationYStart += delta;

                // Positive vertical input calls the left-turn list and negative calls the
                // right-turn list. No vertical input calls the no-turn list below.
                if (sign > 0 && onLeftTurn.Count > 0)
                {
                    foreach (OnDirectionChange o in onLeftTurn)
                    {
                        o();
                    }
                }
                else if (sign < 0 && onRightTurn.Count > 0)
                {
                    foreach (OnDirectionChange o in onRightTurn)
                    {
                        o();
                    }
                }
            }
            else
            {
                if (onNoTurn.Count > 0)
                {
                    foreach (OnDirectionChange o in onNoTurn)
                    {
                        o();
                    }
                }
                accelerationYStart = 0;
                accelerationDY = 0;
            }

            if (Mathf.Abs(accelerationDY) > 0.1)
            {
                float percentage = Mathf.Min(accelerationYStart / ACCELERATION_TIME, 1);
                speedSum += percentage;
                transform.position += new Vector3(0, getMaxSpeed() * delta * movementVector.y * accelerationDY * percentage);
            }
        }
        else
        {
            if (Mathf.Abs(ay) > 0.1)
            {
                if (!session.settings.gamepadStickLimitsMovement[playerNum])
                {
                    ay = Mathf.Sign(ay);
                }

                speedSum += Mathf.Abs(ay);
                transform.position += new Vector3(0, getMaxSpeed() * movementVector.y * ay * delta);
            }
        }
    }

    public float getMaxSpeed()
    {
        // The effects multiply in order, then the armour pickup applies. Example: a base of 300
        // with a MOVESPEED_CHANGE value 0.5, time 2 and maxtime 4 gives 300 × (1 − 0.25) = 225,
        // and HEAVILY_ARMORED makes that 202.5.
        float adjustedMaxSpeed = maxSpeed;
        for (int i = 0; i < mainShipComponent.activeEffects.Count; i++)
        {
            if (mainShipComponent.activeEffects[i].buffType == BuffDebuff.TYPE.MOVESPEED_CHANGE)
            {
                adjustedMaxSpeed = adjustedMaxSpeed * (1 - ((float)mainShipComponent.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY] * mainShipComponent.activeEffects[i].time) / mainShipComponent.activeEffects[i].maxtime);
            }
            if (mainShipComponent.activeEffects[i].buffType == BuffDebuff.TYPE.MOVESPEED_CHANGE_ASSASSIN)
            {
                // Multiplies by 1 + value, so a value of 0.2 gives 20% more speed.
                adjustedMaxSpeed = (1f + (float)mainShipComponent.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY]) * adjustedMaxSpeed;
            }
        }
        if (Session.getInstance().players[playerNum].selectedPickups.Contains(PickupDescriptor.PICKUP_TYPE.HEAVILY_ARMORED))
        {
            adjustedMaxSpeed = adjustedMaxSpeed * .9f;
        }

        return adjustedMaxSpeed;
    }

    // after camera has rendered, i.e. the position is exact for this frame.
    private void OnRenderObject()
    {
        if (canControl)
        {
            // Matches the add in Update; when control is off, Update has set the offset to zero,
            // so nothing is taken away.
            transform.position -= artisticShiftVector;
        }
    }

    public void DisableControls()
    {
        // After this, Update returns early every frame, so the ship ignores input and is no longer
        // clamped.
        canControl = false;
        movementVector = Vector3.zero;
    }

    // Makes sure the ship is withing bounds
    void CheckBorders()
    {
        if (canControl)
        {
            if (transform.position.x < cameraBounds.min.x)
                transform.position = new Vector3(cameraBounds.min.x, transform.position.y, transform.position.z);

            if (transform.position.x > cameraBounds.max.x)
                transform.position = new Vector3(cameraBounds.max.x, transform.position.y, transform.position.z);

            if (transform.position.y > cameraBounds.max.y)
                transform.position = new Vector3(transform.position.x, cameraBounds.max.y, transform.position.z);

            if (transform.position.y < cameraBounds.min.y)
                transform.position = new Vector3(transform.position.x, cameraBounds.min.y, transform.position.z);
        }
    }

    public delegate void onShipFire();

    public void AddFiringWeapon(onShipFire fireCallback)
    {
        fireControls.Add(fireCallback);
    }

    public void RemoveFiringWeapon(onShipFire fireCallback)
    {
        fireControls.Remove(fireCallback);
    }

    public void Weapon()
    {
    }

    // Used to enable controls
    public void EnableControl()
    {
        // The bounds are refreshed before control resumes, so clamping uses the camera as it is
        // now.
        RefreshBounds();
        canControl = true;
    }
}
