using TelreRex.MobileApp.Infrastructure;

namespace TelreRex.MobileApp.Shared
{
    /// <summary>
    /// Header fields of a NAL unit; nal_unit_type is a 5-bit field.
    /// </summary>
    internal class NalUnit
    {
        /// <summary>
        /// Всегда равно нулю (Установите значение, FALSE если синтаксическая структура возбуждена с помощью бита forbidden_zero_bit равного единице как для декодеров H.264, соответствующих данной рекомендации | Международного стандарта, так и для декодеров, разработанных до H.264 (МСЭ-Т Рек. Н.264 | ISO/MЭК 14496-10))
        /// </summary>
        public uint Forbidden_zero_bit
        {
            get;set;
        }
        /// <summary>
        ///  значение двух бит, указывающие важность кодов конкретного заголовка NAL (если 00, то еще можно от減ить порядок(это не I-кадр))
        /// </summary>
        public uint Nal_ref_idc
        {
            get;set;
        }
        /// <summary>
        /// Идентификатор временного уровня. По умолчанию значение равно 0.
        /// </summary>
        public uint temporal_id_plus1
        {
            get;set;
        }
        /// <summary>
        /// Тип NAL 
        /// </summary>
        public NALU_TYPE Nal_unit_type  // u(5)
        {
            get;set;
        }
    }
}
