// Stand-in of the Unity engine: the runtime behind the object model (lifecycle messages in engine order,
// coroutines, Invoke, Destroy, Instantiate, scene loading and the filling of serialized fields that a scene file would do).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly object NextFrame = new object();
        private static int lastId;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> behaviours = new List<Component>();
        private static readonly List<Component> pendingStart = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        private static List<Component> deferred;


        internal static readonly List<(string name, Action build, Action filled)> Scenes = new List<(string, Action, Action)>();
        internal static readonly List<AsyncOperation> Loading = new List<AsyncOperation>();
        internal static readonly List<string> Errors = new List<string>();
        internal static string PendingScene;
        internal static string ActiveScene;
        internal static float Clock;
        internal static float DeltaTime = 1f / 60f;
        internal static int FrameCount;
        internal static bool BuildingAssets;

        internal static int NextId() => ++lastId;

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed).ToArray();

        internal static int SceneIndex(string name) => Scenes.FindIndex(s => s.name == name);

        internal static string SceneName(int index) => Scenes[index].name;

        internal static void Report(Exception e)
        {
            Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
            Errors.Add(inner.ToString());
            Console.Error.WriteLine("Exception: " + inner);
        }

        // ---- messages ----

        private static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, InstanceMembers | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = found;
        }

        internal static void CallMessage(object target, string name)
        {
            MethodInfo method = Message(target.GetType(), name);
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static int Order(Type type)
        {
            if (orders.TryGetValue(type, out int order))
                return order;
            CustomAttributeData attribute = type.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType == typeof(DefaultExecutionOrder));
            return orders[type] = attribute == null ? 0 : (int)attribute.ConstructorArguments[0].Value;
        }

        private static IEnumerable<Component> InOrder(IEnumerable<Component> list) => list.OrderBy(c => Order(c.GetType())).ThenBy(c => c.instanceId);

        // ---- components and activation ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            foreach (CustomAttributeData required in type.GetCustomAttributesData().Where(a => a.AttributeType == typeof(RequireComponent)))
                foreach (CustomAttributeTypedArgument argument in required.ConstructorArguments)
                    if (argument.Value is Type requiredType && go.GetComponent(requiredType) == null && !requiredType.IsAbstract)
                        Added(CreateComponent(go, requiredType));
            if ((deferred != null || BuildingAssets) && !IsEngineType(type))
                foreach (Type companion in Companions(type))
                    if (go.GetComponent(companion) == null)
                        Added(CreateComponent(go, companion));
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is Behaviour)
                behaviours.Add(c);
            return c;
        }

        // The components a scene file puts beside a script: those its code takes from its own object with GetComponent<T>() (this.GetComponent).
        private static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>();

        // The components a script takes from the object in one of its fields (this._field.GetComponent<T>()).
        private static readonly Dictionary<FieldInfo, List<Type>> fieldCompanions = new Dictionary<FieldInfo, List<Type>>();

        // The scripts that switch their own object on, and the fields whose object their owner switches on (_field.gameObject.SetActive).
        private static readonly HashSet<Type> selfShown = new HashSet<Type>();
        private static readonly HashSet<FieldInfo> shownFields = new HashSet<FieldInfo>();
        private static readonly HashSet<FieldInfo> templateFields = new HashSet<FieldInfo>();
        private static readonly Dictionary<FieldInfo, SortedDictionary<int, Type>> childFields = new Dictionary<FieldInfo, SortedDictionary<int, Type>>();

        private static void ChildOf(FieldInfo field, int index, Type component)
        {
            if (!childFields.TryGetValue(field, out SortedDictionary<int, Type> children))
                childFields[field] = children = new SortedDictionary<int, Type>();
            if (!children.TryGetValue(index, out Type known) || known == null)
                children[index] = component != null && typeof(Component).IsAssignableFrom(component) && !component.IsAbstract ? component : null;
        }

        private static Type[] Companions(Type type)
        {
            if (companions.TryGetValue(type, out Type[] found))
                return found;
            var list = new List<Type>();
            for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
                foreach (MethodBase method in t.GetMethods(InstanceMembers | BindingFlags.Static | BindingFlags.DeclaredOnly).Cast<MethodBase>()
                    .Concat(t.GetConstructors(InstanceMembers | BindingFlags.DeclaredOnly)))
                {
                    byte[] il = method.GetMethodBody()?.GetILAsByteArray();
                    Type[] typeArguments = t.IsGenericType ? t.GetGenericArguments() : null;
                    var copiedFields = new List<FieldInfo>();
                    var copiedChildren = new List<(int index, Type component)>();
                    var copiedComponents = new List<Type>();
                    for (int i = 1; il != null && i + 4 < il.Length; i++)
                    {
                        if (il[i] != 0x28 && il[i] != 0x6F)
                            continue;
                        try
                        {
                            MethodBase called = t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1), typeArguments, null);
                            if (called.Name == "SetActive" && called.DeclaringType == typeof(GameObject) && il[i - 1] != 0x16)
                                Shown(t, type, il, i, typeArguments);
                            // this._field.GetChild(N), or GetChild(N) on a copy of the field (Instantiate(_field)), with the component taken
                            // from that child: the object in the field holds N + 1 children (a club's picture, an axis label).
                            if (called.Name == "GetChild" && called.DeclaringType == typeof(Transform) && i >= 2 && il[i - 1] >= 0x16 && il[i - 1] <= 0x1E)
                            {
                                Type childComponent = i + 9 < il.Length && (il[i + 5] == 0x28 || il[i + 5] == 0x6F)
                                    && t.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6), typeArguments, null) is MethodInfo next
                                    && next.IsGenericMethod && next.Name == "GetComponent" ? next.GetGenericArguments()[0] : null;
                                if (i >= 7 && il[i - 7] == 0x02 && il[i - 6] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, i - 5), typeArguments, null) is FieldInfo parent)
                                    ChildOf(parent, il[i - 1] - 0x16, childComponent);
                                else
                                    copiedChildren.Add((il[i - 1] - 0x16, childComponent));
                            }
                            // this._field.parent: the object in the field sits in the scene (a template copied beside itself), saved off.
                            if (called.Name == "get_parent" && called.DeclaringType == typeof(Transform) && i >= 6)
                            {
                                int load = il[i - 5] == 0x7B ? i - 6 : i >= 11 && (il[i - 5] == 0x28 || il[i - 5] == 0x6F) && il[i - 10] == 0x7B ? i - 11 : -1;
                                if (load >= 0 && il[load] == 0x02 && t.Module.ResolveField(BitConverter.ToInt32(il, load + 2), typeArguments, null) is FieldInfo template)
                                    templateFields.Add(template);
                            }
                            if (called.Name == "Instantiate" && called.DeclaringType == typeof(Object))
                                for (int k = Math.Max(0, i - 20); k < i - 5; k++)
                                    if (il[k] == 0x02 && il[k + 1] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, k + 2), typeArguments, null) is FieldInfo copied)
                                    {
                                        copiedFields.Add(copied);
                                        break;
                                    }
                            bool inChildren = called.Name == "GetComponentInChildren";
                            Type wanted = called.IsGenericMethod && (called.Name == "GetComponent" || inChildren) && called.GetParameters().Length == 0
                                && (called.DeclaringType == typeof(Component) || called.DeclaringType == typeof(GameObject)) ? called.GetGenericArguments()[0] : null;
                            if (wanted == null || !typeof(Component).IsAssignableFrom(wanted) || wanted.IsAbstract || wanted.IsGenericParameter)
                                continue;
                            // local.GetComponent<T>() on what Instantiate copied from a field: the field's object carries T.
                            if (il[i - 1] >= 0x06 && il[i - 1] <= 0x09 || i >= 2 && il[i - 2] == 0x11
                                || i >= 5 && il[i - 5] == 0x28 && t.Module.ResolveMethod(BitConverter.ToInt32(il, i - 4), typeArguments, null).Name == "Instantiate")
                                copiedComponents.Add(wanted);
                            if (inChildren)
                                continue;
                            if (il[i - 1] == 0x02 && called.DeclaringType == typeof(Component) && wanted != type && !list.Contains(wanted))
                                list.Add(wanted);
                            else if (i >= 6 && il[i - 6] == 0x02 && il[i - 5] == 0x7B
                                && t.Module.ResolveField(BitConverter.ToInt32(il, i - 4), typeArguments, null) is FieldInfo field)
                            {
                                if (!fieldCompanions.TryGetValue(field, out List<Type> wantedByField))
                                    fieldCompanions[field] = wantedByField = new List<Type>();
                                if (!wantedByField.Contains(wanted))
                                    wantedByField.Add(wanted);
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                    foreach (FieldInfo copied in copiedFields)
                    {
                        foreach (var (index, component) in copiedChildren)
                            ChildOf(copied, index, component);
                        if (!fieldCompanions.TryGetValue(copied, out List<Type> wantedByCopy))
                            fieldCompanions[copied] = wantedByCopy = new List<Type>();
                        wantedByCopy.AddRange(copiedComponents.Where(c => !c.IsAssignableFrom(copied.FieldType) && !wantedByCopy.Contains(c)).Distinct());
                    }
                }
            return companions[type] = list.ToArray();
        }

        // From a SetActive call at `at` (its argument not false), back to the object it is called on: this.gameObject or this._field.gameObject.
        private static void Shown(Type t, Type type, byte[] il, int at, Type[] typeArguments)
        {
            for (int k = at - 6; k >= 1 && k >= at - 40; k--)
            {
                if (il[k] != 0x28 && il[k] != 0x6F)
                    continue;
                try
                {
                    if (t.Module.ResolveMethod(BitConverter.ToInt32(il, k + 1), typeArguments, null).Name != "get_gameObject")
                        continue;
                }
                catch (ArgumentException)
                {
                    continue;
                }
                // A field's object switched on by true or by a negated value is saved off; by a plain value (a default tab's toggle), on.
                bool onByTrue = il[at - 1] == 0x17 || at >= 3 && il[at - 3] == 0x16 && il[at - 2] == 0xFE && il[at - 1] == 0x01;
                if (il[k - 1] == 0x02)
                    selfShown.Add(type);
                else if (onByTrue && k >= 6 && il[k - 6] == 0x02 && il[k - 5] == 0x7B && t.Module.ResolveField(BitConverter.ToInt32(il, k - 4), typeArguments, null) is FieldInfo field)
                    shownFields.Add(field);
                return;
            }
        }

        internal static void Added(Component c)
        {
            if (deferred != null)
                deferred.Add(c);
            else if (c.owner.activeInHierarchy)
                Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.destroyed || !c.owner.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                CallMessage(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.live && !c.destroyed && c.owner.activeInHierarchy)
            {
                c.live = true;
                CallMessage(c, "OnEnable");
                if (!c.started && c is MonoBehaviour && !pendingStart.Contains(c))
                    pendingStart.Add(c);
            }
        }

        private static void Sleep(Component c)
        {
            if (!c.live)
                return;
            c.live = false;
            CallMessage(c, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive || deferred != null)
                return;
            if (wasActive)
                Deactivate(go);
            else
                Activate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeFlag && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Sleep(c);
                if (c is MonoBehaviour mb)
                    StopAllCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeFlag)
                    Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.owner == null || !b.owner.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else
                Sleep(b);
        }

        internal static void ChildrenChanged(Transform parent)
        {
            if (parent == null || parent.destroyed)
                return;
            foreach (Component c in parent.gameObject.components.ToArray())
                if (c.awoken)
                    CallMessage(c, "OnTransformChildrenChanged");
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float at) => destroys.Add((obj, at));

        internal static void ProcessDestroys()
        {
            foreach (var entry in destroys.Where(d => d.at <= Clock).ToArray())
            {
                destroys.Remove(entry);
                DestroyNow(entry.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                        Deactivate(go);
                    DestroyTree(go);
                    go.transform.Detach();
                    break;
                case Transform _:
                    break;
                case Component c:
                    Sleep(c);
                    if (c.awoken)
                        CallMessage(c, "OnDestroy");
                    DestroyComponent(c);
                    c.owner.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken)
                    CallMessage(c, "OnDestroy");
                DestroyComponent(c);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            c.destroyed = true;
            behaviours.Remove(c);
            pendingStart.Remove(c);
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb);
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.waitingFor = null;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        co.resumeAt = Clock + wait.seconds;
                        co.waitingFor = wait;
                        return;
                    case Coroutine inner:
                        if (inner.done)
                            continue;
                        co.waitingFor = inner;
                        return;
                    case AsyncOperation operation:
                        if (operation.isDone)
                            continue;
                        co.waitingFor = operation;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForEndOfFrame endOfFrame:
                        co.waitingFor = endOfFrame;
                        co.resumeAt = FrameCount;
                        return;
                    default:
                        co.waitingFor = NextFrame;
                        co.resumeAt = FrameCount;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Clock >= co.resumeAt - 1e-5f;
                case Coroutine inner:
                    return inner.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return !endOfFrame && FrameCount > co.resumeAt;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && Ready(co, endOfFrame))
                    Advance(co);
        }

        // A coroutine waits on outside work (a web request, a query on another thread) while it waits in a WaitUntil or WaitWhile.
        internal static bool WaitingOnOutsideWork() => mainThread.Busy ||
            coroutines.Any(c => !c.done && c.stack.Count > 0 && (c.stack.Peek() is WaitUntil || c.stack.Peek() is WaitWhile));

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
                Finish(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && c.stack.Contains(routine)).ToArray())
                Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray())
                Finish(co);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Clock + delay));

        internal static void CancelInvoke(MonoBehaviour target) => invokes.RemoveAll(i => ReferenceEquals(i.target, target));

        internal static bool IsInvoking(MonoBehaviour target, string method) => invokes.Any(i => ReferenceEquals(i.target, target) && i.method == method);

        private static void RunInvokes()
        {
            foreach (var entry in invokes.Where(i => i.at <= Clock + 1e-5f).ToArray())
            {
                invokes.Remove(entry);
                if (entry.target.isActiveAndEnabled)
                    CallMessage(entry.target, entry.method);
            }
        }

        // ---- frames ----

        // Unity's context on the game's thread: what goes on after an await runs in a frame, after the scripts' Update.
        private sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> posted =
                new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();
            private int running;

            public override void Post(System.Threading.SendOrPostCallback work, object state) => posted.Enqueue((work, state));

            // An async void method runs from its start to its end.
            public override void OperationStarted() => System.Threading.Interlocked.Increment(ref running);

            public override void OperationCompleted() => System.Threading.Interlocked.Decrement(ref running);

            internal bool Busy => running > 0 || !posted.IsEmpty;

            internal void Run()
            {
                for (int count = posted.Count; count > 0 && posted.TryDequeue(out var work); count--)
                {
                    try
                    {
                        work.Item1(work.Item2);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
        }

        private static readonly MainThreadContext mainThread = new MainThreadContext();

        internal static void Step(float dt)
        {
            if (System.Threading.SynchronizationContext.Current != mainThread)
                System.Threading.SynchronizationContext.SetSynchronizationContext(mainThread);
            FrameCount++;
            DeltaTime = dt;
            Clock += dt;
            foreach (AsyncOperation operation in Loading.ToArray())
            {
                operation.progress = 0.9f;
                if (operation.allowSceneActivation && --operation.framesLeft < 0)
                {
                    Loading.Remove(operation);
                    LoadSceneNow(operation.sceneName);
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
            foreach (Component c in InOrder(pendingStart.ToArray()))
            {
                if (c.destroyed || !c.live || c.started)
                    continue;
                c.started = true;
                pendingStart.Remove(c);
                CallMessage(c, "Start");
            }
            RunAll("Update");
            mainThread.Run();
            RunInvokes();
            ResumeCoroutines(false);
            RunAll("LateUpdate");
            // Immediate-mode GUI is drawn each frame.
            RunAll("OnGUI");
            // The cameras render the frame; the scripts on a camera hear of it after.
            foreach (Component c in InOrder(behaviours.Where(b => b.started && b.live && Message(b.GetType(), "OnPostRender") != null && b.GetComponent<Camera>() != null).ToArray()))
                CallMessage(c, "OnPostRender");
            ResumeCoroutines(true);
            Input.Down.Clear();
            EndCommand();
        }

        internal static void EndCommand()
        {
            ProcessDestroys();
            if (PendingScene != null)
            {
                string scene = PendingScene;
                PendingScene = null;
                LoadSceneNow(scene);
            }
        }

        private static void RunAll(string message)
        {
            foreach (Component c in InOrder(behaviours.Where(b => b.started && b.live && Message(b.GetType(), message) != null).ToArray()))
                if (c.live && !c.destroyed)
                    CallMessage(c, message);
        }

        // ---- scenes ----

        internal static void LoadSceneNow(string name)
        {
            int index = SceneIndex(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && !g.isAsset))
                DestroyNow(go);
            ActiveScene = name;
            deferred = new List<Component>();
            listItems = null;
            madeFor.Clear();
            try
            {
                Scenes[index].build();
                int filled = 0;
                for (; filled < deferred.Count && filled < 20000; filled++)
                    FillFields(deferred[filled]);
                // The values the scene file saved in the objects filled above; what it adds is filled in turn.
                Scenes[index].filled?.Invoke();
                for (; filled < deferred.Count && filled < 20000; filled++)
                    FillFields(deferred[filled]);
            }
            finally
            {
                List<Component> built = deferred;
                deferred = null;
                foreach (Component c in InOrder(built))
                    Wake(c);
            }
        }

        // ---- serialized fields: what a scene file would have filled ----

        private static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        private static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        private static bool IsPrefabName(string name) => name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;

        internal static void FillAsset(object target)
        {
            for (Type t = target.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly).Where(Serialized))
                    if (f.GetValue(target) == null)
                        f.SetValue(target, Make(f.FieldType, f.Name, null, 0));
        }

        private static Component filling;

        // A part made for a screen (a class with a Show that switches it on) is that screen's own: another screen gets its own.
        private static bool IsScreenPart(Type maker) => Companions(maker) != null && selfShown.Contains(maker);

        // The components that are items of a list or array field in the scene (rows, cells): each is its own.
        private static HashSet<Component> listItems;

        private static HashSet<Component> ListItems()
        {
            if (listItems != null)
                return listItems;
            listItems = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            foreach (Component c in deferred.ToArray())
                for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is IEnumerable items && !(items is string) && !(items is Component))
                            foreach (object item in items)
                                if (item is Component member)
                                    listItems.Add(member);
            return listItems;
        }

        // The class of the script whose field each part of the game's own was made for.
        private static readonly Dictionary<Component, Type> madeFor = new Dictionary<Component, Type>(ReferenceEqualityComparer.Instance);

        private static void FillFields(Component c)
        {
            filling = c;
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                FillFields(c, t, c.gameObject, 0);
        }

        private static void FillFields(object target, Type type, GameObject owner, int depth)
        {
            foreach (FieldInfo f in type.GetFields(InstanceMembers | BindingFlags.DeclaredOnly).Where(Serialized))
            {
                if (IsEngineType(type) && !f.IsDefined(typeof(SerializeField), true))
                    continue;
                object value = f.GetValue(target);
                if (!(value is Object o ? o : value != null))
                    f.SetValue(target, value = Make(f.FieldType, f.Name, owner, depth, Companions(type) != null ? f : null));
                else if (depth < 3 && IsPlainSerializable(f.FieldType))
                    FillFields(value, value.GetType(), owner, depth + 1);
                // The components the scripts take from the part, also from a part the scene placed itself.
                GameObject part = value as GameObject ?? (value as Component)?.gameObject;
                if (part != null && !IsEngineType(type) && (Companions(type) != null && fieldCompanions.TryGetValue(f, out List<Type> wanted)))
                    foreach (Type companion in wanted)
                        if (part.GetComponent(companion) == null)
                            part.AddComponent(companion);
            }
        }

        private static bool IsPlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !IsEngineType(t)
            && t.Namespace?.StartsWith("System") != true && t.GetConstructor(Type.EmptyTypes) != null;

        private static object Make(Type type, string name, GameObject owner, int depth, FieldInfo field = null)
        {
            bool template = field != null && templateFields.Contains(field);
            bool asset = owner == null || owner.isAsset || IsPrefabName(name) && !template;
            if (type == typeof(GameObject))
            {
                GameObject made = NewChild(name, owner, asset);
                ChildrenRead(made, field, asset);
                if (template)
                    made.activeFlag = false;
                return made;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A script most often points at a component beside it on its own object.
                Component beside = owner?.components.FirstOrDefault(x => !x.destroyed && type.IsInstanceOfType(x) && !(x is Transform));
                if (beside != null && owner.components.Count(x => type.IsInstanceOfType(x)) == 1 && !ReferenceEquals(beside, filling))
                    return beside;
                if (!asset && !IsEngineType(type) && !typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type))
                {
                    // The scene holds one object of a project class (not a control or graphic of the game's own, which each field has); every field of that class points at it, except that each of
                    // several objects of one class (the rows or cells of a list) has its own parts.
                    Component existing = deferred?.FirstOrDefault(x => !x.destroyed && !x.owner.isAsset && type.IsInstanceOfType(x) && !ReferenceEquals(x, filling)
                        && !(madeFor.TryGetValue(x, out Type maker) && (maker == filling?.GetType() || IsScreenPart(maker) && filling != null && IsScreenPart(filling.GetType())))
                        && !ListItems().Contains(x));
                    if (existing != null)
                        return existing;
                }
                // A graphic in a scene is most often an image.
                if (type == typeof(UnityEngine.UI.Graphic))
                    type = typeof(UnityEngine.UI.Image);
                if (type.IsAbstract)
                    return null;
                GameObject child = NewChild(name, owner, asset);
                if (template)
                    child.activeFlag = false;
                ChildrenRead(child, field, asset);
                if (typeof(Transform).IsAssignableFrom(type))
                    return child.transform;
                // Unity's default controls carry an Image on their root, and a button a Text child for its label.
                if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type) && IsEngineType(type))
                    child.AddComponent<UnityEngine.UI.Image>();
                if (typeof(UnityEngine.UI.Button).IsAssignableFrom(type) && IsEngineType(type))
                    NewChild("Text", child, asset).AddComponent<UnityEngine.UI.Text>();
                // A sub-view that its owner or it itself switches on (gameObject.SetActive) is saved switched off; managers and
                // always-on parts are saved on.
                if (!IsEngineType(type) && !asset && (Companions(type) != null && selfShown.Contains(type) || shownFields.Contains(field)))
                    child.activeFlag = false;
                Component part = child.AddComponent(type);
                if (filling != null)
                    madeFor[part] = filling.GetType();
                return part;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return type.IsAbstract ? null : Resources.FindAssetOf(type) ?? ScriptableObject.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
                return type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null ? null : Named((Object)Activator.CreateInstance(type), name);
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract || type == typeof(AnimationCurve))
                return Activator.CreateInstance(type);
            if (depth < 3 && IsPlainSerializable(type))
            {
                object value = Activator.CreateInstance(type);
                FillFields(value, type, owner, depth + 1);
                return value;
            }
            return null;
        }

        // The children that the scripts read from the object in this field with GetChild(N), with the components they take.
        private static void ChildrenRead(GameObject made, FieldInfo field, bool asset)
        {
            if (field == null || !childFields.TryGetValue(field, out SortedDictionary<int, Type> children))
                return;
            for (int i = 0; i <= children.Keys.Max(); i++)
            {
                GameObject child = NewChild(i.ToString(), made, asset);
                if (children.TryGetValue(i, out Type component) && component != null)
                    child.AddComponent(component);
            }
        }

        private static Object Named(Object o, string name)
        {
            o.name = name;
            return o;
        }

        private static GameObject NewChild(string name, GameObject owner, bool asset)
        {
            bool was = BuildingAssets;
            BuildingAssets = asset && (owner == null || owner.isAsset || IsPrefabName(name));
            try
            {
                var child = new GameObject(name);
                if (owner != null && (!BuildingAssets || owner.isAsset))
                    child.transform.SetParent(owner.transform, false);
                return child;
            }
            finally
            {
                BuildingAssets = was;
            }
        }

        // ---- prefabs in Resources: {"components": ["TypeName", ...], "layer": "name", "textures": {"_MainTex": "resource"},
        // "children": {"name": {...}}} (textures: of the object's renderer's material); serialized fields filled as in a scene,
        // a field named after a child with that child ----

        internal static GameObject BuildPrefab(string name, string json)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try
            {
                using (var document = System.Text.Json.JsonDocument.Parse(json))
                {
                    GameObject root = BuildPrefabObject(name, document.RootElement, null);
                    // A field named after a child the prefab lists is that child (with the field's component).
                    foreach (Component c in root.GetComponentsInChildren<Component>(true))
                        for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                            foreach (FieldInfo f in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly).Where(Serialized))
                                if (f.GetValue(c) == null && c.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == f.Name) is Transform part)
                                    f.SetValue(c, f.FieldType == typeof(GameObject) ? part.gameObject : part.GetComponent(f.FieldType) ?? part.gameObject.AddComponent(f.FieldType));
                    var filled = new HashSet<Component>();
                    for (bool more = true; more;)
                    {
                        more = false;
                        foreach (Component c in root.GetComponentsInChildren<Component>(true).Where(filled.Add).ToArray())
                        {
                            FillFields(c);
                            more = true;
                        }
                    }
                    return root;
                }
            }
            finally
            {
                BuildingAssets = was;
            }
        }

        private static GameObject BuildPrefabObject(string name, System.Text.Json.JsonElement spec, Transform parent)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (spec.TryGetProperty("components", out var components))
                foreach (var typeName in components.EnumerateArray())
                    go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.GetString())).First(t => t != null));
            if (spec.TryGetProperty("layer", out var layer))
                go.layer = LayerMask.NameToLayer(layer.GetString());
            if (spec.TryGetProperty("textures", out var textures))
                foreach (var texture in textures.EnumerateObject())
                    go.GetComponent<Renderer>().material.SetTexture(texture.Name, Resources.Load<Texture2D>(texture.Value.GetString()));
            if (spec.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateObject())
                    BuildPrefabObject(child.Name, child.Value, go.transform);
            return go;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var pairs = new List<(Component from, Component to)>();
                GameObject copy = CopyTree(source, map, pairs);
                copy.name = source.name + "(Clone)";
                foreach (var (from, to) in pairs)
                    CopyFields(from, to, map);
                if (parent != null)
                    copy.transform.SetParent(parent, false);
                if (copy.activeInHierarchy)
                    Activate(copy);
                return (Object)map[original];
            }
            Object clone = original.CloneAsset();
            typeof(Object).GetField("instanceId", InstanceMembers).SetValue(clone, NextId());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            bool was = BuildingAssets;
            BuildingAssets = false;
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            BuildingAssets = was;
            go.activeFlag = source.activeFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.sizeDelta = rf.sizeDelta;
                rt.pivot = rf.pivot;
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
            }
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed).ToArray())
            {
                Component made = go.components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.Values.Any(v => ReferenceEquals(v, x)))
                    ?? CreateComponent(go, c.GetType());
                if (made is Behaviour mb)
                    mb.enabledFlag = ((Behaviour)c).enabledFlag;
                map[c] = made;
                pairs.Add((c, made));
            }
            foreach (Transform child in from.children.ToArray())
            {
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // A copy takes what Unity serializes of the game's components (public or [SerializeField] fields, no dictionaries, nothing
        // [NonSerialized]), and the whole state of the engine's own; the rest keep their initializers.
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(Transform) && t != typeof(RectTransform) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly).Where(f => IsEngineType(t) || Serialized(f) && !typeof(IDictionary).IsAssignableFrom(f.FieldType)))
                    f.SetValue(to, Remap(f.GetValue(from), map, 0));
        }

        private static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case Delegate _:
                    return null;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Remap(array.GetValue(i), map, depth), i);
                    return newArray;
            }
            Type type = value.GetType();
            // A UnityEvent field comes out of Instantiate as a new empty event, so listeners set
            // on the original are not carried over, including the persistent ones that Unity
            // serializes and copies with the clone.
            if (value is UnityEngine.Events.UnityEventBase)
                return Activator.CreateInstance(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(Remap(item, map, depth));
                return list;
            }
            if (depth < 3 && type.IsClass && (IsPlainSerializable(type) || IsEngineType(type)))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceMembers | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        // ---- reset between runs of the player in one process (tests) ----

        internal static void Reset()
        {
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null))
                DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Loading.Clear();
            Errors.Clear();
            Input.Down.Clear();
            PendingScene = null;
            ActiveScene = null;
            Clock = 0f;
            FrameCount = 0;
        }
    }
}
