/*
 * Editable wrapper around one camera network protocol descriptor. Enabled and Ports can be
 * changed, and BuildActualDescriptor turns the current values back into a descriptor that keeps
 * the original name and extra data.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Onvif.Services;

namespace TelreRex.Settings.Onvif;

public class OnvifNetworkProtocolSettingsOnCamera : NotifyObject, IEquatable<OnvifNetworkProtocolSettingsOnCamera>
{
    private readonly NetworkProtocol _descriptor;

    private int[] _ports = [];
    public string Name => _descriptor.Name.ToString();
    private bool _enabled;
    public bool Enabled {
        get => _enabled;
        set => SetProperty(ref _enabled, value);
        }

    public int[] Ports {
        get => _ports;
        set {
            // Null is stored as an empty array. An array equal element by element neither replaces
            // the stored one nor raises a change, so setting [80] over [80] does nothing.
            value ??= [];

            if (_ports.SequenceEqual(value)) {
                return;
                }
            _ports = value;
            OnPropertyChanged();
            }
        }

    /// <summary>
    /// A descriptor with no ports gives an empty array.
    /// </summary>
    internal OnvifNetworkProtocolSettingsOnCamera(NetworkProtocol descriptor) {
        _descriptor = descriptor;
        Enabled = descriptor.Enabled;
        Ports = descriptor.Port ?? [];
        }


    /// <summary>
    /// The copy shares the same original descriptor and starts from this instance's current values.
    /// </summary>
    public OnvifNetworkProtocolSettingsOnCamera Clone() {
        return new OnvifNetworkProtocolSettingsOnCamera(_descriptor) {
            Enabled = Enabled,
            Ports = Ports,
            };
        }


    internal NetworkProtocol BuildActualDescriptor() {
        return new NetworkProtocol {
            Enabled = Enabled,
            Port = Ports,

            Name = _descriptor.Name,
            AnyAttr = _descriptor.AnyAttr,
            Extension = _descriptor.Extension
            };
        }


    public bool Equals(OnvifNetworkProtocolSettingsOnCamera other) {
        if (other == null) {
            return false;
            }
        if (ReferenceEquals(this, other)) {
            return true;
            }

        // The name, the flag and the port order all count, so ports [80, 8080] and [8080, 80] are
        // unequal.
        return Name == other.Name && Enabled == other.Enabled && Ports.SequenceEqual(other.Ports);
        }


    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
            }
        if (ReferenceEquals(this, obj)) {
            return true;
            }
        if (obj.GetType() != GetType()) {
            return false;
            }

        return Equals((OnvifNetworkProtocolSettingsOnCamera)obj);
        }
    }
