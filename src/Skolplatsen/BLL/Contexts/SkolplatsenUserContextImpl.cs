/*
 * Empty implementation of the user context interface that carries no data.
 */
using Skolplatsen.Common.Contexts;

namespace Skolplatsen.BLL.Contexts
{
    public class SkolplatsenUserContextImpl : ISkolplatsenUserContext
    {
    }
}
