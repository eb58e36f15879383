/*
 * Named security tag whose CanExecuteChanged is raised, with the tag as sender, when its
 * permission may have changed.
 */
using System;

namespace TelreRex.Client.Models.Security
{
    internal class SecurityCommandTag : ISecurityCommandTag
    {
        public string Name { get; }

        public event EventHandler CanExecuteChanged;

        public SecurityCommandTag(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
