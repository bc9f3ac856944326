// Stand-in for Castle's WCF facility, which no registry serves; no service is declared, so it hosts nothing.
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
