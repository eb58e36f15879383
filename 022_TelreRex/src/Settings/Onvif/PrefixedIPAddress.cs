/*
 * Immutable pair of an address and a prefix length, with value equality.
 */
using System;

namespace TelreRex.Settings.Onvif;

public class PrefixedIPAddress : IEquatable<PrefixedIPAddress>
{
    public string Address { get; }
    public int Prefix { get; }


    public PrefixedIPAddress(string address, int prefix)
    {
        Address = address;
        Prefix = prefix;
    }


    public bool Equals(PrefixedIPAddress other) {
        if (other == null) {
            return false;
            }
        if (ReferenceEquals(this, other)) {
            return true;
            }

        return Address == other.Address && Prefix == other.Prefix;
        }


    /// <summary>
    /// Requires the same runtime type, so an instance of a subclass never equals a base instance.
    /// </summary>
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

        return Equals((PrefixedIPAddress)obj);
        }


    public override int GetHashCode() {
        unchecked {
            // Equal address text and prefix give equal hashes, matching Equals. A null address
            // hashes as 0, and unchecked lets the multiply by 397 wrap instead of throwing.
            return ((Address != null ? Address.GetHashCode() : 0)*397) ^ Prefix;
            }
        }
    }
