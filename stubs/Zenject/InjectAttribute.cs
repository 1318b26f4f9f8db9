// Stand-in for Zenject's injection attributes (the real library cannot run here): [Inject] and
// [InjectOptional] mark the fields, properties, methods and constructors a DiContainer fills.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
        | AttributeTargets.Constructor | AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public abstract class InjectAttributeBase : Attribute
    {
        /// <summary>Matched against the Id given by Bind&lt;T&gt;().WithId(id).</summary>
        public object Id { get; set; }

        /// <summary>A missing binding leaves the member at its default instead of failing.</summary>
        public bool Optional { get; set; }
    }

    public class InjectAttribute : InjectAttributeBase
    {
    }

    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }
}
