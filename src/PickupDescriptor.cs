/*
 * Defines the fixed catalogue of bonus pickups. PICKUP_TYPE names each bonus. BONUS_LIST maps
 * every type except NONE to one descriptor that carries its colour, a name key, a description key,
 * a dependency type and an unlockable. The category lists split those types into one general pool
 * and several per-character pools. All catalogue data sits in static readonly members that are
 * built before the class is first used. Instances are plain data records, and Serializable lets
 * Unity store one, as in BonusPickup.activePickup.
 */
using System.Collections.Generic;

[System.Serializable]
public class PickupDescriptor
{

    /// <summary>
    /// This colour group is stored in pColor. PINK holds only SCORE_JUNKIE and MEDAL_FINDER, and
    /// BLUE holds ALLY_FIRE_RATE_ON_SPECIAL and the two gauge types.
    /// </summary>
    public enum PICKUP_COLOR
    {
        RED = 0,
        BLUE = 1,
        GREEN = 2,
        YELLOW = 3,
        PINK = 4
    };

    /// <summary>
    /// Every member has an explicit value from 0 to 31 over a uint base, so reordering names leaves
    /// the numbers unchanged. A new type needs a unique value and its own BONUS_LIST entry, because
    /// lookups only find listed keys.
    /// </summary>
    public enum PICKUP_TYPE : uint
    {
        RELOAD_TIME_PLAYER = 0,
        RELOAD_TIME_SNAKE = 1,
        RELOAD_TIME_PRIEST = 2,
        ALLY_FIRE_RATE_ON_SPECIAL = 3,
        PLUS_HP = 4,
        SPECIAL_GAUGE_FILL_FASTER = 5,
        SPECIAL_GAUGE_FILL_ON_HITS = 6,
        PLUS_PRIEST_DAMAGE = 7,
        PLUS_SNAKE_DAMAGE = 8,
        PLUS_BULLET_DAMAGE_I = 9,
        PLUS_BULLET_DAMAGE_II = 10,
        PRIEST_PLUS_HEALS = 11,
        SNAKE_FASTER_SPECIAL_BULLET = 12,
        SCORE_JUNKIE = 13,
        MEDAL_FINDER = 14,
        LIGHTLY_ARMORED = 15,
        HEAVILY_ARMORED = 16,
        PLUS_DAMAGE_MINUS_HP = 17,
        COINSMITH = 18,
        VAMPIRE = 19,
        ASSASSIN = 20,
        JACK_DAMAGE_BOOST = 21,

        GIRL_DAMAGE_BOOST = 22,
        GIRL_RELOAD_TIME = 23,
        OWL_DAMAGE_BOOST = 24,
        OWL_HEAL_BOOST = 25,
        OWL_RELOAD_TIME = 26,
        OXELG_DAMAGE_BOOST = 27,
        OXELG_RELOAD_SPEED = 28,
        /// <summary>
        /// This type has a BONUS_LIST entry but appears in none of the category lists below.
        /// </summary>
        TUTORIAL_END = 29,
        /// <summary>
        /// CoinPickup and MedalPickup check for this type to decide whether a pickup drifts left.
        /// </summary>
        FLOATING_COIN_ERROR = 30,
        /// <summary>
        /// NONE is the default dependency and unlockable value. It has no BONUS_LIST entry, so
        /// indexing the dictionary with it throws KeyNotFoundException.
        /// </summary>
        NONE = 31
    };

