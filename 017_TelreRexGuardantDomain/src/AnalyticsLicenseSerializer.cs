/*
 * Turns an analytics license into a fixed 522-byte block and back: a 4-byte license count, 255
 * two-byte module slots, then an 8-byte checksum, all little-endian. Serialize pads or cuts the
 * module list to 255 slots and hashes that padded list. TryDeserialize always rebuilds 255
 * modules, so it recomputes the same value through the shared CalcHash.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TelreRex.Guardant.Domain;

public static class AnalyticsLicenseSerializer
{
    /// <summary>
    /// Both directions use this fixed slot count, so changing it changes the byte size and every
    /// stored hash.
    /// </summary>
    private const int ModulesCount = 255;

    public static byte[] Serialize(AnalyticsLicenses license)
    {
        using var stream = new MemoryStream();
        using var bw = new BinaryWriter(stream);

        bw.Write(license.LicenseCount);
        var modules = new List<AnalyticsModule>(ModulesCount);
        for (var i = 0; i < ModulesCount; ++i)
        {
            byte moduleNumber = 0;
            byte moduleCount = 0;
            // Slots past the end of the list are written as (0,0), and entries past 255 are
            // dropped.
            if (i < license.AnalyticsModules.Count)
            {
                moduleNumber = license.AnalyticsModules[i].ModuleNumber;
                moduleCount = license.AnalyticsModules[i].ModuleCount;
            }
            
            bw.Write(moduleNumber); 
            bw.Write(moduleCount);
            modules.Add(new AnalyticsModule(moduleNumber, moduleCount));
        }

        // The hash covers the padded list rather than the input list, so it equals what
        // deserialization computes from the 255 slots it reads.
        bw.Write(CalcHash(license with { AnalyticsModules = modules }));
        return stream.ToArray();
    }
    
    public static bool TryDeserialize(byte[] licenseBytes, DongleId dongleId,
        [NotNullWhen(true)] out AnalyticsLicenses? license,
        ILicenseSerializerReporter reporter)
    {
        uint licenseCount = 0;
        ulong hash = 0;
        // 4 + 255×2 + 8 = 522 bytes. Longer input is accepted and its tail is ignored.
        var sizeOfSerialized = Marshal.SizeOf(licenseCount) + ModulesCount*(1 + 1) + Marshal.SizeOf(hash);
        if (licenseBytes.Length < sizeOfSerialized)
        {
            reporter.LicenseBytesTooShort(dongleId, licenseBytes.Length, sizeOfSerialized);
            license = null;
            return false;
        }

        // Создаем BinaryReader из MemoryStream
        using var reader = new BinaryReader(new MemoryStream(licenseBytes));

        // Читаем последовательно
        licenseCount = reader.ReadUInt32();
        var modules = new AnalyticsModule[ModulesCount];
        for (var i = 0; i < ModulesCount; ++i)
        {
            modules[i] = new AnalyticsModule(reader.ReadByte(), reader.ReadByte());
        }
        
        hash = reader.ReadUInt64();
        
        license = new AnalyticsLicenses(licenseCount, modules);
        // On a mismatch, license still holds the parsed value while false is returned.
        if (hash != CalcHash(license))
        {
            reporter.InvalidHash(dongleId);
            return false;
        }

        return true;
    }

    private static ulong CalcHash(AnalyticsLicenses license)
    {
        var modulesLength = (ulong)license.AnalyticsModules.Count;
        // The seed is the constant × LicenseCount × 0xC788 × 0xC788. Each module then folds in as
        // acc × list count × constant + number + count, wrapping in ulong in the default unchecked
        // context. For example, LicenseCount 0 with all slots (0,0) gives 0.
        return license.AnalyticsModules.Aggregate(0x_FFFF_FFFF_FFFB_34D1 * license.LicenseCount * 0x_C788 * 0x_C788,
            (acc, module) => acc*modulesLength*0x_FFFF_FFFF_FFFB_34D1 + module.ModuleNumber + module.ModuleCount);
    }
}
