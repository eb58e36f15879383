/*
 * Binds the shared PTZ settings page to an IP PTZ session. It reads and stores preferences through
 * the IP PTZ slot of the preferences manager, and applies each saved change to the live session.
 */
using System;
using Catel;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Services;
using TelreRex.ptz;

namespace TelreRex.Configurator.ViewModels;	

public class IpPtzSettingsViewModel : PtzSettingsViewModel
{
  public class ConstructorArgs
  {
    public ChannelMarker ChannelMarker { get; }
    public IPTZSession Session { get; }

    public ConstructorArgs(ChannelMarker channelMarker, IPTZSession session)
    {
      ChannelMarker = channelMarker;
      Session = session;
    }
  }

  private IPTZSession PtzSession { get; }

  public IpPtzSettingsViewModel(ConstructorArgs args, PtzUserPreferencesManager preferencesManager)
    : base(args.ChannelMarker, preferencesManager)
  {
    // A null session is rejected only here, after the base constructor has already run and loaded
    // the stored preferences.
    PtzSession = args?.Session ?? throw new ArgumentNullException(nameof(args.Session));
  }

  protected override bool TryGetPreferences(ChannelMarker marker, out PTZUserPreferences prefs)
    => PreferencesManager.TryGetIpPtz(marker, out prefs);

  protected override void SetPreferences(ChannelMarker marker, PTZUserPreferences prefs)
  {
    PreferencesManager.SetIpPtz(marker, prefs);
    // Storing comes before applying, so the preference stays saved even if applying it to the
    // session throws.
    PtzSession.Apply(prefs);
  }
}
