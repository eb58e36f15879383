using System;
using System.Text.RegularExpressions;

namespace TelreRex.Settings.Automation
{
    /// <summary>
    /// Команда макроса связанная с камерой.
    /// </summary>
    public abstract class CameraMacroCommandBase : MacroCommand
    {
        private int _channelId;
        /// <summary>
        /// Идентификатор потока с камеры.
        /// </summary>
        public int ChannelId
        {
            get { return _channelId; }
            set { SetProperty(ref _channelId, value); }
        }

        /// <summary>
        /// Создает новый экземпляр класса.
        /// </summary>
        /// <param name="channelId">Идентификатор потока с камеры.</param>
        public CameraMacroCommandBase(int channelId)
        {
            ChannelId = channelId;
        }
    }

    /// <summary>
    /// Команда макроса для перехода в заданную точку обзора с камеры. Поддерживается переходов по заранее заданным позициям (предустановкам), а так же для камер с поддержкой протокола Onvif - поиск по токенам для камеры. 
    /// </summary>
    public class GoToPositionMacroCommand : CameraMacroCommandBase
    {
        private object _position;
        private TimeSpan _holdTime;
        private int _priority;

        /// <summary>
        /// Номер заранее заданной позиции (предустановки) или токен в камере с поддержкой протокола Onvif.
        /// </summary>
        public object Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        /// <summary>
        /// Время удержания позиции в камере после указанного времени.
        /// </summary>
        public TimeSpan HoldTime
        {
            get { return _holdTime; }
            set { SetProperty(ref _holdTime, value); }
        }

        /// <summary>
        /// Приоритет операции с камерой.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set { SetProperty(ref _priority, value); }
        }

        /// <summary>
        /// Go-to-position shares the IPPTZ instruction with CameraOutPinMacroCommand. The second
        /// number in the argument, 15 here and 17 there, tells them apart.
        /// </summary>
        private protected override StringCommands Instruction => StringCommands.IPPTZ;

        private protected override string Argument
        {
            get
            {
                // An int position is written bare and any other value is written in quotes as a
                // token. Channel 3, preset 5, a 10 s hold and priority 1 give "3 15 5 10 1", and
                // token tok1 gives "3 15 "tok1" 10 1". The hold time is cut to whole seconds, so
                // 2.7 s is written as 2.
                if (Position is int position)
                {
                    return $"{ChannelId} 15 {position} {(int)HoldTime.TotalSeconds} {Priority}";
                }
                else
                {
                    return $"{ChannelId} 15 \"{Position}\" {(int)HoldTime.TotalSeconds} {Priority}";
                }
            }
        }

        /// <summary>
        /// Создает новый экземпляра класса <see cref="GoToPositionMacroCommand" />.
        /// </summary>
        /// <param name="channelId">Номер потока с камеры.</param>
        /// <param name="positoin">Номер заранее заданной позиции (предустановки) или токен в камере с поддержкой протокала Onvif.</param>
        /// <param name="holdTime">Время удержание после указанного времени обзора.</param>
        /// <param name="priority">Приоритет операции с камерой.</param>
        public GoToPositionMacroCommand(int channelId, object positoin, TimeSpan holdTime, int priority)
            : base(channelId)
        {
            Position = positoin;
            HoldTime = holdTime;
            Priority = priority;
        }

        /// <summary>
        /// Создает копию текущего объекта класса <see cref="GoToPositionMacroCommand" />.
        /// </summary>
        /// <returns>Возвращает копию текущего объекта класса <see cref="GoToPositionMacroCommand"/>.</returns>
        public override MacroCommand Clone()
        {
            return new GoToPositionMacroCommand(ChannelId, Position, HoldTime, Priority);
        }

        /// <summary>
        /// Преобразует строковое представление команды в экземпляр класса <see cref="GoToPositionMacroCommand"/>.
        /// </summary>
        /// <param name="args">Cтроковое представление команды макроса для перехода по позиции с камеры.</param>
        /// <param name="macro">При успешной работы метода этот параметр содержит объект <see cref="GoToPositionMacroCommand"/> соответствующей строке аргументов.
        /// При возникновении ошибке этот параметр равен null.</param>
        /// <returns>Значение <see langword="true"/>, если преобразование выполнено успешно, в противном случае — <see langword="false"/>.</returns>
        public static bool TryParse(string args, out GoToPositionMacroCommand macro)
        {
            // The preset pattern is tried first. The regex is not anchored, so the match may sit
            // anywhere in the string. If it matches but a number does not fit in an int, the token
            // pattern is not tried and the result is false.
            Match patternNumber = new Regex(patternIPPTZ).Match(args);

            if (patternNumber.Success)
            {
                if (int.TryParse(patternNumber.Groups["preset"].Value, out int presetNumber))
                {
                    if (ParseCommonParts(patternNumber, out int camNo, out int delay, out int priority))
                    {
                        macro = new GoToPositionMacroCommand(camNo, presetNumber, TimeSpan.FromSeconds(delay), priority);
                        return true;
                    }
                }
            }
            else
            {
                Match patternToken = new Regex(patternOnvifPTZ).Match(args);
                if (patternToken.Success)
                {
                    if (ParseCommonParts(patternToken, out int camNo, out int delay, out int priority))
                    {
                        // The token pattern accepts only word characters between the quotes, so a
                        // parsed token never holds spaces or quotes.
                        macro = new GoToPositionMacroCommand(camNo, patternToken.Groups["preset_token"].Value, TimeSpan.FromSeconds(delay), priority);
                        return true;
                    }
                }
            }

            macro = null;
            return false;
        }

