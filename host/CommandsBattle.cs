/*
 * Prints a battle snapshot, and only in BattleScene with an active level manager. First come
 * allied units for each player, then a scan of every engine object for visible enemies, enabled
 * pickups and medals, then a session summary line. The static helpers format names, positions, hp
 * and numbers in invariant culture.
 */
using System.Globalization;
using UnityEngine;

namespace Host
{
    public partial class Commands
    {
        // In a battle: each ship and ally with its hp, each enemy on screen with its hp and place,
        // each pickup waiting for the Pickup button and each medal with its place,
        // then the score, combo and special charges.
        partial void ShowBattle()
        {
            MasterLevelManager m = MasterLevelManager.activeManager;
            if (m == null || EngineLoop.activeScene != "BattleScene") return;
            // allies is indexed by player and printed from P1. A unit counts as a ship when it has
            // ShipControls, and as an ally otherwise.
            for (int p = 0; p < m.allies.Length; p++)
                if (m.allies[p] != null)
                    foreach (Damageable d in m.allies[p])
                        if (d != null) output.WriteLine((d.GetComponent<ShipControls>() != null ? "ship P" : "ally P") + (p + 1) + " " + Name(d) + At(d) + ": " + Hp(d));
            foreach (GameObject go in EngineLoop.Objects())
            {
                Damageable d = go.GetComponent<Damageable>();
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                // An enemy is a non-player Damageable on an active object whose SpriteRenderer is
                // visible, so hidden or off-screen enemies are left out.
                if (d != null && !d.isPlayer && go.activeInHierarchy && sr != null && sr.isVisible)
                    output.WriteLine("enemy " + Name(d) + At(d) + ": " + Hp(d));
                WeaponPickup w = go.GetComponent<WeaponPickup>();
                if (w != null && go.activeInHierarchy && w.enabled)
                    output.WriteLine("pickup " + Name(w) + At(w));
                MedalPickup medal = go.GetComponent<MedalPickup>();
                if (medal != null && go.activeInHierarchy)
                    output.WriteLine("medal " + medal.medalType + At(medal));
            }
            Session s = m.session;
            // Special charges are joined with slashes; two charges of 1 and 0.5 print as 1/0.5.
            output.WriteLine("score " + s.currentScore + " combo x" + s.comboMeter + " fill " + Num(s.comboFill)
                + " special " + string.Join("/", System.Array.ConvertAll(m.specialCharges, Num)) + (m.paused ? " paused" : ""));
        }

        /// <summary>
        /// Instantiated copies carry a "(Clone)" suffix, and removing it prints them under their
        /// source name.
        /// </summary>
        static string Name(Component c) { return c.gameObject.name.Replace("(Clone)", ""); }

        static string At(Component c) { return " at " + Num(c.transform.position.x) + "," + Num(c.transform.position.y); }

        static string Hp(Damageable d) { return "hp " + Num(d.getHp()) + "/" + Num(d.maxhp) + (d.isDead ? " dead" : ""); }

        /// <summary>
        /// At most two decimals, with trailing zeros dropped: 3.456 prints 3.46 and 2.0 prints 2.
        /// </summary>
        static string Num(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
