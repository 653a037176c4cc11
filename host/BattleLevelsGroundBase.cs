/*
 * Builds the four ground and base levels and the prefabs only they use, and stores each level
 * object in master.gameLevels slots 4 to 7. One boss bullet prefab is made first and handed to the
 * ground and base enemies and to every boss gun. One fighter prefab is shared by the spider and
 * final bosses. Each level is created through Level<T>, then Waves gives it six waves and fixed
 * spawn delays. The level then gets its boss and, where it uses them, clouds, clips and a crate
 * prefab. Three of the four bosses start from BossBody and Nozzles, and their self-firing guns
 * come from BossGun.
 */
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    static partial class Scenes
    {
        // Ground 1 and 2, base 1 and 2, their bosses and the enemies only they send.
        static void GroundBaseLevels(MasterLevelManager master, LevelEvents events)
        {
            // The ground and base enemies and every boss gun here share this one bullet (damage 1,
            // enemy-bullet layer) rather than the EnemyBullet that Enemies creates for the space
            // and sky levels.
            GameObject bullet = Bullet<DamagingBullet>("BossBullet", Layers.EnemyBullets, 1);
            GroundBaseEnemies(master, bullet);
            // Built once and passed to both the spider boss and the final boss, so both spawn the
            // same fighter prefab.
            GameObject fighter = BossFighter();

            GroundLevel1Manager g1 = Level<GroundLevel1Manager>("GroundLevel1", master, events).GetComponent<GroundLevel1Manager>();
            Waves(g1, 6);
            g1.parallaxHolder = Clouds(g1.transform);
            g1.rocketsInbound = Clip("rockets_inbound");
            g1.bossPrefab = RotatingBoss(bullet);
            // Slots 0 to 3 hold the space and sky levels built by SpaceSkyLevels, so this method
            // fills slots 4 to 7.
            master.gameLevels[4] = g1.gameObject;

            GroundLevel2Manager g2 = Level<GroundLevel2Manager>("GroundLevel2", master, events).GetComponent<GroundLevel2Manager>();
            Waves(g2, 6);
            g2.parallaxHolder = Clouds(g2.transform);
            g2.rocketsInbound = Clip("rockets_inbound");
            // Level 2's crate is its own template named Box, separate from the BossCrate template
            // that the shielded boss receives.
            g2.boxPrefab = Crate("Box");
            g2.bossPrefab = ShieldedBoss(bullet);
            master.gameLevels[5] = g2.gameObject;

            BaseLevel1Manager b1 = Level<BaseLevel1Manager>("BaseLevel1", master, events).GetComponent<BaseLevel1Manager>();
            Waves(b1, 6);
            b1.bossPrefab = SpiderBoss(bullet, fighter);
            master.gameLevels[6] = b1.gameObject;

            BaseLevel2Manager b2 = Level<BaseLevel2Manager>("BaseLevel2", master, events).GetComponent<BaseLevel2Manager>();
            Waves(b2, 6);
            // Enumerable.First throws InvalidOperationException when no object is named
            // GameCompleteMenu, so that menu must already be among EngineLoop.Objects() before
            // this line runs.
            b2.avoidAutoLoad = true;
            b2.gameCompleteMenu = System.Linq.Enumerable.First(EngineLoop.Objects(), o => o.name == "GameCompleteMenu").GetComponent<GameCompleteMenu>();
            b2.rocketsInbound = Clip("rockets_inbound");
            b2.badEndingTune = Clip("bad_ending");
            b2.rammingCharge = Clip("ramming_charge");
            // The final boss receives the same boss bullet and shared fighter prefab as the spider
            // boss.
            b2.bossPrefab = FinalBoss(bullet, fighter);
            master.gameLevels[7] = b2.gameObject;
        }

        /// <summary>
        /// Every caller passes 6 waves, so all four ground and base levels end up with identical
        /// numbers. The spawn delays of 3 and 12 are set here, while LevelNumbers in the space and
        /// sky levels sets a background colour instead and leaves the delays alone.
        /// </summary>
        static void Waves(GenericLevelManager level, int waves)
        {
            level.levelWaveAmount = waves;
            level.minorSpawnDelay = 3;
            level.majorSpawnDelay = 12;
        }

        // The clouds drifting over the ground, one screen wide, entering from the right.
        static LargeLevelParallaxHolder Clouds(Transform level)
        {
            // The holder is a child of the level. Its world x of 320 is half the 640-unit view
            // width.
            GameObject go = Obj("LargeParallax", level);
            go.transform.position = new Vector3(320, 0);
            LargeLevelParallaxHolder holder = go.Add<LargeLevelParallaxHolder>();
            // The chained assignment gives all three size slots the same zero-length array, which
            // leaves the cloud prefab as the only object the holder is given.
            holder.bgPrefabsSmall = holder.bgPrefabsMedium = holder.bgPrefabsLarge = new GameObject[0];
            holder.cloudsEnabled = true;
            // The cloud is a parentless template rather than a child of the holder, so
            // MarkTemplates turns it into a prefab of its own.
            GameObject cloud = Template(Obj("Cloud"));
            MovableBgObject bg = cloud.Add<MovableBgObject>();
            bg.sr = cloud.Add<SpriteRenderer>();
            Sprite sprite = Blank("Cloud");
            // Centred on zero with size 640 by 360, so the half-extents are 320 and 180.
            sprite.bounds = new Bounds(Vector3.zero, new Vector3(640, 360));
            // There is a single descriptor, so every cloud gets this sprite and an xSpeed of 20.
            bg.possibleVariations = new[] { new MovableBgObject.BgObjectDescriptor { sprite = sprite, xSpeed = 20 } };
            holder.cloudPrefab = cloud;
            return holder;
        }

        // A gun on its own child, firing on its own while the child is active.
        static GameObject BossGun<S>(string name, Transform parent, GameObject bullet, int bullets, float delay, float angle, bool active = true) where S : UbhBaseShot, new()
        {
            // With active set to false, the gun is created dormant. Because EnemyGun sets
            // m_startOnEnable, it fires only once something enables the child, as with the
            // carrier's broadsides.
            GameObject go = Obj(name, parent, active);
            EnemyGun<S>(go, bullet, bullets, delay);
            // EnemyGun added exactly one shot component to this fresh object, so GetComponent
            // returns that S.
            UbhBaseShot shot = go.GetComponent<UbhBaseShot>();
            // This replaces EnemyGun's default angle of 90. With m_relativeToRotation set, the
            // angle is taken relative to the object's rotation.
            shot.m_angle = angle;
            shot.m_relativeToRotation = true;
            return go;
        }

        /// <summary>
        /// A small aimed fighter with 2 hp, radius 10, score 10 and coin chance 0.3. Its turn rate
        /// of 180 per second matches the shared TargetingEnemy prefab.
        /// </summary>
        static GameObject BossFighter()
        {
            GameObject go = Enemy("BossFighter", 2, 10, 10, 0.3f);
            TargetingEnemy t = go.Add<TargetingEnemy>();
            t.turnPerSecond = 180;
            t.exhaust = Obj("Exhaust", go.transform);
            return go;
        }

        // A crate drifting left on its right engine; its top and bottom engines hold it level.
        static GameObject Crate(string name)
        {
            // A parentless template, so each caller gets a separate crate prefab carrying its own
            // name and sprite.
            GameObject go = Template(Obj(name));
            go.Add<SpriteRenderer>().sprite = Blank(name);
            FlyingCrate crate = go.Add<FlyingCrate>();
            // Each engine is a hittable child on the enemy layer with radius 6 and 3 hp.
            // countsAsUnit is cleared after Hull, because Hull sets it true for every non-player
            // hull.
            Damageable Engine(string engine, float x, float y)
            {
                GameObject e = Body(engine, go.transform, Layers.Enemies, 6);
                e.transform.localPosition = new Vector3(x, y);
                Damageable d = Hull(e, 3, false);
                d.countsAsUnit = false;
                return d;
            }
            // The right engine sits 14 units along +x, and the top and bottom engines sit 14 units
            // above and below the centre.
            crate.rightEngine = Engine("RightEngine", 14, 0);
            crate.topEngine = Engine("TopEngine", 0, 14);
            crate.bottomEngine = Engine("BottomEngine", 0, -14);
            return go;
        }

        /// <summary>
        /// Registers the ground and base enemy prefabs on the master manager, and every gun among
        /// them fires the bullet passed in.
        /// </summary>
        static void GroundBaseEnemies(MasterLevelManager m, GameObject bullet)
        {
            GameObject platform = Enemy("DoubleBarrelPlatform", 6, 20, 30, 1);
            platform.Add<PlatformBaseBehavior>();
            platform.Add<WaypointFollower>();
            // The turret is its own collider child with a 6-hp hull that is not a wave unit. The
            // gun is added to the turret object, not to the platform root.
            GameObject turret = Body("PlatformTurret", platform.transform, Layers.Enemies, 10);
            Hull(turret, 6, false).countsAsUnit = false;
            turret.Add<PlatformTurretBehavior>();
            EnemyGun<UbhSinWaveBulletNwayLockOnShot>(turret, bullet, 2, 1.5f);
            m.doubleBarrelGunPlatformPrefab = platform;

            // The final true makes the hunter big, and Enemy then also marks it immovable.
            m.hunterEnemyPrefab = Enemy("Hunter", 25, 22, 50, 1, true);
            m.hunterEnemyPrefab.Add<StraightEnemyMovement>();
            HunterEnemy hunter = m.hunterEnemyPrefab.Add<HunterEnemy>();
            // The hunter gets two rays. The aiming ray does 0 damage and is nonColliding. The
            // firing ray does 2 damage and also lists the Shields layer among its targets.
            hunter.aimingRay = LaserBeam(m.hunterEnemyPrefab.transform, 0, Layers.Player);
            hunter.aimingRay.nonColliding = true;
            hunter.firingRay = LaserBeam(m.hunterEnemyPrefab.transform, 2, Layers.Player, Layers.Shields);

            m.carrierEnemyPrefab = Enemy("Carrier", 30, 26, 60, 1, true);
            m.carrierEnemyPrefab.Add<StraightEnemyMovement>();
            CarrierEnemy carrier = m.carrierEnemyPrefab.Add<CarrierEnemy>();
            // There are three broadsides, each firing three bullets at angle 90. They are created
            // inactive with a delay of 0, so each fires as soon as it is enabled.
            carrier.broadSiders = new GameObject[3];
            for (int i = 0; i < 3; i++)
                carrier.broadSiders[i] = BossGun<UbhSpreadNwayShot>("Broadside" + i, m.carrierEnemyPrefab.transform, bullet, 3, 0, 90, false);

            m.shootingBarricadePrefab = Enemy("ShootingBarricade", 20, 24, 40, 1, true);
            m.shootingBarricadePrefab.Add<StraightEnemyMovement>();
            EnemyGun<UbhSpreadNwayLockOnShot>(m.shootingBarricadePrefab, bullet, 3, 1.5f);

            // A ground turret carried left by the ground's scroll, turning after the ship.
            m.rotatingTurretPrefab = Enemy("RotatingTurret", 10, 16, 30, 1);
            m.rotatingTurretPrefab.Add<StraightMovingMine>();
            // The turret carries both a mine mover and the turret script. Its gun fires a
            // three-bullet aimed spread with a delay of 1.
            m.rotatingTurretPrefab.Add<TrippleShootingTurret>();
            EnemyGun<UbhSpreadNwayLockOnShot>(m.rotatingTurretPrefab, bullet, 3, 1f);
        }

        #region Bosses

        /// <summary>
        /// Rotating boss with 60 hp and radius 40. Stage one has four single-bullet guns at 0, 90,
        /// 180 and 270 on the root. Stage two has four three-bullet spreads at 45, 135, 225 and
        /// 315, which fall between the first four, grouped under the holder that the boss receives
        /// as stage2weapons.
        /// </summary>
        static GameObject RotatingBoss(GameObject bullet)
        {
            GameObject go = BossBody("RotatingBoss", 60, 40);
            RotatingBoss boss = go.Add<RotatingBoss>();
            boss.exhausts = Nozzles(go.transform, 2);
            for (int i = 0; i < 4; i++)
                BossGun<UbhLinearShot>("Gun" + i, go.transform, bullet, 1, 0.5f, i * 90);
            boss.stage2weapons = Obj("Stage2Weapons", go.transform);
            for (int i = 0; i < 4; i++)
                BossGun<UbhSpreadNwayShot>("Gun" + i, boss.stage2weapons.transform, bullet, 3, 1f, 45 + i * 90);
            return go;
        }

        static GameObject ShieldedBoss(GameObject bullet)
        {
            // Shielded boss with 80 hp and radius 36.
            GameObject go = BossBody("ShieldedBoss", 80, 36);
            ShieldedBoss boss = go.Add<ShieldedBoss>();
            boss.exhausts = Nozzles(go.transform, 2);
            Transform points = Obj("TractorPoints", go.transform).transform;
            // The four values are used as x offsets, giving tractor points at (40,20), (60,20),
            // (-40,20) and (-60,20).
            float[] ys = { 40, 60, -40, -60 };
            for (int i = 0; i < 4; i++) Obj("Point" + i, points).transform.localPosition = new Vector3(ys[i], 20);
            // The shield is a radius-24 collider child 50 units above the centre. Its two spawners
            // sit at +16 and -16 along its x axis.
            boss.shield = Body("Shield", go.transform, Layers.Enemies, 24);
            boss.shield.transform.localPosition = new Vector3(0, 50);
            // One particle template is shared by both spawners. It moves at speed 100 and stops
            // within 4 units of its target, and each spawner uses an interval of 1.
            GameObject particle = Template(Obj("ShieldParticle"));
            particle.Add<SpriteRenderer>().sprite = Blank("ShieldParticle");
            FollowingParticle p = particle.Add<FollowingParticle>();
            p.speed = 100;
            p.stopDistanceTreshold = 4;
            ParticleAttractorSpawner Part(string name, float x)
            {
                GameObject part = Obj(name, boss.shield.transform);
                part.transform.localPosition = new Vector3(x, 0);
                ParticleAttractorSpawner s = part.Add<ParticleAttractorSpawner>();
                s.particlePrefab = p;
                s.spawnInterval = 1;
                return s;
            }
            boss.leftShieldPart = Part("LeftShieldPart", 16);
            boss.rightShieldPart = Part("RightShieldPart", -16);
            // Stage one fires a three-bullet aimed spread after a delay of 2. Stage two's
            // 12-bullet hole circle sits under a holder that is created inactive.
            BossGun<UbhSpreadNwayLockOnShot>("Gun", go.transform, bullet, 3, 2, 0);
            boss.stage2weapons = Obj("Stage2Weapons", go.transform, false);
            BossGun<UbhHoleCircleShot>("Circle", boss.stage2weapons.transform, bullet, 12, 1, 0);
            // The boss gets a separate BossCrate template, distinct from level 2's Box.
            boss.cratePrefab = Crate("BossCrate");
            boss.shieldChargeClip = Clip("shield_charge");
            boss.shieldShot = Clip("shield_shot");
            return go;
        }

        /// <summary>
        /// The spider boss is built without BossBody. Its root has a 4-hp hull that is not a wave
        /// unit, and no collider, so the colliders belong to the four eyes and the pilot.
        /// </summary>
        static GameObject SpiderBoss(GameObject bullet, GameObject fighter)
        {
            GameObject go = Template(Obj("SpiderBoss"));
            go.Add<SpriteRenderer>().sprite = Blank("SpiderBoss");
            SpiderBoss boss = go.Add<SpiderBoss>();
            boss.mainDamageableForStats = Hull(go, 4, false);
            boss.mainDamageableForStats.countsAsUnit = false;
            boss.spiderEyes = Obj("Eyes", go.transform);
            boss.eyes = new Damageable[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject eye = Body("Eye" + i, boss.spiderEyes.transform, Layers.Enemies, 8);
                // The eyes stack in a column at x -30, and y = 30 - i*20 places them at 30, 10,
                // -10 and -30.
                eye.transform.localPosition = new Vector3(-30, 30 - i * 20);
                boss.eyes[i] = Hull(eye, 10, false);
                boss.eyes[i].countsAsUnit = false;
            }
            boss.pilot = Body("Pilot", go.transform, Layers.Enemies, 12);
            // The pilot is a radius-12 body with 30 hp, and like the eyes it is excluded from the
            // wave unit count.
            Hull(boss.pilot, 30, false).countsAsUnit = false;
            boss.legSparks = new GameObject[8];
            // Eight empty leg-spark children, all at the root's origin.
            for (int i = 0; i < 8; i++) boss.legSparks[i] = Obj("LegSpark" + i, go.transform);
            boss.Stage1Weapons = Obj("Stage1Weapons", go.transform);
            // The stage-one gun starts active. The stage-two 12-bullet lock-on ring sits under a
            // holder created inactive.
            BossGun<UbhSpreadNwayLockOnShot>("Gun", boss.Stage1Weapons.transform, bullet, 3, 1.5f, 90);
            boss.Stage2Weapons = Obj("Stage2Weapons", go.transform, false);
            BossGun<UbhHoleCircleLockOnShot>("Gun", boss.Stage2Weapons.transform, bullet, 12, 1, 90);
            boss.fighterPrefab = fighter;
            boss.spiderChargeClip = Clip("spider_charge");
            boss.forwardChargeClip = Clip("forward_charge");
            return go;
        }

        static GameObject FinalBoss(GameObject bullet, GameObject fighter)
        {
            // Final boss with 100 hp and radius 48. It gets one guardship prefab, two side lasers
            // and a five-bullet aimed spread that fires after a delay of 2.
            GameObject go = BossBody("FinalBoss", 100, 48);
            FinalBoss boss = go.Add<FinalBoss>();
            boss.exhausts = Nozzles(go.transform, 2);
            // A 15-hp guardship with radius 20 and score 60. It is not flagged big, so it is also
            // not immovable, and it fires two aimed bullets after 1.5.
            GameObject guard = Enemy("KingGuardship", 15, 20, 60, 1);
            guard.Add<BossGuardship>();
            EnemyGun<UbhLinearLockOnShot>(guard, bullet, 2, 1.5f);
            boss.guardshipPrefabs = new[] { guard };
            boss.eyeAnimation = Obj("EyeAnimation", go.transform, false);
            boss.laserWarn = Clip("laser_warn");
            boss.fighterPrefab = fighter;
            // Builds one side: three empty part children named after the side, plus a 3-damage ray
            // that targets the Player and Shields layers.
            LaserRay Laser(string side, float y, out GameObject[] parts)
            {
                parts = new GameObject[3];
                for (int i = 0; i < 3; i++) parts[i] = Obj(side + "LaserPart" + i, go.transform);
                LaserRay ray = LaserBeam(go.transform, 3, Layers.Player, Layers.Shields);
                ray.gameObject.name = side + "Laser";
                ray.transform.localPosition = new Vector3(-30, y);
                // This overwrites LaserBeam's 90-degree turn. At 180 the ray's right axis points
                // along -x, so both rays fire leftwards from x -30.
                ray.transform.localRotation = Quaternion.Euler(0, 0, 180);
                return ray;
            }
            // The left ray sits at y 30 and the right at y -30. The out arguments write each
            // side's part array straight into the boss fields.
            boss.leftLaser = Laser("Left", 30, out boss.leftLaserParts);
            boss.rightLaser = Laser("Right", -30, out boss.rightLaserParts);
            BossGun<UbhSpreadNwayLockOnShot>("Gun", go.transform, bullet, 5, 2, 0);
            return go;
        }

        #endregion
    }
}
