// Stand-in for the Unity engine, not Unity's code: the life cycle, Instantiate, Destroy, coroutines,
// Invoke and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>The host's side: PlayerLoop.RunFrame runs one frame of 1/60 s game time.</summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// Every frame advances game time by exactly 1/60 s times Time.timeScale, unlike Unity,
        /// where the frame time follows the real time each frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        public static void RunFrame() => Engine.RunFrame();
    }

    internal static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes =
            new List<(MonoBehaviour, string, double)>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static double _fixedAcc;
        internal static int frameCount;

        internal static IEnumerable<GameObject> ActiveObjects() =>
            roots.ToList().SelectMany(Walk).Where(g => g.activeInHierarchy);

        static IEnumerable<GameObject> Walk(Transform t) =>
            new[] { t.gameObject }.Concat(t.children.ToList().SelectMany(Walk));

        internal static Component AddRaw(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            return c;
        }

        /// <summary>Messages are found by name, private ones and those of base classes too.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public |
                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                messages[key] = method;
            }
            if (method != null)
                Call(() => method.Invoke(mb, method.GetParameters().Length == 0 ? null : args));
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in the engine.</summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError((e is TargetInvocationException { InnerException: not null } ? e.InnerException : e)
                    .ToString());
            }
        }

        /// <summary>Awake once, then OnEnable; the Starts of those woken together run children first.</summary>
        static void AwakeAndEnable(MonoBehaviour mb, List<MonoBehaviour> woken)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                woken.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy)
                Send(mb, "OnEnable");
        }

        static void QueueStarts(List<MonoBehaviour> woken)
        {
            woken.Reverse();
            pendingStarts.AddRange(woken);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            var woken = new List<MonoBehaviour>();
            AwakeAndEnable(mb, woken);
            QueueStarts(woken);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            var now = go.activeInHierarchy;
            if (now == was)
                return;
            if (now)
            {
                // Parent first, depth first; each object's components are read as it is reached.
                var woken = new List<MonoBehaviour>();
                void Activate(GameObject g)
                {
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                        AwakeAndEnable(mb, woken);
                    foreach (var child in g.transform.children.ToList().Where(c => c.gameObject.activeInHierarchy))
                        Activate(child.gameObject);
                }
                Activate(go);
                QueueStarts(woken);
            }
            else
            {
                void Deactivate(GameObject g)
                {
                    foreach (var mb in g.components.OfType<MonoBehaviour>().Where(m => m.awoken && m.enabled).ToList())
                        Send(mb, "OnDisable");
                    foreach (var child in g.transform.children.ToList().Where(c => c.gameObject.activeSelf))
                        Deactivate(child.gameObject);
                }
                Deactivate(go);
                foreach (var c in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy))
                    c.stopped = true;
            }
        }

        /// <summary>A copy of the whole hierarchy; it keeps the original's local place unless told otherwise.</summary>
        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? at)
            where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = Shell(source, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component).ToList())
                CopyFields(from, to, from.GetType(), map);
            copy.name = source.name + "(Clone)";
            copy.activeSelfValue = false;
            copy.transform.SetParent(parent, worldPositionStays);
            if (at is var (position, rotation))
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject Shell(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.activeSelfValue = source.activeSelf;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => c != source.transform))
                map[c] = AddRaw(copy, c.GetType());
            foreach (var child in source.transform.children)
            {
                var childCopy = Shell(child.gameObject, map);
                childCopy.activeSelfValue = false;
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.activeSelfValue = child.gameObject.activeSelf;
            }
            return copy;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                              BindingFlags.DeclaredOnly).Where(Serialized))
                    yield return f;
        }

        static readonly object Skip = new object();

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(type))
            {
                var v = CopyValue(f.GetValue(from), map);
                if (v != Skip)
                    f.SetValue(to, v);
            }
        }

        /// <summary>References inside the copied hierarchy point at the copy's counterparts.</summary>
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e:
                    return e.CloneWith(t => t is Object o && map.TryGetValue(o, out var mt) ? mt : t);
                case string or ValueType:
                    return v;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType()!, a.Length);
                    for (var i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list)
                        copy.Add(CopyValue(item, map));
                    return copy;
            }
            if (!v.GetType().IsSerializable)
                return Skip;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, clone, v.GetType(), map);
            return clone;
        }

        /// <summary>Serialized lists, arrays and events start empty rather than null, as the engine makes them.</summary>
        internal static void InitSerializedFields(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()).Where(f => f.GetValue(c) == null))
            {
                if (f.FieldType.IsArray)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType()!, 0));
                else if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) ||
                         typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static void Destroy(Object obj) => toDestroy.Add(obj);

        /// <summary>OnDisable, then OnDestroy, children included.</summary>
        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is Component c and not Transform)
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.isActiveAndEnabled)
                        Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.activeInHierarchy)
            {
                go.SetActive(false);
            }
            var all = Walk(go.transform).ToList();
            foreach (var mb in all.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken).ToList())
                Send(mb, "OnDestroy");
            go.transform.SetParent(null, false);
            roots.Remove(go.transform);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var comp in g.components)
                    comp.destroyed = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because {owner.name} is inactive");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            if (Step(c))
                coroutines.Add(c);
            return c;
        }

        /// <summary>Runs to the next yield: null resumes next frame, WaitForSeconds after that much game time.</summary>
        static bool Step(Coroutine c)
        {
            var more = false;
            Call(() => more = c.routine.MoveNext());
            if (!more || c.stopped || !c.owner.gameObject.activeInHierarchy)
                return false;
            c.resumeFrame = frameCount + 1;
            // Only WaitForSeconds delays by time; any other yielded value, a yielded Coroutine
            // included, resumes on the next frame, unlike Unity, which waits for a yielded
            // coroutine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.timeAsDouble + w.seconds : 0;
            return true;
        }

        /// <summary>Sends a message to each started behaviour still active and enabled when reached.</summary>
        static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToList().Where(b => b.started && !b.destroyed && b.isActiveAndEnabled))
                Send(mb, message);
        }

        internal static void RunFrame()
        {
            frameCount++;
            var dt = PlayerLoop.FrameTime * Time.timeScale;
            Time.timeAsDouble += dt;

            foreach (var mb in pendingStarts.ToList())
            {
                if (mb.destroyed)
                    pendingStarts.Remove(mb);
                else if (mb.isActiveAndEnabled)
                {
                    pendingStarts.Remove(mb);
                    mb.started = true;
                    Send(mb, "Start");
                }
            }

            _fixedAcc += dt;
            Time.deltaTime = Time.fixedDeltaTime;
            while (_fixedAcc >= Time.fixedDeltaTime - 1e-7)
            {
                _fixedAcc -= Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }

            Time.deltaTime = dt;
            SendAll("Update");

            foreach (var inv in invokes.Where(i => i.time <= Time.timeAsDouble + 1e-9).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner)
                    Send(inv.owner, inv.method);
            }

            foreach (var c in coroutines.ToList())
                if (!c.stopped && c.resumeFrame <= frameCount && c.resumeTime <= Time.timeAsDouble + 1e-9)
                    c.stopped = !Step(c);
            coroutines.RemoveAll(c => c.stopped);

            SendAll("LateUpdate");

            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToList();
                toDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
        }
    }
}
