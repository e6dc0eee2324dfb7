// Stand-in for the Ninject dependency injection container, which no package registry here serves.
// Only the members this suite calls: Bind/Rebind<T>().To<TImpl>() or .ToSelf(), Get<T>() and
// Get(Type). Constructor injection is real: an unbound concrete class binds to itself, the public
// constructor with the most parameters that can all be resolved is used, and every Get makes a new
// instance. An unbound interface or abstract class throws ActivationException.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ninject
{
    public interface IKernel
    {
        BindingTo<T> Bind<T>();

        BindingTo<T> Rebind<T>();

        T Get<T>();

        object Get(Type service);
    }

    /// <summary>
    /// The second half of a binding: the type that is made when T is asked for.
    /// </summary>
    public class BindingTo<T>
    {
        private readonly IDictionary<Type, Type> bindings;

        internal BindingTo(IDictionary<Type, Type> bindings)
        {
            this.bindings = bindings;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            bindings[typeof(T)] = typeof(TImplementation);
        }

        public void ToSelf()
        {
            bindings[typeof(T)] = typeof(T);
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message)
            : base(message)
        {
        }
    }

    public class StandardKernel : IKernel
    {
        private readonly IDictionary<Type, Type> bindings = new Dictionary<Type, Type>();

        public BindingTo<T> Bind<T>()
        {
            if (bindings.ContainsKey(typeof(T)))
            {
                throw new ActivationException(string.Format("{0} is bound already; use Rebind.", typeof(T)));
            }
            return new BindingTo<T>(bindings);
        }

        public BindingTo<T> Rebind<T>()
        {
            bindings.Remove(typeof(T));
            return new BindingTo<T>(bindings);
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            return Resolve(service, new Stack<Type>());
        }

        private object Resolve(Type service, Stack<Type> path)
        {
            if (service == null)
            {
                throw new ActivationException("No type was given.");
            }

            Type implementation;
            if (!bindings.TryGetValue(service, out implementation))
            {
                implementation = service;
            }
            if (implementation.IsInterface || implementation.IsAbstract || implementation.IsPrimitive || implementation == typeof(string) || implementation.ContainsGenericParameters)
            {
                throw new ActivationException(string.Format("No binding of {0} is available.", service));
            }
            if (path.Contains(implementation))
            {
                throw new ActivationException(string.Format("{0} depends on itself.", implementation));
            }

            path.Push(implementation);
            try
            {
                foreach (var constructor in implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    object[] arguments;
                    try
                    {
                        arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, path)).ToArray();
                    }
                    catch (ActivationException)
                    {
                        continue;
                    }
                    return constructor.Invoke(arguments);
                }
            }
            finally
            {
                path.Pop();
            }
            throw new ActivationException(string.Format("No constructor of {0} can be resolved.", implementation));
        }
    }
}
