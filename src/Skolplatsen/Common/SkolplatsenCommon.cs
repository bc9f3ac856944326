/*
 * Shared singleton that holds the current application and user contexts; both stay null until
 * something assigns them.
 */
using Skolplatsen.Common.Contexts;

namespace Skolplatsen.Common
{
    public class SkolplatsenCommon
    {
        public static readonly SkolplatsenCommon I = new SkolplatsenCommon();

        public ISkolplatsenContext SkolplatsenContext { get; set; }
        public ISkolplatsenUserContext SkolplatsenUserContext { get; set; }
    }
}
