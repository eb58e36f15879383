using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Настройки макроса.
    /// </summary>
    public class AutomationMacroSettings : SettingsSnapshot<AutomationMacroSettings>, IEquatable<AutomationMacroSettings>
    {
        /// <summary>
        /// Возвращает или задает имя макроса.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Возвращает или задает идентификатор макроса.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Возвращает или задает команды макроса.
        /// </summary>
        public List<MacroCommand> Commands { get; set; }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="AutomationMacroSettings" />.
        /// </summary>
        /// <param name="id">Идентификатор макроса.</param>
        /// <param name="name">Имя макроса.</param>
        /// <param name="commands">Перечисление команд макроса.</param>
        public AutomationMacroSettings(int id, string name, IEnumerable<MacroCommand> commands)
        {
            Id = id;
            Name = name;
            // The list is a new copy, but the command objects are shared with the caller. Clone
            // copies them.
            Commands = new List<MacroCommand>(commands);
        }

        private AutomationMacroSettings(AutomationMacros macrosMessageMacros)
        {
            Id = macrosMessageMacros.ID;
            Name = macrosMessageMacros.Name;
            // Every server command becomes some MacroCommand, so the list keeps its length and
            // order.
            Commands = macrosMessageMacros.CommandList.Select(cmd => Decode(cmd)).ToList();
        }

        /// <summary>
        /// Unknown instructions, and known ones whose arguments do not parse, become
        /// InvalidMacroCommand holding the raw instruction and text. They are then sent back
        /// unchanged on save.
        /// </summary>
        internal static MacroCommand Decode(AutomationMacrosCommand command)
        {
            switch (command.Command)
            {
                case StringCommands.SET:
                    return SetRecordSpeedVariableMacroCommand.TryParse(command.Args, out var speedVar)
                        ? speedVar
                        : (MacroCommand)InvalidMacroCommand.Create(command);

                case StringCommands.TEMPSET:
                    return TempSetRecordSpeedVariableMacroCommand.TryParse(command.Args, out var tempSpeedVar)
                        ? tempSpeedVar
                        : (MacroCommand)InvalidMacroCommand.Create(command);

                case StringCommands.REMEMBER_VAR:
                    return SaveRecordSpeedVariableMacroCommand.TryParse(command.Args, out var saveSpeedVar)
                        ? saveSpeedVar
                        : (MacroCommand)InvalidMacroCommand.Create(command);

                case StringCommands.RESTORE_VAR:
                    return RestoreRecordSpeedVariableMacroCommand.TryParse(command.Args, out var restoreSpeedVar)
                        ? restoreSpeedVar
                        : (MacroCommand)InvalidMacroCommand.Create(command);

                case StringCommands.SLEEP:
                    return PauseMacroCommand.TryParse(command.Args, out var pause)
                        ? pause
                        : (MacroCommand)InvalidMacroCommand.Create(command);

                case StringCommands.IPPTZ:
                    // Go-to-position must be tried first. Both patterns are unanchored, so "1 15
                    // 17 3 4" also holds a match for the out-pin pattern and would otherwise read
                    // as channel 15, pin 2 shorted.
                    if (GoToPositionMacroCommand.TryParse(command.Args, out var go))
                    {
                        return go;
                    }
                    if (CameraOutPinMacroCommand.TryParse(command.Args, out var outPin))
                    {
                        return outPin;
                    }

                    return InvalidMacroCommand.Create(command);
                case StringCommands.RAISE_CAMALARM:
                    return RaiseAlarmMacroCommand.TryParse(command.Args, out var raiseAlarm)
                        ? raiseAlarm
                        : (MacroCommand)InvalidMacroCommand.Create(command);
            }

            return InvalidMacroCommand.Create(command);
        }

        /// <summary>
        /// Запрашивает перечень макросов с сервера видеонаблюдения.
        /// </summary>
        /// <param name="server">Клиент TelreRex к серверу видеонаблюдения.</param>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>Задача, представляющая перечень макросов с сервера видеонаблюдения.</returns>
        /// <exception cref="ConfigurePermissionException">Пользователь, под которым выполнено подключение к серверу, не обладает правом конфигурирования.</exception>
        /// <exception cref="ServerDisconnectedException">Соединение с сервером разорвано.</exception>
        public static async Task<IReadOnlyList<MacroDescriptor>> GetMacrosListAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            // The permission check runs before subscribing, so no handler is left attached when it
            // throws.
            if (!server.CanSetup)
            {
                throw new ConfigurePermissionException();
            }

            TaskCompletionSource<IReadOnlyList<MacroDescriptor>> tcs = new TaskCompletionSource<IReadOnlyList<MacroDescriptor>>();
            using (cancellationToken.TrySetCanceled(tcs))
            {
                // Handlers are attached before the request is sent so a fast reply is not missed.
                // They are removed in finally on every exit.
                server.NewServerMessage += OnServerMessage;
                server.Disconnected += OnDisconnected;
                try
                {
                    server.SendRequest(new GetMacrosListCommand());
                    return await tcs.Task.ConfigureAwait(false);
                }
                finally
                {
                    server.NewServerMessage -= OnServerMessage;
                    server.Disconnected -= OnDisconnected;
                }
            }

            void OnDisconnected(object sender, DisconnectedEventArgs e)
            {
                // A reply, a disconnect or a cancellation may race; the TrySet calls let only the
                // first one complete the task.
                tcs.TrySetException(new ServerDisconnectedException());
            }

            void OnServerMessage(object sender, TelreRexMessage msg)
            {
                // Any macros list message completes the task; it is not matched to this request.
                if (msg is MacrosListMessage messageMacrosList)
                {
                    tcs.TrySetResult(messageMacrosList.MacrosList.Select(item => new MacroDescriptor(item.Name, item.ID)).ToArray());
                }
            }
        }

        /// <summary>
        /// Удаляет макрос из видеосервера.
        /// </summary>
        /// <param name="server">Клиент TelreRex к серверу видеонаблюдения.</param>
        /// <param name="macroId">Идентификатор удаляемого макроса.</param>
        /// <exception cref="ConfigurePermissionException">Пользователь, под которым выполнено подключение к серверу, не обладает правом конфигурирования.</exception>
        public static void RemoveMacro(TelreRexServer server, int macroId)
        {
            if (!server.CanSetup)
            {
                throw new ConfigurePermissionException();
            }

            // Sent without waiting for any reply.
            server.SendRequest(new DeleteMacrosCommand(macroId));
        }

        /// <summary>
        /// Запрашивает настройки макроса.
        /// </summary>
        /// <param name="server">Клинт TelreRex к серверу видеонаблюдения.</param>
        /// <param name="macroId">Идентификатор запрашиваемого макроса.</param>
        /// <param name="cancellationToken">Токен отмены асинхронной операции.</param>
        /// <returns>Задача, представляющая настройки запрашиваемого макроса.</returns>
        /// <exception cref="ControlPermissionException">Пользователь, под которым выполнено подключение к серверу, не обладает правом управления.</exception>
        /// <exception cref="ServerDisconnectedException">Соединение с сервером разорвано.</exception>
        public static async Task<AutomationMacroSettings> CreateAsync(TelreRexServer server, int macroId, CancellationToken cancellationToken)
        {
            // Reading one macro needs the control right, not the setup right that listing and
            // removing check.
            if (!server.CanControl)
            {
                throw new ControlPermissionException();
            }

            TaskCompletionSource<AutomationMacroSettings> tcs = new TaskCompletionSource<AutomationMacroSettings>();
            using (cancellationToken.TrySetCanceled(tcs))
            {
                server.NewServerMessage += OnServerMessage;
                server.Disconnected += OnDisconnected;
                try
                {
                    server.SendRequest(new GetMacrosCommand(macroId));
                    return await tcs.Task.ConfigureAwait(false);
                }
                finally
                {
                    server.NewServerMessage -= OnServerMessage;
                    server.Disconnected -= OnDisconnected;
                }
            }

            void OnDisconnected(object sender, DisconnectedEventArgs e)
            {
                tcs.TrySetException(new ServerDisconnectedException());
            }

            void OnServerMessage(object sender, TelreRexMessage msg)
            {
                // Any MacrosMessage completes the task, whatever macro id it carries.
                if (msg is MacrosMessage macrosMessage)
                {
                    tcs.TrySetResult(new AutomationMacroSettings(macrosMessage.Macros));
                }
            }
        }

        /// <summary>
        /// Определяет, является ли заданный объект равным текущему объекту.
        /// </summary>
        /// <param name="other">Объект <see cref="AutomationMacroSettings"/>, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту, в противном случае — <see langword="false"/>.</returns>
        public bool Equals(AutomationMacroSettings other)
        {
            // Commands are compared in order by their encoded form.
            return other != null && Id == other.Id && Name == other.Name && Commands.SequenceEqual(other.Commands, new MacroCommand.EqualityComparer());
        }

        /// <summary>
        /// Определяет, является ли заданный объект равным текущему объекту.
        /// </summary>
        /// <param name="obj">Объект, который нужно сравнить с текущим объектом.</param>
        /// <returns>Значение <see langword="true"/>, если указанный объект равен текущему объекту, в противном случае — <see langword="false"/>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a base one.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((AutomationMacroSettings)obj);
        }

        internal override Task<AutomationMacroSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
        {
            // The clone is what gets sent and returned, so later edits to this object change
            // neither.
            var actual = Clone();
            server.SendRequest(new SetMacrosCommand(new AutomationMacros(actual.Id, actual.Name, Array.ConvertAll(actual.Commands.ToArray(), cmd => cmd.ToAutomationMacroCommand())), server.Version));
            // Completes at once after sending; no server confirmation is awaited.
            return Task.FromResult(actual);
        }

        /// <summary>
        /// Создает копию текущего объекта <see cref="AutomationMacroSettings" />.
        /// </summary>
        /// <returns>Копия текущего объекта <see cref="AutomationMacroSettings" />.</returns>
        public AutomationMacroSettings Clone()
        {
            // Each command is cloned, so the copy shares no command objects with this one.
            return new AutomationMacroSettings(Id, Name, Commands.Select(item => item.Clone()));
        }
    }
}
