/*
 * Wraps one Kund as that customer's context; the Kund is set once in the constructor and cannot be
 * replaced from outside.
 */
using Skolplatsen.Common.Contexts;
using Skolplatsen.DOM.Domain;

namespace Skolplatsen.BLL.Contexts
{
    public class SkolplatsenKundContextImpl : ISkolplatsenKundContext
    {
        public SkolplatsenKundContextImpl(Kund kund)
        {
            Kund = kund;
        }

        public Kund Kund { get; private set; }
    }
}
