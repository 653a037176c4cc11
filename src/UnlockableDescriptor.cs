/*
 * Lists the unlockables with their name keys and gives the experience needed for the next one,
 * which grows 1.4x per enum step.
 */
using System.Collections.Generic;
using System;
public class UnlockableDescriptor
{

    public static readonly Dictionary<UNLOCKABLE_TYPE, Data> UNLOCKABLE_DATA = new Dictionary<UNLOCKABLE_TYPE, Data> {
        {UNLOCKABLE_TYPE.LASER_SMALL, new Data("unlockable_laser_small")},
        {UNLOCKABLE_TYPE.PRIEST_PLUS_HEALS, new Data("unlockable_priest_heals")},
        {UNLOCKABLE_TYPE.MORE_HP, new Data("unlockable_more_hp")},
        {UNLOCKABLE_TYPE.LASER_BIG, new Data("unlockable_laser_big")},
        {UNLOCKABLE_TYPE.HEAVILY_ARMORED, new Data("unlockable_heavy_armored")},
        {UNLOCKABLE_TYPE.OWL_HEALS, new Data("unlockable_owl_heals")},
        {UNLOCKABLE_TYPE.TANKCANNON, new Data("unlockable_tank_cannon")},
        {UNLOCKABLE_TYPE.VAMPIRE, new Data("unlockable_vampire")},
        {UNLOCKABLE_TYPE.SNIPER_BLASTER, new Data("unlockable_sniper_blaster")},
        {UNLOCKABLE_TYPE.WAVE_GUN, new Data("unlockable_wave_gun")},
        {UNLOCKABLE_TYPE.DIVIDING_GUN, new Data("unlockable_dividing_gun")},
        {UNLOCKABLE_TYPE.BOOMERANG, new Data("unlockable_fountain_gun")},
        {UNLOCKABLE_TYPE.UNLOCKABLE_AMOUNT, new Data("unlockables_complete")}};

    private const ulong BASE_UNLOCK_EXP = 4000ul;
    private const float POW = 1.4f;

    public static ulong getNextUnlockableExp(UNLOCKABLE_TYPE currentUnlock)
    {

        // The exponent is the enum value plus one, so reordering UNLOCKABLE_TYPE changes costs.
        // POW is a float and widens to just under 1.4, so NONE gives 4000 × 1.39999998 ≈
        // 5599.9999, which the ulong cast truncates to 5599.
        return (ulong)(BASE_UNLOCK_EXP * Math.Pow(POW, ((int)currentUnlock) + 1));
    }

    public enum UNLOCKABLE_TYPE : byte
    {
        /// <summary>
        /// NONE has no table entry.
        /// </summary>
        NONE,
        LASER_SMALL,
        PRIEST_PLUS_HEALS,
        LASER_BIG,
        MORE_HP,
        OWL_HEALS,
        HEAVILY_ARMORED,
        TANKCANNON,
        VAMPIRE,
        SNIPER_BLASTER,
        WAVE_GUN,
        DIVIDING_GUN,
        BOOMERANG,
        /// <summary>
        /// Its value, 13, equals the number of members before it, NONE included; it also has its
        /// own table entry.
        /// </summary>
        UNLOCKABLE_AMOUNT
    }



    /// <summary>
    /// Per-unlockable data; only the name key is stored.
    /// </summary>
    public struct Data
    {
        public string name;

        public Data(string _name)
        {
            this.name = _name;
        }
    }
}
