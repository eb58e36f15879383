/*
 * Backs a dialog for entering a server host and port. The constructor seeds both from a
 * ServerFactoryDescription, and a Catel validator checks every edit. The add command stays enabled
 * only while no errors remain, and each change to Host or Port re-queries it, so the button
 * follows the input as it is typed. Once the input is valid, the server type, the host and the
 * parsed port become a Marker that is handed to CloseWait. The validator builds the same Marker
 * through ContainServer to reject a server already in Servers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Catel.Data;
using System.Linq.Expressions;
using System.Net;
using Catel.MVVM;
using Microsoft.Extensions.Logging;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using Marker 
    = TelreRex.Client.SDK.Marker;

namespace TelreRex.Client.ViewModels;

[ValidateModel(typeof(AddServerDialogViewModelValidator))]
public sealed class AddServerDialogViewModel 
    : WaitableViewModel<Marker>
{
    public string? Host
    {
        get => GetValue<string>(HostProperty);
        set => SetValue(HostProperty, value);
    }

    public string? Port
    {
        get => GetValue<string>(PortProperty);
        set => SetValue(PortProperty, value);
    }

    public Command AddCommand { get; }
    public Command CancelCommand { get; }

    /// <summary>
    /// These registered defaults are replaced in the constructor by the description's own defaults.
    /// </summary>
    public static readonly PropertyData HostProperty = RegisterProperty<AddServerDialogViewModel, string>(x => x.Host, "192.168.0.100");
    public static readonly PropertyData PortProperty = RegisterProperty<AddServerDialogViewModel, string>(x => x.Port, "7000");

    
    private ServerFactoryDescription ServerFactoryDescription { get; }
    /// <summary>
    /// ContainServer reads this list to detect a server that is already present.
    /// </summary>
    public ServerInfoCollection? Servers { get; set; }

    public AddServerDialogViewModel(ServerFactoryDescription serverFactoryDescription)
    {
        ServerFactoryDescription = serverFactoryDescription
            ?? throw new ArgumentNullException(nameof(serverFactoryDescription));
        
        AddCommand = new Command(AddServer, CanAddServer);
        CancelCommand = new Command(Cancel);
        
        Host = ServerFactoryDescription.DefaultHost;
        // Port is kept as text, and the validator enforces that it is a whole number from 1 to
        // 65535.
        Port = ServerFactoryDescription.DefaultPort.ToString();

        // Validation runs on every change instead of waiting for a first save, so HasErrors, and
        // with it CanAddServer, reflects the input immediately.
        DeferValidationUntilFirstSaveCall = false;
    }

    private bool CanAddServer()
    {
        return !HasErrors;
    }
    
    private void AddServer()
    {
        var marker = GetMarker();
        
        CloseWait(marker);
    }

    /// <summary>
    /// This requires validated input, because ushort.Parse throws on text outside 0 to 65535. The
    /// command reaches it only through HasErrors, and the validator only after zero errors.
    /// </summary>
    private Marker GetMarker()
    {
        var host = Host!;
        var port = ushort.Parse( Port! );

        return Marker.ForServer(ServerFactoryDescription.ServerType, host, port);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == HostProperty.Name
            || e.PropertyName == PortProperty.Name)
        {
            // Without this, the command would keep the enabled state it computed before the edit.
            AddCommand.RaiseCanExecuteChanged();
        }
    }

    public bool ContainServer()
    {
        if (Servers == null)
        {
            return true;
        }

        Marker marker = GetMarker();
        
        // Matches a listed server whose Marker equals the one built from the current input.
        return Servers.Any(s => s.Marker == marker);
    }
}


/// <summary>
/// Adds field errors against HostProperty or PortProperty, and those errors drive HasErrors.
/// </summary>
internal sealed class AddServerDialogViewModelValidator : ValidatorBase<AddServerDialogViewModel>
{
    protected override void ValidateFields( AddServerDialogViewModel instance, List<IFieldValidationResult> validationResults )
    {
        if (String.IsNullOrWhiteSpace(instance.Host))
        {
            string message = Language.IpAddressNotSpecified;
            validationResults.Add(
                FieldValidationResult.CreateError(
                    AddServerDialogViewModel.HostProperty,
                    message ));
        }
        else
        {
            string host = instance.Host!.Trim();
            
            // IP literals pass directly, and anything else must still be accepted as a host name.
            if ( ! IPAddress.TryParse(host, out IPAddress? _) )
            {
                // For example, "server.local" is classed as Dns and passes, while "bad host!" is
                // Unknown and gets an error.
                UriHostNameType hostType = Uri.CheckHostName( host );

                switch (hostType)
                {
                    case UriHostNameType.Unknown:
                    {
                        validationResults.Add(
                            FieldValidationResult.CreateError(
                                AddServerDialogViewModel.HostProperty,
                                Language.IpAddressWrongSpecified ));
                    } break;
                     
                    case UriHostNameType.Basic:
                    case UriHostNameType.Dns:
                    case UriHostNameType.IPv4:
                    case UriHostNameType.IPv6:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        if (String.IsNullOrWhiteSpace(instance.Port))
        {
            string message = Language.PortNotSpecified;
            validationResults.Add(
                FieldValidationResult.CreateError(
                    AddServerDialogViewModel.PortProperty,
                    message ));
        }
        else
        {
            // Parsing as int first separates the two messages. "70000", "0" and "-5" get the range
            // message, while "7a" gets the number message.
            if (int.TryParse(instance.Port, out int iPort ))
            {
                if ( iPort <= 0 || iPort > ushort.MaxValue )
                {
                    validationResults.Add(
                        FieldValidationResult.CreateError(
                            AddServerDialogViewModel.PortProperty,
                            Language.PortUshortRule ));
                }
            }
            else
            {
                validationResults.Add(
                    FieldValidationResult.CreateError(
                        AddServerDialogViewModel.PortProperty,
                        Language.PortUshortNumber ));
            }
        }

        // This check runs only on otherwise valid input, because ContainServer parses Port and
        // would throw on a bad value. The duplicate error appears on Host and shows both values.
        if (validationResults.Count == 0 && instance.ContainServer())
        {
            validationResults.Add(
                FieldValidationResult.CreateError(
                    AddServerDialogViewModel.HostProperty,
                    String.Format(Language.ServerHasAlreadyBeenAdded, instance.Host!, instance.Port!)));
        }
    }
}
