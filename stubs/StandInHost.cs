// Stand-in for the Unity engine: the player loop. The host program (example/, tests/) builds objects, sets their
// serialized fields with Set, activates them and calls Frame; this class sends Unity's messages by reflection,
// steps coroutines, renders the audio and carries out Destroy and LoadScene at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<float> audioOut = new List<float>();
        static double pendingFrames;
        static string pendingScene;

        /// <summary>Set once Application.Quit has been called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Sets a public or [SerializeField] field by name, as the scene loader does, before activation.</summary>
        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            FieldInfo f = SceneCloner.SerializedFields(target.GetType()).FirstOrDefault(x => x.Name == field);
            if (f == null)
                throw new ArgumentException(target.GetType().Name + " has no serialized field " + field);
            if (value is Array source && f.FieldType.IsArray && !f.FieldType.IsInstanceOfType(value))
            {
                Array converted = Array.CreateInstance(f.FieldType.GetElementType(), source.Length);
                Array.Copy(source, converted, source.Length);
                value = converted;
            }
            f.SetValue(target, value);
            return target;
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            // No FixedUpdate is sent, and time advances by exactly deltaTime. Unity runs
            // FixedUpdate on its own fixed step and caps deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (Behaviour b in Live())
                if (b is MonoBehaviour && !b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (Behaviour b in Live())
                if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            StepCoroutines();
            foreach (Behaviour b in Live())
                if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");

            RenderAudio(deltaTime);
            InputSystem.InputSystem.Latch();
            FinishFrame();
        }

        /// <summary>The mixed output rendered since the last call: interleaved stereo at AudioSettings.outputSampleRate.</summary>
        public static float[] TakeAudio()
        {
            float[] result = audioOut.ToArray();
            audioOut.Clear();
            return result;
        }

        /// <summary>Destroys every object and puts time, input, audio and the scene back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            audioOut.Clear();
            pendingFrames = 0;
            pendingScene = null;
            QuitRequested = false;
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            AudioSettings.renderedFrames = 0;
            Cursor.lockState = CursorLockMode.None;
            InputSystem.InputSystem.RemoveAll();
            SceneManager.activeScene = new Scene("");
        }

        internal static void RequestSceneLoad(string name) => pendingScene = name;

        static IEnumerable<Behaviour> Live()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed) yield return b;
        }

        internal static void Send(Behaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messageCache.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                messageCache[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a message is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        internal static void AwakeAndEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && !b.onEnableCalled) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.onEnableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Send(b, "OnDisable");
        }

        /// <summary>Parents before children, components in the order they were added.</summary>
        internal static void HierarchyChanged(GameObject go, bool active)
        {
            if (go.activeInHierarchy != active) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (active) AwakeAndEnable(b);
                else Disable(b);
            }
            if (!active) StopCoroutines(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) HierarchyChanged(child.gameObject, active);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FinishFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }

            // Here the load completes at the end of this frame, and sceneLoaded runs before the
            // new objects exist. Unity finishes loading in the next frame, after the new scene's
            // objects have had Awake and OnEnable.
            if (pendingScene == null) return;
            string scene = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            SceneManager.activeScene = new Scene(scene);
            SceneManager.RaiseSceneLoaded();
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // Neither branch sends OnDestroy. Unity sends OnDestroy to each awoken behaviour that
            // is destroyed, after its OnDisable.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) HierarchyChanged(go, false);
                go.transform.parentTransform?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b) Disable(b);
                StopCoroutines(co => co.owner == c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            StopCoroutines(co => co.owner.gameObject == go);
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.Where(c => match(c)).ToArray()) StopCoroutine(co);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.Ready()) Step(co);
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            co.Wait(co.routine.Current);
        }

        // ---- Audio ----

        static void RenderAudio(float deltaTime)
        {
            pendingFrames += deltaTime * AudioSettings.outputSampleRate;
            int frames = (int)pendingFrames;
            pendingFrames -= frames;
            if (frames <= 0) return;

            const int channels = 2;
            var mix = new float[frames * channels];
            var buffer = new float[frames * channels];
            foreach (Behaviour b in Live())
            {
                if (!(b is AudioSource source) || !source.isActiveAndEnabled || !source.isPlaying) continue;
                // Filters run here on the main thread, once per frame, on a block whose size
                // follows the frame time. Unity calls OnAudioFilterRead on its audio thread in
                // blocks of a fixed size.
                source.Render(buffer, channels);
                foreach (Component c in source.gameObject.components.ToArray())
                    if (c is MonoBehaviour filter && filter.isActiveAndEnabled) Send(filter, "OnAudioFilterRead", buffer, channels);
                for (int i = 0; i < mix.Length; i++) mix[i] += buffer[i];
            }
            audioOut.AddRange(mix);
            AudioSettings.renderedFrames += frames;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        int waitFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Wait(object instruction)
        {
            waitingOn = instruction;
            waitFrame = Time.frameCount;
            if (instruction is WaitForSeconds w) resumeTime = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeTime;
                case Coroutine nested: return nested.done;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value, an IEnumerator included, waits one frame here. Unity
                // runs a yielded IEnumerator as a nested coroutine.
                default: return Time.frameCount > waitFrame;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
