/*
 * Translates a RegistrySection into the three forms the Win32 registry API uses: the root key's
 * text name, the RegistryHive passed to RegistryKey.OpenBaseKey, and the predefined RegistryKey
 * object from the Registry class. Each method covers the same five sections, so a new section must
 * be added to all three switches or it falls into the default branch.
 */
using System;
using System.Security;
using Microsoft.Win32;

namespace TelreRex.ClientSettings.Helpers;

internal static class RegistryHelperExtension
{
    /// <summary>
    /// Returns the full root name as it appears at the start of a registry path written as one
    /// string, e.g. LocalMachine gives HKEY_LOCAL_MACHINE.
    /// </summary>
    public static string ToSectionName(this RegistrySection section)
    {
        switch (section)
        {
            case RegistrySection.CurrentUser:
            {
                return "HKEY_CURRENT_USER";
            }
            case RegistrySection.LocalMachine:
            {
                return "HKEY_LOCAL_MACHINE";
            }
            case RegistrySection.ClassesRoot:
            {
                return "HKEY_CLASSES_ROOT";
            }
            case RegistrySection.Users:
            {
                return "HKEY_USERS";
            }
            case RegistrySection.CurrentConfig:
            {
                return "HKEY_CURRENT_CONFIG";
            }
            default:
            {
                // Any value outside the five named members, such as an integer cast to the enum,
                // ends here.
                throw new ArgumentOutOfRangeException(nameof(section), section, null);
            }
        }
    }

    /// <summary>
    /// RegistryRecord opens its base key through this hive, which lets it choose the 32-bit
    /// registry view.
    /// </summary>
    public static RegistryHive ToRegistryHive(this RegistrySection section)
    {
        switch (section)
        {
            case RegistrySection.CurrentUser:
            {
                return RegistryHive.CurrentUser;
            }
            case RegistrySection.LocalMachine:
            {
                return RegistryHive.LocalMachine;
            }
            case RegistrySection.ClassesRoot:
            {
                return RegistryHive.ClassesRoot;
            }
            case RegistrySection.Users:
            {
                return RegistryHive.Users;
            }
            case RegistrySection.CurrentConfig:
            {
                return RegistryHive.CurrentConfig;
            }
            default:
            {
                throw new ArgumentOutOfRangeException(nameof(section), section, null);
            }
        }
    }

    /// <summary>
    /// Returns the shared root key from the Registry class, which opens in the process's default
    /// registry view.
    /// </summary>
    public static RegistryKey ToRegistryKey(this RegistrySection section)
    {
        switch (section)
        {
            case RegistrySection.CurrentUser:
            {
                return Registry.CurrentUser;
            }
            case RegistrySection.LocalMachine:
            {
                return Registry.LocalMachine;
            }
            case RegistrySection.ClassesRoot:
            {
                return Registry.ClassesRoot;
            }
            case RegistrySection.Users:
            {
                return Registry.Users;
            }
            case RegistrySection.CurrentConfig:
            {
                return Registry.CurrentConfig;
            }
            default:
            {
                throw new ArgumentOutOfRangeException(nameof(section), section, null);
            }
        }
    }
}
