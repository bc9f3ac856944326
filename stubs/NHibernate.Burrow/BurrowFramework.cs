// Stand-in for NHibernate.Burrow, which no registry serves: a workspace of NHibernate sessions per thread.
using NHibernate.Cfg;
using System;
using System.Collections.Generic;

namespace NHibernate.Burrow
{
    public class BurrowFramework
    {
        private static readonly ISessionFactory factory = new Configuration().Configure().BuildSessionFactory();

        [ThreadStatic]
        private static Dictionary<string, ISession> workSpace;

        public bool WorkSpaceIsReady
        {
            get { return workSpace != null; }
        }

        public void InitWorkSpace()
        {
            workSpace = new Dictionary<string, ISession>();
        }

        public ISession GetSession(string persistenceUnitName)
        {
            ISession session;
            if (!workSpace.TryGetValue(persistenceUnitName, out session))
            {
                session = factory.OpenSession();
                workSpace.Add(persistenceUnitName, session);
            }
            return session;
        }

        public void CloseWorkSpace()
        {
            if (workSpace == null)
                return;
            foreach (var session in workSpace.Values)
                session.Close();
            workSpace = null;
        }
    }
}