    /// <summary>
    /// Every descriptor holds NONE here except PLUS_BULLET_DAMAGE_II, whose dependency is
    /// PLUS_BULLET_DAMAGE_I. Both of these types sit in BASIC_BONUSES.
    /// </summary>
    public PICKUP_TYPE dependency;
    /// <summary>
    /// The collection initializer calls Add during static initialisation, so a repeated key would
    /// throw and leave the whole type unusable. Each key must equal its descriptor's type. Only
    /// PLUS_HP, PRIEST_PLUS_HEALS, HEAVILY_ARMORED and VAMPIRE name an unlockable here.
    /// </summary>
    public static readonly Dictionary<PICKUP_TYPE, PickupDescriptor> BONUS_LIST = new Dictionary<PICKUP_TYPE, PickupDescriptor>
    {
        {
            PICKUP_TYPE.RELOAD_TIME_PLAYER,
            new PickupDescriptor( PICKUP_TYPE.RELOAD_TIME_PLAYER, PICKUP_COLOR.RED, "pickup_reload_time", "pickup_reload_time_desc")
        },

        {
            PICKUP_TYPE.RELOAD_TIME_SNAKE,
            new PickupDescriptor( PICKUP_TYPE.RELOAD_TIME_SNAKE, PICKUP_COLOR.GREEN, "pickup_reload_time_snake", "pickup_reload_time_snake_desc")
        },

        {
            PICKUP_TYPE.RELOAD_TIME_PRIEST,
            new PickupDescriptor( PICKUP_TYPE.RELOAD_TIME_PRIEST, PICKUP_COLOR.GREEN, "pickup_reload_time_priest", "pickup_reload_time_priest_desc")
        },

        {
            PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL,
            new PickupDescriptor( PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL, PICKUP_COLOR.BLUE, "pickup_ally_fire_rate_on_special", "pickup_ally_fire_rate_on_special_desc")
        },

        {
            PICKUP_TYPE.PLUS_HP,
            new PickupDescriptor( PICKUP_TYPE.PLUS_HP, PICKUP_COLOR.RED, "pickup_plus_hp", "pickup_plus_hp_desc", PICKUP_TYPE.NONE, UnlockableDescriptor.UNLOCKABLE_TYPE.MORE_HP )
        },
        {
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER,
            new PickupDescriptor( PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER, PICKUP_COLOR.BLUE, "pickup_faster_gauge", "pickup_faster_gauge_desc")
        },
        {
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS,
            new PickupDescriptor( PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS, PICKUP_COLOR.BLUE, "pickup_gauge_on_hit", "pickup_gauge_on_hit_desc")
        },
        {
            PICKUP_TYPE.PLUS_PRIEST_DAMAGE,
            new PickupDescriptor( PICKUP_TYPE.PLUS_PRIEST_DAMAGE, PICKUP_COLOR.GREEN, "pickup_priest_damage", "pickup_priest_damage_desc")
        },
        {
            PICKUP_TYPE.PLUS_SNAKE_DAMAGE,
            new PickupDescriptor( PICKUP_TYPE.PLUS_SNAKE_DAMAGE, PICKUP_COLOR.GREEN, "pickup_snake_damage", "pickup_snake_damage_desc")
        },
        {
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_I,
            new PickupDescriptor( PICKUP_TYPE.PLUS_BULLET_DAMAGE_I, PICKUP_COLOR.RED, "pickup_bullet_i_damage", "pickup_bullet_i_damage_desc")
        },
        {
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_II,
            new PickupDescriptor( PICKUP_TYPE.PLUS_BULLET_DAMAGE_II, PICKUP_COLOR.RED, "pickup_bullet_ii_damage", "pickup_bullet_ii_damage_desc", PICKUP_TYPE.PLUS_BULLET_DAMAGE_I )
        },
        {
            PICKUP_TYPE.PRIEST_PLUS_HEALS,
            new PickupDescriptor( PICKUP_TYPE.PRIEST_PLUS_HEALS, PICKUP_COLOR.GREEN, "pickup_priest_plus_heals", "pickup_priest_plus_heals_desc", PICKUP_TYPE.NONE, UnlockableDescriptor.UNLOCKABLE_TYPE.PRIEST_PLUS_HEALS )
        },
        {
            PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET,
            new PickupDescriptor( PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET, PICKUP_COLOR.GREEN, "pickup_snake_faster_special_bullet", "pickup_snake_faster_special_bullet_desc")
        },
        {
            PICKUP_TYPE.SCORE_JUNKIE,
            new PickupDescriptor( PICKUP_TYPE.SCORE_JUNKIE, PICKUP_COLOR.PINK, "pickup_score_junkie", "pickup_score_junkie_desc")
        },
        {
            PICKUP_TYPE.MEDAL_FINDER,
            new PickupDescriptor( PICKUP_TYPE.MEDAL_FINDER, PICKUP_COLOR.PINK, "pickup_medal_finder", "pickup_medal_finder_desc")
        },
        {
            PICKUP_TYPE.HEAVILY_ARMORED,
            new PickupDescriptor( PICKUP_TYPE.HEAVILY_ARMORED, PICKUP_COLOR.RED, "pickup_heavy_armor", "pickup_heavy_armor_desc", PICKUP_TYPE.NONE, UnlockableDescriptor.UNLOCKABLE_TYPE.HEAVILY_ARMORED )
        },
        {
            PICKUP_TYPE.LIGHTLY_ARMORED,
            new PickupDescriptor( PICKUP_TYPE.LIGHTLY_ARMORED, PICKUP_COLOR.RED, "pickup_light_armor", "pickup_light_armor_desc")
        },
        {
            PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP,
            new PickupDescriptor( PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP, PICKUP_COLOR.RED, "pickup_increase_dmg_reduce_hp", "pickup_increase_dmg_reduce_hp_desc")
        },
        {
            PICKUP_TYPE.COINSMITH,
            new PickupDescriptor( PICKUP_TYPE.COINSMITH, PICKUP_COLOR.YELLOW, "pickup_coinsmith", "pickup_coinsmith_desc")
        },
        {
            PICKUP_TYPE.VAMPIRE,
            new PickupDescriptor( PICKUP_TYPE.VAMPIRE, PICKUP_COLOR.YELLOW, "pickup_vampire", "pickup_vampire_desc", PICKUP_TYPE.NONE, UnlockableDescriptor.UNLOCKABLE_TYPE.VAMPIRE )
        },
        {
            PICKUP_TYPE.ASSASSIN,
            new PickupDescriptor( PICKUP_TYPE.ASSASSIN, PICKUP_COLOR.YELLOW, "pickup_assassin", "pickup_assassin_desc")
        },
        {
            PICKUP_TYPE.JACK_DAMAGE_BOOST,
            new PickupDescriptor( PICKUP_TYPE.JACK_DAMAGE_BOOST, PICKUP_COLOR.GREEN, "pickup_veteran_damage", "pickup_veteran_damage_desc")
        },
        {
            PICKUP_TYPE.OXELG_RELOAD_SPEED,
            new PickupDescriptor( PICKUP_TYPE.OXELG_RELOAD_SPEED, PICKUP_COLOR.GREEN, "pickup_samurai_reload", "pickup_samurai_reload_desc")
        },
        {
            PICKUP_TYPE.OXELG_DAMAGE_BOOST,
            new PickupDescriptor( PICKUP_TYPE.OXELG_DAMAGE_BOOST, PICKUP_COLOR.GREEN, "pickup_samurai_damage", "pickup_samurai_damage_desc")
        },
        {
            PICKUP_TYPE.OWL_DAMAGE_BOOST,
            new PickupDescriptor( PICKUP_TYPE.OWL_DAMAGE_BOOST, PICKUP_COLOR.GREEN, "pickup_owl_damage", "pickup_owl_damage_desc")
        },
        {
            PICKUP_TYPE.OWL_RELOAD_TIME,
            new PickupDescriptor( PICKUP_TYPE.OWL_RELOAD_TIME, PICKUP_COLOR.GREEN, "pickup_owl_reload", "pickup_owl_reload_desc")
        },
        {
            PICKUP_TYPE.OWL_HEAL_BOOST,
            new PickupDescriptor( PICKUP_TYPE.OWL_HEAL_BOOST, PICKUP_COLOR.GREEN, "pickup_owl_heal", "pickup_owl_heal_desc")
        },
        {
            PICKUP_TYPE.GIRL_DAMAGE_BOOST,
            new PickupDescriptor( PICKUP_TYPE.GIRL_DAMAGE_BOOST, PICKUP_COLOR.GREEN, "pickup_girl_damage", "pickup_girl_damage_desc")
        },
        {
            PICKUP_TYPE.GIRL_RELOAD_TIME,
            new PickupDescriptor( PICKUP_TYPE.GIRL_RELOAD_TIME, PICKUP_COLOR.GREEN, "pickup_girl_reload", "pickup_girl_reload_desc")
        },
        {
            PICKUP_TYPE.FLOATING_COIN_ERROR,
            new PickupDescriptor( PICKUP_TYPE.FLOATING_COIN_ERROR, PICKUP_COLOR.YELLOW, "pickup_coin_float", "pickup_coin_float_desc")
        },
        {
            PICKUP_TYPE.TUTORIAL_END,
            new PickupDescriptor( PICKUP_TYPE.TUTORIAL_END, PICKUP_COLOR.RED, "pickup_tutorial_end", "tutorial_collect_me" )
        }
    };

