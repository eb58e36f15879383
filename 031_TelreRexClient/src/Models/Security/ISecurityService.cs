/*
 * Disposable set of read-only permission flags for exporting snapshots, video and reports, editing
 * the profile, logging in, adding a watermark and blocking tab connections.
 */
using System;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.Models.Security
{
    public interface ISecurityService : IDisposable
    {
        bool CanExportSnapshots { get; }
        
        bool CanExportVideo { get; }
        
        bool CanExportReport { get; }
        
        bool CanEditProfile { get; }
        
        bool CanLogin { get; }
        
        bool NeedWatermark { get; }
        
        bool BlockTabConnections { get; }
    }
}
