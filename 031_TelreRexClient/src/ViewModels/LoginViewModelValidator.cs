using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Catel;
using Catel.Data;
using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels
{
    public sealed class LoginViewModelValidator : ValidatorBase<LoginViewModel>
    {
        // Допустимые в логине спец. символы, экранированные для
        // использования внутри набора символов регулярного выражения
        private const string UserNameSpecSymbols = "\\-\\._! ";

        // правила для string: логин может содержать латиницу, кириллицу (включая ё),
        // цифры, '-', '.', '_', '!' и пробелы
        private const string UserNameRegEx = @"^[a-zA-Z0-9а-яА-ЯёЁ" + UserNameSpecSymbols + "]*$";

        protected override void ValidateFields(LoginViewModel instance, List<IFieldValidationResult> validationResults)
        {
            // Automatic enterprise sign-in takes no login, password or address, so no field errors
            // are reported for it.
            if (instance.SelectedAuthenticationMethod == AuthenticationMethod.EnterpriseAuto)
                return;

            if (string.IsNullOrWhiteSpace(instance.Login))
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    LoginViewModel.LoginProperty,
                    TelreRex.Client.Localization.Global.Language.LoginNoSpecified));
            }

            // Whitespace-only values fail here just like null or empty ones.
            if (string.IsNullOrWhiteSpace(instance.Password))
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    LoginViewModel.PasswordProperty,
                    TelreRex.Client.Localization.Global.Language.PasswordNoSpecified));
            }

            // Runs even when the login is empty, though the pattern ends in '*', so an empty login
            // matches and gets only the "not specified" error. A login made only of spaces passes
            // the pattern yet already failed the check above. A null login is checked here
            // as an empty one.
            if (ValidateField(instance.Login ?? string.Empty) == false)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    LoginViewModel.LoginProperty,
                    TelreRex.Client.Localization.Global.Language.IncorrectInput));
            }

            if (instance.SelectedAuthenticationMethod == AuthenticationMethod.EnterpriseManual)
            {
                var isValid = Uri.TryCreate(instance.EnterpriseServerAddress, UriKind.Absolute, out var uri)
                              && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
                if (!isValid)
                {
                    validationResults.Add(FieldValidationResult.CreateError(
                        LoginViewModel.EnterpriseServerAddressProperty,
                        TelreRex.Client.Localization.Global.Language.EnterEnterpriseServerAddress));
                }
            }
        }

        /// <summary>
        /// Проверка поля Логин
        /// </summary>
        /// <param name="field">Проверяемое поле</param>
        private static bool ValidateField(string field)
        {
            // The pattern is anchored at both ends, so one character outside the allowed set
            // anywhere, such as '@' in "a@b", fails the whole login.
            return Regex.IsMatch(
                input: field,
                pattern: UserNameRegEx);
        }
    }
}