    /// <summary>
    /// This general pool holds 16 types, and none of them is GREEN. It and the six character lists
    /// below share no type. Together they cover every type except TUTORIAL_END and NONE, and each
    /// listed type has a BONUS_LIST entry. readonly fixes only the list reference, so the contents
    /// can still be changed at runtime and every reader would see the change.
    /// </summary>
    public static readonly List<PICKUP_TYPE> BASIC_BONUSES = new List<PICKUP_TYPE>
    {
            PICKUP_TYPE.RELOAD_TIME_PLAYER,
            PICKUP_TYPE.ALLY_FIRE_RATE_ON_SPECIAL,
            PICKUP_TYPE.PLUS_HP,
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_FASTER,
            PICKUP_TYPE.SPECIAL_GAUGE_FILL_ON_HITS,
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_I,
            PICKUP_TYPE.PLUS_BULLET_DAMAGE_II,
            PICKUP_TYPE.SCORE_JUNKIE,
            PICKUP_TYPE.MEDAL_FINDER,
            PICKUP_TYPE.HEAVILY_ARMORED,
            PICKUP_TYPE.LIGHTLY_ARMORED,
            PICKUP_TYPE.PLUS_DAMAGE_MINUS_HP,
            PICKUP_TYPE.COINSMITH,
            PICKUP_TYPE.VAMPIRE,
            PICKUP_TYPE.ASSASSIN,
            PICKUP_TYPE.FLOATING_COIN_ERROR
    };

