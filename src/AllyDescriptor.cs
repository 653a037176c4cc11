/*
 * Describes the playable characters and maps their dialog portraits and unlock progress to text
 * keys. GAME_ALLIES holds one descriptor per character, each with a name key and three description
 * keys of growing depth. getNameFromPortrait turns a portrait key into that character's name key,
 * and GetRelevantDescription picks the description that matches how far the character is unlocked.
 */
using System.Collections.Generic;

public class AllyDescriptor{
    /// <summary>
    /// Values also serve as array indices: Amount, the last entry, sizes the per-character
    /// conversation tables, so a new character goes before it.
    /// </summary>
    public enum AType {
        PLAYER,
        ALLIGATOR_PRIEST,
        GENTLEMAN_SNAKE,
        HUMAN_VETERAN,
        OXELG_SAMURAI,
        OWL_BRUTE,
        UNKILLABLE_GIRL, //This one is dead
        TUTORIAL,
        NONE,
        Amount //DONT ADD ENUM AFTER THIS ONCE
    }

    /// <summary>
    /// Stages of how much is known about a character, rising from LOCKED (0) to KNOW_ALL (3),
    /// stored as a short.
    /// </summary>
    public enum AllyUnlockStatus : short{
        LOCKED,
        UNLOCKED_BASIC,
        KNOW_MORE, //Short character plot developmet, more background about character
        KNOW_ALL,
        
    }


    AType aType;
    public string name;
    public string desc_basic;
    public string desc_medium;
    public string desc_full;
    /// <summary>
    /// Keyed by character. TUTORIAL, NONE and Amount have no entry, so indexing with them throws
    /// KeyNotFoundException. The stored strings are text keys, not display text.
    /// </summary>
    public static Dictionary< AType, AllyDescriptor> GAME_ALLIES = new Dictionary<AType, AllyDescriptor> {
        { AType.ALLIGATOR_PRIEST,new AllyDescriptor(AType.ALLIGATOR_PRIEST,"priest_name","priest_basic_desc","priest_medium_desc","priest_full_desc")},
        { AType.GENTLEMAN_SNAKE,new AllyDescriptor(AType.GENTLEMAN_SNAKE,"snake_name","snake_basic_desc","snake_medium_desc","snake_full_desc")},
        { AType.HUMAN_VETERAN,new AllyDescriptor(AType.HUMAN_VETERAN,"veteran_name","veteran_basic_desc","veteran_medium_desc","veteran_full_desc")},
        { AType.OXELG_SAMURAI,new AllyDescriptor(AType.OXELG_SAMURAI,"samurai_name","samurai_basic_desc","samurai_medium_desc","samurai_full_desc")},
        { AType.OWL_BRUTE,new AllyDescriptor(AType.OWL_BRUTE,"owl_name","owl_basic_desc","owl_medium_desc","owl_full_desc")},
        { AType.UNKILLABLE_GIRL,new AllyDescriptor(AType.UNKILLABLE_GIRL,"girl_name","girl_basic_desc","girl_medium_desc","girl_full_desc")},
        { AType.PLAYER,new AllyDescriptor(AType.PLAYER,"robo_name","robo_basic_desc","robo_medium_desc","robo_full_desc")}
    };

    public AllyDescriptor(AType _aType,string _name, string _desc_basic, string _desc_medium, string _desc_full) {
        name = _name;
        aType = _aType;
        name = _name;
        desc_basic = _desc_basic;
        desc_medium = _desc_medium;
        desc_full = _desc_full;
    }

    /// <summary>
    /// Portrait keys have the form character_mood, with five moods (normal, joy, sad, wonder,
    /// angry), and all five map to the same name key: "owl_wonder" gives "owl_name". Any other
    /// string, including an unlisted mood, returns an empty string.
    /// </summary>
    public static string getNameFromPortrait( string portrait ) {
        switch( portrait ) {
            case "priest_normal":
            case "priest_joy":
            case "priest_sad":
            case "priest_wonder":
            case "priest_angry":
            return "priest_name";

            case "snake_normal":
            case "snake_sad":
            case "snake_joy":
            case "snake_wonder":
            case "snake_angry":
            return "snake_name"; 

            case "robo_sad":
            case "robo_joy":
            case "robo_normal":
            case "robo_wonder":
            case "robo_angry":
            return "robo_name";

            case "veteran_normal":
            case "veteran_joy":
            case "veteran_sad":
            case "veteran_wonder":
            case "veteran_angry":
            return "veteran_name";

            case "samurai_normal":
            case "samurai_joy":
            case "samurai_sad":
            case "samurai_wonder":
            case "samurai_angry":
            return "samurai_name";

            case "owl_normal":
            case "owl_sad":
            case "owl_joy":
            case "owl_wonder":
            case "owl_angry":
            return "owl_name";

            case "girl_sad":
            case "girl_normal":
            case "girl_joy":
            case "girl_wonder":
            case "girl_angry":
            return "girl_name";
            default: return "";
        }
    }

    /// <summary>
    /// LOCKED returns translated placeholder text and never touches GAME_ALLIES. The unlocked
    /// stages return the stored key for that depth as it is: KNOW_MORE for OWL_BRUTE gives
    /// "owl_medium_desc".
    /// </summary>
    public static string GetRelevantDescription(AType aType, AllyUnlockStatus allyUnlockStatus) {
        switch (allyUnlockStatus) {
            case AllyUnlockStatus.LOCKED:
                return TranslationHandler.Translate("character_unavailable");

            case AllyUnlockStatus.UNLOCKED_BASIC:
                return GAME_ALLIES[aType].desc_basic;

            case AllyUnlockStatus.KNOW_MORE:
                return GAME_ALLIES[aType].desc_medium;

            case AllyUnlockStatus.KNOW_ALL:
                return GAME_ALLIES[aType].desc_full;
        }
        // Reached only for a status value outside the four named ones.
        return "";
    }

    
}
