/*
 * Exposes one Castle Windsor container, created once together with the shared instance.
 */
using Castle.Windsor;

namespace Skolplatsen.Common.IoC
{
    public class IoC
    {
        public static readonly IoC Instance = new IoC();

        public IWindsorContainer Container { get; } = new WindsorContainer();
    }
}
