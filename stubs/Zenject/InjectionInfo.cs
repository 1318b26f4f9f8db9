// Stand-in for Zenject's reflection cache (the real library cannot run here): for each type, the
// [Inject]/[InjectOptional] fields, properties and methods (base classes first, private and
// readonly included) and the constructor the container calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>One value to inject: a field, a property or a method/constructor parameter.</summary>
    internal sealed class InjectPoint
    {
        public Type Type;
        public object Id;
        public bool Optional;
        public bool HasDefault;
        public object DefaultValue;
        public string Name;
    }

    internal sealed class InjectMember
    {
        public InjectPoint Point;
        public Action<object, object> Setter;
    }

    internal sealed class InjectMethod
    {
        public MethodInfo Method;
        public InjectPoint[] Parameters;
    }

    internal sealed class InjectionInfo
    {
        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, InjectionInfo> Cache = new Dictionary<Type, InjectionInfo>();

        public readonly List<InjectMember> Members = new List<InjectMember>();
        public readonly List<InjectMethod> Methods = new List<InjectMethod>();

        /// <summary>The [Inject] constructor, or all instance constructors with the most parameters first.</summary>
        public readonly List<ConstructorInfo> Constructors = new List<ConstructorInfo>();

        public static InjectionInfo Get(Type type)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(type, out var info))
                {
                    info = new InjectionInfo(type);
                    Cache[type] = info;
                }

                return info;
            }
        }

        private InjectionInfo(Type type)
        {
            var hierarchy = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }

            foreach (var t in hierarchy)
            {
                foreach (var field in t.GetFields(DeclaredInstance))
                {
                    var attr = field.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null)
                    {
                        continue;
                    }

                    var f = field;
                    Members.Add(new InjectMember
                    {
                        Point = MakePoint(f.FieldType, attr, f.Name),
                        Setter = (target, value) => f.SetValue(target, value)
                    });
                }

                foreach (var property in t.GetProperties(DeclaredInstance))
                {
                    var attr = property.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null)
                    {
                        continue;
                    }

                    Members.Add(new InjectMember
                    {
                        Point = MakePoint(property.PropertyType, attr, property.Name),
                        Setter = MakePropertySetter(t, property)
                    });
                }

                foreach (var method in t.GetMethods(DeclaredInstance))
                {
                    var attr = method.GetCustomAttribute<InjectAttributeBase>(true);
                    if (attr == null)
                    {
                        continue;
                    }

                    Methods.Add(new InjectMethod
                    {
                        Method = method,
                        Parameters = method.GetParameters().Select(MakePoint).ToArray()
                    });
                }
            }

            if (!type.IsAbstract)
            {
                var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var marked = constructors.Where(c => c.GetCustomAttribute<InjectAttributeBase>() != null).ToList();
                Constructors.AddRange(marked.Count > 0
                    ? marked
                    : constructors.Where(c => !c.IsPrivate || constructors.Length == 1)
                        .OrderByDescending(c => c.GetParameters().Length));
            }
        }

        public static InjectPoint MakePoint(ParameterInfo parameter)
        {
            var attr = parameter.GetCustomAttribute<InjectAttributeBase>(true);
            return new InjectPoint
            {
                Type = parameter.ParameterType,
                Id = attr?.Id,
                Optional = attr != null && attr.Optional,
                HasDefault = parameter.HasDefaultValue,
                DefaultValue = parameter.HasDefaultValue ? parameter.DefaultValue : null,
                Name = parameter.Name
            };
        }

        private static InjectPoint MakePoint(Type type, InjectAttributeBase attr, string name)
        {
            return new InjectPoint { Type = type, Id = attr.Id, Optional = attr.Optional, Name = name };
        }

        private static Action<object, object> MakePropertySetter(Type declaringType, PropertyInfo property)
        {
            var setter = property.GetSetMethod(true);
            if (setter != null)
            {
                return (target, value) => setter.Invoke(target, new[] { value });
            }

            // A get-only auto property is written through its compiler-made backing field.
            var backingField = declaringType.GetField("<" + property.Name + ">k__BackingField", DeclaredInstance);
            if (backingField == null)
            {
                throw new ZenjectException(string.Format("[Inject] property {0}.{1} has no setter", declaringType.Name, property.Name));
            }

            return (target, value) => backingField.SetValue(target, value);
        }
    }
}
