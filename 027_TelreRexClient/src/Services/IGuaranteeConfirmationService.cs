namespace TelreRex.Client.Services;

/// <summary>
/// Asks the user to confirm the guarantee terms once they are due (IAppOptions.NextGuaranteeConfirmationDateShow).
/// </summary>
public interface IGuaranteeConfirmationService
{
    Task ShowAsync();
}
