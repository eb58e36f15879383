using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.PTZ
{
    /// <summary>
    /// Класс пакет команд. Используется для последовательной отправки неск команд.
    /// </summary>
    internal class CommandPackage
    {
        private int m_sleepTime; // время ожидания между посылками
        private int m_repeatCount = 1; // количество повторений всего пакета данных
        private readonly List<Command> m_pack = new List<Command>(); // пакет команд


        // время ожидания между последовательными посылками в микросекундах
        public int SleepTime
        {
            get => m_sleepTime;

            set
            {
                if (value >= 0)
                {
                    m_sleepTime = value;
                }
            }
        }

        // если > 0, то присвоить новое значение
        public int RepeatCount
        {
            get => m_repeatCount;

            set
            {
                if (value > 0)
                {
                    m_repeatCount = value;
                }
            }
        }

        // количество команд в пакете
        public int CommandCountInPackage => m_pack.Count;

        public CommandPackage()
        { }

        // добавление команды в пакет
        public void AddCommand(Command cmd)
        {
            if (cmd != null)
            {
                m_pack.Add(cmd);
            }
        }

        // добавление команды в пакет
        public void AddCommand(Command[] cmd)
        {
            // A null array throws. Null elements are skipped.
            m_pack.AddRange(cmd.Where(c => c != null));
        }

        // получить команду под индексом
        public Command GetCommand(int index)
        {
            // An index past the end returns null. A negative index throws.
            return index >= CommandCountInPackage ? null : m_pack[index];
        }

        // получить команду под индексом
        public Command this[int i] => GetCommand(i);

        // получение массива байт пакета данных
        public byte[] GetBytes()
        {
            return ToBytes.GetData(this);
        }

        /// <summary>
        /// Преобразование из массива байтов пакета команд в объект.
        /// </summary>
        /// <param name="data">Массив байт с командой.</param>
        public CommandPackage(byte[] data)
        {
            // This is at least an 8-byte header plus one 24-byte command header. A minimum-size
            // buffer therefore holds exactly one empty command.
            if (data.Length < 32)
            {
                throw new System.Exception("data size is wrong");
            }

            m_pack = new List<Command>(4);

            int index = 0;

            // количество данных в пакете
            m_sleepTime = Convertor.GetInt(data, ref index);
            // The layout mirrors ToBytes.GetData: SleepTime and RepeatCount, then per command six
            // Int32 fields followed by the command and mask bytes.
            m_repeatCount = Convertor.GetInt(data, ref index);

            do
            {
                int comSize = Convertor.GetInt(data, ref index),
                    maskSize = Convertor.GetInt(data, ref index),
                    delaytime = Convertor.GetInt(data, ref index),
                    trycount = Convertor.GetInt(data, ref index),
                    repeatCount = Convertor.GetInt(data, ref index),
                    totalSleep = Convertor.GetInt(data, ref index);

                byte[] com = Convertor.GetString(data, ref index, comSize),
                    mask = Convertor.GetString(data, ref index, maskSize);
                // TotalSleep is stored as an absolute value but passed to the constructor as a
                // ratio, which multiplies back by the clamped Time. A delaytime of 0 gives
                // infinity or NaN.
                double totalSleepMultiplier = totalSleep / (double)delaytime;

                Command c = new Command(com, mask, delaytime, trycount, repeatCount, totalSleepMultiplier);
                AddCommand(c);
            } while (index <= data.Length - 0x02);
        }

        /// <summary>
        /// Класс-помощник для разбора полученных байт массива в данные объекта
        /// </summary>
        private class Convertor
        {
            public static int GetInt(byte[] data, ref int index)
            {
                // The read is little- or big-endian according to the machine, matching
                // BitConverter.GetBytes in ToBytes.
                index += 4;
                return BitConverter.ToInt32(data, index - 4);
            }

            public static byte[] GetString(byte[] data, ref int index, int count)
            {
                byte[] res = new byte[count];
                for (int i = 0; i < count; ++i)
                {
                    res[i] = data[index + i];
                }

                index += count;
                return res;
            }
        }

        /// <summary>
        /// Класс-помощник для преобразования данных обьекта в массив байт
        /// </summary>
        private class ToBytes
        {
            public static byte[] GetData(CommandPackage pck)
            {
                // задание размера массива
                int packSize = 8 + 24 * pck.CommandCountInPackage;

                Command cmd;


                // подсчет размера массива
                for (int i = 0; i < pck.CommandCountInPackage; ++i)
                {
                    cmd = pck.GetCommand(i);
                    if (cmd.Cmd != null)
                        packSize += cmd.Cmd.Length;
                    if (cmd.Mask != null)
                        packSize += cmd.Mask.Length;
                }

                // создание массива данных
                System.Collections.Generic.List<byte> arr = new System.Collections.Generic.List<byte>(packSize);


                // добавление в список размеров данных в пакете
                AddBytes(pck.SleepTime, ref arr);
                AddBytes(pck.RepeatCount, ref arr);
                for (int i = 0; i < pck.CommandCountInPackage; ++i)
                {
                    cmd = pck.GetCommand(i);

                    // A null Cmd or Mask is written as length 0 with no bytes. The parser reads it
                    // back as an empty array, not null.
                    int comLength = cmd.Cmd?.Length ?? 0;
                    AddBytes(comLength, ref arr);
                    int maskLength = cmd.Mask?.Length ?? 0;
                    AddBytes(maskLength, ref arr);
                    AddBytes(cmd.Time, ref arr); // интервал поялвения
                    AddBytes(cmd.TryCount, ref arr);
                    AddBytes(cmd.RepeatCount, ref arr);
                    AddBytes(cmd.TotalSleep, ref arr);

                    if (comLength != 0)
                    {
                        arr.AddRange(cmd.Cmd);
                    }
                    if (maskLength != 0)
                    {
                        arr.AddRange(cmd.Mask);
                    }

                }

                // конвертация в массив
                int totalCount = arr.Count;
                byte[] data = new byte[totalCount];
                for (int i = 0; i < totalCount; ++i)
                {
                    data[i] = arr[i];
                }
                return data;
            }

            private static void AddBytes(int number, ref System.Collections.Generic.List<byte> arr)
            {
                arr.AddRange(BitConverter.GetBytes(number));
            }
        }

    }
}
