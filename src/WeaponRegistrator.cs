/*
 * Links a weapon to the ship and character that carry it, plays its shot and reload sounds, and
 * works out its reload multiplier. Init must run before GetReloadModifier, because that method
 * reads the session and the owner set there.
 */
using UnityEngine;

public class WeaponRegistrator : MonoBehaviour
{
    public string wName; //Weapon name
    protected UbhShotCtrl shotControl;
    public ShipControls activeShipControls;
    public WeaponDescriptor.WEAPON_TYPE wType;
    public AudioClip[] gunSound;
    public AudioClip[] reloadSound;
    public float gunVolume = 1;
    public float reloadVolume = 1;
    public AllyDescriptor.AType ownerType;
    Session session;
    public int playerNum = -1;
    protected Damageable ownerDamageable;
    public void OnEnable()
    {
        shotControl = GetComponent<UbhShotCtrl>();
    }

    /// <summary>
    /// For the player's own weapon, Init also records wType as the selected weapon in the session's
    /// player descriptor.
    /// </summary>
    public void Init(ShipControls parentShipControls, Damageable _ownerDamageable, AllyDescriptor.AType _ownerType) {
        activeShipControls = parentShipControls;
        
        playerNum = parentShipControls.playerNum;
        ownerType = _ownerType;
        // Runs before session and ownerDamageable are set, so an override must not use them.
        OnShipControlsSet();
        session = Session.getInstance();
        if (ownerType == AllyDescriptor.AType.PLAYER) {
            session.players[parentShipControls.playerNum].selectedWeapon = wType;
        }

        ownerDamageable = _ownerDamageable;
    }

    public virtual void OnShipControlsSet() {
    }
    public void OnShot(){
        // Picks one clip at random. The integer form of Random.Range excludes its upper bound, so
        // every clip can be chosen. A null or empty array plays nothing.
        if (gunSound!=null && gunSound.Length>0) {
            MusicHandler.currentHandler.PlayAudio(gunSound[Random.Range(0, gunSound.Length)],0.9f,1f, gunVolume);
        }
    }

    public void OnReload(){
        if (reloadSound != null && reloadSound.Length > 0) {
            MusicHandler.currentHandler.PlayAudio(reloadSound[Random.Range(0, reloadSound.Length)], 0.9f, 1, reloadVolume);
        }
    }


    /// <summary>
    /// Starts at 1, multiplies in the owner's reload pickup if the player holds it, then multiplies
    /// in every shooting-speed effect on the owner. A snake weapon with its pickup and one effect
    /// of 0.5 gives 0.70 × 0.5 = 0.35. Owners without a listed pickup, such as the veteran, use
    /// only the effects.
    /// </summary>
    public float GetReloadModifier() {
        float modifier = 1;
        if (ownerType == AllyDescriptor.AType.PLAYER) {
            if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PLAYER)) {
                modifier *= 0.85f;
            }
        } else if (ownerType == AllyDescriptor.AType.GENTLEMAN_SNAKE) {
            if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_SNAKE)) {
                modifier *= 0.70f;
            }
        } else if (ownerType == AllyDescriptor.AType.ALLIGATOR_PRIEST) {
            if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.RELOAD_TIME_PRIEST)) {
                modifier *= 0.75f;
            }
        } else if (ownerType == AllyDescriptor.AType.OXELG_SAMURAI) {
            if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.OXELG_RELOAD_SPEED)) {
                modifier *= 0.6f;
            }
        } else if (ownerType == AllyDescriptor.AType.OWL_BRUTE) {
            if (session.HasPickup(playerNum, PickupDescriptor.PICKUP_TYPE.OWL_RELOAD_TIME)) {
                modifier *= 0.75f;
            }
        }

        for (int i = 0; i < ownerDamageable.activeEffects.Count; i++) {
            if (ownerDamageable.activeEffects[i].buffType == BuffDebuff.TYPE.SHOOTING_SPEED_CHANGE) {
                modifier *= (float)ownerDamageable.activeEffects[i].buffValues[BuffDebuff.VALUE_TYPE.BUFF_SPEED_KEY];
            }
        }
        return modifier;
    }

}
