namespace TelreRex.Client.SDK;

/// <summary>
/// Result kinds of a QR check; they are told apart by type.
/// </summary>
public abstract class QrVerificationStatus
{
}

/// <summary>
/// Проверка QR-кода успешно пройдена
/// </summary>
public class QrSuccessStatus : QrVerificationStatus
{
}

/// <summary>
/// QR code is past its expiry.
/// </summary>
public class QrExpiredStatus : QrVerificationStatus
{
}

/// <summary>
/// QR code check failed.
/// </summary>
public class QrFailStatus : QrVerificationStatus
{
}
/// <summary>
/// QR code check has not finished yet.
/// </summary>
public class QrWaitingStatus : QrVerificationStatus
{
}

/// <summary>
/// Данные, проверяемые в QR-коде
/// </summary>
public class QrVerificationData
{
    /// <summary>
    /// Полное имя
    /// </summary>
    public string FullName { get; }
    
    /// <summary>
    /// Дата рождения
    /// </summary>
    public DateTime Birthday { get; } 
    
    /// <summary>
    /// Паспорт
    /// </summary>
    public string Passport { get; }
    
    /// <summary>
    /// Дата и время окончания действия QR-кода
    /// </summary>
    public DateTime ExpiredAt { get; }
    
    /// <summary>
    /// Номер проверяемого QR-кода
    /// </summary>
    public string CodeNumber { get; }

    /// <summary>
    /// Only codeNumber is validated; the other fields may be null or default values.
    /// </summary>
    public QrVerificationData(string codeNumber, string fullName, DateTime birthday, string passport, DateTime expiredAt)
    {
        if (string.IsNullOrEmpty(codeNumber))
        {
            throw new ArgumentException("Argument codeNumber is null or empty!");
        }

        FullName = fullName;
        Birthday = birthday;
        Passport = passport;
        ExpiredAt = expiredAt;
        CodeNumber = codeNumber;
    }
}
