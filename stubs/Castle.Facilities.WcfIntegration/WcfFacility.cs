// Stand-in for Castle's WCF integration facility, which no package registry serves.
// The container accepts it as a facility; it hosts nothing, as no service component is declared.
using Castle.MicroKernel.Facilities;

namespace Castle.Facilities.WcfIntegration
{
    public class WcfFacility : AbstractFacility
    {
        protected override void Init()
        {
        }
    }
}
