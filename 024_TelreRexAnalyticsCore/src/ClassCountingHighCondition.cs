/*
 * High variant of ClassCountingCondition; it adds nothing and forwards all four arguments.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class ClassCountingHighCondition : ClassCountingCondition
    {
        public ClassCountingHighCondition(Guid id, string name, string? description, ClassCountingConditionRequest request) 
            : base(id, name, description, request)
        {
        }
    }
}
