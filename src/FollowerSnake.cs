/*
 * Launches a pooled special bullet when the owner's snake special charges, then stops this
 * follower's guns from firing for 1.5 seconds. Start registers SnakeSpecial as the
 * snakeSpecialCharged delegate and turns on the advanced gun once the gentleman snake is KNOW_ALL.
 * OnDisable clears that delegate.
 */
using System.Collections.Concurrent;
using System.Collections;
using UnityEngine;

public class FollowerSnake : MonoBehaviour
{
    ShipControls owner;
    MasterLevelManager manager;
    public GameObject specialBulletPrefab;

    public BurstGun burstGun;
    public BurstGun advancedGun;

    // Use this for initialization
    void Start()
    {
        owner = GetComponent<ShipVisuals>().sc;
        Session.getInstance().bulletProgresses[owner.playerNum].snakeSpecialCharged =
            new BulletProgressHolder.SpecialCharged(SnakeSpecial);

        manager = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();

        if (manager.session.allyUnlockStatus[(int)AllyDescriptor.AType.GENTLEMAN_SNAKE] == AllyDescriptor.AllyUnlockStatus.KNOW_ALL)
        {
            advancedGun.gameObject.SetActive(true);
            advancedGun.GetComponentInChildren<WeaponRegistrator>().Init(owner, GetComponent<Damageable>(), AllyDescriptor.AType.GENTLEMAN_SNAKE);
        }
    }

    public void SnakeSpecial()
    {
        if (!(isActiveAndEnabled))
        {
            return;
        }
        // The bullet takes its start position and rotation from the snake, and Init receives the
        // snake's transform and the owner's player number.
        IxnenexPoolManager.Create(specialBulletPrefab, transform.position, transform.rotation).GetComponent<SnakeSpecialBullet>().Init(transform, owner.playerNum);

        StartCoroutine(DisableGun());
    }

    IEnumerator DisableGun()
    {
        burstGun.canShoot = false;
        // The advanced gun is touched only while it is active in the hierarchy, which Start makes
        // true once the snake is unlocked.
        if (advancedGun.gameObject.activeInHierarchy)
            advancedGun.canShoot = false;
        yield return new WaitForSeconds(1.5f);
        // If the snake was disabled during the wait, canShoot is left false on both guns.
        if (isActiveAndEnabled)
        {
            burstGun.canShoot = true;
            if (advancedGun.gameObject.activeInHierarchy)
                advancedGun.canShoot = true;
        }
            

    }

    void OnDisable()
    {
        Session.getInstance().bulletProgresses[owner.playerNum].snakeSpecialCharged = null;
    }
}
