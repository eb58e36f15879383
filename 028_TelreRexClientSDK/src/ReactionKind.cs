/*
 * User-chosen reactions as flags. Each named reaction is a distinct power of two from 1 to 128, so
 * several can combine; for example, Alarm | Fire gives 130. NoReaction is 0, and Description
 * attributes hold the display text.
 */
namespace TelreRex.Client.SDK;

using System.ComponentModel;

/// <summary>
/// Реакция, выбранная пользователем из предопределённого списка
/// </summary>
[Flags]
public enum ReactionKind : int {
    NoReaction = 0,
    [Description("Обратить внимание")]
    Note = 1,
    [Description("Тревога")]
    Alarm = 2,
    [Description("Требуется помощь")]
    Help = 4,
    [Description("Требуется медицинская помощь")]
    Medical = 8,
    [Description("SOS")]
    SOS = 16,
    [Description("Обнаружена Угроза")]
    Danger = 32,
    [Description("Человек в беде")]
    Trouble = 64,
    [Description("Пожарная тревога")]
    Fire=128
}
