/*
 * Declares the shared enumerations that the SDK's types use. Many carry
 * [JsonConverter(typeof(TolerantEnumConverter))], so Newtonsoft routes their JSON through that
 * converter; on the rest, Newtonsoft's default enum handling applies. Some are [Flags] sets of
 * single bits meant to be combined with |, others are plain sequential codes, and a few use bit
 * values without [Flags]. Many members carry a Description attribute holding a Russian display
 * label, which can be read through System.ComponentModel. Every enum has a member worth 0, and
 * that member is what an unset field of the type holds.
 */
using TelreRex.Analytics.SDK.JsonConverters;
using TelreRex.Analytics.SDK.Types;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Because the type is backed by byte, values stay within 0 to 255. Members count up from
    /// Unknown = 0 to AV1 = 7, so inserting a member before AV1 renumbers it.
    /// </summary>
    public enum ImageCodecType : byte
    {
        Unknown,
        Jpeg,
        Mpeg4,
        H264,
        H265,
        JpegDiff,
        UncompressedImageDiff,
        AV1
    }

    /// <summary>
    /// Each named speed is a distinct bit, but the type has no [Flags], so a sum such as Low | High
    /// = 0x0A matches no member. Default = 0.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum SceneSpeed : int
    {
        Default = 0x0000,
        Verylow = 0x0001,
        Low = 0x0002,
        Normal = 0x0004,
        High = 0x0008,
        Veryhigh = 0x0010
    }

    /// <summary>
    /// Implicit values run from ZeroProcessingSpeed = 0 to Works = 7, so a default-initialized
    /// field reads as ZeroProcessingSpeed, not Works.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum StatusCause
    {
        ZeroProcessingSpeed,

        ZeroDecodingSpeed,

        ZeroSourceReciveSpeed,

        LargeLagTime,

        HasReconnection,

        DecodingHasSkippedFrames,

        ProcessingHasSkippedFrames,

        Works
    };

    /// <summary>
    /// Success = 0 is the default, followed by Warning = 1 and Failed = 2.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum WorkingStatus : int
    {
        Success,
        
        Warning,
        
        Failed
    }

    /// <summary>
    /// These are plain codes 0 to 3 without [Flags]. MultipleObjects = 3 equals SingleObjects |
    /// SeveralObjects numerically but stands as its own member.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum SceneMotion
    {
        Auto = 0x00,
        
        SingleObjects = 0x01,
        
        SeveralObjects = 0x02,
        
        MultipleObjects = 0x03
    }

    /// <summary>
    /// Each reaction is one bit from 0x01 to 0x80, so Alarm | Fire is 0x82, and NoReaction = 0
    /// means no reaction is set.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum ReactionKind 
    {
        NoReaction = 0x00,
        [Description 
            ("Обратить внимание") ]
        Note = 0x01,
        
        [Description ("Тревога")]
        Alarm = 0x02,
        
        [Description ("Требуется помощь")]
        Help = 0x04,
        
        [Description ("Требуется медицинская помощь")]
        Medical = 0x08,
        
        [Description ("SOS")]
        SOS = 0x10,
        
        [Description ("Обнаружена угроза")]
        Danger = 0x20,
        
        [Description ("Человек в беде")]
        Trouble = 0x40,
        
        [Description ("Пожарная тревога")]
        Fire = 0x80,
    };
    
    /// <summary>
    /// Nothing = 0, and the shapes take bits 0x01, 0x02 and 0x04. Without [Flags], a mix such as
    /// Triangle | Circle = 0x05 has no name.
    /// </summary>
    public enum Shape
    {
        Nothing = 0x00,
        Triangle = 0x01,
        Quadrangle = 0x02,
        Circle = 0x04
    }

    /// <summary>
    /// Unknown = 0, so an unset field is neither Yes nor No.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum Maybe
    {
        Unknown,
        Yes,
        No
    }
    
    public enum NotSupportingDetectorReasons
    {
        PlatformIsNotSupported,
        ProccessorNotSupported
    }

    /// <summary>
    /// None = 0 stands for no platform, and the named systems follow at 1 to 4.
    /// </summary>
    public enum OsPlatforms
    {
        None,
        Linux,
        Windows,
        Macos,
        FreeBsd,
    }
    
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum ProcessorType
    {
        CPU = 0x00,
        GPUCUDA = 0x01
    }
    
    /// <summary>
    /// Sequential codes 0 to 3 rather than bits, so one value names one source. None = 0 means no
    /// hardware source.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum ProcessorSourceType
    {
        [Description("Нет")]
        None = 0x00,
        [Description("Intel QuickSync")]
        Intel = 0x01,
        [Description("NVidia CUDA")]
        Cuda = 0x02,
        [Description("Rockchip MPP")]
        Rockchip = 0x03
    }
    
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum SceneType
    {
        Indoor = 0x00,
        Outdoor = 0x01
    }
    
    /// <summary>
    /// One bit per item up to Backpack = 0x40, so Phone | Knife is 0x03. ObjectClassType gives
    /// Backpack 0x200000, so a numeric cast between the two types does not carry Backpack across.
    /// </summary>
    [Flags]
    public enum Item : int
    {
        NoItem = 0,
        
        [Description("Телефон")]
        Phone = 0x0001,
        
        [Description("Нож")]
        Knife = 0x0002,
        
        [Description("Пистолет")]
        Gun = 0x0004,
        
        [Description("Дубинка")]
        Stick = 0x0008,
        
        [Description("Шокер")]
        Shocker = 0x0010,
        
        [Description("Спрей")]
        Spray = 0x0020,
        
        [Description("Рюкзак")]
        Backpack = 0x0040
    }

    /// <summary>
    /// Poses use bits 0x01, 0x02 and 0x04, with Undefined = 0. Standing | Lying reads as 0x05.
    /// </summary>
    [Flags]
    public enum PersonPose : int
    {
        Undefined = 0,
        [Description("Стоит")]
        Standing = 0x01,
        
        [Description("Сидит")]
        Squatting = 0x02,
        
        [Description("Лежит")]
        Lying = 0x04
    }
    
    /// <summary>
    /// Fourteen gesture bits run from 0x0001 to 0x2000, so any set fits in the low 14 bits. For
    /// example, HandsUp | LeftAngle is 0x0201.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum PersonGesture : int
    {
        Undefined = 0,
        [Description("Руки вверх")]
        HandsUp = 0x0001,
       
        [Description("Левая рука вверх")]
        LeftHandUp = 0x0002,
       
        [Description("Правая рука вверх")]
        RightHandUp = 0x0004,
       
        [Description("Руки в стороны")]
        HandsSide = 0x0008,
       
        [Description("Левая рука в сторону")]
        LeftHandSide = 0x0010,
        
        [Description("Правая рука в сторону")]
        RightHandSide = 0x0020,
        
        [Description("Руки согнуты")]
        HandsBent = 0x0040,
        
        [Description("Левая рука согнута")]
        LeftHandBent = 0x0080,
        
        [Description("Правая рука согнута")]
        RightHandBent = 0x0100,
        
        [Description("Левый угол")]
        LeftAngle = 0x0200,
        
        [Description("Правый угол")]
        RightAngle = 0x0400,
        
        [Description("Руки вперёд")]
        ProfileHandsForward = 0x0800,
        
        [Description("Левая рука вперёд")]
        ProfileLeftHandForward = 0x1000,
        
        [Description("Правая рука вперёд")]
        ProfileRightHandForward = 0x2000
    }
    
    /// <summary>
    /// Recognized = 0 is the default, so an unset state reads as recognized.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum NumberRecognitionState
    {
        Recognized,
        NotRecognized, 
        NotFound
    }
    
    /// <summary>
    /// These are direction codes, not bits. Up = 1 and Down = 2 are declared last but hold the
    /// lowest values after Unknown, while the rest run from 3 to 0x0C. Up and Down carry no
    /// Description.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum MovingDirection
    {
        Unknown = 0,
        [Description("Влево")] Left = 0x03,
        [Description("Вправо")] Right = 0x04,
        [Description("Вниз")] Toward = 0x05,
        [Description("Вверх")] Backward = 0x06,
        [Description("Вверх-влево")] LeftTop = 0x07,
        [Description("Вниз-влево")] LeftBottom = 0x08,
        [Description("Вверх-вправо")] RightTop = 0x09,
        [Description("Вниз-вправо")] RightBottom = 0x0A,
        Up = 0x01,
        Down = 0x02,
        [Description("По часовой стрелке")] ClockWise = 0x0B,
        [Description("Против часовой стрелки")] Counterclockwise = 0x0C
    }
    
    /// <summary>
    /// Ok = 0 is the default, so an unset status reads as Ok.
    /// </summary>
    public enum QrVerificationStatus
    {
        Ok,
        Error,
        Expired,
    }

    /// <summary>
    /// Default = 0, and the kinds sit on bits 0x01 to 0x08 without [Flags], so Touch | Stay = 0x09
    /// is no named member.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum TrespassType
    {
        Default = 0,

        Touch = 0x01,

        Cross = 0x02,

        Full = 0x04,

        Stay = 0x08
    }
    
    /// <summary>
    /// A [Flags] set without the tolerant converter. None = 0, and Flash | Dark | Unfocus = 0x07.
    /// </summary>
    [Flags]
    public enum SabotageKind
    {
        None = 0,
        Flash = 0x01,
        Dark = 0x02,
        Unfocus = 0x04
    }

    /// <summary>
    /// Values run from Success = 0 to UnknownError = 6, so an unset status reads as Success.
    /// </summary>
    public enum VideoSourceConnectionStatus
    {
        Success,
        InvalidCredentials,
        HostUnreachable,
        ChannelNotFound,
        ChannelNotAccessible,
        UnsupportedScheme,
        UnknownError
    }
    
    /// <summary>
    /// ModeRaw's explicit 3 matches the implicit value that would follow ModeLeave = 2, so the
    /// codes stay 0 to 3.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum ModeFilter
    {
        ModeEnterOnce,
        ModeEnterInterval,
        ModeLeave,
        ModeRaw = 3
    };
    
    /// <summary>
    /// A byte-backed flag set in which All = 0x08 is its own bit, not the union of the others, so
    /// (Running | Processed | WithMissing) &amp; All is 0.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum SessionStatus : byte
    {
        None = 0x00,

        Running = 0x01,

        Processed = 0x02,

        WithMissing = 0x04,
        
        All = 0x08
    };

    /// <summary>
    /// Values run from None = 0 to Software = 5, one value per licence kind.
    /// </summary>
    public enum LicenseType
    {
        None,
        Demo,
        Guardant,
        Hasp,
        LicenseServer,
        Software
    };

    /// <summary>
    /// Four set relations coded 0 to 3, with ObjectInAnySets as the default.
    /// </summary>
    public enum ObjectsToGroupRelationType
    {
        ObjectInAnySets,
        ObjectInAllSets,
        ObjectNotInAllSets,
        ObjectNotInAnySets
    }

    public enum LogicOperation
    {
        And,
        Or
    };
    
    /// <summary>
    /// OrigFrame is 0x10; FullFrameOnMotion, appended after it, takes bit 0x08.
    /// </summary>
    [Flags]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum RegionAnalyseType
    {
        /// <summary>
        /// Default = 0 sets no bit. For example, Motion | Tracked is 3 and FullFrame |
        /// OrigFrameOnMotion is 0x24.
        /// </summary>
        Default = 0,
        Motion = 1,
        Tracked = 2,
        FullFrame = 4,
        OrigFrame = 0x0010,
        FullFrameOnMotion = 0x0008,
        OrigFrameOnMotion = 0x0020
    }

    /// <summary>
    /// Default = 0 is neither Remove nor DoNotRemove, so an unset value stays distinct from both
    /// explicit choices.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum LightsAnalyseType
    {
        Default = 0,
        Remove,
        DoNotRemove
    }
    
    /// <summary>
    /// Same 0, 1, 2 layout as LightsAnalyseType, but a separate type, so values cross between the
    /// two only by cast.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum ShadowAnalyseType
    {
        Default = 0,
        Remove,
        DoNotRemove
    }
    
    /// <summary>
    /// Start triggers as bits: Default = 0 sets none, and Motion | LPR | FaceDetected is 7.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    [Flags]
    public enum StartObject
    {
        Default = 0,
        Motion = 1,
        LPR = 2,
        FaceDetected = 4,
    }
    
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum WagonNumberType
    {
        Unknown,
        Cargo,
        Passenger
    }

    /// <summary>
    /// Bit 0x01 is left unused and Weapon jumps to 0x10000; the bag classes after it skip the
    /// server's plate and skeleton bits (0x20000 to 0x100000), so checks must use these exact
    /// values and not bit positions.
    /// </summary>
    [Flags]
    public enum ObjectClassType
    {
        /// <summary>
        /// Because Unclassified is 0, HasFlag(ObjectClassType.Unclassified) is true for every
        /// value, so an empty set is tested with == Unclassified. For example, Human | Vehicle is
        /// 0x06.
        /// </summary>
        Unclassified = 0x00000000,
        [Description("Человек")]
        Human = 0x02,
        [Description("Автомобиль")]
        Vehicle = 0x04,
        [Description("Мотоцикл")]
        Motobike = 0x08,
        [Description("Велосипед")]
        Bicycle = 0x0010,
        [Description("Автобус")]
        Bus = 0x0020,
        [Description("Поезд")]
        Train = 0x0040,
        [Description("Животное")]
        Pet = 0x80,
        [Description("Птица")]
        Bird = 0x0100,
        [Description("Скот")]
        Stock = 0x0200,
        [Description("Воздушный транспорт")]
        Airplane = 0x0400,
        [Description("Двухколесный транспорт")]
        TwoWheeled = 0x0800,
        [Description("Водный транспорт")]
        WaterCraft = 0x1000,
        [Description("Оружие")]
        Weapon = 0x10000,
        [Description("Рюкзак")]
        Backpack = 0x200000,
        [Description("Сумка")]
        Handbag = 0x400000,
        [Description("Спортивная сумка")]
        SportBagHandbag = 0x800000,
        /// <summary>
        /// Sits at 0x1000000, just above SportBagHandbag = 0x800000, and unlike the bag classes has
        /// no Description.
        /// </summary>
        UnmovableA = 0x1000000,
        // The server's licence-plate class.
        Plate = 0x20000,
        // A class the server could not tell; no class's bit.
        Unknown = 0x40000000
    }

    /// <summary>
    /// Ten equipment bits run from 0x01 to 0x200, with NoEquipment = 0. For example, Helmet |
    /// Gloves is 0x84.
    /// </summary>
    [Flags]
    public enum ProtectiveEquipment
    {
        NoEquipment = 0,
        [Description("Очки")]
        Glasses = 0x01,
        [Description("Респиратор")]
        Respirator = 0x02,
        [Description("Перчатки")]
        Gloves = 0x04,
        [Description("Сапоги")]
        Boots = 0x08,
        [Description("Противогаз")]
        GasMask = 0x10,
        [Description("Косынка")]
        Babushka = 0x20,
        [Description("Наушники")]
        Headphones = 0x40,
        [Description("Каска")]
        Helmet = 0x80,
        [Description("Страховочная привязь")]
        SafetyRope = 0x0100,
        [Description("Каскетка")]
        Cap = 0x200,
    }

    /// <summary>
    /// Default = 0 sets no plate kind, and RusOneline | RusTwolines = 0x03 marks both.
    /// </summary>
    [Flags]
    public enum PlateKind
    {
        Default = 0x00,
        [Description("Российские однострочные номера")]
        RusOneline = 0x01,
        [Description("Российские двустрочные номера")]
        RusTwolines = 0x02,
    }

    /// <summary>
    /// None = 0 is the default, ahead of Excellent = 1 and Warning = 2.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum PerformanceStatus
    {
        None,
        Excellent,
        Warning,
    }

    /// <summary>
    /// NotAvailable = 0 is the default, and the codes run up to Scheduled = 6.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum MigrationStatus
    {
        [Description("Недоступна")]
        NotAvailable,

        [Description("Не выполнялась")]
        NotStarted,

        [Description("В процессе")]
        InProgress,

        [Description("Выполнена")]
        Completed,

        [Description("Отменена")]
        Cancelled,

        [Description("Выполнена с ошибками")]
        CompletedWithErrors,

        [Description("Запланирована")]
        Scheduled
    }
}
