/*
 * Fires a bullet salvo and plays a sound when the owner's veteran special charges, but not while
 * this follower is dead. Start registers VeteranSpecial as the veteranSpecialCharged delegate and
 * turns on the advanced gun when the human veteran is KNOW_ALL.
 */
using UnityEngine;

public class FollowerVeteran : MonoBehaviour
{
    ShipControls owner;
    MasterLevelManager manager;

    Damageable damageable;

    public AudioClip specialCharged;

    public BurstGun advancedGun;

    public UbhShotCtrl salvo;

    // Use this for initialization
    void Start()
    {
        owner = GetComponent<ShipVisuals>().sc;
        damageable = GetComponent<Damageable>();
        Session.getInstance().bulletProgresses[owner.playerNum].veteranSpecialCharged = new BulletProgressHolder.SpecialCharged(VeteranSpecial);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();

        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.HUMAN_VETERAN] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.HUMAN_VETERAN);
        }
    }

    public void VeteranSpecial()
    {
        // Being dead or disabled blocks both the salvo and the sound.
        if (!(isActiveAndEnabled) || damageable.isDead)
        {
            return;
        }

        salvo.StartShotRoutine();

        MusicHandler.currentHandler.PlayAudio(specialCharged, 1, 1, 1);
    }
}
