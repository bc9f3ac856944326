/*
 * Marker interface with no members for the user context held by SkolplatsenCommon.
 */
namespace Skolplatsen.Common.Contexts
{
    public interface ISkolplatsenUserContext
    {
    }
}
