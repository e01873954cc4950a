// Stand-in for the Unity engine, not Unity itself: only the members that the game's scripts call, with the behaviour that
// shared/DESIGN.md lists, plus Engine, the host's side (frames, presses, assets, resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: runs the frames and takes the presses.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object obj, float time)> doomed = new List<(Object, float)>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int pressFrame = -1;
        static bool pressNext;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A prefab or resource: outside the scene, it gets no messages; its clones do.</summary>
        public static GameObject Asset(string mName)
        {
            GameObject mObj = new GameObject(mName);
            mObj.asset = true;
            return mObj;
        }

        public static void AddResource(string mPath, Object mObj) { resources[mPath] = mObj; }

        /// <summary>A touch: Input.GetMouseButtonDown(0) is true in the next frame.</summary>
        public static void Press() { pressNext = true; }

        internal static void Send(Component mTarget, string mName)
        {
            Type mType = mTarget.GetType();
            if (!messages.TryGetValue((mType, mName), out MethodInfo mMethod))
            {
                messages[(mType, mName)] = mMethod = mType.GetMethod(mName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            mMethod?.Invoke(mTarget, null);
        }

        internal static void Awake(GameObject mRoot)
        {
            if (!mRoot.InScene || !mRoot.activeInHierarchy) return;
            foreach (MonoBehaviour mBehaviour in mRoot.components.OfType<MonoBehaviour>().ToList())
            {
                if (!mBehaviour.awoken && mBehaviour)
                {
                    mBehaviour.awoken = true;
                    Send(mBehaviour, "Awake");
                }
            }
            foreach (Transform mChild in mRoot.transform.children.ToList()) Awake(mChild.gameObject);
        }

        /// <summary>One frame of mStep seconds: Start, Update, coroutines, tweens, then the end of the frame.</summary>
        public static void Frame(float mStep)
        {
            Time.frameCount++;
            Time.deltaTime = mStep;
            Time.time += mStep;
            if (pressNext) pressFrame = Time.frameCount;
            pressNext = false;
            List<MonoBehaviour> mLive = objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mBehaviour in mLive.Where(b => !b.started && b.enabled).ToList())
            {
                mBehaviour.started = true;
                Send(mBehaviour, "Start");
            }
            // Only Awake, Start and Update are sent in this stub. Unity also sends OnEnable,
            // OnDisable, LateUpdate, OnDestroy and other messages, none of which run here.
            foreach (MonoBehaviour mBehaviour in mLive)
            {
                if (mBehaviour && mBehaviour.enabled && mBehaviour.gameObject.activeInHierarchy) Send(mBehaviour, "Update");
            }
            Resume(r => (r.wait == null && r.frame < Time.frameCount) || (r.wait is WaitForSeconds && r.until <= Time.time));
            DG.Tweening.DOTween.Step(mStep);
            foreach ((Object mObj, float mTime) in doomed.Where(d => d.time <= Time.time).ToList())
            {
                doomed.Remove((mObj, mTime));
                Kill(mObj);
            }
            Resume(r => r.wait is WaitForEndOfFrame);
        }

        static void Resume(Func<Routine, bool> mReady)
        {
            foreach (Routine mRoutine in routines.ToList())
            {
                // A coroutine ends here only when its owner is destroyed. Unity also stops a
                // behaviour's coroutines when its GameObject is deactivated.
                if (!mRoutine.owner) routines.Remove(mRoutine);
                else if (mReady(mRoutine))
                {
                    routines.Remove(mRoutine);
                    mRoutine.Next();
                }
            }
        }

        internal static void Kill(Object mObj)
        {
            if (!mObj) return;
            mObj.destroyed = true;
            if (mObj is Component mComponent)
            {
                mComponent.gameObject.components.Remove(mComponent);
                return;
            }
            GameObject mGameObject = (GameObject)mObj;
            foreach (Transform mChild in mGameObject.transform.children.ToList()) Kill(mChild.gameObject);
            foreach (Component mPart in mGameObject.components) mPart.destroyed = true;
            mGameObject.transform.parent?.children.Remove(mGameObject.transform);
            objects.Remove(mGameObject);
        }
    }

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public object wait;
        public int frame;
        public float until;

        /// <summary>Runs up to the next yield and waits there.</summary>
        public void Next()
        {
            if (!steps.MoveNext()) return;
            wait = steps.Current;
            frame = Time.frameCount;
            if (wait is WaitForSeconds mSeconds) until = Time.time + mSeconds.seconds;
            Engine.routines.Add(this);
        }
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object mObj) { return !ReferenceEquals(mObj, null) && !mObj.destroyed; }
        public static bool operator ==(Object a, Object b) { return (a || b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal virtual void Cloned() { }

        public static T Instantiate<T>(T mOriginal) where T : Object
        {
            if (mOriginal is GameObject mObj)
            {
                GameObject mClone = Clone(mObj);
                mClone.name = mObj.name + "(Clone)";
                Engine.Awake(mClone);
                return mClone as T;
            }
            Component mPart = (Component)(Object)mOriginal;
            GameObject mCopy = Instantiate(mPart.gameObject);
            return (T)(Object)mCopy.components[mPart.gameObject.components.IndexOf(mPart)];
        }

        static GameObject Clone(GameObject mObj)
        {
            GameObject mClone = new GameObject(mObj.name);
            mClone.activeSelf = mObj.activeSelf;
            mClone.transform.localPosition = mObj.transform.localPosition;
            mClone.transform.localScale = mObj.transform.localScale;
            mClone.transform.localEulerAngles = mObj.transform.localEulerAngles;
            foreach (Component mPart in mObj.components.Skip(1))
            {
                // A shallow copy: the clone's array, list and other reference fields still point
                // at the original's objects. Unity instead copies serialized fields and remaps
                // references inside the copied hierarchy to the clone.
                Component mCopy = (Component)mPart.MemberwiseClone();
                mCopy.gameObject = mClone;
                mCopy.Cloned();
                mClone.components.Add(mCopy);
            }
            foreach (Transform mChild in mObj.transform.children) Clone(mChild.gameObject).transform.SetParent(mClone.transform, false);
            return mClone;
        }

        public static void Destroy(Object mObj, float mDelay = 0) { Engine.doomed.Add((mObj, Time.time + mDelay)); }
        public static void DestroyObject(Object mObj, float mDelay = 0) { Destroy(mObj, mDelay); }
        public static void DestroyImmediate(Object mObj) { Engine.Kill(mObj); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); } }
        public GameObject gameObject { get { return this; } }
        internal bool InScene { get { return !destroyed && !transform.root.gameObject.asset; } }

        public GameObject(string mName = "GameObject")
        {
            name = mName;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Only flips the flag. Unlike Unity, activating an object later never runs Awake for
        /// behaviours added while it was inactive, though they still get Start. No OnEnable or
        /// OnDisable is sent.
        /// </summary>
        public void SetActive(bool mActive) { activeSelf = mActive; }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            T mPart = new T();
            mPart.gameObject = this;
            components.Add(mPart);
            Engine.Awake(this);
            return mPart;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;
        public int childCount { get { return children.Count; } }
        public Transform root { get { return parent ? parent.root : this; } }
        public Vector3 position
        {
            // Adds up parent offsets only. Unity also applies parent rotation and scale, which
            // this stub ignores here and in SetParent.
            get { return parent ? parent.position + localPosition : localPosition; }
            set { localPosition = parent ? value - parent.position : value; }
        }

        public Transform GetChild(int mIndex) { return children[mIndex]; }
        /// <summary>
        /// Matches only a direct child's exact name. Unity's Find also accepts a path such as a/b.
        /// </summary>
        public Transform Find(string mName) { return children.FirstOrDefault(c => c.name == mName); }

        public void SetParent(Transform mParent, bool mWorldPositionStays = true)
        {
            Vector3 mPos = position;
            parent?.children.Remove(this);
            parent = mParent;
            mParent?.children.Add(this);
            if (mWorldPositionStays) position = mPos;
        }

        internal override void Cloned() { children = new List<Transform>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the coroutine at once up to its first yield.</summary>
        public void StartCoroutine(IEnumerator mSteps) { new Routine { owner = this, steps = mSteps }.Next(); }

        internal override void Cloned() { awoken = started = false; }
    }

    public class Camera : Behaviour { }
    public class ParticleSystem : Component { }
    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
        internal override void Cloned() { material = new Material { color = material.color }; }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        public bool applyRootMotion;
        public void SetFloat(string mName, float mValue) { values[mName] = mValue; }
        public void SetBool(string mName, bool mValue) { values[mName] = mValue ? 1 : 0; }
        public float GetFloat(string mName) { return values.TryGetValue(mName, out float mValue) ? mValue : 0; }
        public bool GetBool(string mName) { return GetFloat(mName) != 0; }
        internal override void Cloned() { values = new Dictionary<string, float>(values); }
    }

    /// <summary>No sound device: keeps the clip and whether it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        /// <summary>
        /// Resumes whenever a clip is set, even after Stop. In Unity, UnPause only resumes playback
        /// that was paused.
        /// </summary>
        public void UnPause() { isPlaying = clip; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float mSeconds) { seconds = mSeconds; }
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int mButton) { return mButton == 0 && Engine.pressFrame == Time.frameCount; }
    }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = ".";
    }

    /// <summary>Kept in one file under Application.persistentDataPath; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != File)
            {
                loadedFrom = File;
                values = System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return values;
        }

        /// <summary>
        /// Values are untyped: GetInt parses whatever string a key holds. Unity keeps int and
        /// string entries apart and returns the default for a key of the other type.
        /// </summary>
        public static int GetInt(string mKey, int mDefault = 0) { return Values().TryGetValue(mKey, out string mValue) ? int.Parse(mValue) : mDefault; }
        public static string GetString(string mKey, string mDefault = "") { return Values().TryGetValue(mKey, out string mValue) ? mValue : mDefault; }
        public static void SetInt(string mKey, int mValue) { Values()[mKey] = mValue.ToString(); }
        public static void SetString(string mKey, string mValue) { Values()[mKey] = mValue; }
        public static void Save() { System.IO.File.WriteAllLines(File, Values().Select(p => p.Key + "\t" + p.Value)); }
    }

    public static class Resources
    {
        public static T Load<T>(string mPath) where T : Object { return Engine.resources.TryGetValue(mPath, out Object mObj) ? mObj as T : null; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Excludes mMax, while Unity's float Range includes it.
        /// </summary>
        public static float Range(float mMin, float mMax) { return mMin + (float)random.NextDouble() * (mMax - mMin); }
        public static int Range(int mMin, int mMax) { return random.Next(mMin, mMax); }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float mX, float mY) { x = mX; y = mY; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float mX, float mY, float mZ = 0) { x = mX; y = mY; z = mZ; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        /// <summary>
        /// Exact equality, while Unity's Vector3 == treats vectors that differ by a tiny amount as
        /// equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float mR, float mG, float mB, float mA = 1) { r = mR; g = mG; b = mB; a = mA; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        internal static Color Lerp(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public Image image;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() { return active; }

        /// <summary>Drops the previous scene's objects and makes mName the active scene.</summary>
        public static void LoadScene(string mName)
        {
            // Takes effect at once, while Unity's LoadScene completes in the next frame.
            foreach (GameObject mObj in Engine.objects.Where(o => o.InScene && !o.transform.parent).ToList()) Engine.Kill(mObj);
            Engine.routines.Clear();
            Engine.doomed.Clear();
            active.name = mName;
        }
    }
}
