/*
 * Hands out NHibernate sessions, with or without a type argument; the tests obtain one through
 * SessionLocator.
 */
using NHibernate;

namespace NhibernateTools.Providers
{
    public interface ISessionProvider
    {
        ISession GetSession<T>();
        ISession GetSession();
    }
}
