/*
 * Binds the shared PTZ settings page to an ONVIF PTZ session. It reads and stores preferences
 * through the ONVIF slot of the preferences manager and applies each saved change to that session.
 */
using System;
using Catel;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Services;
using TelreRex.ptz;

namespace TelreRex.Configurator.ViewModels;

public class OnvifPtzSettingsViewModel : PtzSettingsViewModel
{
  public class ConstructorArgs
  {
    public ChannelMarker ChannelMarker { get; }
    public OnvifPTZSession Session { get; }

    public ConstructorArgs(ChannelMarker channelMarker, OnvifPTZSession session)
    {
      ChannelMarker = channelMarker;
      Session = session;
    }
  }
  
  public OnvifPTZSession OnvifSession { get; }

  public OnvifPtzSettingsViewModel(ConstructorArgs args, PtzUserPreferencesManager preferencesManager)
    : base(args.ChannelMarker, preferencesManager)
  {
    // A null session is rejected only after the base constructor has already loaded preferences
    // through TryGetPreferences.
    OnvifSession = args?.Session ?? throw new ArgumentNullException(nameof(args.Session));
  }

  protected override bool TryGetPreferences(ChannelMarker marker, out PTZUserPreferences prefs) 
    => PreferencesManager.TryGetOnvif(marker, out prefs);

  protected override void SetPreferences(ChannelMarker marker, PTZUserPreferences prefs)
  {
    PreferencesManager.SetOnvif(marker, prefs);
    // Apply receives prefs by reference, so it can reassign this local variable; by then the
    // manager has already been handed the value.
    OnvifSession.Apply(ref prefs);
  }
}
