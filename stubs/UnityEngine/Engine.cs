// Stand-in for the Unity player loop: the frame loop, life cycle, scene loading and prefab registry that the host drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The part of the engine that Unity runs itself: the host calls Step once a frame, scene builders and prefabs
    /// are registered here, and the host's input (clicks, keys, touches) comes in here.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Component> SceneComponents = new List<Component>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Action> Posted = new List<Action>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<string> SceneNames = new List<string>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<string> PrefabPaths = new List<string>();
        private static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> PrefabTemplates = new Dictionary<string, GameObject>();

        private static int _buildDepth;
        private static int _templateDepth;
        private static List<Component> _pending;
        internal static bool ListsDirty;
        private static string _pendingLevel;
        private static AsyncOperation _pendingLevelOperation;
        private static string _dataFolder;
        private static string _createdDataFolder;
        private static float _fixedTime;

        internal static List<string> GuiLines = new List<string>();
        private static List<string> _lastGuiLines = new List<string>();
        internal static string PendingGuiClick;

        /// <summary>Game seconds per frame (before Time.timeScale); 1/30 by default.</summary>
        public static float FrameDelta { get; set; } = 1f / 30f;

        /// <summary>Frames run since the start (or the last Reset).</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Raised once at the start of each Step, after posted actions.</summary>
        public static event Action Tick;

        /// <summary>Raised first by Reset: the stand-ins of outside SDKs drop their in-memory session, as a restarted app would.</summary>
        public static event Action Resetting;

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The labels and buttons (prefixed "[button] ") of the last OnGUI pass.</summary>
        public static IReadOnlyList<string> GuiLabels => _lastGuiLines;

        /// <summary>As set, else env DIRTTRACKIN_DATA, else ~/.dirttrackin; worked out and created once, at the first read after start or a set.</summary>
        public static string DataFolder
        {
            get
            {
                if (_createdDataFolder == null)
                {
                    string folder = string.IsNullOrEmpty(_dataFolder) ? Environment.GetEnvironmentVariable("DIRTTRACKIN_DATA") : _dataFolder;
                    if (string.IsNullOrEmpty(folder))
                    {
                        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dirttrackin");
                    }
                    Directory.CreateDirectory(folder);
                    _createdDataFolder = folder;
                }
                return _createdDataFolder;
            }
            set
            {
                _dataFolder = value;
                _createdDataFolder = null;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!Scenes.ContainsKey(name))
            {
                SceneNames.Add(name);
            }
            Scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            if (!PrefabBuilders.ContainsKey(path))
            {
                PrefabPaths.Add(path);
            }
            PrefabBuilders[path] = build;
            PrefabTemplates.Remove(path);
        }

        /// <summary>Thread-safe: runs action at the start of the next Step.</summary>
        public static void Post(Action action)
        {
            lock (Posted)
            {
                Posted.Add(action);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            FrameCount++;
            // Each Step advances time by the fixed FrameDelta rather than by measured wall-clock
            // time as Unity does, so the same input gives the same frames. For example, at the
            // default 1/30 with Time.timeScale 0.5, Time.time grows by about 0.0167 per Step while
            // unscaledDeltaTime stays 1/30.
            Time.unscaledDeltaTime = FrameDelta;
            Time.deltaTime = FrameDelta * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            Action[] posted = null;
            lock (Posted)
            {
                if (Posted.Count > 0)
                {
                    posted = Posted.ToArray();
                    Posted.Clear();
                }
            }
            if (posted != null)
            {
                foreach (Action action in posted)
                {
                    Guard(action);
                }
            }
            if (Tick != null)
            {
                foreach (Action handler in Tick.GetInvocationList())
                {
                    Guard(handler);
                }
            }

            StartPass();
            float frameDeltaTime = Time.deltaTime;
            while (_fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunPass(b => b.fixedUpdateCall);
            }
            Time.deltaTime = frameDeltaTime;
            RunPass(b => b.updateCall);
            Invokes.Run();
            Coroutines.Run();
            RunPass(b => b.lateUpdateCall);

            GuiLines = new List<string>();
            // OnGUI runs once per Step here, whereas Unity calls it several times a frame for
            // layout, repaint and input events. A pending GUI click is offered only in this single
            // pass and then dropped.
            RunPass(b => b.onGuiCall);
            _lastGuiLines = GuiLines;
            PendingGuiClick = null;

            while (DestroyQueue.Count > 0)
            {
                Object[] queue = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (Object o in queue)
                {
                    DestroyNow(o);
                }
            }
            Compact();

            // A requested level loads at the end of the Step after the request, following the
            // destroys, and its AsyncOperation completes at once. Unity's async loading instead
            // reports progress over several frames.
            if (_pendingLevel != null)
            {
                string level = _pendingLevel;
                AsyncOperation operation = _pendingLevelOperation;
                _pendingLevel = null;
                _pendingLevelOperation = null;
                LoadLevelNow(level);
                if (operation != null)
                {
                    operation.isDone = true;
                    operation.progress = 1f;
                }
            }
        }

        private static void StartPass()
        {
            for (int i = 0; i < Behaviours.Count; i++)
            {
                MonoBehaviour b = Behaviours[i];
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Messages.Prepare(b).Start != null)
                    {
                        object result = Messages.Invoke(b, b.hooks.Start, Array.Empty<object>());
                        if (result is System.Collections.IEnumerator routine)
                        {
                            b.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        private static void RunPass(Func<MonoBehaviour, Action> pick)
        {
            int count = Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = Behaviours[i];
                if (b.live && b.started && !b.destroyed)
                {
                    Messages.Prepare(b);
                    Action call = pick(b);
                    if (call != null)
                    {
                        Guard(call);
                    }
                }
            }
        }

        /// <summary>Runs game code as the engine does: an exception is logged, not thrown.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>To every active and enabled MonoBehaviour that has a method of that name (private too) taking those args.</summary>
        public static void SendMessageToAll(string method, params object[] args)
        {
            args = args ?? Array.Empty<object>();
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b.live && !b.destroyed)
                {
                    Messages.Call(b, method, args);
                }
            }
        }

        /// <summary>Destroys every object, clears posted actions, coroutines and input, time back to 0; registrations stay.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transformRef.parentRef == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject template in PrefabTemplates.Values)
            {
                DestroyNow(template);
            }
            PrefabTemplates.Clear();
            Objects.Clear();
            SceneComponents.Clear();
            Behaviours.Clear();
            lock (Posted)
            {
                Posted.Clear();
            }
            DestroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Input.Clear();
            _buildDepth = 0;
            _templateDepth = 0;
            _pending = null;
            _pendingLevel = null;
            _pendingLevelOperation = null;
            _fixedTime = 0f;
            FrameCount = 0;
            Time.Clear();
            GuiLines = new List<string>();
            _lastGuiLines = new List<string>();
            PendingGuiClick = null;
            QuitRequested = false;
            Application.loadedLevelName = "";
            Application.loadedLevel = -1;
            EventSystem.current = null;
            PlayerPrefs.Forget();
            SystemInfo.Forget();
        }

        // ---- Object registry and life cycle ----

        /// <summary>Registers a new GameObject; false when it belongs to a prefab template (outside the scene).</summary>
        internal static bool RegisterObject(GameObject go)
        {
            if (_templateDepth > 0)
            {
                return false;
            }
            Objects.Add(go);
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObjectRef.inScene)
            {
                SceneComponents.Add(c);
                if (c is MonoBehaviour mb)
                {
                    Behaviours.Add(mb);
                }
            }
            if (_buildDepth > 0)
            {
                c.pendingBuild = true;
                _pending.Add(c);
            }
            else if (c.gameObjectRef.activeInHierarchy)
            {
                Activate(c);
            }
        }

        /// <summary>
        /// Runs build with Awake/OnEnable deferred; a scene load or template build then fills unset serialized fields.
        /// The new components are activated in creation order at the end of the outermost build.
        /// </summary>
        internal static T Build<T>(Func<T> build, bool template, bool fill)
        {
            List<Component> outer = _pending;
            _pending = new List<Component>();
            _buildDepth++;
            if (template)
            {
                _templateDepth++;
            }
            T result;
            List<Component> created;
            try
            {
                result = build();
                if (fill)
                {
                    SceneCopy.Fill(_pending);
                }
            }
            finally
            {
                _buildDepth--;
                if (template)
                {
                    _templateDepth--;
                }
                created = _pending;
                _pending = outer;
            }
            if (outer != null && !template)
            {
                outer.AddRange(created);
                return result;
            }
            foreach (Component c in created)
            {
                c.pendingBuild = false;
            }
            if (!template)
            {
                foreach (Component c in created)
                {
                    if (!c.destroyed && c.gameObjectRef.activeInHierarchy)
                    {
                        Activate(c);
                    }
                }
            }
            return result;
        }

        internal static void Activate(Component c)
        {
            if (c.pendingBuild || c.destroyed || !(c is Behaviour b))
            {
                return;
            }
            var mb = b as MonoBehaviour;
            if (!b.awoken)
            {
                b.awoken = true;
                if (mb != null)
                {
                    Messages.Send(mb, Messages.Prepare(mb).Awake);
                }
            }
            if (b.enabled && !b.live && !b.destroyed && b.gameObjectRef.activeInHierarchy)
            {
                b.live = true;
                if (mb != null)
                {
                    Messages.Send(mb, mb.hooks.OnEnable);
                }
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.live)
            {
                b.live = false;
                if (b is MonoBehaviour m)
                {
                    Messages.Send(m, Messages.Prepare(m).OnDisable);
                }
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.pendingBuild || !b.awoken || b.destroyed || !b.gameObjectRef.activeInHierarchy)
            {
                return;
            }
            var mb = b as MonoBehaviour;
            if (b.enabled && !b.live)
            {
                b.live = true;
                if (mb != null)
                {
                    Messages.Send(mb, Messages.Prepare(mb).OnEnable);
                }
            }
            else if (!b.enabled && b.live)
            {
                b.live = false;
                if (mb != null)
                {
                    Messages.Send(mb, Messages.Prepare(mb).OnDisable);
                }
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            var list = new List<Component>();
            CollectActiveSubtree(go.transformRef, list);
            foreach (Component c in list)
            {
                if (nowActive)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
        }

        private static void CollectActiveSubtree(Transform t, List<Component> list)
        {
            list.AddRange(t.gameObjectRef.components);
            foreach (Transform child in t.children)
            {
                if (child.gameObjectRef.activeSelfFlag)
                {
                    CollectActiveSubtree(child, list);
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            DestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var gos = new List<GameObject>();
                var comps = new List<Component>();
                CollectSubtree(go.transformRef, gos, comps);
                foreach (Component c in comps)
                {
                    Deactivate(c);
                }
                foreach (Component c in comps)
                {
                    DestroyComponent(c);
                }
                foreach (GameObject g in gos)
                {
                    g.destroyed = true;
                }
                go.transformRef.parentRef?.children.Remove(go.transformRef);
                go.transformRef.parentRef = null;
                ListsDirty = true;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                Deactivate(component);
                DestroyComponent(component);
                component.gameObjectRef.components.Remove(component);
                ListsDirty = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.gameObjectRef.inScene)
                {
                    Messages.Send(mb, Messages.Prepare(mb).OnDestroy);
                }
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
            }
            c.destroyed = true;
        }

        private static void CollectSubtree(Transform t, List<GameObject> gos, List<Component> comps)
        {
            gos.Add(t.gameObjectRef);
            comps.AddRange(t.gameObjectRef.components);
            foreach (Transform child in t.children)
            {
                CollectSubtree(child, gos, comps);
            }
        }

        private static void Compact()
        {
            if (!ListsDirty)
            {
                return;
            }
            ListsDirty = false;
            Objects.RemoveAll(o => o.destroyed);
            SceneComponents.RemoveAll(c => c.destroyed);
            Behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>Active scene objects of a type (GameObjects or components), in creation order.</summary>
        internal static IEnumerable<Object> FindActive(Type type)
        {
            if (type == typeof(GameObject))
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    if (Objects[i].activeInHierarchy)
                    {
                        yield return Objects[i];
                    }
                }
                yield break;
            }
            for (int i = 0; i < SceneComponents.Count; i++)
            {
                Component c = SceneComponents[i];
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObjectRef.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Every active object with that name, or whose path ends with "parent/child" (a leading '/' anchors at a root),
        /// in creation order.
        /// </summary>
        public static List<GameObject> FindGameObjects(string path)
        {
            var found = new List<GameObject>();
            string[] parts = path.Trim('/').Split('/');
            bool anchored = path.StartsWith("/", StringComparison.Ordinal);
            for (int i = 0; i < Objects.Count; i++)
            {
                GameObject go = Objects[i];
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transformRef;
                bool match = true;
                for (int p = parts.Length - 2; p >= 0 && match; p--)
                {
                    t = t.parentRef;
                    match = t != null && t.name == parts[p];
                }
                if (match && (!anchored || t.parentRef == null))
                {
                    found.Add(go);
                }
            }
            return found;
        }

        // ---- Scenes and prefabs ----

        internal static void RequestLevel(string name, AsyncOperation operation)
        {
            _pendingLevel = name;
            _pendingLevelOperation = operation;
        }

        private static void LoadLevelNow(string name)
        {
            if (!Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.destroyed && go.transformRef.parentRef == null && !go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            Compact();
            int index = SceneNames.IndexOf(name);
            Application.loadedLevelName = name;
            Application.loadedLevel = index;
            Build<object>(() =>
            {
                build();
                return null;
            }, false, true);
            SendMessageToAll("OnLevelWasLoaded", index);
        }

        /// <summary>The template of a registered prefab (built once, outside the scene), or null.</summary>
        internal static GameObject LoadPrefab(string path)
        {
            if (PrefabTemplates.TryGetValue(path, out GameObject template) && template != null)
            {
                return template;
            }
            if (!PrefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                return null;
            }
            template = Build(build, true, true);
            PrefabTemplates[path] = template;
            return template;
        }

        internal static List<string> PrefabPathsUnder(string folder)
        {
            string prefix = folder.Trim('/') + "/";
            return PrefabPaths.FindAll(p => folder.Trim('/').Length == 0 || p.StartsWith(prefix, StringComparison.Ordinal));
        }

        // ---- Host input ----

        /// <summary>Key goes down in the next frame and up in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Queue(key, true);
            Input.Queue(key, false);
        }

        /// <summary>The touches Input reports from the next frame on, until set again.</summary>
        public static void SetTouches(params Touch[] touches) => Input.touchList = (Touch[])touches.Clone();

        /// <summary>
        /// The host sets the reading by hand here, whereas Unity's Input.acceleration comes from
        /// the device sensor.
        /// </summary>
        public static void SetAcceleration(Vector3 acceleration) => Input.accelerationValue = acceleration;

        /// <summary>
        /// A tap on target as the event system delivers it: pointer down, up and click go to the nearest handler
        /// up the hierarchy; the selectable under the pointer becomes currentSelectedGameObject.
        /// A Button's click invokes onClick if it is active and interactable, a Toggle's click flips it.
        /// </summary>
        public static void Click(GameObject target)
        {
            // No raycast decides the target as in Unity. The events reach target even if another
            // object covers it or it is off screen, and the press and release always count as a
            // click.
            PointerDown(target, Vector2.zero);
            PointerUp(target, Vector2.zero);
            SendPointerEvent<IPointerClickHandler>(target, Vector2.zero, (h, data) => h.OnPointerClick(data));
        }

        /// <summary>Pointer down on target at its position plus offset (selects the selectable under it).</summary>
        public static void PointerDown(GameObject target, Vector2 offset)
        {
            EventSystem system = CurrentEventSystem();
            GameObject selectable = HandlerUp<Selectable>(target);
            system.SetSelectedGameObject(selectable);
            SendPointerEvent<IPointerDownHandler>(target, offset, (h, data) => h.OnPointerDown(data));
        }

        /// <summary>Pointer up on target at its position plus offset.</summary>
        public static void PointerUp(GameObject target, Vector2 offset)
        {
            SendPointerEvent<IPointerUpHandler>(target, offset, (h, data) => h.OnPointerUp(data));
        }

        /// <summary>To each active and enabled T handler of the nearest object up from target that has one.</summary>
        private static void SendPointerEvent<T>(GameObject target, Vector2 offset, Action<T, PointerEventData> send)
        {
            PointerEventData data = NewPointerEvent(target, offset);
            GameObject handler = HandlerUp<T>(target);
            if (handler != null)
            {
                foreach (T h in handler.GetComponents<T>())
                {
                    if (((Behaviour)(object)h).isActiveAndEnabled)
                    {
                        Guard(() => send(h, data));
                    }
                }
            }
        }

        /// <summary>Selects the field and types text into it (setting text fires onValueChange).</summary>
        public static void TypeText(InputField field, string text)
        {
            CurrentEventSystem().SetSelectedGameObject(field.gameObject);
            // The whole string is set in one assignment, so listeners see a single change rather
            // than one per typed character as in Unity, and no end-of-edit or submit event
            // follows.
            Guard(() => field.text = text);
        }

        /// <summary>Drags the slider to value (the setter fires onValueChanged).</summary>
        public static void SetSlider(Slider slider, float value)
        {
            CurrentEventSystem().SetSelectedGameObject(slider.gameObject);
            // One assignment moves the slider straight to value, so listeners see one change
            // instead of the run of in-between values a Unity drag produces.
            Guard(() => slider.value = value);
        }

        /// <summary>The next OnGUI pass answers true to the GUI button with this label.</summary>
        public static void ClickGuiButton(string label) => PendingGuiClick = label;

        /// <summary>OnApplicationPause(paused) to every active script, as a phone does going to background and back.</summary>
        public static void Pause(bool paused) => SendMessageToAll("OnApplicationPause", paused);

        private static EventSystem CurrentEventSystem()
        {
            if (EventSystem.current == null)
            {
                // Unity adds an EventSystem next to the first Canvas; a scene built without one gets it here.
                new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            return EventSystem.current;
        }

        private static PointerEventData NewPointerEvent(GameObject target, Vector2 offset)
        {
            // The position is the target's transform position plus offset, not a screen point
            // found by a raycast as in Unity. For example, a target at (100, 40, 0) with offset
            // (5, 0) gives (105, 40).
            Vector3 p = target.transform.position;
            var data = new PointerEventData(CurrentEventSystem());
            data.position = new Vector2(p.x + offset.x, p.y + offset.y);
            return data;
        }

        private static GameObject HandlerUp<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parentRef)
            {
                foreach (Component c in t.gameObjectRef.components)
                {
                    if (c is T && c is Behaviour b && b.isActiveAndEnabled)
                    {
                        return t.gameObjectRef;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The screen as text, in hierarchy order: every active Text (with its object name), Button, Toggle, Slider
        /// and InputField, then the GUI labels of the last OnGUI pass.
        /// </summary>
        public static List<string> DescribeScreen()
        {
            var lines = new List<string>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transformRef.parentRef == null && go.activeInHierarchy)
                {
                    Describe(go.transformRef, lines, 0);
                }
            }
            foreach (string gui in _lastGuiLines)
            {
                lines.Add("[gui] " + gui);
            }
            return lines;
        }

        private static void Describe(Transform t, List<string> lines, int depth)
        {
            GameObject go = t.gameObjectRef;
            string label = null;
            bool widget = true;
            if (go.GetComponent<Button>() is Button button && button.isActiveAndEnabled)
            {
                label = "[button" + (button.IsInteractable() ? "" : ", disabled") + "] " + go.name + ": " + ChildText(go);
            }
            else if (go.GetComponent<Toggle>() is Toggle toggle && toggle.isActiveAndEnabled)
            {
                label = "[toggle " + (toggle.isOn ? "on" : "off") + "] " + go.name + ": " + ChildText(go);
            }
            else if (go.GetComponent<Slider>() is Slider slider && slider.isActiveAndEnabled)
            {
                label = "[slider] " + go.name + " = " + slider.value;
            }
            else if (go.GetComponent<InputField>() is InputField input && input.isActiveAndEnabled)
            {
                label = "[input] " + go.name + ": \"" + input.text + "\"";
            }
            else
            {
                widget = false;
                if (go.GetComponent<Text>() is Text text && text.isActiveAndEnabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    label = go.name + ": " + OneLine(text.text);
                }
            }
            if (label != null)
            {
                lines.Add(new string(' ', depth * 2) + label);
            }
            if (widget)
            {
                return;
            }
            foreach (Transform child in t.children.ToArray())
            {
                if (child.gameObjectRef.activeSelfFlag)
                {
                    Describe(child, lines, label != null ? depth + 1 : depth);
                }
            }
        }

        private static string ChildText(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (Text text in go.GetComponentsInChildren<Text>())
            {
                if (text.isActiveAndEnabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    sb.Append(sb.Length > 0 ? " / " : "").Append(OneLine(text.text));
                }
            }
            return sb.ToString();
        }

        internal static string OneLine(string s) => s.Replace("\r\n", "\n").Replace("\n", " | ");
    }
}
