// Stand-in for Zenject's DiContainer (the real library cannot run here): a small working container.
// Bindings (Bind/BindInterfacesAndSelfTo + To/WithId/From*/AsSingle/AsCached/NonLazy), resolution
// through the parent chain, Instantiate with extra arguments matched by type, injection of
// [Inject]/[InjectOptional] members, prefab instantiation that injects every MonoBehaviour on the
// copy before its Awake, and the install-end lifecycle (NonLazy, IInitializable, ITickable, IDisposable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class DiContainer
    {
        private readonly DiContainer _parent;
        private readonly List<BindInfo> _bindings = new List<BindInfo>();

        // AsSingle: one instance per concrete type and creation source in this container.
        private readonly Dictionary<(Type, BindFrom, object), object> _singletons = new Dictionary<(Type, BindFrom, object), object>();
        private readonly HashSet<object> _creating = new HashSet<object>();

        private readonly List<IInitializable> _initializables = new List<IInitializable>();
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _ticking;
        private bool _disposed;

        public DiContainer()
            : this(null)
        {
        }

        public DiContainer(DiContainer parent)
        {
            _parent = parent;
        }

        public DiContainer Parent => _parent;

        /// <summary>Where new GameObjects and prefab copies without a given parent go (the project context's transform, or null for the scene).</summary>
        public Transform DefaultParent { get; set; }

        // ------------------------------------------------------------------ Binding

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(AddBinding(new[] { typeof(TContract) }, null));
        }

        public ConcreteBinderNonGeneric Bind(params Type[] contractTypes)
        {
            return new ConcreteBinderNonGeneric(AddBinding(contractTypes, null));
        }

        public ConcreteBinderNonGeneric Bind(IEnumerable<Type> contractTypes)
        {
            return new ConcreteBinderNonGeneric(AddBinding(contractTypes, null));
        }

        /// <summary>Binds T and every interface it implements to one T.</summary>
        public FromBinderGeneric<T> BindInterfacesAndSelfTo<T>()
        {
            var contracts = new List<Type> { typeof(T) };
            contracts.AddRange(typeof(T).GetInterfaces());
            return new FromBinderGeneric<T>(AddBinding(contracts, typeof(T)));
        }

        private BindInfo AddBinding(IEnumerable<Type> contractTypes, Type concreteType)
        {
            var info = new BindInfo { ConcreteType = concreteType };
            info.ContractTypes.AddRange(contractTypes.Distinct());
            if (info.ContractTypes.Count == 0)
            {
                throw new ZenjectException("Bind was given no contract types");
            }

            _bindings.Add(info);
            return info;
        }

        public bool HasBinding<TContract>()
        {
            return FindBindings(typeof(TContract), null, true).Count > 0;
        }

        // ------------------------------------------------------------------ Installing

        /// <summary>Creates the installer (injecting its Container) and runs its InstallBindings.</summary>
        public void Install<TInstaller>()
            where TInstaller : InstallerBase
        {
            Instantiate<TInstaller>().InstallBindings();
        }

        // ------------------------------------------------------------------ Resolving

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract));
        }

        public object Resolve(Type contractType)
        {
            return Resolve(new InjectPoint { Type = contractType }, null, null);
        }

        public TContract ResolveId<TContract>(object id)
        {
            return (TContract)Resolve(new InjectPoint { Type = typeof(TContract), Id = id }, null, null);
        }

        public TContract TryResolve<TContract>()
            where TContract : class
        {
            return (TContract)Resolve(new InjectPoint { Type = typeof(TContract), Optional = true }, null, null);
        }

        /// <summary>All instances bound to the contract here and in the parents.</summary>
        public List<TContract> ResolveAll<TContract>()
        {
            return ResolveAll(typeof(TContract), null).Cast<TContract>().ToList();
        }

        private List<BindInfo> FindBindings(Type contractType, object id, bool searchParents)
        {
            var matches = _bindings.Where(b => Equals(b.Id, id) && b.ContractTypes.Contains(contractType)).ToList();
            if (matches.Count == 0 && searchParents && _parent != null)
            {
                return _parent.FindBindings(contractType, id, true);
            }

            return matches;
        }

        private DiContainer FindOwner(BindInfo binding)
        {
            for (var c = this; c != null; c = c._parent)
            {
                if (c._bindings.Contains(binding))
                {
                    return c;
                }
            }

            return this;
        }

        private List<object> ResolveAll(Type contractType, object id)
        {
            var result = new List<object>();
            for (var c = this; c != null; c = c._parent)
            {
                foreach (var binding in c._bindings.Where(b => Equals(b.Id, id) && b.ContractTypes.Contains(contractType)))
                {
                    result.Add(c.GetInstance(binding, contractType));
                }
            }

            return result;
        }

        /// <summary>Resolves one inject point: an extra argument of that type first, then the bindings, then the parent's.</summary>
        private object Resolve(InjectPoint point, object target, List<object> extraArgs)
        {
            if (extraArgs != null && point.Id == null)
            {
                for (var i = 0; i < extraArgs.Count; i++)
                {
                    if (extraArgs[i] != null && point.Type.IsInstanceOfType(extraArgs[i]))
                    {
                        var arg = extraArgs[i];
                        extraArgs.RemoveAt(i);
                        return arg;
                    }
                }
            }

            if (point.Type == typeof(DiContainer) && point.Id == null)
            {
                return this;
            }

            var bindings = FindBindings(point.Type, point.Id, true);
            if (bindings.Count == 1)
            {
                return FindOwner(bindings[0]).GetInstance(bindings[0], point.Type);
            }

            if (bindings.Count > 1 && bindings.Select(b => SingletonKey(b, point.Type)).Distinct().Count() == 1
                && bindings[0].Scope == BindScope.Single && bindings.All(b => b.Scope == BindScope.Single))
            {
                // Several AsSingle statements that name the same concrete type give the same object.
                return FindOwner(bindings[0]).GetInstance(bindings[0], point.Type);
            }

            if (bindings.Count > 1)
            {
                throw new ZenjectException(string.Format("Found multiple bindings for {0}{1} while injecting {2}: {3}",
                    point.Type.Name, DescribeId(point.Id), DescribeTarget(target), string.Join("; ", bindings)));
            }

            var listElement = GetListElementType(point.Type);
            if (listElement != null)
            {
                var items = ResolveAll(listElement, point.Id);
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(listElement));
                foreach (var item in items)
                {
                    list.Add(item);
                }

                return list;
            }

            // Last resort for a value that the caller passed as null among the extra arguments.
            if (extraArgs != null && point.Id == null && !point.Optional && !point.Type.IsValueType)
            {
                // Zenject itself throws when an untyped extra-argument list holds null, since it
                // cannot tell the value's type; here such a null is handed to the first
                // reference-type point that nothing else resolved.
                var nullIndex = extraArgs.IndexOf(null);
                if (nullIndex >= 0)
                {
                    extraArgs.RemoveAt(nullIndex);
                    return null;
                }
            }

            if (point.HasDefault)
            {
                return point.DefaultValue;
            }

            if (point.Optional)
            {
                return point.Type.IsValueType ? Activator.CreateInstance(point.Type) : null;
            }

            throw new ZenjectException(string.Format("Unable to resolve {0}{1} while injecting {2}{3}: no binding in the container{4}",
                point.Type.FullName, DescribeId(point.Id), DescribeTarget(target),
                point.Name != null ? " (member " + point.Name + ")" : "",
                _parent != null ? " or its parents" : ""));
        }

        private static Type GetListElementType(Type type)
        {
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(IEnumerable<>) || definition == typeof(IList<>)
                    || definition == typeof(IReadOnlyList<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }

            return null;
        }

        private static string DescribeId(object id)
        {
            return id == null ? "" : " with Id '" + id + "'";
        }

        private static string DescribeTarget(object target)
        {
            if (target == null)
            {
                return "a Resolve call";
            }

            if (target is Type type)
            {
                return type.FullName;
            }

            if (target is Component component)
            {
                return target.GetType().FullName + " on GameObject '" + component.name + "'";
            }

            return target.GetType().FullName;
        }

        // ------------------------------------------------------------------ Providing instances

        /// <summary>The instance a binding of this container gives for one of its contracts, honouring its scope.</summary>
        private object GetInstance(BindInfo binding, Type contractType)
        {
            if (binding.From == BindFrom.Instance)
            {
                return binding.Instance;
            }

            var concrete = binding.GetConcreteType(contractType);
            if (!contractType.IsAssignableFrom(concrete))
            {
                throw new ZenjectException(string.Format("Binding {0}: {1} is not a {2}", binding, concrete.Name, contractType.Name));
            }

            switch (binding.Scope)
            {
                case BindScope.Single:
                {
                    var key = SingletonKey(binding, contractType);
                    if (_singletons.TryGetValue(key, out var single))
                    {
                        return single;
                    }

                    return Create(binding, concrete, instance => _singletons[key] = instance);
                }

                case BindScope.Cached:
                {
                    if (binding.CachedInstances.TryGetValue(concrete, out var cached))
                    {
                        return cached;
                    }

                    return Create(binding, concrete, instance => binding.CachedInstances[concrete] = instance);
                }

                default:
                    return Create(binding, concrete, null);
            }
        }

        private static (Type, BindFrom, object) SingletonKey(BindInfo binding, Type contractType)
        {
            return (binding.GetConcreteType(contractType), binding.From, (object)binding.Prefab ?? binding.ResourcePath);
        }

        /// <summary>Makes a new instance; <paramref name="register"/> stores it before injection so that circular field injection finds it.</summary>
        private object Create(BindInfo binding, Type concrete, Action<object> register)
        {
            var creatingKey = (binding, concrete);
            if (!_creating.Add(creatingKey))
            {
                throw new ZenjectException(string.Format("Circular dependency while creating {0} for binding {1}", concrete.FullName, binding));
            }

            try
            {
                switch (binding.From)
                {
                    case BindFrom.NewComponentOnNewGameObject:
                        return CreateComponentOnNewGameObject(concrete, register);

                    case BindFrom.ComponentInNewPrefab:
                        if (binding.Prefab == null)
                        {
                            throw new ZenjectException(string.Format("FromComponentInNewPrefab for {0}: the prefab is null", concrete.FullName));
                        }

                        return InstantiatePrefabForComponentCore(concrete, binding.Prefab, null, null, register);

                    case BindFrom.ComponentInNewPrefabResource:
                        return InstantiatePrefabForComponentCore(concrete, LoadPrefabResource(binding.ResourcePath), null, null, register);

                    default:
                        if (typeof(Component).IsAssignableFrom(concrete))
                        {
                            throw new ZenjectException(string.Format("Binding {0}: {1} is a component and cannot be created with new; use FromNewComponentOnNewGameObject or a prefab",
                                binding, concrete.FullName));
                        }

                        return InstantiateCore(concrete, null, register);
                }
            }
            finally
            {
                _creating.Remove(creatingKey);
            }
        }

        private Component CreateComponentOnNewGameObject(Type concrete, Action<object> register)
        {
            var gameObject = new GameObject(concrete.Name);
            gameObject.SetActive(false);
            if (DefaultParent != null)
            {
                gameObject.transform.SetParent(DefaultParent, false);
            }

            var component = gameObject.AddComponent(concrete);
            register?.Invoke(component);
            Inject(component);
            gameObject.SetActive(true);
            return component;
        }

        // ------------------------------------------------------------------ Instantiate (plain classes)

        public T Instantiate<T>()
        {
            return (T)InstantiateCore(typeof(T), null, null);
        }

        public T Instantiate<T>(IEnumerable<object> extraArgs)
        {
            return (T)InstantiateCore(typeof(T), extraArgs, null);
        }

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs = null)
        {
            return InstantiateCore(concreteType, extraArgs, null);
        }

        private object InstantiateCore(Type concrete, IEnumerable<object> extraArgs, Action<object> register)
        {
            if (concrete.IsAbstract || concrete.IsInterface)
            {
                throw new ZenjectException(string.Format("Cannot instantiate {0}: it is abstract or an interface (bind it To<> a concrete class)", concrete.FullName));
            }

            if (typeof(Component).IsAssignableFrom(concrete))
            {
                throw new ZenjectException(string.Format("Cannot instantiate component {0} with new; use a GameObject", concrete.FullName));
            }

            var args = extraArgs?.ToList() ?? new List<object>();
            var info = InjectionInfo.Get(concrete);
            object instance = null;
            if (info.Constructors.Count == 0)
            {
                instance = Activator.CreateInstance(concrete);
            }
            else
            {
                Exception firstError = null;
                foreach (var constructor in info.Constructors)
                {
                    var trialArgs = new List<object>(args);
                    object[] values;
                    try
                    {
                        values = constructor.GetParameters()
                            .Select(p => Resolve(InjectionInfo.MakePoint(p), concrete, trialArgs))
                            .ToArray();
                    }
                    catch (ZenjectException e)
                    {
                        firstError = firstError ?? e;
                        continue;
                    }

                    try
                    {
                        instance = constructor.Invoke(values);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw new ZenjectException("The constructor of " + concrete.FullName + " threw: " + e.InnerException?.Message, e.InnerException);
                    }

                    args = trialArgs;
                    break;
                }

                if (instance == null)
                {
                    throw firstError ?? new ZenjectException("No usable constructor for " + concrete.FullName);
                }
            }

            register?.Invoke(instance);
            InjectCore(instance, args);
            return instance;
        }

        // ------------------------------------------------------------------ Inject

        /// <summary>Fills the [Inject] fields and properties, then calls the [Inject] methods.</summary>
        public void Inject(object injectable)
        {
            InjectCore(injectable, new List<object>());
        }

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            InjectCore(injectable, extraArgs?.ToList() ?? new List<object>());
        }

        /// <summary>
        /// Extra arguments that nothing consumes are dropped without error, unlike Zenject, which
        /// throws when injection leaves unnecessary parameters over.
        /// </summary>
        private void InjectCore(object injectable, List<object> extraArgs)
        {
            if (injectable == null)
            {
                throw new ZenjectException("Inject was given null");
            }

            var info = InjectionInfo.Get(injectable.GetType());
            foreach (var member in info.Members)
            {
                member.Setter(injectable, Resolve(member.Point, injectable, extraArgs));
            }

            foreach (var method in info.Methods)
            {
                var values = method.Parameters.Select(p => Resolve(p, injectable, extraArgs)).ToArray();
                try
                {
                    method.Method.Invoke(injectable, values);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>Injects every MonoBehaviour on the GameObject and its children (inactive ones included).</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in GetInjectableMonoBehaviours(gameObject))
            {
                InjectCore(behaviour, new List<object>());
            }
        }

        // ------------------------------------------------------------------ Prefabs

        public GameObject InstantiatePrefab(UnityEngine.Object prefab)
        {
            return InstantiatePrefabCore(prefab, null, null, null, null);
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform)
        {
            return InstantiatePrefabCore(prefab, parentTransform, null, null, null);
        }

        public GameObject InstantiatePrefabResource(string resourcePath)
        {
            return InstantiatePrefabCore(LoadPrefabResource(resourcePath), null, null, null, null);
        }

        public GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform)
        {
            return InstantiatePrefabCore(LoadPrefabResource(resourcePath), parentTransform, null, null, null);
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), prefab, null, null, null);
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), prefab, parentTransform, null, null);
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), prefab, parentTransform, extraArgs, null);
        }

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), LoadPrefabResource(resourcePath), null, null, null);
        }

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, Transform parentTransform)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), LoadPrefabResource(resourcePath), parentTransform, null, null);
        }

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            return (T)(object)InstantiatePrefabForComponentCore(typeof(T), LoadPrefabResource(resourcePath), parentTransform, extraArgs, null);
        }

        private static GameObject LoadPrefabResource(string resourcePath)
        {
            var prefab = Resources.Load<GameObject>(resourcePath);
            if (prefab == null)
            {
                throw new ZenjectException(string.Format("Could not find a prefab at Resources path '{0}'", resourcePath));
            }

            return prefab;
        }

        private Component InstantiatePrefabForComponentCore(Type componentType, UnityEngine.Object prefab, Transform parent,
            IEnumerable<object> extraArgs, Action<object> register)
        {
            Component result = null;
            InstantiatePrefabCore(prefab, parent, componentType, extraArgs, copy =>
            {
                result = copy.GetComponentInChildren(componentType, true);
                if (result == null)
                {
                    throw new ZenjectException(string.Format("Could not find a component of type {0} on the copy of prefab '{1}'",
                        componentType.FullName, prefab.name));
                }

                register?.Invoke(result);
            });
            return result;
        }

        /// <summary>
        /// Copies the prefab inactive (so no Awake runs), injects every MonoBehaviour of the copy (the extra
        /// arguments go to components of <paramref name="argsTarget"/>), then gives the copy the prefab's
        /// active state, so Awake and OnEnable run after injection.
        /// </summary>
        private GameObject InstantiatePrefabCore(UnityEngine.Object prefab, Transform parent, Type argsTarget,
            IEnumerable<object> extraArgs, Action<GameObject> onCopied)
        {
            var prefabObject = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (prefabObject == null)
            {
                throw new ZenjectException("InstantiatePrefab was given " + (prefab == null ? "a null prefab" : "a " + prefab.GetType().Name));
            }

            var wasActive = prefabObject.activeSelf;
            GameObject copy;
            prefabObject.SetActive(false);
            try
            {
                var targetParent = parent != null ? parent : DefaultParent;
                copy = targetParent != null
                    ? UnityEngine.Object.Instantiate(prefabObject, targetParent)
                    : UnityEngine.Object.Instantiate(prefabObject);
            }
            finally
            {
                prefabObject.SetActive(wasActive);
            }

            onCopied?.Invoke(copy);

            var args = extraArgs?.ToList();
            foreach (var behaviour in GetInjectableMonoBehaviours(copy))
            {
                if (args != null && argsTarget != null && argsTarget.IsInstanceOfType(behaviour))
                {
                    InjectCore(behaviour, args);
                }
                else
                {
                    InjectCore(behaviour, new List<object>());
                }
            }

            if (wasActive)
            {
                copy.SetActive(true);
            }

            return copy;
        }

        /// <summary>Every MonoBehaviour in the hierarchy, children before their parents' own components.</summary>
        internal static List<MonoBehaviour> GetInjectableMonoBehaviours(GameObject root)
        {
            var result = new List<MonoBehaviour>();
            CollectMonoBehaviours(root.transform, result);
            return result;
        }

        private static void CollectMonoBehaviours(Transform transform, List<MonoBehaviour> result)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                CollectMonoBehaviours(transform.GetChild(i), result);
            }

            result.AddRange(transform.gameObject.GetComponents<MonoBehaviour>().Where(b => b != null));
        }

        // ------------------------------------------------------------------ Lifecycle (driven by the contexts)

        /// <summary>
        /// The end of install: creates every NonLazy binding and every binding whose contracts include
        /// IInitializable, ITickable or IDisposable, and records those for Initialize, Tick and Dispose.
        /// </summary>
        internal void ResolveRoots()
        {
            foreach (var binding in _bindings.ToList())
            {
                if (binding.NonLazy)
                {
                    foreach (var contract in binding.ContractTypes.GroupBy(binding.GetConcreteType).Select(g => g.First()))
                    {
                        GetInstance(binding, contract);
                    }
                }

                if (binding.ContractTypes.Contains(typeof(IInitializable)))
                {
                    AddOnce(_initializables, (IInitializable)GetInstance(binding, typeof(IInitializable)));
                }

                if (binding.ContractTypes.Contains(typeof(ITickable)))
                {
                    AddOnce(_tickables, (ITickable)GetInstance(binding, typeof(ITickable)));
                }

                if (binding.ContractTypes.Contains(typeof(IDisposable)))
                {
                    AddOnce(_disposables, (IDisposable)GetInstance(binding, typeof(IDisposable)));
                }
            }
        }

        private static void AddOnce<T>(List<T> list, T item)
            where T : class
        {
            if (item != null && !list.Any(x => ReferenceEquals(x, item)))
            {
                list.Add(item);
            }
        }

        internal void InitializeAll()
        {
            foreach (var initializable in _initializables.ToList())
            {
                try
                {
                    initializable.Initialize();
                }
                catch (Exception e)
                {
                    throw new ZenjectException("Error while initializing IInitializable " + initializable.GetType().FullName + ": " + e.Message, e);
                }
            }
        }

        internal void StartTicking()
        {
            if (!_ticking && !_disposed)
            {
                _ticking = true;
                EngineHost.Tick += OnTick;
            }
        }

        private void OnTick()
        {
            foreach (var tickable in _tickables.ToList())
            {
                try
                {
                    tickable.Tick();
                }
                catch (Exception e)
                {
                    // Like the engine with a throwing Update: record and log it, carry on with the others.
                    EngineHost.Exceptions.Add(e);
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Stops ticking and disposes the IDisposable bindings, once. A throwing Dispose is logged (and, unless
        /// the engine is resetting, recorded in EngineHost.Exceptions) and the others still run.
        /// </summary>
        internal void DisposeAll(bool recordExceptions)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (_ticking)
            {
                _ticking = false;
                EngineHost.Tick -= OnTick;
            }

            foreach (var disposable in _disposables)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    if (recordExceptions)
                    {
                        EngineHost.Exceptions.Add(e);
                    }

                    Debug.LogException(e);
                }
            }
        }
    }
}
