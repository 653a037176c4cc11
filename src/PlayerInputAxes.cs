/*
 * Holds the input names and on-screen button labels for the players. AXIS_NAMES lists player 1's
 * six controls and then player 2's, in the order of the index constants, so player 2's entry for a
 * control sits at TOTAL_CONTROLS plus that index. The Get…Name methods return the same action name
 * for any player number. GetButtonIconName builds a label for each player from that player's last
 * active controller: key codes or translated key groups for keyboards, and sprite tags for
 * joysticks. For several players the parts are joined with "/".
 */
using UnityEngine;
using Rewired;

public class PlayerInputAxes
{
    public static readonly string AXIS_SUBMIT = "Submit";

    public static readonly string[] AXIS_NAMES = new string[] {
        "P1_Horizontal", "P1_Vertical", "P1_Fire", "P1_Speacial", "P1_Reposition", "P1_Pickup", 
        "P2_Horizontal", "P2_Vertical", "P2_Fire", "P2_Speacial", "P2_Reposition", "P2_Pickup"};
    
    public const int TOTAL_CONTROLS = 6;

    public const int HORIZONTAL = 0;
    public const int VERTICAL = 1;
    public const int FIRE = 2;
    public const int SPECIAL = 3;
    public const int REPOSITION = 4;
    public const int PICKUP = 5;

    /// <summary>
    /// 0.1 is the dead zone for axis input.
    /// </summary>
    public const float DEAD_ZONE = 0.1f;

    public static string GetHMovementAxis(int playerNum)
    {
        return "Move Horizontal";
    }

    public static string GetVMovementAxis(int playerNum)
    {
        return "Move Vertical";
    }

    public static string GetFireButtonName(int playerNum)
    {
        return "Attack";
    }

    public static string GetSpecialButtonName(int playerNum)
    {
        return "Special";
    }

    public static string GetPauseButtonName(int playerNum)
    {
        return "Pause";
    }

    public static string GetPickupButton(int playerNum)
    {
        return "Pickup";
    }

    public static string GetFormationChangeButton(int playerNum)
    {
        return "Formation Change";
    }

    /// <summary>
    /// Maps an action name to a translated d-pad label or a rich-text sprite tag for an Xbox face
    /// button. Any other name, such as "Move Vertical" or "Pause", gives an empty string.
    /// </summary>
    private static string GetXboxKeyNames(string keyName)
    {
        if (keyName == "Move Horizontal")
        {
            return TranslationHandler.Translate("d_pad");
        }
        else if (keyName == "Attack")
        {
            return "<sprite name=\"xbox_a\">";
        }
        else if (keyName == "Special")
        {
            return "<sprite name=\"xbox_b\">";
        }
        else if (keyName == "Pickup")
        {
            return "<sprite name=\"xbox_y\">";
        }
        else if (keyName == "Formation Change")
        {
            return "<sprite name=\"xbox_x\">";
        }

        return "";
    }

    private static string GetSwitchKeyBasedOnGUID(string keyName, Controller c)
    {
        // Returns "N/A" for any key and controller.
        return "N/A";
    }

    private static string GetSwitchKeyNames(string keyName, Rewired.Player[] playerInputs)
    {
        if (keyName == "Move Horizontal")
        {
            return TranslationHandler.Translate("switch_keyname_dpad");
        }
        else if (playerInputs.Length > 1)
        {
            string s = "";

            for (int i = 0; i < playerInputs.Length; i++)
            {
                // The fallback order is the last active controller, then the first player's first
                // joystick, then the Current of a fresh enumerator over the first player's
                // controllers.
                Rewired.Controller c = playerInputs[i].controllers.GetLastActiveController();

                if (c != null)
                {
                    s += GetSwitchKeyBasedOnGUID(keyName, c);
                }
                else if (playerInputs[0].controllers.Joysticks.Count > 0)
                {
                    s += GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Joysticks[0]);
                }
                else
                {
                    s += GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Controllers.GetEnumerator().Current);
                }

                if (i == 0)
                {
                    s += "/";
                }
            }
            return s;
        }
        else
        {
            Controller c = playerInputs[0].controllers.GetLastActiveController();

            if (c != null)
            {
                return GetSwitchKeyBasedOnGUID(keyName, c);
            }
            else if (playerInputs[0].controllers.Joysticks.Count > 0)
            {
                return GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Joysticks[0]);
            }
            else
            {
                return GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Controllers.GetEnumerator().Current);
            }
        }
    }

    public static string GetButtonIconName(string keyName, Rewired.Player[] playerInputs)
    {
        if (playerInputs.Length > 1)
        {
            string s = "";

            for (int i = 0; i < playerInputs.Length; i++)
            {
                Rewired.Controller c = playerInputs[i].controllers.GetLastActiveController();
                if (c == null)
                {
                    // A player with no active controller is given the keyboard whose id is the
                    // player's index plus one.
                    c = playerInputs[i].controllers.GetController<Rewired.Keyboard>(i + 1);
                }

                switch (c.type)
                {
                    case ControllerType.Keyboard:
                    case ControllerType.Mouse:

                        // On a keyboard, horizontal movement is labelled by player: WASD for the
                        // first player and the arrow keys for the others.
                        if (keyName == "Move Horizontal")
                        {
                            if (i == 0)
                            {
                                s += TranslationHandler.Translate("wasd");
                            }
                            else
                            {
                                s += TranslationHandler.Translate("arrow_keys");
                            }
                        }
                        else
                        {
                            // Other actions show the key code of the first button map for that
                            // action in the first map of category 0 for this controller.
                            s += playerInputs[i].controllers.maps.GetFirstMapInCategory(c, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode.ToString();
                        }

                        break;

                    case ControllerType.Joystick:

                        s += GetXboxKeyNames(keyName);

                        break;

                    default:

                        // Controllers that are not a keyboard, mouse or joystick add nothing.
                        s += "";

                        break;
                }

                // Only the first player's part is followed by "/". For example, player 1 on a
                // keyboard and player 2 on a joystick asking for "Attack" gives the key code, then
                // "/", then the xbox_a sprite tag.
                if (i == 0)
                {
                    s += "/";
                }
            }
            return s;
        }
        else
        {
            Rewired.Controller c = playerInputs[0].controllers.GetLastActiveController();
            if (c == null)
            {
                // With no active controller the keyboard is picked, as for the first of several
                // players.
                c = playerInputs[0].controllers.GetController<Rewired.Keyboard>(1);
            }

            switch (c.type)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:

                    if (keyName == "Move Horizontal")
                    {
                        // A single keyboard player sees both movement key groups, joined by "/".
                        return TranslationHandler.Translate("wasd") + "/" + TranslationHandler.Translate("arrow_keys");
                    }
                    else
                    {
                        return playerInputs[0].controllers.maps.GetFirstMapInCategory(c, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode.ToString();
                    }

                case ControllerType.Joystick:

                    return GetXboxKeyNames(keyName);

                default:

                    return "";
            }
        }
    }
}
