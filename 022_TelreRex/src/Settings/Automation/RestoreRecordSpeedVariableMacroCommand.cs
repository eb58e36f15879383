namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Восстановить запись скорости видеопотока макрос.
    /// </summary>
    public class RestoreRecordSpeedVariableMacroCommand : VariableMacroCommandBase
    {
        /// <summary>
        /// RESTORE_VAR reads back the value stored by REMEMBER_VAR. It pairs with
        /// SaveRecordSpeedVariableMacroCommand through the same channel id and alarm flag.
        /// </summary>
        private protected override StringCommands Instruction => StringCommands.RESTORE_VAR;

        /// <summary>
        ///  Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="alarm">Режим тревоги?</param>
        public RestoreRecordSpeedVariableMacroCommand(int channelId, bool alarm)
            : base(channelId, alarm) { }

        public override MacroCommand Clone()
            => new RestoreRecordSpeedVariableMacroCommand(ChannelId, Alarm);

        /// <summary>
        /// Создать макрос на основании аргументов.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="macro">Макрос.</param>
        /// <returns>Удача?</returns>
        public static bool TryParse(string args, out RestoreRecordSpeedVariableMacroCommand macro)
        {
            // The same base parser as the save macro is used, so both accept the same argument
            // text. Only the resulting type differs.
            if (TryParse(args, out int id, out bool alarm))
            {
                macro = new RestoreRecordSpeedVariableMacroCommand(id, alarm);
                return true;
            }

            macro = null;
            return false;
        }
    }
}
