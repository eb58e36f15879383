/*
 * Decodes a list of macro headers from records made of a 32-bit ID, a 32-bit title length and
 * Windows-1251 title bytes, followed by one terminating zero byte. The result is sorted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TelreRex.Utils;

namespace TelreRex;

internal class MacrosListMessage : BinaryMessage
{
    private const int EmptyPacketSize = 1;

    public IReadOnlyList<AutomationMacrosHeader> MacrosList { get; }

    public MacrosListMessage(byte[] data) : base(data)
    {
        MacrosList = DecodeMacrosList(data);
    }

    static List<AutomationMacrosHeader> DecodeMacrosList(byte[] data)
    {
        List<AutomationMacrosHeader> macros = new List<AutomationMacrosHeader>();
        int length = data.Length;
        // A lone terminator byte means there are no macros.
        if (length == EmptyPacketSize)
        {
            return macros;
        }

        Debug.Assert(data[length - 1] == 0, "Malformed data.");

        var nextOffset = 0;
        // length counts the unread bytes including the terminator, so the loop ends when only the
        // terminator remains. Example: one macro with a 2-byte title makes an 11-byte packet, and
        // after reading 8 + 2 bytes, length is 1.
        while (length > EmptyPacketSize)
        {
            var macrosID = BitConverter.ToInt32(data, nextOffset);
            var titleLength = BitConverter.ToInt32(data, nextOffset + 4);
            nextOffset += 8;

            if (titleLength < 0 || titleLength > data.Length - nextOffset)
            {
                throw new Networking.NetworkProtocolException("Parse MacrosList message error");
            }

            string title = titleLength > 0 ? TelreRexEncoding.GetString1251(data, nextOffset, titleLength) : string.Empty;
            nextOffset += titleLength;

            length -= 8 + titleLength;

            macros.Add(new AutomationMacrosHeader(macrosID, title));
        }

        macros.Sort();

        return macros;
    }
}
