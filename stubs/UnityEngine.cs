// Stand-in for the Unity engine (UnityEngine): not the engine, only the members this project calls,
// and a frame loop that runs its scripts as the engine would. Awake runs when a component is added,
// OnEnable when an object is shown, Start before a component's first Update, and Update every frame
// for components on shown objects. Destroy calls OnDestroy, and Application.Quit calls
// OnApplicationQuit on the shown objects' scripts. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a GameObject is destroyed, and it is destroyed at once. A component passed here is
        /// left as it is, unlike Unity, which removes the component and destroys at the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj) {
            GameObject go = obj as GameObject;
            if (go == null) { return; }
            go.destroyed = true;
            Engine.objects.Remove(go);
            Engine.call(go, "OnDestroy");
            for (int i = 0; i < go.transform.children.Count; i++) {
                Destroy(go.transform.children[i].gameObject);
            }
        }

        // A prefab is kept hidden in this scene; its copy is a new shown object with copies of its
        // components' fields, each woken as it is added.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component {
            // Only the original's own components are copied, each shallowly, so its children are
            // not copied and reference fields are shared. Unity copies the whole hierarchy and
            // gives the copy the original's active state. The rotation argument is ignored.
            GameObject copy = new GameObject(original.gameObject.name);
            copy.transform.position = position;
            T result = null;
            foreach (Component c in original.gameObject.components) {
                if (c is Transform) { continue; }
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.add(clone);
                if (c == original) { result = (T)clone; }
            }
            return result;
        }
    }

    public class GameObject : Object {
        public Transform transform;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name, params Type[] types) {
            this.name = name;
            transform = new Transform();
            add(transform);
            foreach (Type t in types) { AddComponent(t); }
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            bool wasActive = activeSelf;
            activeSelf = value;
            // This calls OnEnable only on this object's own components, disabled scripts included.
            // Unity also calls OnDisable when hiding, reaches shown children and skips disabled
            // scripts.
            if (value && !wasActive) { Engine.call(this, "OnEnable"); }
        }

        public T GetComponent<T>() where T : Component {
            foreach (Component c in components) {
                if (c is T) { return (T)c; }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            add(c);
            return c;
        }

        internal void add(Component c) {
            if (c is Transform) {
                Transform old = transform;
                components.Remove(old);
                transform = (Transform)c;
                if (old != null && old != c) { transform.position = old.position; }
            }
            components.Add(c);
            // Awake runs even on a hidden object, and no OnEnable follows it. Unity waits until
            // the object is shown and then calls OnEnable right after Awake.
            Engine.call(c, "Awake");
        }

        public static GameObject Find(string name) {
            // Hidden objects are found too, unlike Unity's GameObject.Find, which returns only
            // active ones.
            foreach (GameObject go in Engine.objects) {
                if (go.name == name) { return go; }
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal bool started;

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
    }

    public class Transform : Component {
        public Vector3 position;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition {
            // This is only an offset from the parent's position. Unity's localPosition also takes
            // the parent's rotation and scale into account.
            get { return parent == null ? position : position - parent.position; }
            set { position = parent == null ? value : value + parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 local = localPosition;
            if (parent != null) { parent.children.Remove(this); }
            parent = newParent;
            if (parent != null) { parent.children.Add(this); }
            if (!worldPositionStays) { localPosition = local; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
    }

    public class Renderer : Component {
        public Material material;
    }

    public class ParticleSystem : Component {
    }

    public class Sprite : Object {
    }

    public class Material : Object {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) {
        }
    }

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static float Distance(Vector3 a, Vector3 b) {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            float dist = Distance(current, target);
            if (dist <= maxDistanceDelta || dist == 0) { return target; }
            float f = maxDistanceDelta / dist;
            return new Vector3(current.x + (target.x - current.x) * f, current.y + (target.y - current.y) * f, current.z + (target.z - current.z) * f);
        }
    }

    public struct Quaternion {
        /// <summary>
        /// This is all zeros here, while Unity's identity is (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity = new Quaternion();
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color yellow { get { return new Color(1, 1, 0); } }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, WebGLPlayer }

    public enum KeyCode { Escape }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath = Directory.GetCurrentDirectory();
        // Set by Quit; the host stops when it sees it.
        public static bool hasQuit;

        public static void Quit() {
            hasQuit = true;
            foreach (GameObject go in Engine.objects.ToArray()) {
                if (go.activeInHierarchy) { Engine.call(go, "OnApplicationQuit"); }
            }
        }
    }

    public static class Time {
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
    }

    public static class Input {
        internal static List<KeyCode> keysDown = new List<KeyCode>();

        public static bool GetKeyDown(KeyCode key) {
            return keysDown.Contains(key);
        }
    }

    public static class Random {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    // Serializes a script's own public fields, as Unity's JsonUtility does, through System.Text.Json.
    public static class JsonUtility {
        static IEnumerable<FieldInfo> fields(object obj) {
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && f.DeclaringType.Assembly != typeof(Object).Assembly) { yield return f; }
            }
        }

        public static string ToJson(object obj, bool prettyPrint) {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (FieldInfo f in fields(obj)) { values[f.Name] = f.GetValue(obj); }
            return JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = prettyPrint, IncludeFields = true });
        }

        public static void FromJsonOverwrite(string json, object obj) {
            using (JsonDocument doc = JsonDocument.Parse(json)) {
                foreach (FieldInfo f in fields(obj)) {
                    JsonElement value;
                    if (doc.RootElement.TryGetProperty(f.Name, out value)) {
                        f.SetValue(obj, value.Deserialize(f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
                    }
                }
            }
        }
    }

    // The host's side of the stand-in: it runs the frames, presses keys and can start a new scene.
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();

        public static void reset() {
            objects.Clear();
            Input.keysDown.Clear();
            Time.timeScale = 1f;
            Application.hasQuit = false;
        }

        public static void pressKey(KeyCode key) {
            Input.keysDown.Add(key);
        }

        public static void runFrame(float seconds) {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            List<GameObject> frame = new List<GameObject>(objects);
            List<Component> toUpdate = new List<Component>();
            foreach (GameObject go in frame) {
                if (go.destroyed || !go.activeInHierarchy) { continue; }
                foreach (Component c in go.components.ToArray()) {
                    if (!(c is MonoBehaviour) || !((MonoBehaviour)c).enabled) { continue; }
                    if (!c.started) {
                        c.started = true;
                        call(c, "Start");
                    }
                    toUpdate.Add(c);
                }
            }
            foreach (Component c in toUpdate) {
                if (!c.gameObject.destroyed && c.gameObject.activeInHierarchy) { call(c, "Update"); }
            }
            Input.keysDown.Clear();
        }

        internal static void call(object target, string method) {
            if (target is GameObject) {
                foreach (Component c in ((GameObject)target).components.ToArray()) { call(c, method); }
                return;
            }
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) { m.Invoke(target, null); }
        }
    }
}
