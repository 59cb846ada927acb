/*
 * Provides one process-wide dependency container that maps types to ready instances, factory
 * functions or implementation types, and builds objects on request. Registrations go into separate
 * dictionaries, and Resolve checks them in a fixed order. For the singleton kinds the result is
 * cached in instanceMap, so later calls return the same object. Named registrations live in their
 * own per-type tables and are read only by the named Resolve.
 */
using System;
using System.Collections.Generic;
using Intel.Deployment.Framework;

namespace Intel.Deployment.Unity
{
    public class NoNamedInstance : Exception
    {
        public NoNamedInstance(string name) : base("No named instance of '" + name + "'")
        {}
    }

    public class FactoryInstance<I> : IFactoryInstance
    {
        readonly Func<I> func;
        
        public FactoryInstance(Func<I> func)
        {
            this.func = func;
        }

        /// <summary>
        /// Returns whatever the wrapped function returns, boxed as object; the container casts it
        /// back to the registered type.
        /// </summary>
        public object Create()
        {
            return func();
        }
    }

    class NamedInstances<T> : Dictionary<string, object>, INamedInstances
    {
    }

    public class UnityContainer : IUnityContainer
    {
        /// <summary>
        /// Left at its default false by the constructor, so LogDebug returns immediately unless
        /// this changes.
        /// </summary>
        readonly bool SHOW_DEBUG;

        readonly Dictionary<Type, Type> typeMap = new Dictionary<Type, Type>();
        /// <summary>
        /// Marks typeMap entries made by RegisterInstance&lt;I, T&gt;, whose first resolved object
        /// is then cached as a singleton.
        /// </summary>
        readonly Dictionary<Type, bool> singletonRequest = new Dictionary<Type, bool>();
        readonly Dictionary<Type, object> instanceMap = new Dictionary<Type, object>();
        readonly Dictionary<Type, INamedInstances> namedInstances = new Dictionary<Type, INamedInstances>();
        /// <summary>
        /// Functions in factoryInstances run once and their result is cached; functions in
        /// factories run on every Resolve.
        /// </summary>
        readonly Dictionary<Type, IFactoryInstance> factoryInstances = new Dictionary<Type, IFactoryInstance>();
        readonly Dictionary<Type, IFactoryInstance> factories = new Dictionary<Type, IFactoryInstance>();

        private static readonly UnityContainer _instance = new UnityContainer();
        /// <summary>
        /// The protected constructor keeps callers on this one shared instance, which is created
        /// when the class is first used.
        /// </summary>
        public static IUnityContainer Instance => _instance;

        protected UnityContainer()
        {
        }

        public bool IsRegistered<T>()
        {
            // Only typeMap and instanceMap are checked, so a type registered only through a
            // factory function, only by name, or only as an open generic definition reports false.
            return typeMap.ContainsKey(typeof(T)) || instanceMap.ContainsKey(typeof(T));
        }

        void LogDebug( string message )
        {
            if ( !SHOW_DEBUG )
                return;

            Log.WriteLine(message);
        }

        public void RegisterInstance<I>( Func<I> factory )
        {
            LogDebug(string.Format("Register a factory function for an instance of '{0}'", typeof(I)));
            // The function runs at the first Resolve, not here.
            factoryInstances[typeof(I)] = new FactoryInstance<I>(factory);
        }

        public void RegisterInstance<I, T>()
        {
            LogDebug( string.Format("Register unconstructed instance (via templates) with an interface of '{0}' with provider of '{1}'", typeof(I), typeof(T)) );
            singletonRequest[typeof(I)] = true;
            typeMap[typeof(I)] = typeof(T);
        }

        public void RegisterInstance<T>( T instance )
        {
            LogDebug( string.Format("Register an object of type '{0}'", typeof(T)) );
            instanceMap[typeof(T)] = instance;
        }

        public void RegisterInstance<I>( object instance )
        {
            // instance must not be null, because the debug text calls instance.GetType() before
            // LogDebug checks the flag.
            LogDebug( string.Format("Register an object of type '{0}' with interface of '{1}'", instance.GetType(), typeof(I)) );
            instanceMap[typeof(I)] = instance;
        }

        public void RegisterInstance<I>( string name, object instance )
        {
            LogDebug( string.Format("Register an object of type '{0}' with interface of '{1}' with name '{2}'", instance.GetType(), typeof(I), name) );
            // The per-type name table is created on first use, and reusing a name replaces the
            // earlier object.
            if ( !namedInstances.ContainsKey(typeof(I)) )
            {
                namedInstances[typeof(I)] = new NamedInstances<I>();
                LogDebug("Created a new NamedInstances container");
            }
            namedInstances[typeof(I)][name] = instance;
        }

