/*
 * Static catalogue of the playable ships. Each SHIP_TYPE from BASIC to SHIP_SIX maps to a
 * descriptor holding a name string, a description string and the weapon the ship starts with. The
 * table is built once, when the class is first used.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipDescriptor
{
    public string name;
    public string desc;

    public enum SHIP_TYPE { NONE, BASIC, BASIC_ALTERNATIVE, SHIP_THREE, SHIP_FOUR, SHIP_FIVE, SHIP_SIX, Amount };
    /// <summary>
    /// Set by the constructor but not readable outside this class.
    /// </summary>
    SHIP_TYPE sType;

    public WeaponDescriptor.WEAPON_TYPE defaultWeapon;
    /// <summary>
    /// NONE and Amount have no entry, so reading either with the indexer throws
    /// KeyNotFoundException. Use TryGetValue where those values can occur.
    /// </summary>
    public static Dictionary<SHIP_TYPE, ShipDescriptor> GAME_SHIPS = new Dictionary<SHIP_TYPE, ShipDescriptor>
    {
        { SHIP_TYPE.BASIC , new ShipDescriptor(SHIP_TYPE.BASIC, "basic_ship_name",  "basic_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL)},
        { SHIP_TYPE.BASIC_ALTERNATIVE, new ShipDescriptor(SHIP_TYPE.BASIC_ALTERNATIVE, "second_ship_name", "second_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY)},
        { SHIP_TYPE.SHIP_THREE , new ShipDescriptor (SHIP_TYPE.SHIP_THREE, "third_ship_name", "third_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_BLASTER)},
        { SHIP_TYPE.SHIP_FOUR , new ShipDescriptor(SHIP_TYPE.SHIP_FOUR, "fourth_ship_name", "fourth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_BASIC_SHOTGUN)},
        { SHIP_TYPE.SHIP_FIVE , new ShipDescriptor(SHIP_TYPE.SHIP_FIVE, "fifth_ship_name",  "fifth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_SINGUN)},
        { SHIP_TYPE.SHIP_SIX , new ShipDescriptor(SHIP_TYPE.SHIP_SIX, "sixth_ship_name", "sixth_ship_desc", WeaponDescriptor.WEAPON_TYPE.PLAYER_MEGAGUN)}
    };

    public ShipDescriptor(SHIP_TYPE _sType, string _name, string _desc, WeaponDescriptor.WEAPON_TYPE _defaultWpn)
    {
        this.name = _name;
        this.sType = _sType;
        this.desc = _desc;
        this.defaultWeapon = _defaultWpn;
    }
}
