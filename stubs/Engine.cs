// Stand-in for the Unity engine's core, not the engine: objects, components, the scripts'
// messages, Invoke, coroutines and scene loading, run frame by frame by a host through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public string name;
    internal bool destroyed;

    // As in the engine, a destroyed object equals null and is false.
    public static implicit operator bool (Object obj) { return !(obj is null) && !obj.destroyed; }
    public static bool operator == (Object a, Object b) { return (!a && !b) || ReferenceEquals(a, b) && a; }
    public static bool operator != (Object a, Object b) { return !(a == b); }

    /// <summary>
    /// Destruction takes effect at once in this stub, unlike Unity, which destroys at the end of
    /// the current frame. A GameObject's child objects also stay in the scene here, while Unity
    /// destroys them with it.
    /// </summary>
    public static void Destroy (Object obj, float delay = 0f) {
      if (delay > 0f) {
        Engine.Schedule(new Engine.Timer { due = Time.time + delay, action = () => Destroy(obj) });
        return;
      }
      if (!obj) {
        return;
      }
      obj.destroyed = true;
      if (obj is GameObject gameObject) {
        Engine.scene.Remove(gameObject);
        foreach (Component component in gameObject.components.ToArray()) {
          Destroy(component);
        }
      } else if (obj is Component component) {
        component.gameObject.components.Remove(component);
        if (component is MonoBehaviour script && script.awoken) {
          Engine.Send(script, "OnDestroy");
        }
      }
    }

    /// <summary>
    /// Copies the original's GameObject, with its components and their field values, into the scene;
    /// returns the copy of the original.
    /// </summary>
    public static T Instantiate<T> (T original) where T : Object {
      // Copies only the object's own components, not its children as Unity does. Fields are copied
      // shallowly, and Awake runs at the next Engine.Frame rather than during Instantiate as in
      // Unity.
      GameObject source = original as GameObject ?? (original as Component).gameObject;
      GameObject copy = (GameObject)source.MemberwiseClone();
      copy.name += "(Clone)";
      copy.components = new List<Component>();
      foreach (Component component in source.components) {
        Component clone = (Component)component.MemberwiseClone();
        clone.gameObject = copy;
        if (clone is MonoBehaviour script) {
          script.awoken = script.started = false;
        }
        copy.components.Add(clone);
      }
      copy.transform = copy.GetComponent<Transform>();
      copy.transform.parent = null;
      Engine.scene.Add(copy);
      return (T)(original is GameObject ? copy : (Object)copy.components[source.components.IndexOf(original as Component)]);
    }

    public static T[] FindObjectsOfType<T> () {
      return Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public int layer;
    public Transform transform;
    bool active = true;

    public GameObject (string name = "New Game Object") {
      this.name = name;
      transform = AddComponent<Transform>();
      Engine.scene.Add(this);
    }

    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

    public void SetActive (bool value) {
      // Only sets the flag here; Unity also sends OnEnable or OnDisable.
      active = value;
    }

    public T AddComponent<T> () where T : Component, new() {
      // Awake waits for the next Engine.Frame in this stub, while Unity calls it inside
      // AddComponent.
      T component = new T { gameObject = this };
      components.Add(component);
      return component;
    }

    public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
    public T[] GetComponents<T> () { return components.OfType<T>().ToArray(); }
    public bool CompareTag (string value) { return tag == value; }

    /// <summary>Calls the named method, private too, on each script of this object.</summary>
    public void SendMessage (string methodName, object value) {
      // A method that no script has is skipped silently here, where Unity's default logs an error.
      foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) {
        Engine.Send(script, methodName, value);
      }
    }

    public static GameObject Find (string name) {
      return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public string tag { get { return gameObject.tag; } }
    public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
    public bool CompareTag (string value) { return gameObject.CompareTag(value); }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    public void Invoke (string methodName, float time) {
      Engine.Schedule(new Engine.Timer { owner = this, name = methodName, due = Time.time + time, action = () => Engine.Send(this, methodName) });
    }

    public void CancelInvoke (string methodName) { Engine.Cancel(this, methodName, false); }
    public void StartCoroutine (IEnumerator routine) { Engine.StartRoutine(this, null, routine); }

    public void StartCoroutine (string methodName, object value) {
      Engine.StartRoutine(this, methodName, (IEnumerator)Engine.Send(this, methodName, value));
    }

    public void StopCoroutine (string methodName) { Engine.Cancel(this, methodName, true); }
    public static void print (object message) { Console.WriteLine(message); }
  }

  public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds (float seconds) { this.seconds = seconds; }
  }

  public class HeaderAttribute : Attribute {
    public HeaderAttribute (string header) {}
  }

  public class Camera : Behaviour {
    public static Camera main {
      get { return Engine.scene.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c); }
    }
  }

  public static class Time {
    public static float time;
    public static float deltaTime;
  }

  public static class RenderSettings {
    public static bool fog;
  }

  public static class Application {
    public static void LoadLevel (string name) { Engine.Load(name); }
  }

  public static class Resources {
    public static void UnloadUnusedAssets () {}
  }

  /// <summary>Kept in memory only.</summary>
  public static class PlayerPrefs {
    static Dictionary<string, string> values = new Dictionary<string, string>();
    public static void SetString (string key, string value) { values[key] = value; }
    public static string GetString (string key) { return values.TryGetValue(key, out string value) ? value : ""; }
    public static void DeleteAll () { values.Clear(); }
    public static void Save () {}
  }

  /// <summary>
  /// The stand-in's own interface for the host, not an engine API: scene builders, a fixed frame
  /// step, and the queue of Invokes, coroutines and delayed Destroys.
  /// </summary>
  public static class Engine {
    public const float FrameTime = 0.02f;
    internal static List<GameObject> scene = new List<GameObject>();
    static List<Timer> timers = new List<Timer>();
    static Dictionary<string, Action> builders = new Dictionary<string, Action>();
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static int frame;

    internal class Timer {
      public MonoBehaviour owner;
      public string name;
      public float due;
      public Action action;
      public IEnumerator routine;
    }

    /// <summary>Ends every object and timer, sets the time back to 0 and forgets the builders.</summary>
    public static void Reset () {
      Clear();
      builders.Clear();
      frame = 0;
      Time.time = 0f;
    }

    public static void Register (string sceneName, Action build) { builders[sceneName] = build; }

    /// <summary>A GameObject kept out of the scene, to be copied with Instantiate.</summary>
    public static GameObject Prefab (string name) {
      GameObject prefab = new GameObject(name);
      scene.Remove(prefab);
      return prefab;
    }

    internal static void Load (string sceneName) {
      Clear();
      builders[sceneName]();
    }

    static void Clear () {
      foreach (GameObject gameObject in scene.ToArray()) {
        Object.Destroy(gameObject);
      }
      timers.Clear();
    }

    /// <summary>
    /// Runs one frame: Awake and Start for new scripts, FixedUpdate, the bodies' motion, Update,
    /// then the Invokes and coroutines that are due.
    /// </summary>
    public static void Frame () {
      Time.deltaTime = FrameTime;
      List<MonoBehaviour> scripts = Scripts();
      foreach (MonoBehaviour script in scripts.Where(s => !s.awoken)) {
        script.awoken = true;
        Send(script, "Awake");
      }
      foreach (MonoBehaviour script in scripts.Where(s => !s.started && Runs(s))) {
        script.started = true;
        Send(script, "Start");
      }
      Send("FixedUpdate");
      // Bodies move only by velocity and drag here, with no gravity or collisions as Unity's
      // physics would add.
      foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
        body.transform.position += body.velocity * FrameTime;
        body.velocity *= Math.Max(0f, 1f - body.drag * FrameTime);
      }
      Send("Update");
      frame++;
      Time.time = frame * FrameTime;
      foreach (Timer timer in timers.ToArray()) {
        if (timer.due <= Time.time && timers.Contains(timer)) {
          Run(timer);
        }
      }
    }

    static List<MonoBehaviour> Scripts () { return Object.FindObjectsOfType<MonoBehaviour>().ToList(); }
    static bool Runs (MonoBehaviour script) { return script && script.enabled && script.gameObject.activeInHierarchy; }

    static void Send (string message) {
      foreach (MonoBehaviour script in Scripts()) {
        if (script.started && Runs(script)) {
          Send(script, message);
        }
      }
    }

    internal static object Send (object target, string methodName, params object[] args) {
      Type type = target.GetType();
      if (!methods.TryGetValue((type, methodName), out MethodInfo method)) {
        method = methods[(type, methodName)] = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      }
      if (method == null) {
        return null;
      }
      return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
    }

    internal static void Schedule (Timer timer) { timers.Add(timer); }

    internal static void Cancel (MonoBehaviour owner, string name, bool isRoutine) {
      timers.RemoveAll(t => t.owner == owner && t.name == name && (t.routine != null) == isRoutine);
    }

    internal static void StartRoutine (MonoBehaviour owner, string name, IEnumerator routine) {
      Timer timer = new Timer { owner = owner, name = name, routine = routine };
      timers.Add(timer);
      Advance(timer);
    }

    static void Run (Timer timer) {
      // Routines end here only when their owner is destroyed; Unity also stops them when the
      // object is deactivated.
      if (timer.owner is object && !timer.owner) {
        timers.Remove(timer);
      } else if (timer.routine == null) {
        timers.Remove(timer);
        timer.action();
      } else {
        Advance(timer);
      }
    }

    // Runs a coroutine to its next yield: a WaitForSeconds resumes it after that time, anything
    // else on the next frame.
    static void Advance (Timer timer) {
      if (!timer.routine.MoveNext()) {
        timers.Remove(timer);
        return;
      }
      WaitForSeconds wait = timer.routine.Current as WaitForSeconds;
      timer.due = Time.time + (wait != null ? wait.seconds : FrameTime / 2f);
    }
  }
}
