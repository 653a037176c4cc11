// Stand-in for the Rewired input package: players' actions and axes read what the host's typed commands set (Player.SetButton / SetAxis, Mouse.SetButton); controller maps keep what the scripts set.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

namespace Rewired.Utils { }

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    // Press state of one button: GetButtonDown is true only in the engine frame that follows the press
    // (a press set between frames counts for the next frame).
    internal class ButtonState
    {
        public bool down;
        public int pressFrame = int.MinValue;
        public void Set(bool value)
        {
            if (value && !down) pressFrame = Time.frameCount + 1;
            down = value;
        }
        public bool Held => down || pressFrame == Time.frameCount;
        public bool Pressed => pressFrame == Time.frameCount;
    }

    public class Controller
    {
        public int id;
        public string name;
        public ControllerType type;
        public Controller(ControllerType type, int id, string name) { this.type = type; this.id = id; this.name = name; }
    }

    public class ControllerWithAxes : Controller
    {
        public ControllerWithAxes(ControllerType type, int id, string name) : base(type, id, name) { }
    }

    public class Keyboard : Controller
    {
        public Keyboard(int id = 0) : base(ControllerType.Keyboard, id, "Keyboard") { }
    }

    public class Joystick : ControllerWithAxes
    {
        public Joystick(int id, string name = "Joystick") : base(ControllerType.Joystick, id, name) { }
    }

    public class Mouse : ControllerWithAxes
    {
        public Mouse() : base(ControllerType.Mouse, 0, "Mouse") { }
        // The host has no mouse: it stays still and its buttons up.
        public Vector2 screenPosition { get; set; }
        public bool GetButton(int button) => false;
        public bool GetButtonDown(int button) => false;
    }

    public class ActionElementMap
    {
        public string actionName;
        public KeyCode keyboardKeyCode;
        public ActionElementMap(string actionName, KeyCode key) { this.actionName = actionName; keyboardKeyCode = key; }
    }

    public class ControllerMap
    {
        public int id;
        public string name;
        public int playerId;
        public ControllerType controllerType;
        public int controllerId;
        public int categoryId;
        public int layoutId;
        internal Player owner;
        public readonly List<ActionElementMap> buttonMaps = new List<ActionElementMap>();

        /// <summary>
        /// The enabled flag is kept per player for each controller type, category and layout.
        /// Setting it on one map therefore also sets it for every other map that player has with
        /// the same three values, such as two joysticks' maps. In Rewired each map carries its own
        /// flag.
        /// </summary>
        public bool enabled
        {
            get => owner == null || owner.controllers.maps.IsEnabled(controllerType, categoryId, layoutId);
            set { if (owner != null) owner.controllers.maps.SetEnabled(controllerType, categoryId, layoutId, value); }
        }

        public ActionElementMap GetFirstButtonMapWithAction(string actionName)
        {
            foreach (var m in buttonMaps) if (m.actionName == actionName) return m;
            return null;
        }

        /// <summary>
        /// Writes a compact attribute-only format that only FromXml reads back. Rewired's own map
        /// XML is laid out differently and carries far more element data, so its strings do not
        /// load into keys here.
        /// </summary>
        public string ToXmlString()
        {
            var sb = new StringBuilder();
            string tag = controllerType == ControllerType.Keyboard ? "KeyboardMap" : "ControllerMap";
            sb.Append('<').Append(tag)
              .Append(" id=\"").Append(id).Append('"')
              .Append(" name=\"").Append(Esc(name)).Append('"')
              .Append(" playerId=\"").Append(playerId).Append('"')
              .Append(" controllerType=\"").Append(controllerType).Append('"')
              .Append(" controllerId=\"").Append(controllerId).Append('"')
              .Append(" categoryId=\"").Append(categoryId).Append('"')
              .Append(" layoutId=\"").Append(layoutId).Append('"')
              .Append(" enabled=\"").Append(enabled ? "true" : "false").Append("\">");
            foreach (var m in buttonMaps)
                sb.Append("<ActionElementMap actionName=\"").Append(Esc(m.actionName))
                  .Append("\" keyboardKeyCode=\"").Append(m.keyboardKeyCode).Append("\" />");
            sb.Append("</").Append(tag).Append('>');
            return sb.ToString();
        }

        static string Esc(string s) => (s ?? "").Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");

        // Reads what ToXmlString wrote; returns null when the text is not such a map.
        internal static ControllerMap FromXml(string xml, ControllerType expectedType, out bool enabled)
        {
            enabled = true;
            if (string.IsNullOrWhiteSpace(xml)) return null;
            var doc = new XmlDocument();
            try { doc.LoadXml(xml.Trim('\uFEFF', ' ', '\r', '\n', '\t')); } catch (XmlException) { return null; }
            var root = doc.DocumentElement;
            if (root == null) return null;
            enabled = root.GetAttribute("enabled") != "false";
            var type = expectedType;
            if (Enum.TryParse(root.GetAttribute("controllerType"), out ControllerType t)) type = t;
            ControllerMap map = type == ControllerType.Keyboard ? new KeyboardMap() : new ControllerMap();
            map.controllerType = type;
            int.TryParse(root.GetAttribute("id"), out map.id);
            map.name = root.GetAttribute("name");
            int.TryParse(root.GetAttribute("playerId"), out map.playerId);
            int.TryParse(root.GetAttribute("controllerId"), out map.controllerId);
            int.TryParse(root.GetAttribute("categoryId"), out map.categoryId);
            int.TryParse(root.GetAttribute("layoutId"), out map.layoutId);
            foreach (XmlNode n in root.ChildNodes)
            {
                if (n is XmlElement e && e.Name == "ActionElementMap" && Enum.TryParse(e.GetAttribute("keyboardKeyCode"), out KeyCode k))
                    map.buttonMaps.Add(new ActionElementMap(e.GetAttribute("actionName"), k));
            }
            return map;
        }
    }

    public class KeyboardMap : ControllerMap
    {
        public KeyboardMap() { controllerType = ControllerType.Keyboard; }
    }

    public class ControllerMapSaveData { }

    public class KeyboardMapSaveData : ControllerMapSaveData
    {
        public KeyboardMap map;
        public KeyboardMapSaveData(KeyboardMap map) { this.map = map; }
    }

    public class PlayerSaveData
    {
        public IEnumerable<KeyboardMapSaveData> keyboardMapSaveData;
    }

    // The "Rewired Input Manager" definitions: map categories, layouts and the default key of each action.
    internal static class InputDefinitions
    {
        public static readonly string[] Categories = { "Default" };
        public static readonly string[] Layouts = { "Default", "CoopP1", "CoopP2" };

        public static int CategoryId(string name) => Array.IndexOf(Categories, name);
        public static int LayoutId(string name) => Array.IndexOf(Layouts, name);
        public static string CategoryName(int id) => id >= 0 && id < Categories.Length ? Categories[id] : "Category" + id;
        public static string LayoutName(int id) => id >= 0 && id < Layouts.Length ? Layouts[id] : "Layout" + id;

        public static List<ActionElementMap> Keys(ControllerType type, int layoutId)
        {
            var l = new List<ActionElementMap>();
            void Add(string a, KeyCode k) => l.Add(new ActionElementMap(a, k));
            if (type == ControllerType.Keyboard)
            {
                if (layoutId == 2)
                {
                    Add("Move Horizontal", KeyCode.RightArrow); Add("Move Vertical", KeyCode.UpArrow);
                    Add("Attack", KeyCode.K); Add("Special", KeyCode.L); Add("Pickup", KeyCode.O);
                    Add("Formation Change", KeyCode.I); Add("Pause", KeyCode.P);
                }
                else
                {
                    Add("Move Horizontal", KeyCode.D); Add("Move Vertical", KeyCode.W);
                    Add("Attack", KeyCode.Space); Add("Special", KeyCode.LeftShift); Add("Pickup", KeyCode.E);
                    Add("Formation Change", KeyCode.Q); Add("Pause", KeyCode.Escape);
                }
            }
            return l;
        }

        public static ControllerMap Create(Player p, ControllerType type, int controllerId, int categoryId, int layoutId)
        {
            ControllerMap m = type == ControllerType.Keyboard ? new KeyboardMap() : new ControllerMap();
            m.controllerType = type;
            m.controllerId = controllerId;
            m.categoryId = categoryId;
            m.layoutId = layoutId;
            m.playerId = p.id;
            m.name = LayoutName(layoutId);
            m.id = (int)type * 100 + categoryId * 10 + layoutId;
            m.buttonMaps.AddRange(Keys(type, layoutId));
            return m;
        }
    }

    public class Player
    {
        public readonly int id;
        public readonly string name;
        public ControllerHelper controllers { get; }
        readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly float[] vibration = new float[2];

        public Player(int id)
        {
            this.id = id;
            name = "Player" + id;
            controllers = new ControllerHelper(this);
        }

        ButtonState State(string action) { if (!buttons.TryGetValue(action, out var s)) buttons[action] = s = new ButtonState(); return s; }

        public bool GetButton(string actionName) => State(actionName).Held;
        public bool GetButtonDown(string actionName) => State(actionName).Pressed;
        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out var v) ? v : 0f;

        // Host-facing setters.
        public void SetButton(string actionName, bool down) => State(actionName).Set(down);
        public void SetAxis(string actionName, float value) => axes[actionName] = Mathf.Clamp(value, -1f, 1f);

        /// <summary>
        /// The duration is ignored and the level is only stored in an array; Rewired drives the
        /// motors of the player's joysticks and stops them once the duration runs out.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= vibration.Length) return;
            vibration[motorIndex] = motorLevel;
        }

        /// <summary>
        /// The flag is ignored, and only keyboard maps are saved; Rewired's save data also carries
        /// the player's joystick and mouse maps and its input behaviors.
        /// </summary>
        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
        {
            var list = new List<KeyboardMapSaveData>();
            foreach (var m in controllers.maps.AllMaps) if (m is KeyboardMap km) list.Add(new KeyboardMapSaveData(km));
            return new PlayerSaveData { keyboardMapSaveData = list };
        }

        public class ControllerHelper
        {
            readonly Player player;
            readonly List<Controller> owned = new List<Controller>();
            public MapHelper maps { get; }
            /// <summary>
            /// Nothing here updates this as input arrives, so it stays the keyboard unless that
            /// controller is removed; Rewired sets it to the controller that last gave input.
            /// </summary>
            public Controller lastActiveController;

            internal ControllerHelper(Player p)
            {
                player = p;
                maps = new MapHelper(p);
                var kb = new Keyboard(0);
                owned.Add(kb);
                lastActiveController = kb;
            }

            public IList<Joystick> Joysticks
            {
                get { var l = new List<Joystick>(); foreach (var c in owned) if (c is Joystick j) l.Add(j); return l; }
            }
            public IEnumerable<Controller> Controllers => owned.ToArray();

            public Controller GetLastActiveController() => lastActiveController;

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null) return;
                if (removeFromOtherPlayers)
                    foreach (var p in ReInput.players.AllPlayers) if (p != player) p.controllers.RemoveController(controller);
                if (!owned.Contains(controller)) owned.Add(controller);
            }

            public bool RemoveController(Controller controller)
            {
                if (controller == null || !owned.Remove(controller)) return false;
                if (lastActiveController == controller) lastActiveController = owned.Count > 0 ? owned[0] : null;
                return true;
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                foreach (var c in owned) if (c.type == controllerType && c.id == controllerId) return c;
                // The mouse counts as this player's whenever the player has any mouse map loaded;
                // Rewired instead goes by the player's hasMouse setting.
                if (controllerType == ControllerType.Mouse && player.controllers.maps.HasMapsOf(ControllerType.Mouse)) return ReInput.controllers.Mouse;
                return null;
            }

            /// <summary>
            /// When no controller of type T has the id, this returns the first one of that type
            /// instead of null, unlike Rewired, which returns null.
            /// </summary>
            public T GetController<T>(int controllerId) where T : Controller
            {
                T first = null;
                foreach (var c in owned)
                    if (c is T t) { if (t.id == controllerId) return t; if (first == null) first = t; }
                return first;
            }

            public class MapHelper
            {
                readonly Player player;
                readonly List<ControllerMap> list = new List<ControllerMap>();
                readonly Dictionary<(ControllerType, int, int), bool> enabledFlags = new Dictionary<(ControllerType, int, int), bool>();

                internal MapHelper(Player p) { player = p; }

                public IList<ControllerMap> AllMaps => list.ToArray();
                internal bool HasMapsOf(ControllerType t) { foreach (var m in list) if (m.controllerType == t) return true; return false; }
                internal bool IsEnabled(ControllerType t, int cat, int layout) => !enabledFlags.TryGetValue((t, cat, layout), out var e) || e;
                internal void SetEnabled(ControllerType t, int cat, int layout, bool value) => enabledFlags[(t, cat, layout)] = value;

                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName) =>
                    SetEnabled(controllerType, InputDefinitions.CategoryId(categoryName), InputDefinitions.LayoutId(layoutName), state);

                void Put(ControllerMap map)
                {
                    map.owner = player;
                    map.playerId = player.id;
                    list.RemoveAll(m => m.controllerType == map.controllerType && m.controllerId == map.controllerId
                                        && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
                    list.Add(map);
                }

                public void LoadMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) =>
                    LoadMap(controllerType, controllerId, categoryId, layoutId, true);

                public void LoadMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId, bool startEnabled)
                {
                    Put(InputDefinitions.Create(player, controllerType, controllerId, categoryId, layoutId));
                    SetEnabled(controllerType, categoryId, layoutId, startEnabled);
                }

                public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId)
                {
                    if (controller == null) return null;
                    ControllerMap any = null;
                    foreach (var m in list)
                    {
                        if (m.controllerType != controller.type || m.categoryId != categoryId) continue;
                        if (m.enabled) return m;
                        if (any == null) any = m;
                    }
                    return any;
                }

                public int AddMapsFromXml(ControllerType controllerType, int controllerId, List<string> xmlStrings)
                {
                    int added = 0;
                    if (xmlStrings == null) return 0;
                    foreach (var xml in xmlStrings)
                    {
                        var map = ControllerMap.FromXml(xml, controllerType, out bool en);
                        if (map == null || map.controllerType != controllerType) continue;
                        map.controllerId = controllerId;
                        Put(map);
                        SetEnabled(map.controllerType, map.categoryId, map.layoutId, en);
                        added++;
                    }
                    return added;
                }

                /// <summary>
                /// userAssignableOnly is ignored here, so every map of the type is cleared; Rewired
                /// then clears only the user-assignable ones.
                /// </summary>
                public void ClearMaps(ControllerType controllerType, bool userAssignableOnly) =>
                    list.RemoveAll(m => m.controllerType == controllerType);

            }
        }
    }

    public static class ReInput
    {
        public const int PlayerCount = 4;
        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }

        /// <summary>
        /// Players and maps exist from the first use of ReInput, with no Input Manager in the
        /// scene; Rewired's ReInput is only usable once an Input Manager has initialized it.
        /// </summary>
        static ReInput() { Reset(); }

        // Host-facing: fresh players, maps and mouse, as at application start.
        public static void Reset()
        {
            players = new PlayerHelper();
            controllers = new ControllerHelper();
        }

        public class PlayerHelper
        {
            readonly List<Player> all = new List<Player>();
            internal PlayerHelper()
            {
                for (int i = 0; i < PlayerCount; i++) all.Add(new Player(i));
                // Maps each player starts with (as set up in the input manager).
                var p0 = all[0].controllers.maps;
                p0.LoadMap(ControllerType.Keyboard, 0, 0, 0, true);
                p0.LoadMap(ControllerType.Keyboard, 0, 0, 1, false);
                p0.LoadMap(ControllerType.Mouse, 0, 0, 0, true);
                all[1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, 0, 2, true);
            }
            public IList<Player> AllPlayers => all.AsReadOnly();
            public Player GetPlayer(int playerId) => playerId >= 0 && playerId < all.Count ? all[playerId] : null;
        }

        public class ControllerHelper
        {
            public Mouse Mouse { get; } = new Mouse();
        }
    }
}
