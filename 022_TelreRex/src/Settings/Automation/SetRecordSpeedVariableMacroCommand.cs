/*
 * Describes macros that set a channel's recording speed and reads them back from text. The base
 * class turns RecordingMode into the timegap appended to the argument and holds the shared regex
 * parsing. The two concrete classes differ only in their instruction, SET or TEMPSET, and in the
 * type their Clone and TryParse produce. Parsing accepts only the detskip and motionskip modes and
 * maps detskip to an alarm macro.
 */
using System;
using System.Text.RegularExpressions;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Макрос установки скорости записи видеопотока.
    /// </summary>
    public abstract class SetRecordSpeedVariableMacroCommandBase : VariableMacroCommandBase
    {
        private VideoRecordingMode _recordingMode;

        /// <summary>
        /// Matches text such as "video.input.[3].detskip.[%i]=-1", giving camno 3, mode detskip and
        /// timegap -1. "[%i]" must appear literally, and the pattern is not anchored, so it can
        /// also match inside longer text. The -* allows several minus signs, but "--5" then fails
        /// int.TryParse.
        /// </summary>
        private const string Pattern = @"video\.input\.\[(?<camno>\d+)\]\.(?<mode>\w+)\.\[%i\]=(?<timegap>-*\d+)";

        public VideoRecordingMode RecordingMode
        {
            get => _recordingMode;
            set => this.SetProperty(ref _recordingMode, value);
        }

        private protected override StringCommands Instruction => StringCommands.SET;

        /// <summary>
        /// The timegap is computed from RecordingMode each time Argument is read, so changing
        /// RecordingMode after construction changes the generated text.
        /// </summary>
        private protected override string Argument => base.Argument + '=' + ChannelWorkingModeSettings.ToTimegap(RecordingMode);

        /// <summary>
        ///  Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Режим тревоги.</param>
        public SetRecordSpeedVariableMacroCommandBase(int channelId, bool alarm, VideoRecordingMode recordingMode)
            : base(channelId, alarm)
        {
            RecordingMode = recordingMode;
        }

        /// <summary>
        /// Создать макрос на основании аргументов.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Аргумент тревоги.</param>
        /// <returns>Удача?</returns>
        protected static bool TryParse(string args, out int channelId, out bool alarm, out int timegap)
        {
            Match match = new Regex(Pattern).Match(args);
            // Lazy reads the mode group once and reuses it for both the check and alarm.
            Lazy<string> parameter = new Lazy<string>(() => match.Groups["mode"].Value);

            // The && chain stops at the first failure. channelId and timegap may already be set by
            // TryParse when a later check fails, so the failure path below overwrites every
            // output.
            if (match.Success
                && int.TryParse(match.Groups["camno"].Value, out channelId)
                && (parameter.Value == "detskip" || parameter.Value == "motionskip")
                && int.TryParse(match.Groups["timegap"].Value, out timegap))
            {
                // Only detskip counts as alarm; motionskip gives false.
                alarm = (parameter.Value == "detskip");
                return true;
            }

            // On any failure the outputs are -1, false and -1.
            channelId = -1;
            alarm = false;
            timegap = -1;
            return false;
        }
    }

    public class SetRecordSpeedVariableMacroCommand : SetRecordSpeedVariableMacroCommandBase
    {
        private protected override StringCommands Instruction => StringCommands.SET;

        /// <summary>
        ///  Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Режим тревоги.</param>
        public SetRecordSpeedVariableMacroCommand(int channelId, bool alarm, VideoRecordingMode recordingMode)
            : base(channelId, alarm, recordingMode) { }

        public override MacroCommand Clone()
            => new SetRecordSpeedVariableMacroCommand(ChannelId, Alarm, RecordingMode);

        /// <summary>
        /// Создать макрос на основании аргументов.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="macro">Макрос.</param>
        /// <returns>Удача?</returns>
        public static bool TryParse(string args, out SetRecordSpeedVariableMacroCommand macro)
        {
            if (TryParse(args, out int channelId, out bool alarm, out int timegap))
            {
                // The parsed timegap is turned back into a VideoRecordingMode through FromTimegap.
                macro = new SetRecordSpeedVariableMacroCommand(channelId, alarm, ChannelWorkingModeSettings.FromTimegap(timegap));
                return true;
            }

            macro = null;
            return false;
        }
    }

    /// <summary>
    /// "Временный" макрос установки скорости записи видеопотока.
    /// </summary>
    public class TempSetRecordSpeedVariableMacroCommand : SetRecordSpeedVariableMacroCommandBase
    {
        /// <summary>
        /// TEMPSET is the only difference from SetRecordSpeedVariableMacroCommand, which uses SET.
        /// </summary>
        private protected override StringCommands Instruction => StringCommands.TEMPSET;

        /// <summary>
        ///  Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Режим тревоги.</param>
        public TempSetRecordSpeedVariableMacroCommand(int channelId, bool alarm, VideoRecordingMode recordingMode)
            : base(channelId, alarm, recordingMode) { }

        public override MacroCommand Clone()
            => new TempSetRecordSpeedVariableMacroCommand(ChannelId, Alarm, RecordingMode);

        /// <summary>
        /// Создать макрос на основании аргументов.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="macro">Макрос.</param>
        /// <returns>Удача?</returns>
        public static bool TryParse(string args, out TempSetRecordSpeedVariableMacroCommand macro)
        {
            if (TryParse(args, out int channelId, out bool alarm, out int timegap))
            {
                macro = new TempSetRecordSpeedVariableMacroCommand(channelId, alarm, ChannelWorkingModeSettings.FromTimegap(timegap));
                return true;
            }

            macro = null;
            return false;
        }
    }
}
