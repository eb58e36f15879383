using System;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Команда макроса, которая не определена.
    /// </summary>
    public class InvalidMacroCommand : MacroCommand
    {
        /// <summary>
        /// Holds the raw instruction and argument text as received, so saving sends them back
        /// unchanged.
        /// </summary>
        private protected override StringCommands Instruction { get; }

        private protected override string Argument { get; }

        private InvalidMacroCommand(StringCommands instruction, string argument)
        {
            Instruction = instruction;
            Argument = argument;
        }

        /// <summary>
        /// Keeps the server's instruction and argument text exactly as given.
        /// </summary>
        internal static InvalidMacroCommand Create(AutomationMacrosCommand cmd)
        {
            return new InvalidMacroCommand(cmd.Command, cmd.Args);
        }

        /// <summary>
        /// Создает копию текущего объекта <see cref="InvalidMacroCommand"/>.
        /// </summary>
        /// <returns>Копию текущего объекта <see cref="InvalidMacroCommand"/>.</returns>
        public override MacroCommand Clone()
        {
            return new InvalidMacroCommand(Instruction, Argument);
        }
    }

    /// <summary>
    /// Команда макроса для задержки выполнения других команд.
    /// </summary>
    public class PauseMacroCommand : MacroCommand
    {
        private TimeSpan _period;

        /// <summary>
        /// Возвращает или задает время приостановки.
        /// </summary>
        public TimeSpan Period
        {
            get { return _period; }
            set { SetProperty(ref _period, value); }
        }
        private protected override StringCommands Instruction => StringCommands.SLEEP;

        /// <summary>
        /// Cut to whole seconds: 1.9 s is written as 1.
        /// </summary>
        private protected override string Argument => ((int)Period.TotalSeconds).ToString();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PauseMacroCommand"/>.
        /// </summary>
        /// <param name="period">Время приостановки.</param>
        public PauseMacroCommand(TimeSpan period)
        {
            Period = period;
        }

        /// <summary>
        /// Создает копию текущего объекта <see cref="PauseMacroCommand"/>.
        /// </summary>
        /// <returns>Копию текущего объекта <see cref="PauseMacroCommand"/>.</returns>
        public override MacroCommand Clone()
        {
            return new PauseMacroCommand(Period);
        }

        /// <summary>
        /// Преобразует строковое представление команды в экземпляр класса <see cref="PauseMacroCommand"/>.
        /// </summary>
        /// <param name="args">Количество секунд для задержки выполнения макроса</param>
        /// <param name="macro">Если все нормально локальной переменной присваивается экземпляр класса <see cref="PauseMacroCommand"/>, иначе - null.</param>
        /// <returns>Метод возращает результат успешный ли этот метод.</returns>
        public static bool TryParse(string args, out PauseMacroCommand macro)
        {
            // The argument is a whole number of seconds. Text that is not an int fails the parse
            // and leaves macro null.
            if (int.TryParse(args, out int period))
            {
                macro = new PauseMacroCommand(TimeSpan.FromSeconds(period));
                return true;
            }
            macro = null;
            return false;
        }
    }
}
