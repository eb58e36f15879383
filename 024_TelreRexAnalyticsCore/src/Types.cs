using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Values are implicitly 0, 1 and 2; reordering members changes which number a stored or
    /// serialized value maps to.
    /// </summary>
    public enum Processor
    {
        CPU,
        GPUCUDA,
        GPUOCL,
    }

    /// <summary>
    /// Motion | LPR gives 3, meaning both are set.
    /// </summary>
    [Flags]
    public enum StartObject
    {
        Default = 0,
        Motion = 0x1,
        LPR = 0x2,
    }

    /// <summary>
    /// Numbers follow declaration order, so adding a state in the middle shifts the numbers of
    /// every state after it.
    /// </summary>
    public enum MigrationStatus
    {
        NotAvailable,
        NotStarted,
        InProgress,
        Completed,
        Cancelled,
        CompletedWithErrors,
        Scheduled,
    }

    [Flags]
    public enum Shape
    {
        /// <summary>
        /// HasFlag(Nothing) is true for every value because 0 is contained in all of them; compare
        /// with == to test for no shape.
        /// </summary>
        Nothing = 0,
        Triangle = 0x1,
        Quadrangle = 0x2,
        Circle = 0x4
    }

    // битовые флаги элементов, найденных на ч/б фоне в поисках элементов на лицах
    [Flags]
    public enum Item
    {
        /// <summary>
        /// Items combine by OR: a phone and a knife together are 0x3.
        /// </summary>
        NoItem = 0,
        Phone = 0x1,
        Knife = 0x2,
        Gun = 0x4,
        Stick = 0x8,
        Shocker = 0x10,
        Spray = 0x20,
        Backpack = 0x40,
    }

   // битовые флаги для реакций
   [Flags]
   public enum ReactionKind
   {
       // Пустая реакция 
       NoReaction = 0x0,
       // Отметка на записи
       Note = 0x1,
       // ТС
       Alarm = 0x2,
       // Помощь
       Help = 0x4,
       // Медици
       Medical = 0x8,
       // Спаси наши души
       SOS = 0x10,
       // Опастность
       Danger = 0x20,
       // Неприятность
       Trouble = 0x40,
       // Пожарки
       Fire = 0x80,
   }

   // битовые флаги для средств индивидуальной защиты
   [Flags]
   public enum ProtectiveEquipment
   {
       // Пустой набор
       NoEquipment = 0x0,
       // Очки
       Glasses = 0x1,
       // Респиратор
       Respirator = 0x2,
       // Перчатки
       Gloves = 0x4,
       // Ботинки 
       Boots = 0x8,
       // Противогаз
       GasMask = 0x10,
       // Платок или Баложка
       Babushka = 0x20,
       // Наушники
       Headphones = 0x40,
       // Каска
       Helmet = 0x80,
       // Страховочный пояс
       SafetyRope = 0x100,
       // Кепка
       Cap = 0x200,
   }

   /// <summary>
   /// Backed by a byte, so at most eight distinct bits fit; 1 &lt;&lt; 3 is the highest used.
   /// </summary>
   [Flags]
   public enum SessionStatus : byte
   {
       /// <summary>
       /// All is the single bit 8, not the union of the other flags, so HasFlag(All) says nothing
       /// about Running or Processed.
       /// </summary>
       None = 0,
       
       /// <summary>
       /// Указывает, что сессия только создана и инициализируется
       /// </summary>
       Running = 1 << 0,
       
       /// <summary>
       /// Указывает, что сессия обработана, такие сессии будут автоматически передаваться в отчет
       /// </summary>
       Processed = 1 << 1,

       /// <summary>
       /// Указывает, что сессия обработана, но имеются пропуски, такие сессии будут автоматически передаваться в отчет
       /// </summary>
       WithMissing = 1 << 2,
       
       /// <summary>
       /// Указывает, что сессия обработана, но В выбранных регионах есть пропуски, такие сессии будут автоматически передаваться в отчет
       /// </summary>
       All = 1 << 3,
   }

   /// <summary>
   /// Not flags; values are 0, 1 and 2 in declaration order.
   /// </summary>
   public enum ReasonsAbsence
   {
       None,
       Respectful,
       Disrespectful
   }

    public enum ReactionOnPin
    {
        /// <summary>
        /// PIN должен импульсом выходить и возвращаться в состояние закрытия.
        /// Помощь будет выдана при срабатывании замыкания триггера выхода
        /// </summary>
        NotSendEventsDuringOff,
        
        /// <summary>
        /// PIN должен импульсом выходить и возвращаться в состояние закрытия.
        /// Помощь будет выдана при открытии триггера выхода и в момент его закрытия
        /// </summary>
        NotSendEventsDuringOn,
    }

    /// <summary>
    /// Ok is 0, so an unset field reads as Ok.
    /// </summary>
    public enum QrVerificationStatus
    {
        /// <summary>
        /// Указывает, что код подошёл к выбранному событию
        /// </summary>
        Ok,
        /// <summary>
        /// Указывает, что ответ для события был, но код не подошёл
        /// </summary>
        Error,
        /// <summary>
        /// Указывает, что даже не смотря на то, что код вообще есть, время показа кода истекло
        /// </summary>
        Expired
    } 
    
    /// <summary>
    /// Marked as flags, so RusOneline | RusTwolines is 3; Default is 0 and is also the value of an
    /// unset field.
    /// </summary>
    [Flags]
    public enum PlateKind
    {
        /// <summary>
        /// Обычный
        /// </summary>
        Default = 0,
        /// <summary>
        /// Российский в одну строку
        /// </summary>
        RusOneline = 1,
        /// <summary>
        /// Российский в две строки
        /// </summary>
        RusTwolines = 2,
    }
    
    // битовые флаги для поз
    [Flags]
    public enum PersonPose
    {
        Undefined = 0x0,
        Standing = 0x1,    // Стоит
        Squatting = 0x2,   // Приседает
        Lying = 0x4,       // Лежит
        StandUp = 0x8
    }

    // битовые флаги для жестов
    [Flags]
    public enum PersonGesture
    {
        Undefined = 0x0,
        /// <summary>
        /// Both hands up is its own bit 0x1, not LeftHandUp | RightHandUp (0x6); the same holds for
        /// HandsSide, HandsBent and ProfileHandsForward.
        /// </summary>
        HandsUp = 0x1,            // Обе руки вверх
        LeftHandUp = 0x2,         // Левая рука вверх
        RightHandUp = 0x4,        // Правая рука вверх
        HandsSide = 0x8,          // Обе руки в сторону
        LeftHandSide = 0x10,      // Левая рука в сторону
        RightHandSide = 0x20,     // Правая рука в сторону
        HandsBent = 0x40,         // Обе руки согнуты
        LeftHandBent = 0x80,      // Левая рука согнута
        RightHandBent = 0x100,    // Правая рука согнута
        LeftAngle = 0x200,        // Левое плечо под углом
        RightAngle = 0x400,       // Правое плечо под углом
        ProfileHandsForward = 0x800,     // Обе руки вперед
        ProfileLeftHandForward = 0x1000,   // Левая рука вперед
        ProfileRightHandForward = 0x2000    // Правая рука вперед
    }

    // Биты для обозначения точек скелета лица
    [Flags]
    public enum SkeletonFacePointType : Int32
    {
        // Нет точки на лице
        NoFacePoint = 0x0,
        // Кончик носа
        Nose = 0x1,
        // Левый глаз
        LeftEye = 0x2,
        // Правый глаз
        RightEye = 0x4,
        // Левое ухо
        LeftEar = 0x8,
        // Правое ухо
        RightEar = 0x10,
        // Подбородок
        Chin = 0x20,
        // Левый уголок рта
        LeftMouth = 0x40,
        // Правый уголок рта
        RightMouth = 0x80,
        // Филтрум ("впадинка" под носом)
        Filtrum = 0x100,
        // Верхняя кромка верхней губы
        TopLip = 0x200,
        // Нижняя кромка нижней губы
        BottomLip = 0x400,
        // Левая бровь
        LeftBrow = 0x800,
        // Правая бровь
        RightBrow = 0x1000,
        // Переносица
        NoseBridge = 0x2000,
        // Левая щека
        LeftCheek = 0x4000,
        // Правая щека
        RightCheek = 0x8000,
        // Левая скула
        LeftCheekbone = 0x10000,
        // Правая скула
        RightCheekbone = 0x20000
    }
    // Биты для обозначения частей скелета лица (под суммы точек)
    [Flags]
    public enum SkeletonFacePart : Int32
    {
        // Нет части
        NoFacePart = 0x0,
        /// <summary>
        /// Numbered independently of SkeletonFacePointType: Nose is 0x4 here but 0x1 there, so map
        /// between the two by name, not by value.
        /// </summary>
        LeftEye = 0x1,
        RightEye = 0x2,
        Nose = 0x4,
        Mouth = 0x8,
        ForeHead = 0x10,
        Hair = 0x20,
        Chin = 0x40,
        Filtrum = 0x80,
        TopLip = 0x100,
        BottomLip = 0x200,
        LeftBrow = 0x400,
        RightBrow = 0x800,
        NoseBridge = 0x1000,
        LeftCheek = 0x2000,
        RightCheek = 0x4000,
        LeftCheekbone = 0x8000,
        RightCheekbone = 0x10000,
        LeftEar = 0x20000,
        RightEar = 0x40000,
        /// <summary>
        /// Eyes is 0x3; HasFlag(Eyes) needs both eyes set.
        /// </summary>
        Eyes = LeftEye | RightEye,
        Lips = TopLip | BottomLip,
        Brows = LeftBrow | RightBrow,
        Cheeks = LeftCheek | RightCheek,
        Cheekbones = LeftCheekbone | RightCheekbone,
        Ears = LeftEar | RightEar
    }

    // Биты для обозначения точек скелета кисти
    [Flags]
    public enum SkeletonHandPointType : Int32
    {
        // Нет точки на кисти
        NoHandPoint = 0x0,
        // Запястье
        Wrist = 0x1,
        // Большой палец
        ThumbCMC = 0x2,
        /// <summary>
        /// Base joints come first (0x2 to 0x40), then the outer phalanges finger by finger;
        /// PinkyTIP 0x100000 is bit 20, so all 21 points fit in Int32.
        /// </summary>
        ThumbMCP = 0x4,
        // Указательный палец
        IndexMCP = 0x8,
        // Средний палец
        MiddleMCP = 0x10,
        // Безымянный палец
        RingMCP = 0x20,
        // Мизинец
        PinkyMCP = 0x40,
        // Фаланги пальцев. 1):
        // большого
        ThumbIP = 0x80,
        ThumbTIP = 0x100,
        // указательного
        IndexPIP = 0x200,
        IndexDIP = 0x400,
        IndexTIP = 0x800,
        // среднего
        MiddlePIP = 0x1000,
        MiddleDIP = 0x2000,
        MiddleTIP = 0x4000,
        // безымянного
        RingPIP = 0x8000,
        RingDIP = 0x10000,
        RingTIP = 0x20000,
        // мизинца
        PinkyPIP = 0x40000,
        PinkyDIP = 0x80000,
        PinkyTIP = 0x100000
    }
    // Биты для обозначения частей скелета кисти (под суммы точек)
    [Flags]
    public enum SkeletonHandPart : Int32
    {
        // Нет части
        NoHandPart = 0x0,
        // Большой палец
        ThumbFinger = 0x1,
        IndexFinger = 0x2,
        MiddleFinger = 0x4,
        RingFinger = 0x8,
        /// <summary>
        /// Fingers is 0x1F, covering these five bits; Palm 0x20 lies outside it.
        /// </summary>
        PinkyFinger = 0x10,
        // Ладонь
        Palm = 0x20,
        // Пальцы
        Fingers = ThumbFinger | IndexFinger | MiddleFinger | RingFinger | PinkyFinger
    }

    // Биты для обозначения типа руки
    [Flags]
    public enum SkeletonHandType : Int32
    {
        // Неопределенный тип руки
        UndefinedHandType = 0x0,
        // Левая рука
        LeftHandType = 0x1,
        // Правая рука
        RightHandType = 0x2
    }

    // Биты для обозначения точек скелета тела
    [Flags]
    public enum SkeletonPointType : Int32
    {
        // Нет точки на фигуре
        NoPoint = 0x0,
        // Кончик носа
        Nose = 0x1,
        // Левый глаз
        LeftEye = 0x2,
        // Правый глаз
        RightEye = 0x4,
        // Левое ухо
        LeftEar = 0x8,
        // Правое ухо
        RightEar = 0x10,
        // Шея
        Neck = 0x20,
        // Левое плечо
        LeftShoulder = 0x40,
        // Правое плечо
        RightShoulder = 0x80,
        // Левый локоть
        LeftElbow = 0x100,
        // Правый локоть
        RightElbow = 0x200,
        // Левое запястье
        LeftWrist = 0x400,
        // Правое запястье
        RightWrist = 0x800,
        // Левое бедро
        LeftHip = 0x1000,
        // Правое бедро
        RightHip = 0x2000,
        // Левое колено
        LeftKnee = 0x4000,
        // Правое колено
        RightKnee = 0x8000,
        // Левая щиколотка
        LeftAnkle = 0x10000,
        // Правая щиколотка
        RightAnkle = 0x20000
    }

    // Биты для обозначения частей скелета тела (под суммы точек)
    [Flags]
    public enum SkeletonJointType : Int32
    {
        // Нет части
        NoBodyJoint = 0x0,
        // Лицо (левая и правая часть)
        LeftFace = 0x3,
        /// <summary>
        /// Each joint is the OR of its two end points in SkeletonPointType: LeftFace 0x3 = Nose 0x1
        /// | LeftEye 0x2, RightFace 0x5 = Nose | RightEye 0x4.
        /// </summary>
        RightFace = 0x5,
        // Голова (левая и правая часть)
        LeftHead = 0xA,
        RightHead = 0x14,
        // Шея
        FaceNeck = 0x21,
        // Ключица (левая и правая)
        LeftCollar = 0x60,
        RightCollar = 0xA0,
        // Плечо (левое и правое)
        LeftShoulder = 0x140,
        RightShoulder = 0x280,
        // Предплечье (левое и правое)
        LeftForearn = 0x500,
        RightForearn = 0xA00,
        // Корпус (левая и правая часть)
        LeftBody = 0x1020,
        /// <summary>
        /// Body halves run from the neck to the hip: RightBody 0x2020 = Neck 0x20 | RightHip
        /// 0x2000.
        /// </summary>
        RightBody = 0x2020,
        // Таз (левая и правая часть)
        LeftHip = 0x5000,
        /// <summary>
        /// Joints share points, so OR-ing joints loses which ones were meant: LeftFace | RightHead
        /// is 0x17, which also contains RightFace 0x5.
        /// </summary>
        RightHip = 0xA000,
        // Голень (левая и правая часть)
        LeftShin = 0x14000,
        /// <summary>
        /// RightShin 0x28000 = RightKnee 0x8000 | RightAnkle 0x20000; changing a SkeletonPointType
        /// bit means recomputing every joint that uses it.
        /// </summary>
        RightShin = 0x28000
    }
}

namespace TelreRex.Analytics.Core.Configuration
{
   /// <summary>
   /// Values are implicit from 0, so None is also the value of an unset field.
   /// </summary>
   public enum LicenseType
    {
        None,
        Demo,
        Guardant,
        Hasp,
        LicenseServer,
        Software,
    }

    public enum ProcessorSource
    {
        None,
        Intel,
        Cuda,
        Rockchip,

        /// <summary>
        /// Decoding on the processor into gray pictures, the form the analytics reads.
        /// </summary>
        ConvertDownsampledGraySource,

        // The names the video sources (014) give decoding on the processor.
        Cpu = None,
        CPU = None,
    }
}
