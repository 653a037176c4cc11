/*
 * Fires a bullet salvo and plays a sound when the owner's xelg special charges. Start registers
 * OxelgSpecial as that delegate and switches on the advanced gun once the samurai's unlock status
 * is KNOW_ALL.
 */
using UnityEngine;

public class FollowerSamurai : MonoBehaviour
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
        // The Damageable is cached here so that OxelgSpecial can skip the salvo while this
        // follower is dead.
        damageable = GetComponent<Damageable>();
        Session.getInstance().bulletProgresses[owner.playerNum].xelgSpecialCharged = new BulletProgressHolder.SpecialCharged(OxelgSpecial);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();

        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.OXELG_SAMURAI] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.OXELG_SAMURAI);
        }
    }

    public void OxelgSpecial()
    {
        if (!(isActiveAndEnabled) || damageable.isDead)
        {
            return;
        }
        Debug.Log("OXELG!");
        // The salvo's own shot routine produces the bullets, and the clip plays with the three
        // values given as 1.
        salvo.StartShotRoutine();
        MusicHandler.currentHandler.PlayAudio(specialCharged, 1, 1, 1);
    }
}