    /// <summary>
    /// Every type in this and the other character lists is GREEN, and GREEN appears nowhere else. A
    /// new GREEN type therefore keeps this split only if it goes into one of these lists.
    /// </summary>
    public static readonly List<PICKUP_TYPE> PRIEST_BONUSES = new List<PICKUP_TYPE>
    {
            PICKUP_TYPE.PLUS_PRIEST_DAMAGE,
            PICKUP_TYPE.PRIEST_PLUS_HEALS,
            PICKUP_TYPE.RELOAD_TIME_PRIEST
    };

    public static readonly List<PICKUP_TYPE> SNAKE_BONUSES = new List<PICKUP_TYPE>
    {
            PICKUP_TYPE.PLUS_SNAKE_DAMAGE,
            PICKUP_TYPE.RELOAD_TIME_SNAKE,
            PICKUP_TYPE.SNAKE_FASTER_SPECIAL_BULLET
    };

    /// <summary>
    /// This list holds the single JACK_DAMAGE_BOOST type. Its name key in BONUS_LIST is
    /// pickup_veteran_damage rather than a key built from the enum name.
    /// </summary>
    public static readonly List<PICKUP_TYPE> VETERAN_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.JACK_DAMAGE_BOOST
    };

    /// <summary>
    /// The name keys for these two types begin with pickup_samurai rather than with the OXELG
    /// prefix.
    /// </summary>
    public static readonly List<PICKUP_TYPE> OXELG_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.OXELG_DAMAGE_BOOST,
        PICKUP_TYPE.OXELG_RELOAD_SPEED
    };

    /// <summary>
    /// This list holds three types, the same count as the priest and snake lists. OWL_HEAL_BOOST is
    /// the only character type besides PRIEST_PLUS_HEALS whose name mentions healing.
    /// </summary>
    public static readonly List<PICKUP_TYPE> OWL_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.OWL_DAMAGE_BOOST,
        PICKUP_TYPE.OWL_HEAL_BOOST,
        PICKUP_TYPE.OWL_RELOAD_TIME
    };

    public static readonly List<PICKUP_TYPE> GIRL_BONUSES = new List<PICKUP_TYPE>
    {
        PICKUP_TYPE.GIRL_DAMAGE_BOOST,
        PICKUP_TYPE.GIRL_RELOAD_TIME
    };

    public PICKUP_COLOR pColor;
    public PICKUP_TYPE type;
    /// <summary>
    /// name and desc hold lookup keys such as pickup_reload_time, not display text. Every entry
    /// forms desc as name plus _desc except TUTORIAL_END, whose desc is tutorial_collect_me.
    /// </summary>
    public string name;
    public string desc;
    /// <summary>
    /// This stays NONE unless the sixth constructor argument is given.
    /// </summary>
    public UnlockableDescriptor.UNLOCKABLE_TYPE unlockable;

    /// <summary>
    /// The parameters take type first and colour second, unlike the order of the field
    /// declarations. The two optional trailing arguments default to NONE, so each four-argument
    /// call in BONUS_LIST gets no dependency and no unlockable.
    /// </summary>
    public PickupDescriptor(PICKUP_TYPE _type, PICKUP_COLOR _pColor, string _name, string _desc, PICKUP_TYPE _dependency = PICKUP_TYPE.NONE, UnlockableDescriptor.UNLOCKABLE_TYPE _unlockable = UnlockableDescriptor.UNLOCKABLE_TYPE.NONE)
    {
        this.name = _name;
        this.desc = _desc;
        this.type = _type;
        this.dependency = _dependency;
        this.unlockable = _unlockable;
        this.pColor = _pColor;
    }
}
