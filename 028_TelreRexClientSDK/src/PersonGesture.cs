namespace TelreRex.Client.SDK;

[Flags]
public enum PersonGesture {
    Undefined = 0,
    HandsUp = 1,        // Руки вверх
    LeftHandUp = 2,     // Левая рука вверх
    RightHandUp = 4,    // Правая рука вверх
    HandsSide = 8,      // Руки в стороны
    LeftHandSide = 16,  // Левая рука в сторону
    RightHandSide = 32, // Правая рука в сторону
    HandsBent = 64,     // Согнутые руки перед собой
    LeftHandBent = 128, // Одна согнутая левая
    RightHandBent = 256, // Одна согнутая правая
    LeftAngle = 512,     // Наклон к левому плечу
    RightAngle = 1024    // Наклон к правому плечу
}
