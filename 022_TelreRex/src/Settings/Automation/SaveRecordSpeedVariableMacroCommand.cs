namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Записать скорость видеопотока макрос.
    /// </summary>
    public class SaveRecordSpeedVariableMacroCommand : VariableMacroCommandBase
    {
        /// <summary>
        /// The REMEMBER_VAR instruction saves the channel's current recording speed so that a later
        /// RESTORE_VAR on the same channel and alarm flag can bring it back.
        /// </summary>
        private protected override StringCommands Instruction => StringCommands.REMEMBER_VAR;

        /// <summary>
        ///  Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Режим тревоги?</param>
        public SaveRecordSpeedVariableMacroCommand(int channelId, bool alarm)
            : base(channelId, alarm) { }

        public override MacroCommand Clone()
            => new SaveRecordSpeedVariableMacroCommand(ChannelId, Alarm);

        /// <summary>
        /// Создать макрос на основании аргументов.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="macro">Макрос.</param>
        /// <returns>Удача?</returns>
        public static bool TryParse(string args, out SaveRecordSpeedVariableMacroCommand macro)
        {
            // This uses the base class parser, which fills the channel id and alarm flag. On
            // failure the out value is null, never a half-built macro.
            if (TryParse(args, out int id, out bool alarm))
            {
                macro = new SaveRecordSpeedVariableMacroCommand(id, alarm);
                return true;
            }

            macro = null;
            return false;
        }
    }
}
