using System.Collections.Generic;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Команда макроса.
    /// </summary>
    public abstract class MacroCommand : NotifyObject
    {
        private protected abstract StringCommands Instruction { get; }

        private protected abstract string Argument { get; }

        /// <summary>
        /// Создает копию текущего объекта <see cref="MacroCommand"/>.
        /// </summary>
        public abstract MacroCommand Clone();

        /// <summary>
        /// Pairs the instruction with its encoded argument, which is the form sent to the server.
        /// </summary>
        internal AutomationMacrosCommand ToAutomationMacroCommand ()
        {
            return new AutomationMacrosCommand(Instruction, Argument);
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="MacroCommand" />.
        /// </summary>
        protected MacroCommand()
        {
        }

        /// <summary>
        /// Предоставляет функцию извлечения хеш-код для <see cref="MacroCommand"/>.
        /// </summary>
        public class EqualityComparer : IEqualityComparer<MacroCommand>
        {
            /// <summary>
            /// Определяет, равны ли указанные объекты <see cref="MacroCommand"/>.
            /// </summary>
            /// <param name="x">Первый сравниваемый объект.</param>
            /// <param name="y">Второй сравниваемый объект.</param>
            public bool Equals(MacroCommand x, MacroCommand y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x is null || y is null) return false;
                // Commands compare by their encoded form, so two commands that differ only below
                // whole seconds, such as holds of 2.2 s and 2.7 s, are equal.
                return x.Instruction == y.Instruction && x.Argument == y.Argument;
            }

            /// <summary>
            /// Служит хэш-функцией для данного типа.
            /// </summary>
            /// <param name="obj">Объект, для которого возвращает хэш-код.</param>
            public int GetHashCode(MacroCommand obj) => unchecked((obj.Instruction.GetHashCode() * 397) ^ (obj.Argument?.GetHashCode() ?? 0));
        }
    }
}
