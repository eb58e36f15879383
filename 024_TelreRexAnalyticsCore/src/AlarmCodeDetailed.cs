/*
 * Extends the code and code group records with lists of each other: a detailed code holds a list
 * of code groups, and a detailed group holds a list of codes. Each constructor stores the list
 * reference as given, with no null check.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class AlarmCodeDetailed : AlarmCode
    {
        public IReadOnlyList<CodesGroup> CodesGroups { get; }

        public AlarmCodeDetailed(Guid id, string name, string codeValue, string description, IReadOnlyList<CodesGroup> codesGroups)
            : base(id, name, codeValue, description)
        {
            CodesGroups = codesGroups;
        }
    }

    public class CodesGroupDetailed : CodesGroup
    {
        public IReadOnlyList<AlarmCode> Codes { get; }

        public CodesGroupDetailed(Guid id, string name, string description, IReadOnlyList<AlarmCode> codes)
            : base(id, name, description)
        {
            Codes = codes;
        }
    }
}