        /// <summary>
        /// Reads channel, hold seconds and priority from the named groups. Returns false if any of
        /// them does not fit in an int.
        /// </summary>
        private static bool ParseCommonParts(Match match, out int channelId, out int holdSecs, out int priority)
        {
            // Set in advance because && stops after the first failed parse, and the later out
            // values must still be assigned.
            holdSecs = 0;
            priority = 0;
            return int.TryParse(match.Groups["camno"].Value, out channelId) &&
                int.TryParse(match.Groups["delay"].Value, out holdSecs) &&
                int.TryParse(match.Groups["priority"].Value, out priority);
        }

        private static string patternIPPTZ = @"(?<camno>\d+) 15 (?<preset>\d+) (?<delay>\d+) (?<priority>\d+)";
        private static string patternOnvifPTZ = @"(?<camno>\d+) 15 ""(?<preset_token>\w+)"" (?<delay>\d+) (?<priority>\d+)";
    }

    /// <summary>
    /// Команда макроса для возбуждения тревоги на камере через устройство.
    /// </summary>
    public class RaiseAlarmMacroCommand : CameraMacroCommandBase
    {
        private protected override StringCommands Instruction => StringCommands.RAISE_CAMALARM;

        private protected override string Argument => ChannelId.ToString();

        /// <summary>
        /// Создает новый экземпляр класса <see cref="RaiseAlarmMacroCommand" />.
        /// </summary>
        /// <param name="channelId">Идентификатор потока с камеры.</param>
        public RaiseAlarmMacroCommand(int channelId) : base(channelId)
        {
        }

        /// <summary>
        /// Создает копию текущего объекта класса <see cref="RaiseAlarmMacroCommand" />.
        /// </summary>
        /// <returns>Возвращает копию текущего объекта класса <see cref="RaiseAlarmMacroCommand"/>.</returns>
        public override MacroCommand Clone()
        {
            return new RaiseAlarmMacroCommand(ChannelId);
        }

        /// <summary>
        /// Преобразует строковое представление команды в экземпляр класса <see cref="RaiseAlarmMacroCommand"/>.
        /// </summary>
        /// <param name="args">Cтроковое представление команды макроса для возбуждения тревоги на камере.</param>
        /// <param name="macro">При успешной работы метода этот параметр содержит объект <see cref="RaiseAlarmMacroCommand"/> соответствующей строке аргументов.
        /// При возникновении ошибке этот параметр равен null.</param>
        /// <returns>Значение <see langword="true"/>, если преобразование выполнено успешно, в противном случае — <see langword="false"/>.</returns>
        public static bool TryParse(string args, out RaiseAlarmMacroCommand macro)
        {
            // The whole argument must be one integer, the channel id.
            if (int.TryParse(args, out int channelId))
            {
                macro = new RaiseAlarmMacroCommand(channelId);
                return true;
            }
            macro = null;
            return false;
        }
    }

    /// <summary>
    /// Команда макроса для управления выходом камеры.
    /// </summary>
    public class CameraOutPinMacroCommand : CameraMacroCommandBase
    {
        private int _outPinId;
        private bool _shortCircuit;

        /// <summary>
        /// Возвращает или задает идентификатор выхода камеры.
        /// </summary>
        public int OutPinId
        {
            get
            {
                return _outPinId;
            }
            set
            {
                SetProperty(ref _outPinId, value);
            }
        }

        /// <summary>
        /// Возвращает или задает состояние выхода камеры.
        /// </summary>
        public bool ShortCircuit
        {
            get
            {
                return _shortCircuit;
            }
            set
            {
                SetProperty(ref _shortCircuit, value);
            }
        }

        private protected override StringCommands Instruction => StringCommands.IPPTZ;

        private protected override string Argument
        {
            get
            {
                // The pin is written one-based so that the sign can carry the state even for pin
                // 0. Pin 0 shorted on channel 2 is "2 17 1", and pin 2 open is "2 17 -3".
                int state = OutPinId + 1;
                if (!ShortCircuit)
                {
                    state = -state;
                }

                return $"{ChannelId} 17 {state}";
            }
        }

        /// <summary>
        /// The optional minus sign is kept so that the state can be read back from the sign.
        /// </summary>
        private const string Pattern = @"(?<camno>\d+) 17 (?<mask>\-?\d+)";

        /// <summary>
        /// Создает новый экземпляр класса <see cref="CameraOutPinMacroCommand" />.
        /// </summary>
        /// <param name="channelId">Номер потока с камеры.</param>
        /// <param name="outPinId">Идентификатор выходацамеры.</param>
        /// <param name="shortCircuit">Состояние выхода камеры.</param>
        public CameraOutPinMacroCommand(int channelId, int outPinId, bool shortCircuit) : base(channelId)
        {
            OutPinId = outPinId;
            ShortCircuit = shortCircuit;
        }

        /// <summary>
        /// Создает копию текущего объекта класса <see cref="CameraOutPinMacroCommand" />.
        /// </summary>
        /// <returns>Возвращает копию текущего объекта класса <see cref="CameraOutPinMacroCommand"/>.</returns>
        public override MacroCommand Clone()
        {
            return new CameraOutPinMacroCommand(ChannelId, OutPinId, ShortCircuit);
        }

        /// <summary>
        /// Преобразует строковое представление команды в экземпляр класса <see cref="CameraOutPinMacroCommand"/>.
        /// </summary>
        /// <param name="args">Cтроковое представление команды макроса для управления выходом камеры.</param>
        /// <param name="macro">При успешной работы метода этот параметр содержит объект <see cref="CameraOutPinMacroCommand"/> соответствующей строке аргументов.
        /// При возникновении ошибке этот параметр равен null.</param>
        /// <returns>Значение <see langword="true"/>, если преобразование выполнено успешно, в противном случае — <see langword="false"/>.</returns>
        public static bool TryParse(string args, out CameraOutPinMacroCommand macro)
        {
            // Unanchored, so the pattern may match inside a longer argument.
            Match match = new Regex(Pattern).Match(args);
            if (match.Success)
            {
                if (int.TryParse(match.Groups["camno"].Value, out int camNo) &&
                    int.TryParse(match.Groups["mask"].Value, out int mask))
                {
                    // Zero has no sign to read, so it is taken as 1, which is pin 0 shorted.
                    if (mask == 0)
                    {
                        mask = 1;
                    }
                    // Reverses the encoding: -3 gives pin 2 open and 4 gives pin 3 shorted.
                    int outPin = Math.Abs(mask) - 1;
                    bool shortSct = mask > 0;
                    macro = new CameraOutPinMacroCommand(camNo, outPin, shortSct);
                    return true;
                }
            }
            macro = null;
            return false;
        }
    }

    /// <summary>
    /// Базовый класс для команды макроса устанавливающую временные переменные при отключении детекции движения и тревоги на камере.
    /// </summary>
    public abstract class VariableMacroCommandBase : CameraMacroCommandBase
    {
        private bool _alarm;

        /// <summary>
        /// Возвращает или задает значение определяющее какая детекция в камере будет отключена (движения или тревоги).
        /// </summary>
        public bool Alarm
        {
            get { return _alarm; }
            set { SetProperty(ref _alarm, value); }
        }

        private protected override string Argument
        {
            get
            {
                // Alarm selects detskip and otherwise motionskip. Channel 3 with Alarm set gives
                // "video.input.[3].detskip.[%i]". The [%i] part is literal text.
                return $"video.input.[{ChannelId}]." + (Alarm ? "detskip" : "motionskip") + ".[%i]";
            }
        }

        private const string Pattern = @"video\.input\.\[(?<camno>\d+)\]\.(?<mode>\w+)\.\[%i\]";

        /// <summary>
        /// Создает новый экземпляр класса  <see cref="VariableMacroCommandBase"/>.
        /// </summary>
        /// <param name="channelId">Номер потока с камеры.</param>
        /// <param name="alarm">Значение определяющее какая детекция в камере будет отключена (движения или тревоги).</param>
        public VariableMacroCommandBase(int channelId, bool alarm) : base(channelId)
        {
            Alarm = alarm;
        }

        /// <summary>
        /// Преобразует строковое представление команды в экземпляр класса.
        /// </summary>
        /// <param name="args">Cтроковое представление команды макроса.</param>
        /// <param name="channelId">Номер потока с камеры.</param>
        /// <param name="alarm">Значение определяющее какая детекци в камере будет отключена (движения или тревоги).</param>
        /// <returns>Метод воращает допускается ли строковое представление.</returns>
        protected static bool TryParse(string args, out int channelId, out bool alarm)
        {
            Match match = new Regex(Pattern).Match(args);
            // Lazy, so the mode group is read only after the match and the channel parse have
            // succeeded.
            Lazy<string> mode = new Lazy<string>(() => match.Groups["mode"].Value);
            // Any other word in the mode position fails the parse.
            if (match.Success && int.TryParse(match.Groups["camno"].Value, out channelId) && (mode.Value == "detskip" || mode.Value == "motionskip"))
            {
                alarm = mode.Value == "detskip";
                return true;
            }
            else
            {
                // On failure the channel is -1 and alarm is false.
                channelId = -1;
                alarm = false;
                return false;
            }
        }
    }
}
