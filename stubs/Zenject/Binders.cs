// Stand-in for Zenject's fluent binder classes (the real library cannot run here). The class names
// follow the real hierarchy far enough for every chain in the game to compile:
// Bind<T>() -> ConcreteIdBinderGeneric<T> -> WithId / To / From* / AsSingle / AsCached / NonLazy.
namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly BindInfo BindInfo;

        internal NonLazyBinder(BindInfo bindInfo)
        {
            BindInfo = bindInfo;
        }

        /// <summary>The instance is created at the end of install even if nothing asks for it.</summary>
        public NonLazyBinder NonLazy()
        {
            BindInfo.NonLazy = true;
            return this;
        }
    }

    public class ScopeConcreteIdArgConditionCopyNonLazyBinder : NonLazyBinder
    {
        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        /// <summary>One instance per concrete type in the container, shared by every binding that uses it.</summary>
        public NonLazyBinder AsSingle()
        {
            BindInfo.Scope = BindScope.Single;
            return this;
        }

        /// <summary>One instance for this binding statement.</summary>
        public NonLazyBinder AsCached()
        {
            BindInfo.Scope = BindScope.Cached;
            return this;
        }
    }

    public class FromBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FromBinder(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        /// <summary>Created with its constructor, then injected (the default).</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNew()
        {
            BindInfo.From = BindFrom.New;
            return this;
        }

        /// <summary>A new GameObject named after the type gets the component, which is injected before Awake.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewComponentOnNewGameObject()
        {
            BindInfo.From = BindFrom.NewComponentOnNewGameObject;
            return this;
        }

        /// <summary>The prefab is copied, every MonoBehaviour on the copy is injected, and the component is taken from it.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            BindInfo.From = BindFrom.ComponentInNewPrefab;
            BindInfo.Prefab = prefab;
            return this;
        }

        /// <summary>As FromComponentInNewPrefab, with the prefab from Resources.Load at that path.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefabResource(string resourcePath)
        {
            BindInfo.From = BindFrom.ComponentInNewPrefabResource;
            BindInfo.ResourcePath = resourcePath;
            return this;
        }

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstanceBase(object instance)
        {
            foreach (var contract in BindInfo.ContractTypes)
            {
                if (instance != null && !contract.IsInstanceOfType(instance))
                {
                    throw new ZenjectException(string.Format("FromInstance: {0} is not a {1}", instance.GetType().Name, contract.Name));
                }
            }

            BindInfo.From = BindFrom.Instance;
            BindInfo.Instance = instance;
            return this;
        }
    }

    public class FromBinderGeneric<TContract> : FromBinder
    {
        internal FromBinderGeneric(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        /// <summary>The given object is handed out as it is (not injected again).</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            return FromInstanceBase(instance);
        }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteBinderGeneric(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        public FromBinderGeneric<TConcrete> To<TConcrete>()
            where TConcrete : TContract
        {
            BindInfo.ConcreteType = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(BindInfo);
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        /// <summary>Only [Inject(Id = id)] members receive this binding.</summary>
        public ConcreteBinderGeneric<TContract> WithId(object id)
        {
            BindInfo.Id = id;
            return this;
        }
    }

    public class FromBinderNonGeneric : FromBinder
    {
        internal FromBinderNonGeneric(BindInfo bindInfo)
            : base(bindInfo)
        {
        }
    }

    public class ConcreteBinderNonGeneric : FromBinderNonGeneric
    {
        internal ConcreteBinderNonGeneric(BindInfo bindInfo)
            : base(bindInfo)
        {
        }

        /// <summary>Every contract of the statement is served by TConcrete.</summary>
        public FromBinderNonGeneric To<TConcrete>()
        {
            BindInfo.ConcreteType = typeof(TConcrete);
            return this;
        }
    }
}
