/*
 * Disassembles a compiled macro packet into an AutomationMacros made of a leading 32-bit macro ID
 * followed by records, each with a 16-byte header and a payload. Log records supply an error
 * message, and string-command records become commands. Any malformed record size discards every
 * command but keeps the ID and the message.
 */
using System;
using System.Collections.Generic;
using TelreRex.Utils;

// ReSharper disable InconsistentNaming
// ReSharper disable GrammarMistakeInComment

namespace TelreRex
{
    /// <summary>
    /// Немодифицируемый снимок с потока вендора
    /// </summary>
    class MacrosMessage : BinaryMessage
    {
        /// <summary>
        /// Создает запись макроса из записи потока форвенда
        /// </summary>
        /// <param name="data">Данные пакета</param>
        public MacrosMessage(byte[] data)
            : base(data)
        {
            Macros = Disasm(data);
        }

        internal AutomationMacros Macros { get; }

        /// <summary>
        /// Дизассемблер макро-потока
        /// </summary>
        /// <param name="compiledMacros">Скомпилированые макро-команды</param>
        static AutomationMacros Disasm(byte[] compiledMacros)
        {
            bool fIsErrorsInDisasmExec = false;
            int nBodyByte = 0;

            int nLen = compiledMacros.Length;

            List<AutomationMacrosCommand> macros = new List<AutomationMacrosCommand>();
            string? errorMessage = null;

            int macrosID = BitConverter.ToInt32(compiledMacros, 0);
            nBodyByte += sizeof(Int32);

            while (nBodyByte < nLen && !fIsErrorsInDisasmExec)
            {
                // Within each 16-byte header, the type sits at +8 and the payload size at +12; the
                // first eight bytes are not read.
                PacketType Type = (PacketType)BitConverter.ToInt32(compiledMacros, nBodyByte + 2 * sizeof(Int32));
                Int32 iSizeData = BitConverter.ToInt32(compiledMacros, nBodyByte + 3 * sizeof(Int32));
                nBodyByte += 16;                                // Переход к ProtMacros

                // Sizes outside 1–254 end the loop and flag an error. Example: a record at offset
                // 4 with size 5 has its payload at bytes 20–24, and the next record starts at 25.
                if (iSizeData > 0 && iSizeData < 255)
                {
                    if (Type == PacketType.Log)
                    {
                        // If several log records appear, the text of the last one is kept.
                        errorMessage = TelreRexEncoding.GetString1251(compiledMacros, nBodyByte, iSizeData);
                    }
                    else if (Type == PacketType.StringCommand)
                    {
                        // The payload's first byte is the command code and the remaining size
                        // minus one bytes are its text. Commands that map to Unknown are dropped,
                        // and other record types are skipped by their size.
                        StringCommands Command = (StringCommands)(compiledMacros[nBodyByte]); // Команда
                        String sText = TelreRexEncoding.Instance.GetString(compiledMacros, nBodyByte + sizeof(Byte), iSizeData - sizeof(Byte));
                        var macrosCommand = new AutomationMacrosCommand(Command, sText);
                        if (macrosCommand.Command != StringCommands.Unknown)
                        {
                            macros.Add(macrosCommand);
                        }
                    }

                    nBodyByte += iSizeData; // Переход к следующей команде                                                
                }
                else
                    fIsErrorsInDisasmExec = true;
            }

            if (fIsErrorsInDisasmExec)
            {
                macros.Clear();
            }

            return new AutomationMacros(macrosID, errorMessage, macros);
        }
    }
}
