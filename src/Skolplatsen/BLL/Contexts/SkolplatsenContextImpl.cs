/*
 * Bundles two lookups: a string key to a customer ID, and a customer ID to that customer's
 * context; GlobalTests expects the first to be keyed by lower-cased host names.
 */
using Skolplatsen.Common.Contexts;
using System.Collections.Generic;

namespace Skolplatsen.BLL.Contexts
{
    public class SkolplatsenContextImpl : ISkolplatsenContext
    {
        /// <summary>
        /// Keeps both dictionaries by reference, so later changes made by the caller show through.
        /// </summary>
        public SkolplatsenContextImpl(Dictionary<string, int> kundids, Dictionary<int, ISkolplatsenKundContext> kundContextList)
        {
            Kundids = kundids;
            KundContextList = kundContextList;
        }

        public Dictionary<string, int> Kundids { get; private set; }
        public Dictionary<int, ISkolplatsenKundContext> KundContextList { get; private set; }
    }
}
