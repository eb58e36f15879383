using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A code that alarm conditions look for; the code value is the text that is recognized.
    /// </summary>
    public class AlarmCode
    {
        public Guid Id { get; }
        public string Name { get; }
        public string CodeValue { get; }
        public string Description { get; }

        public AlarmCode(Guid id, string name, string codeValue, string description)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Value cannot be null or empty.", nameof(name));
            if (string.IsNullOrEmpty(codeValue))
                throw new ArgumentException("Value cannot be null or empty.", nameof(codeValue));
            Id = id;
            Name = name;
            CodeValue = codeValue;
            Description = description;
        }
    }
}
