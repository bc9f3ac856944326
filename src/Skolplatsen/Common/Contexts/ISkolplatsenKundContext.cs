/*
 * Marker interface with no members; the Kund is reached by casting to SkolplatsenKundContextImpl.
 */
namespace Skolplatsen.Common.Contexts
{
    public interface ISkolplatsenKundContext
    {
    }
}
