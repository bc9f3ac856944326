/*
 * Marker interface with no members; callers cast it to SkolplatsenContextImpl to read the lookups.
 */
namespace Skolplatsen.Common.Contexts
{
    public interface ISkolplatsenContext
    {
    }
}
