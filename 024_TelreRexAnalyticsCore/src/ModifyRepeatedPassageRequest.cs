/*
 * Authorized request that carries one car trace modification for repeated passages. The
 * constructor throws ArgumentNullException on a null modification, so CarTraceModification is
 * always set.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public class ModifyRepeatedPassageRequest : AuthorizedRequest
    {
        public CarTraceModification CarTraceModification { get; }

        public ModifyRepeatedPassageRequest([NotNull] AuthorizedUser user,
            [NotNull] CarTraceModification carTraceModification) : base(user)
        {
            CarTraceModification = carTraceModification
                                   ?? throw new ArgumentNullException(nameof(carTraceModification));
        }
    }
}
