/*
 * Names a command and raises CanExecuteChanged, the same event shape that ICommand uses to
 * re-query availability.
 */
using System;
using System.Windows;


namespace TelreRex.Client.Models.Security
{
    public interface ISecurityCommandTag
    {
        string Name { get; }
        event EventHandler CanExecuteChanged;
    }
}
