/*
 * Builds the battle scene's prefabs out of empty GameObjects, mostly as sprites with circle
 * colliders on named layers, plus hulls, guns and the manager-specific scripts. Each standalone
 * root passes through Template, which records it in a list. MarkTemplates later hands every
 * recorded object to EngineLoop.Prefab and empties the list, so it has to run after all builders.
 * Two static fields link the builders: Hull copies flashMaterial into every hull, and Enemies sets
 * enemyBullet, which EnemyGunPart and the level builders read. The finished prefabs are written
 * into the manager components passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    // The prefabs of BattleScene: blank objects carrying the components the scripts look up on
    // them. Layers (see Layers in BattleScene.cs) keep friend and foe apart as the editor's
    // collision matrix did. Sizes are world units on the 640x360 view.
    static partial class Scenes
    {
        /// <summary>
        /// Hull reads this at each call, so any hull built before it is assigned keeps the value it
        /// held at that moment.
        /// </summary>
        static Material flashMaterial;
        /// <summary>
        /// Holds roots waiting to become prefabs. Template fills it and MarkTemplates empties it.
        /// </summary>
        static readonly List<GameObject> templates = new List<GameObject>();

        // Marks the object a prefab once the scene is built, with all the children added since.
        static GameObject Template(GameObject go)
        {
            // Registering the same object again changes nothing, so each object reaches
            // EngineLoop.Prefab once per MarkTemplates pass. The object is returned so the call
            // can wrap a constructor expression.
            if (!templates.Contains(go)) templates.Add(go);
            return go;
        }

        static void MarkTemplates()
        {
            // The list is cleared afterwards, so a later call marks only the objects templated
            // since the previous one.
            foreach (GameObject go in templates) EngineLoop.Prefab(go);
            templates.Clear();
        }

        // A sprite with a trigger collider on a layer: the body of every ship, bullet and pickup.
        static GameObject Body(string name, Transform parent, string layer, float radius, bool active = true)
        {
            // The name doubles as the sprite name passed to Blank. NameToLayer converts the layer
            // name into the index stored on the object.
            GameObject go = Obj(name, parent, active);
            go.Add<SpriteRenderer>().sprite = Blank(name);
            go.layer = LayerMask.NameToLayer(layer);
            go.Add<CircleCollider2D>().radius = radius;
            return go;
        }

        /// <summary>
        /// A parentless Body registered as a template. Standalone ships, allies, enemies, pickups
        /// and damaging blasts start from it.
        /// </summary>
        static GameObject PrefabBody(string name, string layer, float radius)
        {
            return Template(Body(name, null, layer, radius));
        }

        static Damageable Hull(GameObject go, float hp, bool player)
        {
            // countsAsUnit is set to the opposite of player. Every non-player hull therefore
            // counts as a wave unit unless the caller clears the flag afterwards, as Part,
            // BossBody and the boss builders do, while player and ally hulls never count.
            Damageable d = go.Add<Damageable>();
            d.maxhp = hp;
            d.damagedMaterial = flashMaterial;
            d.isPlayer = player;
            d.countsAsUnit = !player;
            return d;
        }

        // A pooled visual that plays three blank frames and goes back to the pool.
        static GameObject Effect(string name, bool sound = false)
        {
            // A parentless template with an empty SpriteRenderer. BasicAnimation is given frames
            // named name0, name1 and name2 and an animTime of 0.1.
            GameObject go = Template(Obj(name));
            go.Add<SpriteRenderer>();
            BasicAnimation anim = go.Add<BasicAnimation>();
            anim.animTime = 0.1f;
            anim.animationParts = new[] { Blank(name + "0"), Blank(name + "1"), Blank(name + "2") };
            // In Effects only the Explosion prefab passes sound, which adds the explosion clips
            // requested with a count of 2.
            if (sound) go.Add<Explosion>().explosionSounds = Clips("explosion", 2);
            return go;
        }

        #region Bullets

        // A UbhBullet with its hit box as a child, where DamagingBullet finds the bullet as parent.
        // T credits an ally's hits to its special (OwlBullet, PriestBullet, ...).
        static GameObject Bullet<T>(string name, string layer, float damage) where T : MonoBehaviour, new()
        {
            // The root carries only UbhBullet with a lifetime of 5. The layer, the radius-3
            // collider, the Bullet tag and the damage all live on the Hit child.
            GameObject root = Template(Obj(name));
            root.Add<UbhBullet>().m_lifeTime = 5;
            GameObject hit = Body("Hit", root.transform, layer, 3);
            hit.tag = "Bullet";
            hit.Add<DamagingBullet>().damage = damage;
            // DamagingBullet is already on the hit box, so a T of DamagingBullet adds nothing
            // more. Any other T sits beside it on the same object.
            if (typeof(T) != typeof(DamagingBullet)) hit.Add<T>();
            return root;
        }

        // A short-lived blast that damages what it touches (hitscan hits, the fourth ship's jump).
        static GameObject DamagingExplosion(string name, float radius)
        {
            // Sits on the player-bullet layer with a 0.1 lifetime. Hitscan guns create it with
            // radius 6 and the fourth ship with radius 40, so the same helper covers a small hit
            // flash and a wide blast.
            GameObject go = PrefabBody(name, Layers.PlayerBullets, radius);
            go.Add<DamagingBullet>().lifeTime = 0.1f;
            return go;
        }

        #endregion

        #region Weapons

        // A gun of the given script firing the shot pattern S from the bullet prefab.
        static GameObject Gun<G, S>(string name, WeaponDescriptor.WEAPON_TYPE type, GameObject bullet, int bullets, float reload, Transform parent = null)
            where G : WeaponRegistrator, new() where S : UbhBaseShot, new()
        {
            // A gun with a parent stays an ordinary child inside the parent's template. Only a
            // parentless gun is registered as a template in its own right.
            GameObject go = Obj(name, parent);
            G gun = go.Add<G>();
            gun.wName = name;
            gun.wType = type;
            // Looks up one clip under the gun's name plus _shot.
            gun.gunSound = Clips(name + "_shot", 1);
            go.Add<UbhShotCtrl>();
            // Unlike EnemyGun, this does not add the shot to the controller's shot list and leaves
            // m_startOnEnable and m_loop unset.
            S shot = go.Add<S>();
            shot.m_bulletPrefab = bullet;
            shot.m_bulletNum = bullets;
            // Player bullets fly at 500 against 150 for enemy guns, with an angle of -90.
            shot.m_bulletSpeed = 500;
            shot.m_angle = -90;
            // The spread widens with the bullet count: 2 bullets give 20, 3 give 30 and 5 give 50.
            if (shot is UbhSpreadNwayShot spread) spread.m_spreadAngle = 10 * bullets;
            // RELOAD_TIME is set only when G is a BurstGun, so for any other G the reload argument
            // has no effect.
            if (gun is BurstGun burst) burst.RELOAD_TIME = reload;
            return parent == null ? Template(go) : go;
        }

        static GameObject Hitscan(string name, WeaponDescriptor.WEAPON_TYPE type, float damage)
        {
            // Fires no bullet prefab. The callers pass a damage of 2 or 3, and the gun gets a 0.4
            // reload and a radius-6 damaging blast named after the gun plus Hit. The Beam child
            // holds the visual, with one particle system and one line renderer.
            GameObject go = Obj(name);
            HitscanGun gun = go.Add<HitscanGun>();
            gun.wName = name;
            gun.wType = type;
            gun.damage = damage;
            gun.reloadTime = 0.4f;
            gun.damagingExplosionPrefab = DamagingExplosion(name + "Hit", 6);
            GameObject beam = Obj("Beam", go.transform);
            RailgunEffect effect = beam.Add<RailgunEffect>();
            effect.ps = beam.Add<ParticleSystem>();
            effect.lr = new[] { beam.Add<LineRenderer>() };
            gun.weaponEffect = effect;
            return Template(go);
        }

        static GameObject Laser(string name, WeaponDescriptor.WEAPON_TYPE type, float damagePerSecond)
        {
            GameObject go = Obj(name);
            LaserWeapon gun = go.Add<LaserWeapon>();
            gun.wName = name;
            gun.wType = type;
            // The four target layers are passed as literal strings here, while the enemy lasers
            // built elsewhere use the Layers constants.
            gun.laserRay = LaserBeam(go.transform, damagePerSecond, "ShipsEnemy", "GroundEnemy", "NeutralObstacles", "DestructibleEnemyBullets");
            return Template(go);
        }

        // A LaserRay shoots along its right axis: turned a quarter so it follows the ship's nose.
        static LaserRay LaserBeam(Transform parent, float damagePerSecond, params string[] targets)
        {
            GameObject go = Obj("LaserRay", parent);
            // The 90 about z is relative to the parent. A caller that wants a different direction
            // overwrites localRotation after this returns, as the final boss lasers do.
            go.transform.localRotation = Quaternion.Euler(0, 0, 90);
            LaserRay ray = go.Add<LaserRay>();
            ray.laserDamage = damagePerSecond;
            ray.targetableLayers = targets;
            ray.laserStart = Obj("Start", go.transform);
            ray.laserMiddle = Obj("Middle", go.transform);
            ray.laserEnd = Obj("End", go.transform);
            // laserWhite receives an empty array rather than null.
            ray.laserWhite = new SpriteRenderer[0];
            return ray;
        }

        // The six ships' default weapons (ShipDescriptor) and the droppable ones, by kind.
        static void Weapons(BonusHandler bonus)
        {
            // Three bullet prefabs are used: normal with damage 1, heavy with damage 2, and the
            // sniper bullet with damage 4 built inline below. Every gun that uses one shares the
            // same prefab.
            GameObject shot = Bullet<DamagingBullet>("PlayerBullet", Layers.PlayerBullets, 1);
            GameObject heavy = Bullet<DamagingBullet>("HeavyBullet", Layers.PlayerBullets, 2);
            // normalWeapons holds six entries, two of which fire no bullets: PlayerHeavy is a
            // hitscan gun and PlayerMegagun a laser.
            bonus.normalWeapons = new[] {
                Gun<BurstGun, UbhLinearShot>("PlayerNormal", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL, shot, 1, 0.15f),
                Hitscan("PlayerHeavy", WeaponDescriptor.WEAPON_TYPE.PLAYER_HEAVY, 2),
                Gun<BurstGun, UbhLinearShot>("PlayerBlaster", WeaponDescriptor.WEAPON_TYPE.PLAYER_BLASTER, heavy, 1, 0.3f),
                Gun<BurstGun, UbhSpreadNwayShot>("PlayerBasicShotgun", WeaponDescriptor.WEAPON_TYPE.PLAYER_BASIC_SHOTGUN, shot, 3, 0.3f),
                Gun<BurstGun, UbhSinWaveBulletNwayShot>("PlayerSingun", WeaponDescriptor.WEAPON_TYPE.PLAYER_SINGUN, shot, 2, 0.2f),
                Laser("PlayerMegagun", WeaponDescriptor.WEAPON_TYPE.PLAYER_MEGAGUN, 4) };
            // Ten bullet-slot guns. The Minigun's 0.07 reload is the shortest and the
            // SniperBlaster's 0.6 the longest.
            bonus.bulletWeapons = new[] {
                Gun<BurstGun, UbhSpreadNwayShot>("TrippleShot", WeaponDescriptor.WEAPON_TYPE.TRIPPLESHOT, shot, 3, 0.2f),
                Gun<BurstGun, UbhSpreadNwayShot>("Shotgun", WeaponDescriptor.WEAPON_TYPE.SHOTGUN, shot, 5, 0.4f),
                Hitscan("HitscanGun", WeaponDescriptor.WEAPON_TYPE.HITSCANGUN, 3),
                Gun<BurstGun, UbhLinearShot>("Blaster", WeaponDescriptor.WEAPON_TYPE.BLASTER, heavy, 1, 0.25f),
                Gun<BurstGun, UbhLinearShot>("SniperBlaster", WeaponDescriptor.WEAPON_TYPE.SNIPER_BLASTER, Bullet<DamagingBullet>("SniperBullet", Layers.PlayerBullets, 4), 1, 0.6f),
                Gun<BurstGun, UbhSpreadNwayShot>("SpreadGun", WeaponDescriptor.WEAPON_TYPE.SPREAD_GUN, shot, 4, 0.25f),
                Gun<BurstGun, UbhSpreadNwayShot>("DividingGun", WeaponDescriptor.WEAPON_TYPE.DIVIDING_GUN, heavy, 2, 0.3f),
                Gun<BurstGun, UbhLinearShot>("Minigun", WeaponDescriptor.WEAPON_TYPE.MINIGUN, shot, 1, 0.07f),
                Gun<BurstGun, UbhSinWaveBulletNwayShot>("Wavegun", WeaponDescriptor.WEAPON_TYPE.WAVEGUN, heavy, 2, 0.3f),
                Gun<BurstGun, UbhLinearShot>("Boomerang", WeaponDescriptor.WEAPON_TYPE.BOOMERANG, heavy, 1, 0.35f) };
            bonus.laserWeapons = new[] {
                Laser("MiniLaser", WeaponDescriptor.WEAPON_TYPE.MINILASER, 3),
                Laser("HugeLaser", WeaponDescriptor.WEAPON_TYPE.HUGELASER, 6) };
            // Starts as an empty list, not null.
            bonus.droppableWeapons = new List<GameObject>();
        }

        #endregion

        #region Player ships

        static GameObject PlayerShip<T>(string name, out T special) where T : MonoBehaviour, new()
        {
            // Radius 8, tag Player and 6 hp. Passing player as true sets isPlayer and leaves
            // countsAsUnit false.
            GameObject go = PrefabBody(name, Layers.Player, 8);
            go.tag = "Player";
            Hull(go, 6, true);
            ShipControls controls = go.Add<ShipControls>();
            go.Add<PlayerDeathHandler>();
            ShipVisuals visuals = go.Add<ShipVisuals>();
            // ShipVisuals is wired to this ship's own controls and given a single exhaust child.
            visuals.sc = controls;
            visuals.exhausts = new[] { Obj("Exhaust", go.transform) };
            // The special script T is returned through out so each caller can fill in its own
            // fields.
            special = go.Add<T>();
            return go;
        }

        static GameObject ShipShield(Transform ship, float radius)
        {
            // A collider child on the Shields layer, which the enemy lasers list among their
            // targets.
            return Body("Shield", ship, Layers.Shields, radius);
        }

        static MasterLevelManager.PlayerShipPrefabDescriptor[] PlayerShips()
        {
            var ships = new List<MasterLevelManager.PlayerShipPrefabDescriptor>();
            void Add(ShipDescriptor.SHIP_TYPE type, GameObject prefab) =>
                ships.Add(new MasterLevelManager.PlayerShipPrefabDescriptor { shipType = type, prefab = prefab });

            // Ships are added in the order BASIC, BASIC_ALTERNATIVE, SHIP_THREE, SHIP_FOUR,
            // SHIP_FIVE, SHIP_SIX, and the returned array keeps that order.
            GameObject first = PlayerShip("Ship1", out FirstPlayerShip s1);
            s1.shield = ShipShield(first.transform, 20);
            s1.specialAudio = Clip("ship1_special");
            Add(ShipDescriptor.SHIP_TYPE.BASIC, first);

            GameObject second = PlayerShip("Ship2", out SecondPlayerShip s2);
            s2.specialAudio = Clip("ship2_special");
            GameObject dispenser = Obj("CounterMeasures", second.transform);
            s2.counterMeasureDispenser = dispenser.Add<UbhShotCtrl>();
            // Sixteen damage-2 bullets in a hole circle with hole size 0, which makes a full ring.
            UbhHoleCircleShot circle = dispenser.Add<UbhHoleCircleShot>();
            circle.m_bulletPrefab = Bullet<DamagingBullet>("CounterMeasure", Layers.PlayerBullets, 2);
            circle.m_bulletNum = 16;
            circle.m_holeSize = 0;
            Add(ShipDescriptor.SHIP_TYPE.BASIC_ALTERNATIVE, second);

            GameObject third = PlayerShip("Ship3", out ThirdPlayerShip s3);
            s3.specialAudio = Clip("ship3_special");
            Add(ShipDescriptor.SHIP_TYPE.SHIP_THREE, third);

            GameObject fourth = PlayerShip("Ship4", out FourthPlayerShip s4);
            s4.specialAudio = Clip("ship4_special");
            s4.flameShield = Obj("FlameShield", fourth.transform);
            s4.damagingExplosionPrefab = DamagingExplosion("JumpExplosion", 40);
            Add(ShipDescriptor.SHIP_TYPE.SHIP_FOUR, fourth);

            GameObject fifth = PlayerShip("Ship5", out FifthPlayerShip s5);
            s5.specialAudio = Clip("ship5_special");
            // The flying shield is its own template: a holder with a radius-12 Shields body child
            // carrying FifthShipShield.
            s5.shieldPrefab = Template(Obj("FlyingShield"));
            Body("Shield", s5.shieldPrefab.transform, Layers.Shields, 12).Add<FifthShipShield>();
            s5.specialShieldEffect = Effect("AllyShieldEffect");
            Add(ShipDescriptor.SHIP_TYPE.SHIP_FIVE, fifth);

            GameObject sixth = PlayerShip("Ship6", out SixthPlayerShip s6);
            s6.specialAudio = Clip("ship6_special");
            s6.shield = ShipShield(sixth.transform, 20);
            // The shield script gets this ship's ShipControls, which PlayerShip added earlier.
            s6.shield.Add<SixthShipShield>().parentShip = sixth.GetComponent<ShipControls>();
            Add(ShipDescriptor.SHIP_TYPE.SHIP_SIX, sixth);
            return ships.ToArray();
        }

        #endregion

        #region Allies

        // A follower: it trails the ship, fires with it (its gun joins the ship's trigger through
        // WeaponRegistrator.Init) and its bullets B charge its special F.
        static F Ally<F, B>(string name, AllyDescriptor.AType type, out BurstGun gun, out BurstGun advanced)
            where F : MonoBehaviour, new() where B : MonoBehaviour, new()
        {
            // Allies sit on the Player layer with radius 7 and 4 hp. Passing player as true keeps
            // them out of the wave unit count.
            GameObject go = PrefabBody(name, Layers.Player, 7);
            Hull(go, 4, true);
            go.Add<FollowerShip>();
            go.Add<AllyDeathHandler>().allyType = type;
            go.Add<ShipVisuals>().exhausts = new GameObject[0];
            F follower = go.Add<F>();
            // Each ally gets its own bullet template named after it, carrying B beside
            // DamagingBullet so its hits can be credited to its special.
            GameObject bullet = Bullet<B>(name + "Bullet", Layers.PlayerBullets, 1);
            // Both guns are children of the ally and so belong to its template. The advanced gun
            // (two bullets, 20 spread, 0.6 reload) is switched off right after creation.
            gun = Gun<BurstGun, UbhLinearShot>("Gun", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL, bullet, 1, 0.4f, go.transform).GetComponent<BurstGun>();
            advanced = Gun<BurstGun, UbhSpreadNwayShot>("AdvancedGun", WeaponDescriptor.WEAPON_TYPE.PLAYER_NORMAL, bullet, 2, 0.6f, go.transform).GetComponent<BurstGun>();
            advanced.gameObject.SetActive(false);
            return follower;
        }

        static UbhShotCtrl Salvo(Transform ally)
        {
            // Seven damage-2 bullets spread over 60 at speed 400. Each call builds a fresh
            // SalvoBullet template, so the veteran and the samurai get separate ones.
            GameObject go = Obj("Salvo", ally);
            UbhShotCtrl ctrl = go.Add<UbhShotCtrl>();
            UbhSpreadNwayShot shot = go.Add<UbhSpreadNwayShot>();
            shot.m_bulletPrefab = Bullet<DamagingBullet>("SalvoBullet", Layers.PlayerBullets, 2);
            shot.m_bulletNum = 7;
            shot.m_spreadAngle = 60;
            shot.m_bulletSpeed = 400;
            return ctrl;
        }

        static MasterLevelManager.FollowerDescriptor[] Allies()
        {
            var allies = new List<MasterLevelManager.FollowerDescriptor>();
            void Add(AllyDescriptor.AType type, Component follower) =>
                allies.Add(new MasterLevelManager.FollowerDescriptor { ally = type, allyPrefab = follower.gameObject });

            // Only the snake keeps its basic gun. The other allies discard it with out _, though
            // it still exists as a child of their prefab.
            FollowerPriest p = Ally<FollowerPriest, PriestBullet>("Priest", AllyDescriptor.AType.ALLIGATOR_PRIEST, out _, out BurstGun advanced);
            p.advancedGun = advanced;
            // The priest's orb, like the girl's, starts inactive.
            p.orb = Obj("Orb", p.transform, false);
            Add(AllyDescriptor.AType.ALLIGATOR_PRIEST, p);

            FollowerSnake sn = Ally<FollowerSnake, SnakeBullet>("Snake", AllyDescriptor.AType.GENTLEMAN_SNAKE, out BurstGun gun, out advanced);
            sn.burstGun = gun;
            sn.advancedGun = advanced;
            // The snake's special bullet is a radius-10 player-bullet body whose DamagingBullet
            // has a lifeTime of 0.
            sn.specialBulletPrefab = PrefabBody("SnakeSpecialBullet", Layers.PlayerBullets, 10);
            sn.specialBulletPrefab.Add<SnakeSpecialBullet>();
            sn.specialBulletPrefab.Add<DamagingBullet>().lifeTime = 0;
            Add(AllyDescriptor.AType.GENTLEMAN_SNAKE, sn);

            FollowerVeteran v = Ally<FollowerVeteran, VeteranBullet>("Veteran", AllyDescriptor.AType.HUMAN_VETERAN, out _, out advanced);
            v.advancedGun = advanced;
            v.specialCharged = Clip("veteran_special");
            v.salvo = Salvo(v.transform);
            Add(AllyDescriptor.AType.HUMAN_VETERAN, v);

            FollowerSamurai sa = Ally<FollowerSamurai, XelgBullet>("Samurai", AllyDescriptor.AType.OXELG_SAMURAI, out _, out advanced);
            sa.advancedGun = advanced;
            sa.specialCharged = Clip("samurai_special");
            sa.salvo = Salvo(sa.transform);
            Add(AllyDescriptor.AType.OXELG_SAMURAI, sa);

            FollowerOwl o = Ally<FollowerOwl, OwlBullet>("Owl", AllyDescriptor.AType.OWL_BRUTE, out _, out advanced);
            o.advancedGun = advanced;
            o.healPrefab = Effect("OwlHeal");
            Add(AllyDescriptor.AType.OWL_BRUTE, o);

            FollowerGirl g = Ally<FollowerGirl, GirlBullet>("Girl", AllyDescriptor.AType.UNKILLABLE_GIRL, out _, out advanced);
            g.advancedGun = advanced;
            g.orb = Obj("Orb", g.transform, false);
            Add(AllyDescriptor.AType.UNKILLABLE_GIRL, g);
            return allies.ToArray();
        }

        #endregion

        #region Enemies

        // An enemy hull: hp, score, coin chance. Movers and guns are added by the callers.
        static GameObject Enemy(string name, float hp, float radius, ulong score, float coinChance, bool big = false)
        {
            // The big flag sets both bigUnit and immovable, so these two flags always match for
            // enemies made here.
            GameObject go = PrefabBody(name, Layers.Enemies, radius);
            Damageable d = Hull(go, hp, false);
            d.scoreValue = score;
            d.coinDropChance = coinChance;
            d.bigUnit = big;
            d.immovable = big;
            return go;
        }

        // A gun that aims at the nearest "Player" and fires on its own while the enemy is out.
        static void EnemyGun<S>(GameObject enemy, GameObject bullet, int bullets, float delay) where S : UbhBaseShot, new()
        {
            UbhShotCtrl ctrl = enemy.Add<UbhShotCtrl>();
            // startOnEnable and loop make the gun fire repeatedly from the moment the object is
            // active. The same delay serves both as the controller's start delay and as the delay
            // stored with the shot entry at the end.
            ctrl.m_startOnEnable = true;
            ctrl.m_loop = true;
            ctrl.m_startDelay = delay;
            S shot = enemy.Add<S>();
            shot.m_bulletPrefab = bullet;
            shot.m_bulletNum = bullets;
            // Enemy bullets travel at 150 and angle 90, with 0.15 between bullets of one shot.
            shot.m_bulletSpeed = 150;
            shot.m_angle = 90;
            shot.m_betweenDelay = 0.15f;
            ctrl.m_shotList.Add(new UbhShotInfo(shot, delay));
        }

        /// <summary>
        /// Stays null until Enemies runs. EnemyGunPart and the sky level builders read it.
        /// </summary>
        static GameObject enemyBullet;

        // A gun part of a boss or platform: a child that fires at the nearest "Player" on its own.
        static GameObject EnemyGunPart<S>(string name, Transform parent, int bullets, float delay, bool active = true) where S : UbhBaseShot, new()
        {
            GameObject go = Obj(name, parent, active);
            // Reads enemyBullet at call time, so a part built before Enemies would get a null
            // bullet prefab.
            EnemyGun<S>(go, enemyBullet, bullets, delay);
            return go;
        }

        // A hittable part of a boss or platform: its own hull and collider, not counted as a unit.
        static Damageable Part(string name, Transform parent, float hp, float radius)
        {
            Damageable d = Hull(Body(name, parent, Layers.Enemies, radius), hp, false);
            // Cleared after Hull, which set it true. Parts are also marked immovable.
            d.countsAsUnit = false;
            d.immovable = true;
            return d;
        }

        /// <summary>
        /// Adds the mover T and returns the same object so the call can wrap Enemy(...) inline.
        /// </summary>
        static GameObject Mover<T>(GameObject go) where T : MonoBehaviour, new() { go.Add<T>(); return go; }

        // The enemy prefabs every level shares and the six paths that path followers fly.
        static void Enemies(MasterLevelManager m)
        {
            // Created first because every gun below and the later level builders use it.
            enemyBullet = Bullet<DamagingBullet>("EnemyBullet", Layers.EnemyBullets, 1);

            m.basicFighterPrefab = Mover<StraightEnemyMovement>(Enemy("BasicFighter", 2, 10, 5, 0.5f));

            m.shootingFighterPrefab = Mover<StraightEnemyMovement>(Enemy("ShootingFighter", 3, 10, 10, 0.6f));
            EnemyGun<UbhLinearLockOnShot>(m.shootingFighterPrefab, enemyBullet, 2, 1.5f);

            m.basicSinFighter = Mover<SinEnemyMovement>(Enemy("SinFighter", 2, 10, 5, 0.5f));

            m.stoppingShootingFighter = Mover<StraightEnemyMovement>(Enemy("StoppingShootingFighter", 4, 10, 10, 0.6f));
            EnemyGun<UbhSpreadNwayLockOnShot>(m.stoppingShootingFighter, enemyBullet, 3, 2f);

            m.transportPrefab = Mover<StraightEnemyMovement>(Enemy("Transport", 15, 20, 50, 1, true));

            m.tortoiseEnemyPrefab = Mover<StraightEnemyMovement>(Enemy("Tortoise", 20, 22, 40, 1, true));
            EnemyGun<UbhHoleCircleLockOnShot>(m.tortoiseEnemyPrefab, enemyBullet, 12, 2f);

            m.minePrefab = Mover<Mine>(Enemy("Mine", 3, 8, 5, 0.3f));
            m.spaceBaseMine = Mover<StraightMovingMine>(Enemy("SpaceBaseMine", 3, 8, 5, 0.3f));

            m.redMeteorPrefab = Mover<StraightEnemyMovement>(Enemy("RedMeteor", 4, 14, 5, 0.2f));
            m.blueMeteorPrefab = Mover<StraightEnemyMovement>(Enemy("BlueMeteor", 2, 12, 5, 0.2f));

            m.rhinoPrefab = Mover<SinEnemyMovement>(Enemy("Rhino", 12, 18, 30, 1, true));
            EnemyGun<UbhSpreadNwayLockOnShot>(m.rhinoPrefab, enemyBullet, 3, 1f);
            m.waypointFollowerRhino = Mover<WaypointFollower>(Enemy("PathRhino", 12, 18, 30, 1));
            EnemyGun<UbhSpreadNwayLockOnShot>(m.waypointFollowerRhino, enemyBullet, 3, 1f);
            m.waypointFollowerNonShootingFighterPrefab = Mover<WaypointFollower>(Enemy("PathFighter", 2, 10, 5, 0.5f));
            m.waypointFollowerShootingFighterPrefab = Mover<WaypointFollower>(Enemy("PathShootingFighter", 3, 10, 10, 0.6f));
            EnemyGun<UbhLinearLockOnShot>(m.waypointFollowerShootingFighterPrefab, enemyBullet, 1, 1.5f);

            m.razorShipPrefab = Mover<RotatingRazor>(Enemy("RazorShip", 6, 12, 15, 0.6f));

            m.explosiveShipPrefab = Mover<StraightEnemyMovement>(Enemy("ExplosiveShip", 3, 12, 10, 0.5f));
            GameObject dispenser = Template(Obj("BulletDispenser"));
            EnemyGun<UbhHoleCircleShot>(dispenser, enemyBullet, 8, 0);
            // With looping off and a delay of 0, the dispenser fires a single ring of eight once
            // enabled. ExplosiveEnemy holds it as the prefab it uses.
            dispenser.GetComponent<UbhShotCtrl>().m_loop = false;
            m.explosiveShipPrefab.Add<ExplosiveEnemy>().bulletDispenserPrefab = dispenser;
            m.blockingShipPrefab = Mover<StraightEnemyMovement>(Enemy("BlockingShip", 30, 16, 10, 0.5f));

            m.carrierMissilePrefab = Mover<StraightEnemyMovement>(Enemy("CarrierMissile", 1, 6, 2, 0));
            // Tagged missile, with a coin chance of 0.
            m.carrierMissilePrefab.tag = "missile";

            m.targetingEnemyPrefab = Enemy("TargetingEnemy", 3, 10, 10, 0.5f);
            m.targetingEnemyPrefab.Add<TargetingEnemy>().exhaust = Obj("Exhaust", m.targetingEnemyPrefab.transform);
            // This is the component added on the line above. GetComponent fetches it back to set a
            // turn rate of 180.
            m.targetingEnemyPrefab.GetComponent<TargetingEnemy>().turnPerSecond = 180;

            // Guard ship: the hull opens to fire when both turrets are down, then burns out.
            m.guardShipPrefab = Enemy("GuardShip", 10, 24, 60, 1, true);
            m.guardShipPrefab.Add<CannonShip>();
            m.guardShipPrefab.Add<FollowerShip>();
            for (int i = 1; i <= 2; i++)
            {
                // From 1 + i*0.5: turret 1 sits at y 14 and fires after 1.5, turret 2 sits at y
                // -14 and fires after 2.
                Damageable turret = Part("PlatformTurret" + i, m.guardShipPrefab.transform, 6, 8);
                turret.transform.localPosition = new Vector3(0, i == 1 ? 14 : -14);
                EnemyGun<UbhLinearLockOnShot>(turret.gameObject, enemyBullet, 1, 1f + i * 0.5f);
            }

            m.gunPlatformPrefab = Enemy("GunPlatform", 10, 22, 40, 1, true);
            m.gunPlatformPrefab.Add<PlatformBaseBehavior>();
            // The platform's turret is a Part at the platform centre with 6 hp and radius 10,
            // carrying a three-bullet spread after 1.5.
            EnemyGun<UbhSpreadNwayLockOnShot>(Part("PlatformTurret", m.gunPlatformPrefab.transform, 6, 10).gameObject, enemyBullet, 3, 1.5f);

            m.possiblePaths = Paths();

            // Coins and medals are radius-6 bodies on the Pickups layer. The medal gets four
            // sprites and one pickup clip.
            m.coinPrefab = PrefabBody("Coin", Layers.Pickups, 6);
            m.coinPrefab.Add<CoinPickup>().pickupSounds = Clips("coin", 2);
            m.medalPrefab = PrefabBody("Medal", Layers.Pickups, 6);
            MedalPickup medal = m.medalPrefab.Add<MedalPickup>();
            medal.medalSprites = new[] { Blank("medal0"), Blank("medal1"), Blank("medal2"), Blank("medal3") };
            medal.pickupSounds = Clips("medal", 1);
        }

        // Six paths from the right edge leftwards: 0/1 straight upper/lower lanes, 2/3 upper/lower
        // waves, 4/5 loops through the top/bottom half.
        static Path[] Paths()
        {
            // Each row lists the y values of one path's waypoints, and the row length sets how
            // many waypoints that path gets.
            float[][] ys = {
                new float[] { 113, 113, 113 }, new float[] { -113, -113, -113 },
                new float[] { 120, 60, 120, 60 }, new float[] { -120, -60, -120, -60 },
                new float[] { 150, 150, 20, 150 }, new float[] { -150, -150, -20, -150 } };
            // The holder is a plain parentless object, not a template.
            GameObject holder = Obj("Paths");
            var paths = new Path[ys.Length];
            for (int p = 0; p < ys.Length; p++)
            {
                paths[p] = Obj("Path" + p, holder.transform).Add<Path>();
                paths[p].pathWaypoints = new Waypoint[ys[p].Length];
                for (int w = 0; w < ys[p].Length; w++)
                {
                    paths[p].pathWaypoints[w] = Obj("Waypoint" + w, paths[p].transform).Add<Waypoint>();
                    // x = 300 - w*600/n. Three waypoints give x values 300, 100 and -100, and four
                    // give 300, 150, 0 and -150, so every path starts at 300 and none reaches
                    // -300.
                    paths[p].pathWaypoints[w].transform.position = new Vector3(300 - w * 600f / ys[p].Length, ys[p][w]);
                }
            }
            return paths;
        }

        #endregion

        #region Pickups

        static GameObject Pickup(string name)
        {
            // Every pickup is radius 12 on the Pickups layer, with WeaponPickup and one pickup
            // clip.
            GameObject go = PrefabBody(name, Layers.Pickups, 12);
            go.Add<WeaponPickup>().pickupSounds = Clips("pickup", 1);
            return go;
        }

        static PickupTooltipUI Tooltip(string name)
        {
            // A UI object with a PickupTooltipUI whose text label starts empty. It is registered
            // as a template.
            GameObject go = UI(name, null);
            PickupTooltipUI tip = go.Add<PickupTooltipUI>();
            tip.tooltipText = Label("Text", go.transform, "");
            return Template(go).GetComponent<PickupTooltipUI>();
        }

        static void Pickups(BonusHandler bonus, Transform ui)
        {
            bonus.uiParent = ui;
            bonus.pickupUIPrefabWeapon = Tooltip("WeaponTooltip");
            bonus.pickupUIPrefabBonus = Tooltip("BonusTooltip");
            bonus.bulletWeaponPrefab = Pickup("WeaponPickup");
            // Award prefabs carry BonusPickup on top of the WeaponPickup that Pickup already
            // added.
            GameObject Award(string name) { GameObject go = Pickup(name); go.Add<BonusPickup>(); return go; }
            bonus.levelAwardPrefab = Award("LevelAward");
            bonus.levelAwardPrefabBlue = Award("LevelAwardBlue");
            bonus.levelAwardPrefabGreen = Award("LevelAwardGreen");
            bonus.levelAwardPrefabPink = Award("LevelAwardPink");
            bonus.levelAwardPrefabYellow = Award("LevelAwardYellow");
            // Seven rescue pickups named AllyRescue0 to AllyRescue6. bonusAvailableIndicator gets
            // an empty array.
            bonus.allyPrefabs = new GameObject[7];
            for (int i = 0; i < bonus.allyPrefabs.Length; i++) bonus.allyPrefabs[i] = Pickup("AllyRescue" + i);
            bonus.bonusAvailableIndicator = new GameObject[0];
        }

        #endregion

        #region Effects

        static void Effects(EffectDirector fx, Transform ui)
        {
            fx.explosionPrefab = Effect("Explosion", true);
            fx.silentExplosionPrefab = Effect("SilentExplosion");
            fx.smokePrefab = Effect("Smoke");
            fx.comboEffect = Effect("ComboEffect");
            // The flame is built outside Effect: a template with an empty SpriteRenderer and
            // BurningFlame, and no animation frames.
            fx.flamePrefab = Template(Obj("Flame"));
            fx.flamePrefab.Add<SpriteRenderer>();
            fx.flamePrefab.Add<BurningFlame>();
            fx.pickupEffectPrefab = Effect("PickupEffect");
            fx.specialChargedEffect = Effect("SpecialCharged");
            fx.healedEffect = Effect("Healed");
            fx.enragedEffect = Effect("Enraged");
            fx.shieldEffect = Effect("ShieldEffect");
            fx.postJumpEffect = Effect("PostJump");
            // The effect layer is parented to the UI root and is not templated.
            fx.uiEffectLayer = UI("EffectLayer", ui);

            // The health bar is a parentless UI template with a background picture, a fill picture
            // and an empty percent label.
            GameObject bar = UI("Healthbar", null);
            Healthbar health = bar.Add<Healthbar>();
            health.bgImage = Picture("Background", bar.transform);
            health.fillImage = Picture("Fill", bar.transform);
            health.fillText = Label("Percent", bar.transform, "");
            fx.healthbarPrefab = Template(bar);
        }

        #endregion
    }
}
