// Stand-in for Zenject 5 (Modest Tree): [Inject]/[InjectOptional], InjectContext, IInitializable/ITickable and ZenjectException.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        /// <summary>
        /// Only Id and Optional exist here. Zenject's attribute also has a Source property that
        /// limits which containers are searched.
        /// </summary>
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class InjectContext
    {
        public DiContainer Container { get; set; }
        public object ObjectInstance { get; set; }
    }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
}
