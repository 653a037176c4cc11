/*
 * Creates the tutorial wingman with its hull, ally handling and gun, adds it to the manager's
 * followers, then returns a new tutorial level object.
 */
using System.Linq;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // The tutorial level, and the TUTORIAL wingman its formation step gives a player without
        // allies.
        static GameObject TutorialLevel(MasterLevelManager master, LevelEvents events)
        {
            GameObject wingman = PrefabBody("TutorialWingman", Layers.Player, 7);
            Hull(wingman, 4, true);
            wingman.Add<FollowerShip>();
            wingman.Add<AllyDeathHandler>().allyType = AllyDescriptor.AType.TUTORIAL;
            wingman.Add<ShipVisuals>().exhausts = new GameObject[0];
            Gun<BurstGun, UbhLinearShot>("Gun", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL, Bullet<DamagingBullet>("TutorialBullet", Layers.PlayerBullets, 1), 1, 0.4f, wingman.transform);
            // Append yields a new sequence and ToArray replaces the array, so every ally already
            // set by Allies is kept and the wingman is added at the end.
            master.availableFollowers = master.availableFollowers.Append(new MasterLevelManager.FollowerDescriptor { ally = AllyDescriptor.AType.TUTORIAL, allyPrefab = wingman }).ToArray();
            return Level<TutorialLevelManager>("Tutorial", master, events);
        }
    }
}
