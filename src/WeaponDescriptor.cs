/*
 * Maps each weapon that needs an unlockable to that unlockable. Weapons missing from WEAPON_DATA
 * have no entry, and reading them with the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;
public class WeaponDescriptor : MonoBehaviour
{
    /// <summary>
    /// Seven weapons have entries; the PLAYER_* types and the other unlisted types do not.
    /// </summary>
    public static readonly Dictionary<WEAPON_TYPE, Data> WEAPON_DATA = new Dictionary<WEAPON_TYPE, Data> {
        { WEAPON_TYPE.MINILASER, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.LASER_SMALL)},
        { WEAPON_TYPE.HUGELASER,  new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.LASER_BIG) },
        { WEAPON_TYPE.HITSCANGUN,  new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.TANKCANNON) },
        { WEAPON_TYPE.BOOMERANG,  new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.BOOMERANG) },
        {WEAPON_TYPE.SNIPER_BLASTER, new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.SNIPER_BLASTER) },
        {WEAPON_TYPE.DIVIDING_GUN,  new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.DIVIDING_GUN) },
        {WEAPON_TYPE.WAVEGUN,  new Data(UnlockableDescriptor.UNLOCKABLE_TYPE.WAVE_GUN) },



    };


    [System.Serializable]
    public enum WEAPON_TYPE : int
    {
        PLAYER_NORMAL,
        TRIPPLESHOT,
        SHOTGUN,
        HITSCANGUN,
        MINILASER,
        HUGELASER,
        PLAYER_HEAVY,
        PLAYER_BLASTER,
        PLAYER_BASIC_SHOTGUN,
        PLAYER_SINGUN,
        PLAYER_MEGAGUN,
        BLASTER,
        SNIPER_BLASTER,
        SPREAD_GUN,
        DIVIDING_GUN,
        MINIGUN,
        WAVEGUN,
        BOOMERANG
    }




    public struct Data
    {

        /// <summary>
        /// Typed as UNLOCKABLE_TYPE, so it can index UnlockableDescriptor.UNLOCKABLE_DATA for the
        /// unlockable's name key.
        /// </summary>
        public UnlockableDescriptor.UNLOCKABLE_TYPE requiredUnlockable;

        public Data(UnlockableDescriptor.UNLOCKABLE_TYPE _requiredUnlock)
        {
            this.requiredUnlockable = _requiredUnlock;
        }

    };
}
