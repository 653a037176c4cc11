/*
 * Builds the space and sky levels into master.gameLevels slots 0 to 3. Each level builder creates
 * its level object with Level<T> and sets the wave count and background colour through
 * LevelNumbers. It then assembles the boss from BossBody, Nozzles and LaserRays together with the
 * gun and part helpers in BattlePrefabs.cs. Several bosses read master.guardShipPrefab,
 * master.basicFighterPrefab or the static enemyBullet, and all of these are set by Enemies.
 */
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // Space 1 and 2, sky 1 and 2. The shared enemy prefabs (BattlePrefabs.cs) come first, so
        // every level can use them.
        static void SpaceSkyLevels(MasterLevelManager master, LevelEvents events)
        {
            // The boss builders copy master's prefab fields into boss fields at build time, and
            // EnemyGunPart reads enemyBullet at call time. If Enemies ran after the levels, those
            // copies would be taken while the fields were still null.
            Enemies(master);
            master.gameLevels[0] = SpaceLevel1(master, events);
            master.gameLevels[1] = SpaceLevel2(master, events);
            master.gameLevels[2] = SkyLevel1(master, events);
            master.gameLevels[3] = SkyLevel2(master, events);
        }

        // The numbers every level sets in the editor: waves, spawn delays, background colour.
        static T LevelNumbers<T>(GameObject level, int waves, Color bg) where T : GenericLevelManager
        {
            T manager = level.GetComponent<T>();
            manager.levelWaveAmount = waves;
            manager.bgColor = bg;
            return manager;
        }

        // A boss body: a sprite, a collider and a hull that counts as no wave unit.
        static GameObject BossBody(string name, float hp, float radius)
        {
            // Score 500 and coin chance 0. The boss is flagged big, which also makes it immovable.
            // countsAsUnit has to be cleared after Enemy, because Hull sets it true for every
            // non-player hull.
            GameObject go = Enemy(name, hp, radius, 500, 0, true);
            go.GetComponent<Damageable>().countsAsUnit = false;
            return go;
        }

        /// <summary>
        /// Creates empty children named Exhaust0, Exhaust1 and so on at the boss origin. An amount
        /// of 0 gives an empty array.
        /// </summary>
        static GameObject[] Nozzles(Transform boss, int amount)
        {
            var exhausts = new GameObject[amount];
            for (int i = 0; i < amount; i++) exhausts[i] = Obj("Exhaust" + i, boss);
            return exhausts;
        }

        /// <summary>
        /// Each ray gets its own holder child named name plus index, all at the parent's origin.
        /// Callers pass 0 damage for aiming rays, which are also marked nonColliding. Both kinds
        /// target the Player and Shields layers.
        /// </summary>
        static LaserRay[] LaserRays(string name, Transform parent, int amount, float damage, bool aiming)
        {
            var rays = new LaserRay[amount];
            for (int i = 0; i < amount; i++)
            {
                GameObject holder = Obj(name + i, parent);
                rays[i] = LaserBeam(holder.transform, damage, Layers.Player, Layers.Shields);
                rays[i].nonColliding = aiming;
            }
            return rays;
        }

        static GameObject SpaceLevel1(MasterLevelManager master, LevelEvents events)
        {
            GameObject level = Level<SpaceLevel1Manager>("SpaceLevel1", master, events);
            // Six waves on a dark blue background.
            SpaceLevel1Manager manager = LevelNumbers<SpaceLevel1Manager>(level, 6, new Color(0.05f, 0.05f, 0.15f));

            // Tortoise boss with 40 hp and radius 40. Its three cannon stages are all created
            // active: a three-bullet spread after 1, a ten-bullet hole circle after 1.5, and a
            // five-bullet spread after 0.8.
            GameObject boss = BossBody("TortoiseBoss", 40, 40);
            TortoiseBoss tortoise = boss.Add<TortoiseBoss>();
            tortoise.exhausts = Nozzles(boss.transform, 2);
            tortoise.stage1Cannons = EnemyGunPart<UbhSpreadNwayLockOnShot>("Stage1Cannons", boss.transform, 3, 1f);
            tortoise.stage2Cannons = EnemyGunPart<UbhHoleCircleLockOnShot>("Stage2Cannons", boss.transform, 10, 1.5f);
            tortoise.stage3Cannons = EnemyGunPart<UbhSpreadNwayLockOnShot>("Stage3Cannons", boss.transform, 5, 0.8f);
            // The stage-two shield spawner is given no particle prefab here.
            tortoise.stage2Shields = Obj("Shields", boss.transform).Add<ParticleAttractorSpawner>();
            tortoise.guardshipPrefab = master.guardShipPrefab;
            tortoise.fighterPrefab = master.basicFighterPrefab;
            // Two turrets with 8 hp and radius 10 each, placed 30 above and 30 below the centre.
            tortoise.stage1turrets = new[] { Part("Turret1", boss.transform, 8, 10), Part("Turret2", boss.transform, 8, 10) };
            tortoise.stage1turrets[0].transform.localPosition = new Vector3(0, 30);
            tortoise.stage1turrets[1].transform.localPosition = new Vector3(0, -30);
            manager.bossPrefab = boss;
            return level;
        }

        static GameObject SpaceLevel2(MasterLevelManager master, LevelEvents events)
        {
            GameObject level = Level<SpaceLevel2Manager>("SpaceLevel2", master, events);
            SpaceLevel2Manager manager = LevelNumbers<SpaceLevel2Manager>(level, 6, new Color(0.1f, 0.05f, 0.15f));
            // The level's rays fire from the right edge leftwards across the screen.
            GameObject rays = Obj("LaserRays", level.transform);
            // x 330 lies 10 units beyond half the 640 view width. Rotation trace: the holder's 90
            // plus LaserBeam's own 90 gives 180, so each ray's right axis points along -x.
            rays.transform.position = new Vector3(330, 0);
            rays.transform.rotation = Quaternion.Euler(0, 0, 90);
            // Two rays doing 2 damage and two 0-damage aiming rays hang off the same holder. Their
            // own holders carry no offset, so all four start from the same point.
            manager.possibleLaserRays = LaserRays("LaserRay", rays.transform, 2, 2, false);
            manager.aimingLaserRays = LaserRays("AimingRay", rays.transform, 2, 0, true);
            // Both cover boxes start inactive.
            manager.coverBoxes = new[] { Obj("CoverBox0", level.transform, false), Obj("CoverBox1", level.transform, false) };
            manager.bg = Obj("Background", level.transform);

            // Hunter boss with 60 hp and radius 36. Its three firing rays and three aiming rays
            // sit at the boss origin, turned only by LaserBeam's 90. The missile and
            // straight-forward weapons start inactive, while the eight-bullet circling weapon
            // starts active.
            GameObject boss = BossBody("HunterBoss", 60, 36);
            HunterBoss hunter = boss.Add<HunterBoss>();
            hunter.possibleLaserRays = LaserRays("LaserRay", boss.transform, 3, 2, false);
            hunter.aimingLaserRays = LaserRays("AimingRay", boss.transform, 3, 0, true);
            hunter.circlingWeapon = EnemyGunPart<UbhHoleCircleLockOnShot>("CirclingWeapon", boss.transform, 8, 0.5f);
            hunter.missileWeapon = EnemyGunPart<UbhSpreadNwayLockOnShot>("MissileWeapon", boss.transform, 4, 0.5f, false);
            hunter.straightForwardWeapon = EnemyGunPart<UbhLinearLockOnShot>("StraightForwardWeapon", boss.transform, 2, 0.5f, false);
            hunter.exhausts = Nozzles(boss.transform, 2);
            manager.bossPrefab = boss;
            return level;
        }

        static GameObject SkyLevel1(MasterLevelManager master, LevelEvents events)
        {
            GameObject level = Level<SkyLevel1Manager>("SkyLevel1", master, events);
            // Six waves on a light blue background.
            SkyLevel1Manager manager = LevelNumbers<SkyLevel1Manager>(level, 6, new Color(0.4f, 0.6f, 0.9f));

            // The platform boss: the root counts its parts (one point each, set by Init).
            GameObject boss = Template(Obj("WeaponPlatformBoss"));
            boss.Add<SpriteRenderer>().sprite = Blank("WeaponPlatformBoss");
            // The root's hull starts at 0 hp and has no collider beside it, so shots can only land
            // on the colliders of the parts.
            Damageable counter = Hull(boss, 0, false);
            counter.countsAsUnit = false;
            WeaponPlatformBoss platform = boss.Add<WeaponPlatformBoss>();
            platform.platforms = new[] { Part("Platform0", boss.transform, 10, 20), Part("Platform1", boss.transform, 10, 20) };
            platform.bridges = new[] { Part("Bridge0", boss.transform, 6, 12), Part("Bridge1", boss.transform, 6, 12) };
            platform.mainTower = Part("MainTower", boss.transform, 20, 24);
            for (int i = 0; i < 2; i++)
            {
                // For i 0, y is 90: the platform sits at (0,90) and its bridge halfway at (0,45).
                // For i 1 these mirror to (0,-90) and (0,-45).
                float y = i == 0 ? 90 : -90;
                platform.platforms[i].transform.localPosition = new Vector3(0, y);
                platform.bridges[i].transform.localPosition = new Vector3(0, y / 2);
                // Each platform carries its own three-bullet aimed spread, built from the static
                // enemyBullet that Enemies sets.
                EnemyGun<UbhSpreadNwayLockOnShot>(platform.platforms[i].gameObject, enemyBullet, 3, 1.5f);
            }
            // Each pair of turrets gets different start delays (0.5 and 0.7, then 1 and 1.3), so
            // their first volleys are offset. No position is set, so all four sit at the root's
            // origin, as does the main tower.
            platform.row2Turrets = new[] { EnemyGunPart<UbhLinearLockOnShot>("Row2Turret0", boss.transform, 2, 0.5f), EnemyGunPart<UbhLinearLockOnShot>("Row2Turret1", boss.transform, 2, 0.7f) };
            platform.row3Turrets = new[] { EnemyGunPart<UbhHoleCircleLockOnShot>("Row3Turret0", boss.transform, 10, 1f), EnemyGunPart<UbhHoleCircleLockOnShot>("Row3Turret1", boss.transform, 10, 1.3f) };
            // Bridge 0 depends on platform 0 and bridge 1 on platform 1. The main tower has no
            // dependency entry.
            platform.dependencies = new[] {
                new WeaponPlatformBoss.DependencyStruct { dependant = platform.bridges[0], dependsOn = platform.platforms[0] },
                new WeaponPlatformBoss.DependencyStruct { dependant = platform.bridges[1], dependsOn = platform.platforms[1] } };
            manager.bossPrefab = boss;
            return level;
        }

        static GameObject SkyLevel2(MasterLevelManager master, LevelEvents events)
        {
            GameObject level = Level<SkyLevel2Manager>("SkyLevel2", master, events);
            SkyLevel2Manager manager = LevelNumbers<SkyLevel2Manager>(level, 6, new Color(0.5f, 0.6f, 0.8f));
            manager.rocketsInbound = Clip("rockets_inbound");

            // Carrier boss with 60 hp and radius 40.
            GameObject boss = BossBody("CarrierBoss", 60, 40);
            CarrierBoss carrier = boss.Add<CarrierBoss>();
            carrier.exhaust = Obj("Exhaust", boss.transform);
            // The rocket doors and broadsiders all start inactive: two left doors with delays 0.3
            // and 0.6, one right door at 0.3, and two five-bullet spreads with no delay. Only the
            // eight-bullet shuriken ring is active from the start.
            carrier.rocketDoorsLeft = new[] { EnemyGunPart<UbhLinearLockOnShot>("RocketDoorLeft0", boss.transform, 1, 0.3f, false), EnemyGunPart<UbhLinearLockOnShot>("RocketDoorLeft1", boss.transform, 1, 0.6f, false) };
            carrier.rocketDoorsRight = new[] { EnemyGunPart<UbhLinearLockOnShot>("RocketDoorRight0", boss.transform, 1, 0.3f, false) };
            carrier.broadSiders = new[] { EnemyGunPart<UbhSpreadNwayShot>("BroadSider0", boss.transform, 5, 0, false), EnemyGunPart<UbhSpreadNwayShot>("BroadSider1", boss.transform, 5, 0, false) };
            carrier.shuriken = EnemyGunPart<UbhHoleCircleLockOnShot>("Shuriken", boss.transform, 8, 1f);
            carrier.carrierGate = Obj("CarrierGate", boss.transform);
            // The carrier's ad enemy has 4 hp, radius 12, score 20 and coin chance 0.5. It fires
            // one aimed bullet after a delay of 1.
            carrier.carrierAd = Enemy("CarrierAd", 4, 12, 20, 0.5f);
            carrier.carrierAd.Add<CarrierAdBehavior>();
            EnemyGun<UbhLinearLockOnShot>(carrier.carrierAd, enemyBullet, 1, 1f);
            carrier.fighterPrefab = master.basicFighterPrefab;
            manager.bossPrefab = boss;
            return level;
        }
    }
}
