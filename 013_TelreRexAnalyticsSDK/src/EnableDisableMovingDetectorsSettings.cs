using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Common base for detector settings whose geometry is drawn over the camera frame; it carries
    /// no data and cannot be instantiated directly.
    /// </summary>
    public abstract class DrawableDetectorSettings
    {
        protected DrawableDetectorSettings()
        {
            
        }
    }
    
    public class PolygonsSettings: DrawableDetectorSettings
    {
        public IReadOnlyList<Polygon> Areas { get; set; }
        
        /// <summary>
        /// The list is stored as given, not copied, so a caller who keeps the concrete list and
        /// changes it also changes these settings; null is accepted.
        /// </summary>
        protected PolygonsSettings(IReadOnlyList<Polygon> areas)
        {
            Areas = areas;
        }
        
        /// <summary>
        /// Protected, so only derived settings can start from an empty area list; an empty list
        /// rather than null is the default for parameterless construction.
        /// </summary>
        protected PolygonsSettings() : this(new List<Polygon>())
        {
            
        }
    }
    
    public class PolyLinesSettings: DrawableDetectorSettings
    {
        public IReadOnlyList<Polyline> Lines { get; set; }
        
        /// <summary>
        /// Unlike the polygon base, this constructor is public, so plain PolyLinesSettings can be
        /// created directly; the list is stored by reference and null is not rejected.
        /// </summary>
        public PolyLinesSettings(IReadOnlyList<Polyline> lines)
        {
            Lines = lines;
        }
        
        /// <summary>
        /// Parameterless construction yields an empty line list, never null, so derived line
        /// settings can be enumerated without a null check.
        /// </summary>
        public PolyLinesSettings() : this(new List<Polyline>())
        {
            
        }
    }
    
    /// <summary>
    /// Пересечение отрезков
    /// Отправка события о проезде перекрёстка с пересечением контрольного отрезка.
    /// Для каждого события указывается номер проведенной линии.
    /// </summary>
    public class CrossLinesDrawSettings : PolyLinesSettings
    {
        public CrossLinesDrawSettings(IReadOnlyList<Polyline> lines) : base(lines) { }
        /// <summary>
        /// Relies on the base parameterless constructor, so Lines starts as an empty list.
        /// </summary>
        public CrossLinesDrawSettings() { }
    }
    
    /// <summary>
    /// Движение с отставанием при пересечении отрезков
    /// Отправка события о проезде перекрёстка с отставанием и превышением времени пересечения перекрёстка.
    /// Для каждого события указывается номер проведенной линии.
    /// </summary>
    public class RcCrossLinesDrawSettings : PolyLinesSettings
    {
        public RcCrossLinesDrawSettings(IReadOnlyList<Polyline> lines) : base(lines) { }
        public RcCrossLinesDrawSettings() { }
    }
    
    /// <summary>
    /// Проезд по полосе
    /// </summary>
    public class SpeedLinesSettings : PolyLinesSettings
    {
        public SpeedLinesSettings(IReadOnlyList<Polyline> lines) : base(lines) { }
        public SpeedLinesSettings() { }
    }
    
    /// <summary>
    /// Пересечение границ
    /// Нарушение границ зоны видимости камеры. Отправка уведомления о попытке пересечения или перемещения границ.
    /// Для каждого события указывается номер зоны.
    /// </summary>
    public class IntrusionAreasSettings : PolygonsSettings
    {
        public IntrusionAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        /// <summary>
        /// Relies on the base parameterless constructor, so Areas starts as an empty list.
        /// </summary>
        public IntrusionAreasSettings() { }
    }
    
    /// <summary>
    /// Пересечение границ с отставанием
    /// Нарушение границ зоны видимости камеры <i>с отставанием</i>.
    /// Отправка уведомления о отставании.
    /// Для каждого события указывается номер зоны.
    /// </summary>
    public class RcIntrusionAreasSettings : PolygonsSettings
    {
        public RcIntrusionAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public RcIntrusionAreasSettings() { }
    }
    
    /// <summary>
    /// Управление устройством
    /// Отправка уведомления при обнаружении объектов в указанной области.
    /// </summary>
    public class DeviceControlDetectorAreasSettings : PolygonsSettings
    {
        public DeviceControlDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public DeviceControlDetectorAreasSettings() { }
    }
    
    /// <summary>
    /// Управление комнатой
    /// Отправка уведомления при обнаружении объектов в указанных областях.
    /// </summary>
    public class RoomControlDetectorAreasSettings : PolygonsSettings
    {
        public RoomControlDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public RoomControlDetectorAreasSettings() { }
    }

    /// <summary>
    /// Управление комнатой 3
    /// Отправка уведомления при обнаружении объектов в указанных областях.
    /// </summary>
    public class RoomControl3DDetectorAreasSettings : PolygonsSettings
    {
        public RoomControl3DDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public RoomControl3DDetectorAreasSettings() { }
    }

    /// <summary>
    /// Управление зоной. Недоступна на программном анализаторе
    /// Отправка уведомления об изменении количества объектов на момент обнаружения в областях.
    /// </summary>
    public class ZoneControlDetectorAreasSettings : PolygonsSettings
    {
        public ZoneControlDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public ZoneControlDetectorAreasSettings() { }
    }
    
    /// <summary>
    /// Обнаружение действий
    /// Распознавание движения на видимых границах.
    /// Отправка уведомления при обнаружении действия.
    /// Для каждого события указывается номер установленной области.
    /// </summary>
    public class ActivityDetectorAreasSettings : PolygonsSettings
    {
        public ActivityDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public ActivityDetectorAreasSettings() { }
    }
    
    /// <summary>
    /// Обнаружение скопления объектов.
    /// Отправка уведомления при обнаружении скопления объектов в указанной области.
    /// Для каждого события указывается номер установленной области.
    /// </summary>
    public class LoiteringDetectorAreasSettings: PolygonsSettings
    {
        public LoiteringDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public LoiteringDetectorAreasSettings() { }
    }
    
    /// <summary>
    /// Обнаружение скопления объектов с отставанием.
    /// Отправка уведомления при обнаружении скопления с отставанием
    /// объектов в указанной области.
    /// Для каждого события указывается номер установленной области.
    /// </summary>
    public class RcLoiteringDetectorAreasSettings: PolygonsSettings
    {
        public RcLoiteringDetectorAreasSettings(IReadOnlyList<Polygon> areas) : base(areas) { }
        public RcLoiteringDetectorAreasSettings() { }
    }
}
