// Stand-in for Zenject's DiContainer: real injection by reflection. Bindings are looked up in this
// container, then its parent; an unscoped binding is transient, AsCached keeps one instance a binding,
// and AsSingle keeps one instance of a concrete type a container, shared by all its AsSingle bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    internal enum Scope { Transient, Cached, Single }

    internal sealed class Binding
    {
        public DiContainer owner;
        public List<Type> contracts;
        public object id;
        public Type concrete;
        public object instance;
        public bool hasInstance, fromResolve, nonLazy;
        public Scope scope;
        public object cached;
        public Type factoryValue;
    }

    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly DiContainer _parent;
        readonly List<Binding> _bindings = new List<Binding>();
        readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        readonly List<object> _pending = new List<object>();
        readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
        }

        // ---- binding ----

        public BindingBuilder Bind<TContract>() => Bind(typeof(TContract));

        public BindingBuilder Bind(params Type[] contracts)
        {
            Binding b = new Binding { owner = this, contracts = contracts.ToList(), concrete = contracts[0] };
            _bindings.Add(b);
            return new BindingBuilder(b);
        }

        /// <summary>The old form of BindInterfacesAndSelfTo: the type and every interface it implements.</summary>
        public BindingBuilder BindAllInterfacesAndSelf<T>() => Bind(new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).ToArray());

        public BindingBuilder BindFactory<TValue, TFactory>() => BindFactory(typeof(TValue), typeof(TFactory));

        public BindingBuilder BindFactory<TParam1, TValue, TFactory>() => BindFactory(typeof(TValue), typeof(TFactory));

        public BindingBuilder BindFactory<TParam1, TParam2, TValue, TFactory>() => BindFactory(typeof(TValue), typeof(TFactory));

        BindingBuilder BindFactory(Type value, Type factory)
        {
            BindingBuilder builder = Bind(factory).AsCached();
            builder.binding.factoryValue = value;
            return builder;
        }

        // ---- resolving ----

        public T Resolve<T>() => (T)Resolve(typeof(T), null, false);

        public T Resolve<T>(object id) => (T)Resolve(typeof(T), id, false);

        public object Resolve(Type contract) => Resolve(contract, null, false);

        internal object Resolve(Type contract, object id, bool optional)
        {
            if (contract == typeof(DiContainer) && id == null) return this;
            for (DiContainer c = this; c != null; c = c._parent)
            {
                List<Binding> matches = c._bindings.Where(b => b.contracts.Contains(contract) && Equals(b.id, id)).ToList();
                if (matches.Count > 1) throw new ZenjectException("Found multiple matches when only one was expected for type '" + contract.Name + "'" + (id != null ? " with id '" + id + "'" : ""));
                if (matches.Count == 1) return c.Instance(matches[0]);
            }
            if (optional) return contract.IsValueType ? Activator.CreateInstance(contract) : null;
            throw new ZenjectException("Unable to resolve '" + contract.Name + "'" + (id != null ? " with id '" + id + "'" : ""));
        }

        /// <summary>Every instance bound to a contract in this container.</summary>
        internal List<T> ResolveLocal<T>() => _bindings.Where(b => b.contracts.Contains(typeof(T))).ToList().Select(b => (T)Instance(b)).Distinct().ToList();

        object Instance(Binding b)
        {
            if (b.hasInstance)
            {
                InjectPending(b.instance);
                return b.instance;
            }
            if (b.fromResolve) return Resolve(b.concrete, null, false);
            switch (b.scope)
            {
                case Scope.Single:
                    if (!_singletons.TryGetValue(b.concrete, out object single))
                        _singletons[b.concrete] = single = Create(b);
                    return single;
                case Scope.Cached:
                    return b.cached ?? (b.cached = Create(b));
                default:
                    return Create(b);
            }
        }

        object Create(Binding b)
        {
            if (b.factoryValue == null) return Instantiate(b.concrete, new object[0]);
            PlaceholderFactoryBase factory = (PlaceholderFactoryBase)Activator.CreateInstance(b.concrete, true);
            factory.container = this;
            factory.concrete = b.factoryValue;
            Inject(factory);
            return factory;
        }

        // ---- creating and injecting ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), new object[0]);

        public object Instantiate(Type type, object[] extraArgs)
        {
            // A component type gets a new GameObject named after the type, whereas Zenject refuses
            // to create MonoBehaviours through Instantiate and points to its prefab and component
            // methods.
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = null;
                Component component = null;
                Engine.Suspended(() =>
                {
                    go = new GameObject(type.Name);
                    component = go.AddComponent(type);
                });
                Inject(component, extraArgs);
                Engine.Awaken(go);
                return component;
            }
            if (type.IsAbstract) throw new ZenjectException("Unable to instantiate abstract type '" + type.Name + "'");
            List<object> args = extraArgs.ToList();
            ConstructorInfo ctor = Constructor(type);
            object created = ctor == null
                ? Activator.CreateInstance(type)
                : ctor.Invoke(ctor.GetParameters().Select(p => Value(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), args, type)).ToArray());
            Inject(created, args.ToArray());
            return created;
        }

        static ConstructorInfo Constructor(Type type)
        {
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(c => !c.IsPrivate || c.IsDefined(typeof(InjectAttribute))).ToArray();
            if (all.Length <= 1) return all.FirstOrDefault();
            return all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? (all.Count(c => c.IsPublic) == 1 ? all.First(c => c.IsPublic) : all.OrderBy(c => c.GetParameters().Length).First());
        }

        object Value(Type type, InjectAttribute inject, List<object> args, Type into)
        {
            object extra = args.FirstOrDefault(type.IsInstanceOfType);
            if (extra != null)
            {
                args.Remove(extra);
                return extra;
            }
            try
            {
                return Resolve(type, inject?.Id, inject?.Optional ?? false);
            }
            catch (ZenjectException e)
            {
                throw new ZenjectException(e.Message + " while injecting into '" + into.Name + "'");
            }
        }

        public void Inject(object target) => Inject(target, new object[0]);

        /// <summary>
        /// Arguments still unused after every member is filled are dropped silently, unlike
        /// Zenject, which throws when extra arguments go unused.
        /// </summary>
        public void Inject(object target, object[] extraArgs)
        {
            _injected.Add(target);
            _pending.Remove(target);
            List<object> args = extraArgs.ToList();
            List<Type> chain = new List<Type>();
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                    if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute inject)
                    {
                        object value = Value(f.FieldType, inject, args, target.GetType());
                        if (value != null || !inject.Optional) f.SetValue(target, value);
                    }
                foreach (PropertyInfo p in t.GetProperties(Members))
                    if (p.GetCustomAttribute<InjectAttribute>() is InjectAttribute inject)
                    {
                        object value = Value(p.PropertyType, inject, args, target.GetType());
                        if (value != null || !inject.Optional) p.SetValue(target, value);
                    }
            }
            foreach (Type t in chain)
                foreach (MethodInfo m in t.GetMethods(Members))
                    if (m.IsDefined(typeof(InjectAttribute)))
                    {
                        object[] values = m.GetParameters().Select(p => Value(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), args, target.GetType())).ToArray();
                        // An exception thrown inside an [Inject] method is logged and injection
                        // goes on, whereas Zenject lets it propagate to the caller.
                        try { m.Invoke(target, values); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
        }

        /// <summary>Injects an object later, when the container is set up, or sooner if it is resolved first.</summary>
        public void QueueForInject(object target)
        {
            if (target != null && !_injected.Contains(target) && !_pending.Contains(target)) _pending.Add(target);
        }

        void InjectPending(object target)
        {
            if (target != null && _pending.Contains(target)) Inject(target);
        }

        /// <summary>Injects what was queued, then creates the NonLazy bindings, as a context does once its installers ran.</summary>
        internal void ResolveRoots()
        {
            while (_pending.Count > 0) Inject(_pending[0]);
            foreach (Binding b in _bindings.Where(b => b.nonLazy).ToList()) Instance(b);
        }

        internal void QueueInstance(Binding b) => QueueForInject(b.instance);

        public GameObject InstantiatePrefab(UnityEngine.Object prefab) => InstantiatePrefab(prefab, null);

        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parent)
        {
            GameObject original = (prefab as GameObject) ?? ((Component)prefab).gameObject;
            return Engine.InstantiateTree(original, parent, clone =>
            {
                foreach (MonoBehaviour b in clone.GetComponentsInChildren<MonoBehaviour>(true)) Inject(b);
            });
        }
    }
}
