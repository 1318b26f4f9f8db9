// Stand-in for Zenject's binding record (the real library cannot run here): what one binding
// statement (Bind...To...From...As...) says, filled in by the binder chain.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal enum BindFrom
    {
        New,
        Instance,
        NewComponentOnNewGameObject,
        ComponentInNewPrefab,
        ComponentInNewPrefabResource
    }

    internal enum BindScope
    {
        Transient,
        Single,
        Cached
    }

    internal sealed class BindInfo
    {
        public readonly List<Type> ContractTypes = new List<Type>();

        /// <summary>Null: each contract is its own concrete type.</summary>
        public Type ConcreteType;

        public object Id;
        public BindFrom From = BindFrom.New;
        public BindScope Scope = BindScope.Transient;
        public bool NonLazy;

        public object Instance;
        public UnityEngine.Object Prefab;
        public string ResourcePath;

        /// <summary>AsCached: one instance per concrete type of this statement.</summary>
        public readonly Dictionary<Type, object> CachedInstances = new Dictionary<Type, object>();

        public Type GetConcreteType(Type contract)
        {
            return ConcreteType ?? contract;
        }

        public override string ToString()
        {
            return string.Join(", ", ContractTypes.ConvertAll(t => t.Name))
                + (ConcreteType != null ? " -> " + ConcreteType.Name : "")
                + (Id != null ? " (Id " + Id + ")" : "");
        }
    }
}
