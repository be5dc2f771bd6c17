// Stand-in for Zenject's fluent binding syntax (WithId, To, FromInstance, FromResolve, AsSingle,
// AsCached, AsTransient, NonLazy) and for PlaceholderFactory, whose Create instantiates the bound type
// through the container with the given arguments.
using System;

namespace Zenject
{
    public sealed class BindingBuilder
    {
        internal readonly Binding binding;

        internal BindingBuilder(Binding binding) { this.binding = binding; }

        public BindingBuilder WithId(object id)
        {
            binding.id = id;
            return this;
        }

        public BindingBuilder To<TConcrete>() => To(typeof(TConcrete));

        public BindingBuilder To(Type concrete)
        {
            if (binding.factoryValue != null) binding.factoryValue = concrete;
            else binding.concrete = concrete;
            return this;
        }

        public BindingBuilder FromInstance(object instance)
        {
            binding.instance = instance;
            binding.hasInstance = true;
            binding.owner.QueueInstance(binding);
            return this;
        }

        public BindingBuilder FromResolve()
        {
            binding.fromResolve = true;
            return this;
        }

        public BindingBuilder AsSingle()
        {
            binding.scope = Scope.Single;
            return this;
        }

        public BindingBuilder AsCached()
        {
            binding.scope = Scope.Cached;
            return this;
        }

        public BindingBuilder AsTransient()
        {
            binding.scope = Scope.Transient;
            return this;
        }

        public BindingBuilder NonLazy()
        {
            binding.nonLazy = true;
            return this;
        }
    }

    public abstract class PlaceholderFactoryBase
    {
        internal DiContainer container;
        internal Type concrete;

        /// <summary>
        /// A null argument matches no parameter in the container's type check, so that parameter is
        /// resolved from bindings instead. Zenject passes factory arguments with their declared
        /// types, so a null reaches the parameter.
        /// </summary>
        protected object CreateInternal(params object[] args) => container.Instantiate(concrete, args);
    }

    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase
    {
        public virtual TValue Create() => (TValue)CreateInternal();
    }

    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase
    {
        public virtual TValue Create(TParam1 param1) => (TValue)CreateInternal(param1);
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) => (TValue)CreateInternal(param1, param2);
    }
}
