/*
 * Keeps one player's run setup: ship, weapon, chosen and surviving allies, pickups, and how many
 * characters may fight. Save and Load write and read these fields as a fixed sequence of binary
 * values. Reset returns them to the state for a stage restart or a new game, and it keeps pickups
 * and dead allies only on an easy-mode restart.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class PlayerDescriptor {
    public int pNum;
    public int maxCharactersInBattle; 
    public ShipDescriptor.SHIP_TYPE selectedShip;
    public WeaponDescriptor.WEAPON_TYPE selectedWeapon;
    public List<AllyDescriptor.AType> initiallySelectedAllies;
    public List<AllyDescriptor.AType> currentAllies;
    public List<AllyDescriptor.AType> deadAllies;
    public List<PickupDescriptor.PICKUP_TYPE> selectedPickups; 

    public PlayerDescriptor(int _pNum, ShipDescriptor.SHIP_TYPE _currentShipType) {
        pNum = _pNum;
        selectedShip = _currentShipType;
        Debug.Log("Selecting ship " + selectedShip);
        initiallySelectedAllies = new List<AllyDescriptor.AType>();
        currentAllies = new List<AllyDescriptor.AType>();
        deadAllies = new List<AllyDescriptor.AType>();
        selectedPickups = new List<PickupDescriptor.PICKUP_TYPE>();
        // Runs a full reset, which derives the weapon from the ship and sets maxCharactersInBattle
        // to 2.
        Reset(false,false);
    }

    /// <summary>
    /// Each list is written as its count followed by one int per entry, the same layout that
    /// ReadAllyList reads.
    /// </summary>
    private void WriteAllyList(BinaryWriter writer, List<AllyDescriptor.AType> allies) {
        writer.Write(allies.Count);
        for (int i = 0; i < allies.Count; i++) {
            writer.Write((int)allies[i]);
        }
    }

    public void Save(BinaryWriter writer) {
        writer.Write(pNum);
        writer.Write((int)selectedShip);
        writer.Write((int)selectedWeapon);
        WriteAllyList(writer, initiallySelectedAllies);
        WriteAllyList(writer, currentAllies);
        WriteAllyList(writer, deadAllies);
        writer.Write(selectedPickups.Count);
        for (int i = 0; i < selectedPickups.Count; i++) {
            writer.Write((uint)selectedPickups[i]);
        }
        writer.Write(maxCharactersInBattle);
        
    }

    private void ReadAllyList(BinaryReader reader, ref List<AllyDescriptor.AType> allies) {
        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++) {
            allies.Add((AllyDescriptor.AType) reader.ReadInt32());
        }
    }

    /// <summary>
    /// Fields are read in the order that Save writes them. Entries that are read are appended to
    /// the lists, which are not cleared first. Saves older than version 7 end before
    /// maxCharactersInBattle, so it falls back to 2.
    /// </summary>
    public void Load(BinaryReader reader, int saveVer ) {
        pNum = reader.ReadInt32();
        selectedShip =  (ShipDescriptor.SHIP_TYPE)reader.ReadInt32();
        selectedWeapon= (WeaponDescriptor.WEAPON_TYPE)reader.ReadInt32();
        ReadAllyList(reader, ref initiallySelectedAllies);
        ReadAllyList(reader, ref currentAllies);
        ReadAllyList(reader, ref deadAllies);
        int count = reader.ReadInt32();
        for(int i =0; i < count; i++) {
            selectedPickups.Add((PickupDescriptor.PICKUP_TYPE)reader.ReadUInt32());
        }
        if (saveVer >= 7) {
            maxCharactersInBattle = reader.ReadInt32();
        } else {
            maxCharactersInBattle = 2;
        }
    }

    public void SelectShip(ShipDescriptor.SHIP_TYPE sType) {
        selectedShip = sType ;
        // NONE (no ship selected) uses PLAYER_NORMAL; other ships take their default weapon from
        // GAME_SHIPS.
        if(sType == ShipDescriptor.SHIP_TYPE.NONE ) {
            selectedWeapon = WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL;
        } else {
            selectedWeapon = ShipDescriptor.GAME_SHIPS[sType].defaultWeapon;
        }
    }

    /// <summary>
    /// An index inside the list replaces that slot in both lists. Any other index appends, so
    /// selecting index 3 on a one-entry list lands at index 1. currentAllies must be at least as
    /// long as initiallySelectedAllies.
    /// </summary>
    public void SelectAlly(int index, AllyDescriptor.AType allyType) {
        
        if (initiallySelectedAllies.Count > index) {
            initiallySelectedAllies[index] = allyType;
            currentAllies[index] = allyType; 
        } else {
            initiallySelectedAllies.Add(allyType);
            currentAllies.Add(allyType);
        }
    }

    /// <summary>
    /// SelectShip derives the weapon again, so any weapon changed since then goes back to the ship
    /// default. restart=true keeps the initial allies and restores currentAllies from them.
    /// restart=false clears both lists and sets maxCharactersInBattle back to 2.
    /// </summary>
    public void Reset(bool restart, bool easyMode) {
        SelectShip(selectedShip);
        
        //On easy mode you dont lose pickups
        if (!(easyMode && restart)) {
            selectedPickups.Clear();
        }
        currentAllies.Clear();
        if (restart) { //If there is a need to only restart the stage
            for (int i = 0; i < initiallySelectedAllies.Count; i++) {
                currentAllies.Add(initiallySelectedAllies[i]);
            }
        } else { //restart the whole game
            maxCharactersInBattle = 2;
            initiallySelectedAllies.Clear();
        }
        //On easy mode allies that died live on
        if (!(easyMode && restart))
        {
            deadAllies.Clear();
        }
        
    }

    public void ClearAllySelection() {
        initiallySelectedAllies.Clear();
        currentAllies.Clear();
    }
}
