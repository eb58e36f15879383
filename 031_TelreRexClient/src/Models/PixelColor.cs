using System.Runtime.InteropServices;

namespace TelreRex.Client.Models
{
    // Стуктура для удобства работы (добавления пиксела на картинку)
    [StructLayout(LayoutKind.Explicit)]
    public struct PixelColor
    {
        // Единное значение для сложения всех значений каналов цвета пикселя
        [FieldOffset(0)] public readonly uint ColorBGRA;
        /// <summary>
        /// The four bytes overlay ColorBGRA, so on little-endian hardware Blue is the lowest byte:
        /// B=1,G=2,R=3,A=4 reads as 0x04030201.
        /// </summary>
        [FieldOffset(0)] public byte Blue;
        [FieldOffset(1)] public byte Green;
        [FieldOffset(2)] public byte Red;
        [FieldOffset(3)] public byte Alpha;
    }
}
