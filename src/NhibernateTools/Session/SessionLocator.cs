/*
 * One shared registry that maps each type to the last instance registered under exactly that type.
 */
using System;
using System.Collections.Generic;

namespace NhibernateTools.Session
{
    public class SessionLocator
    {
        public static readonly SessionLocator I = new SessionLocator();

        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public void Register<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        public T Get<T>()
        {
            // Throws KeyNotFoundException unless Register was called with this exact T.
            return (T)instances[typeof(T)];
        }
    }
}
