/*
 * Builds and hands out the pickups of a level. Awake files weapon prefabs into a lookup by weapon
 * type and into a list of weapons that may drop. Each Create method takes an object from
 * IxnenexPoolManager, gives it a freshly instantiated tooltip under uiParent and wires a pickup
 * callback into its WeaponPickup. Level awards come from CreatePossiblePickupList, which gathers
 * the bonuses each player can still take, then shuffles and trims them; CreateLevelAwardPrefab
 * removes each entry it spawns. EquipWeapon and BonusPicked are the pickup callbacks and read
 * shared Session state, while GoToNextLevel fades, saves and reloads the battle scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusHandler : MonoBehaviour
{
    public GameObject[] normalWeapons;

    [HideInInspector]
    private Dictionary<WeaponDescriptor.WEAPON_TYPE, GameObject> allWeapons;

    public GameObject[] bonusAvailableIndicator;
    /// <summary>
    /// One entry per player, all true after Awake; BonusPicked clears a player's entry when that
    /// player takes a level award.
    /// </summary>
    public bool[] bonusAvailable;

    public GameObject[] bulletWeapons, laserWeapons;
    public GameObject bulletWeaponPrefab;
    public GameObject[] allyPrefabs;
    /// <summary>
    /// Filled by addToDroppable from bulletWeapons and laserWeapons only; CreateRandomWeaponPickup
    /// draws from it.
    /// </summary>
    public List<GameObject> droppableWeapons;

    public GameObject levelAwardPrefab;
    public GameObject levelAwardPrefabBlue;
    public GameObject levelAwardPrefabGreen;
    public GameObject levelAwardPrefabPink;
    public GameObject levelAwardPrefabYellow;

    public PickupTooltipUI pickupUIPrefabWeapon;
    public PickupTooltipUI pickupUIPrefabBonus;
    public Transform uiParent;

    /// <summary>
    /// Set by EquipWeapon(WEAPON_TYPE) so that the equip it triggers skips the heal; the GameObject
    /// overload sets it back to false when it equips a weapon.
    /// </summary>
    private bool skipSpecialEquip;

    /// <summary>
    /// Registers obj in allWeapons, which throws if its weapon type was already added. It is then
    /// listed as droppable unless its type needs a higher unlockable than the session has, or the
    /// players already carry it. A type with no WEAPON_DATA entry has no unlock limit.
    /// </summary>
    private void addToDroppable(GameObject obj)
    {
        WeaponDescriptor.WEAPON_TYPE wt = obj.GetComponent<WeaponRegistrator>().wType;
        allWeapons.Add(wt, obj);
        bool droppable = true;
        if (WeaponDescriptor.WEAPON_DATA.ContainsKey(wt))
        {
            if (WeaponDescriptor.WEAPON_DATA[wt].requiredUnlockable > Session.getInstance().currentUnlockableType)
            {
                droppable = false;
            }
        }
        Session s = Session.getInstance();
        // With one player, the weapon is held back if that player selected it; with two, it is
        // held back only when both did, so a weapon one of them lacks can still drop.
        if (s.currentPlayerAmount == 1)
        {
            if (Session.getInstance().players[0].selectedWeapon == wt)
            {
                droppable = false;
            }
        }
        else
        {
            if (s.players[0].selectedWeapon == wt && s.players[1].selectedWeapon == wt)
            {
                droppable = false;
            }
        }

        if (droppable)
        {
            droppableWeapons.Add(obj);
        }
    }

    private void Awake()
    {
        // Sized by the session's player count, so playerNum indexes it directly.
        bonusAvailable = new bool[Session.getInstance().currentPlayerAmount];
        for (int i = 0; i < bonusAvailable.Length; i++)
        {
            bonusAvailable[i] = true;
        }

        allWeapons = new Dictionary<WeaponDescriptor.WEAPON_TYPE, GameObject>();

        // Normal weapons go into the lookup only and are never added to droppableWeapons.
        for (int i = 0; i < normalWeapons.Length; i++)
        {
            allWeapons.Add(normalWeapons[i].GetComponent<WeaponRegistrator>().wType, normalWeapons[i]);
        }

        for (int i = 0; i < bulletWeapons.Length; i++)
        {
            addToDroppable(bulletWeapons[i]);
        }

        for (int i = 0; i < laserWeapons.Length; i++)
        {
            addToDroppable(laserWeapons[i]);
        }
    }

    private void Update()
    {
    }

    public GameObject CreateRandomWeaponPickup(float x, float y)
    {
        // Random.Range with ints excludes its upper bound, so index covers the whole list; an
        // empty list makes the indexing on the next line throw.
        int index = UnityEngine.Random.Range(0, droppableWeapons.Count);
        GameObject curWeapon = droppableWeapons[index];
        GameObject weaponPickupObj = IxnenexPoolManager.Create(bulletWeaponPrefab, new Vector3(x, y, 0), Quaternion.identity);
        PickupTooltipUI tooltip = Instantiate(pickupUIPrefabWeapon, uiParent);
        // EquipWeapon binds here to the GameObject overload, the one whose parameters match
        // BonusPicked, the other callback handed to Init; the object passed is the weapon prefab,
        // not the pooled pickup.
        weaponPickupObj.GetComponent<WeaponPickup>().Init(EquipWeapon, curWeapon, tooltip, curWeapon.GetComponent<WeaponRegistrator>().wName, true);
        return weaponPickupObj;
    }

    public GameObject CreateAllyPickup(int levelIndex, float x, float y, WeaponPickup.OnObjectPickup allyUnlockCallback)
    {
        // levelIndex indexes allyPrefabs directly, so it must be below its length; the ally prefab
        // itself is pooled as the pickup and is passed as the callback's object.
        GameObject prefab = allyPrefabs[levelIndex];
        GameObject pickup = IxnenexPoolManager.Create(prefab, new Vector3(x, y, 0), Quaternion.identity);
        PickupTooltipUI tooltip = Instantiate(pickupUIPrefabWeapon, uiParent);
        pickup.GetComponent<WeaponPickup>().Init(allyUnlockCallback, pickup, tooltip, TranslationHandler.Translate("rescue_ally"), false);
        return pickup;
    }

    public void CreateGameEndingPrefab(string desc, float x, float y, WeaponPickup.OnObjectPickup pickupEffect)
    {
        // Uses the plain award prefab and the bonus tooltip, with the same trailing true flag as
        // level awards.
        GameObject pickup = IxnenexPoolManager.Create(levelAwardPrefab, new Vector3(x, y, 0), Quaternion.identity);
        PickupTooltipUI tooltip = Instantiate(pickupUIPrefabBonus, uiParent);
        pickup.GetComponent<WeaponPickup>().Init(pickupEffect, pickup, tooltip, desc, false, true);
    }

    public void CreateLevelAwardPrefab(float x, float y, ref List<PickupDescriptor.PICKUP_TYPE> possiblePickups)
    {
        // An empty list spawns nothing.
        if (possiblePickups.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, possiblePickups.Count);
            PickupDescriptor.PICKUP_TYPE bonus = possiblePickups[index];
            // A colour with no case below keeps this plain award prefab.
            GameObject prefab = levelAwardPrefab;
            switch (PickupDescriptor.BONUS_LIST[bonus].pColor)
            {
                case PickupDescriptor.PICKUP_COLOR.BLUE:
                    prefab = levelAwardPrefabBlue;
                    break;

                case PickupDescriptor.PICKUP_COLOR.GREEN:
                    prefab = levelAwardPrefabGreen;
                    break;

                case PickupDescriptor.PICKUP_COLOR.PINK:
                    prefab = levelAwardPrefabPink;
                    break;

                case PickupDescriptor.PICKUP_COLOR.YELLOW:
                    prefab = levelAwardPrefabYellow;
                    break;
            }
            GameObject pickup = IxnenexPoolManager.Create(prefab, new Vector3(x, y, 0), Quaternion.identity);
            PickupTooltipUI tooltip = Instantiate(pickupUIPrefabBonus, uiParent);
            // Removing the chosen entry means the next call with this list cannot pick it again;
            // for example, [A, B, C] with index 1 spawns B and leaves [A, C].
            possiblePickups.RemoveAt(index);
            // Set before Init wires BonusPicked, which reads activePickup back from the picked
            // object.
            pickup.GetComponent<BonusPickup>().activePickup = PickupDescriptor.BONUS_LIST[bonus];
            string desc = TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[bonus].name) + " : " + TranslationHandler.Translate(PickupDescriptor.BONUS_LIST[bonus].desc);
            pickup.GetComponent<WeaponPickup>().Init(BonusPicked, pickup, tooltip, desc, false, true);
        }
    }

    public void EquipWeapon(WeaponDescriptor.WEAPON_TYPE wType, ShipControls weaponOwner)
    {
        skipSpecialEquip = true;
        // A type missing from allWeapons throws KeyNotFoundException.
        EquipWeapon(allWeapons[wType], weaponOwner);
    }

    public bool EquipWeapon(GameObject weaponPrefab, ShipControls bonusOwner)
    {
        if (weaponPrefab != null && weaponPrefab.transform != null && weaponPrefab.gameObject != null)
        {
            // Existing weapons are cleared first, so the ship carries only the new instance, which
            // is parented to the ship and initialised as a player weapon.
            bonusOwner.ClearWeapons();
            Instantiate(weaponPrefab, bonusOwner.gameObject.transform).GetComponent<WeaponRegistrator>().Init(bonusOwner, bonusOwner.GetComponent<Damageable>(), AllyDescriptor.AType.PLAYER);
            // Picked-up weapons heal everyone when GENTLEMAN_SNAKE's unlock status is at least KNOW_MORE.
            // The flag stays set if that condition is false.
            if (!skipSpecialEquip && Session.getInstance().allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] >= AllyDescriptor.AllyUnlockStatus.KNOW_MORE)
            {
                MasterLevelManager.activeManager.HealAll(1f);
            } else { skipSpecialEquip = false; }
            return true;
        }
        return false;
    }

    public bool BonusPicked(GameObject bonusPrefab, ShipControls bonusOwner)
    {
        // Each player can collect one award per level: pickupCollected on the active level manager
        // is the gate, and false is returned when this player already has one.
        if (MasterLevelManager.activeManager.pickupCollected[bonusOwner.playerNum] == false)
        {
            MasterLevelManager.activeManager.pickupCollected[bonusOwner.playerNum] = true;
            bonusAvailable[bonusOwner.playerNum] = false;
            // The award type comes from the BonusPickup on the picked object, which
            // CreateLevelAwardPrefab filled in.
            Session.getInstance().AddPickUp(bonusOwner.playerNum, bonusPrefab.GetComponent<BonusPickup>().activePickup.type);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads next level/end of game scene.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        MasterLevelManager.activeManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Next level is loaded 2 seconds after the fade starts.
    /// </summary>
    public IEnumerator GoToNextLevel()
    {
        MasterLevelManager.activeManager.eventManager.autoFade.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        // The session is saved after the fade delay and before the scene load.
        Session.getInstance().Save();
        if (Session.getInstance().levelNum > 1)
        {
            LoadScene("BattleScene");
        }
        else
        {
            LoadScene("BattleScene");
        }
    }

    /// <summary>
    /// Appends to list each entry of parentList that meets three tests: the player has not selected
    /// it, the session has reached its unlockable tier, and its dependency is NONE or already
    /// selected by that player. Entries already in list are not checked, so with two players the
    /// same type can be added twice.
    /// </summary>
    private void AddUnselected(int pnum, List<PickupDescriptor.PICKUP_TYPE> parentList, ref List<PickupDescriptor.PICKUP_TYPE> list)
    {
        Session s = Session.getInstance();
        for (int i = 0; i < parentList.Count; i++)
        {
            if (!s.players[pnum].selectedPickups.Contains(parentList[i]))
            {
                if (PickupDescriptor.BONUS_LIST[parentList[i]].unlockable <= s.currentUnlockableType)
                {
                    if (PickupDescriptor.BONUS_LIST[parentList[i]].dependency == PickupDescriptor.PICKUP_TYPE.NONE || s.players[pnum].selectedPickups.Contains(PickupDescriptor.BONUS_LIST[parentList[i]].dependency))
                    {
                        list.Add(parentList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Basic bonuses are always offered, and each ally the player currently has adds its own bonus
    /// pool.
    /// </summary>
    private void CheckAddToList(int pNum, ref List<PickupDescriptor.PICKUP_TYPE> list)
    {
        Session s = Session.getInstance();
        AddUnselected(pNum, PickupDescriptor.BASIC_BONUSES, ref list);

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.GENTLEMAN_SNAKE))
        {
            AddUnselected(pNum, PickupDescriptor.SNAKE_BONUSES, ref list);
        }

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.ALLIGATOR_PRIEST))
        {
            AddUnselected(pNum, PickupDescriptor.PRIEST_BONUSES, ref list);
        }

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.HUMAN_VETERAN))
        {
            AddUnselected(pNum, PickupDescriptor.VETERAN_BONUSES, ref list);
        }

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.OXELG_SAMURAI))
        {
            AddUnselected(pNum, PickupDescriptor.OXELG_BONUSES, ref list);
        }

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.OWL_BRUTE))
        {
            AddUnselected(pNum, PickupDescriptor.OWL_BONUSES, ref list);
        }

        if (s.players[pNum].currentAllies.Contains(AllyDescriptor.AType.UNKILLABLE_GIRL))
        {
            AddUnselected(pNum, PickupDescriptor.GIRL_BONUSES, ref list);
        }
    }

    internal List<PickupDescriptor.PICKUP_TYPE> CreatePossiblePickupList(int amount)
    {
        List<PickupDescriptor.PICKUP_TYPE> result = new List<PickupDescriptor.PICKUP_TYPE>();
        Session s = Session.getInstance();
        CheckAddToList(0, ref result);
        if (s.currentPlayerAmount > 1)
        {
            CheckAddToList(1, ref result);
        }

        // Fisher-Yates shuffle: position i swaps with a random index from i to the end, since the
        // upper bound is exclusive, so every order is equally likely.
        for (int i = 0; i < result.Count; i++)
        {
            PickupDescriptor.PICKUP_TYPE temp = result[i];
            int rand = UnityEngine.Random.Range(i, result.Count);
            result[i] = result[rand];
            result[rand] = temp;
        }

        // Keeps the first amount entries of the shuffle; for example, 5 candidates with amount 3
        // keep 3 random ones, and fewer candidates than amount are all kept.
        if (result.Count > amount)
        {
            result.RemoveRange(amount, result.Count - amount);
        }

        return result;
    }
}