        public void RegisterType<I>( Func<I> factory )
        {
            LogDebug(string.Format("Register a factory function for '{0}'", typeof(I)));
            factories[typeof(I)] = new FactoryInstance<I>(factory);
        }

        public void RegisterType<I, T>()
        {
            LogDebug( string.Format("Register (via templates) an interface of '{0}' with provider of '{1}'", typeof(I), typeof(T)) );
            typeMap[typeof(I)] = typeof(T);
        }

        public void RegisterType( Type tInterface, Type tClass )
        {
            LogDebug( string.Format("Register an interface of '{0}' with provider of '{1}'", tInterface, tClass) );
            if ( tInterface.IsGenericType )
                LogDebug( string.Format("Generic type definition is '{0}'", tInterface.GetGenericTypeDefinition()) );
            typeMap[tInterface] = tClass;
        }

        public T Resolve<T>()
        {
            LogDebug( string.Format("Resolving interface/object of '{0}'", typeof(T)) );

            // Lookup order is ready instances, once-only factories, per-call factories, mapped
            // types, open generic mappings, and then direct construction.
            if ( instanceMap.ContainsKey (typeof(T)) )
            {
                LogDebug( "Found an existing instance and returning" );
                return (T) instanceMap[typeof(T)];
            }

            if ( factoryInstances.ContainsKey (typeof(T)) )
            {
                LogDebug( string.Format("No instance found for factory instance. Creating a new object of type '{0}' using the factory and storing for later", typeof(T)) );
                var instance = (T)factoryInstances[typeof(T)].Create();
                // Storing the result means the next Resolve<T> returns it from the first branch
                // and the factory is not called again.
                instanceMap[typeof(T)] = instance;
                return instance;
            }
            
            if ( factories.ContainsKey( typeof(T) ) )
            {
                LogDebug( string.Format("Creating a new object of type '{0}' using the factory", typeof(T)) );
                return (T)factories[typeof(T)].Create();
            }

            if ( typeMap.ContainsKey( typeof(T) ) )
            {
                // A mapping from RegisterType<I, T> has no flag and builds a new object every
                // time; the same mapping from RegisterInstance<I, T> is built once and cached.
                if ( singletonRequest.ContainsKey( typeof(T) ) && singletonRequest[typeof(T)] )
                {
                    LogDebug( string.Format("No instance found for a unconstructed singleton. Creating a new object of type '{0}' and storing for later", typeMap[typeof(T)]) );
                    var instance = (T) Activator.CreateInstance (typeMap[typeof(T)]);
                    instanceMap[typeof(T)] = instance;
                    return instance;
                }
                LogDebug( string.Format("No instance found. Creating a new object of type '{0}'", typeMap[typeof(T)]) );
                // Activator.CreateInstance needs a public parameterless constructor on the mapped
                // type.
                return (T) Activator.CreateInstance (typeMap[typeof(T)]);
            }

            if ( typeof(T).IsGenericType && typeMap.ContainsKey( typeof(T).GetGenericTypeDefinition() ) )
            {
                LogDebug( string.Format("This is actually a generic type of '{0}'", typeof(T).GetGenericTypeDefinition()) );
                // E.g. with IList<> mapped to List<>, resolving IList<int> builds a new List<int>.
                // Results from this branch are never cached.
                return (T) Activator.CreateInstance( typeMap[typeof(T).GetGenericTypeDefinition()].MakeGenericType( typeof(T).GetGenericArguments() ) );
            }

            // An unregistered interface cannot be constructed, so null comes back instead of an
            // exception.
            if ( typeof(T).IsInterface )
                return default(T);

            LogDebug( "No registered type found. Attempting to create an instance directly" );

            return (T) Activator.CreateInstance (typeof(T));
        }

        public T Resolve<T>( string name )
        {
            LogDebug( string.Format("Resolving interface/object of '{0}' with name of '{1}'", typeof(T), name) );

            if ( namedInstances.ContainsKey (typeof(T)) )
            {
                // If the type has names but not this one, this indexer throws KeyNotFoundException
                // rather than NoNamedInstance.
                LogDebug( string.Format("Resolving an object of type '{0}'", namedInstances[typeof(T)][name].GetType()) );
                return (T) namedInstances[typeof(T)][name];
            }
            
            // A type with no names at all gives null for an interface and NoNamedInstance for a
            // class.
            if ( typeof(T).IsInterface )
            {
                LogDebug( "No named provider found for interface. Ignoring" );
                return default(T);
            }

            LogDebug( "No named provider found. Blowing up" );
            throw new NoNamedInstance( name );
        }

        public object Resolve( Type t )
        {
            LogDebug( string.Format("Creating requested object of type '{0}'", t) );
            // Ignores every registration and always builds a fresh object of t directly.
            return Activator.CreateInstance(t);
        }
    }
}
