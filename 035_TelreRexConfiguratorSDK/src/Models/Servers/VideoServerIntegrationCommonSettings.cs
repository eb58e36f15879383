/*
 * Exposes the IVI user name of an IntegrationSettings object as a notifying property, next to a
 * fixed list of user logins. Every change to IviUserName is written straight into the wrapped
 * settings object, and then the owner's callback runs so the owner can recompute its
 * unsaved-changes state. InitPropertiesFrom rebinds the wrapper to another settings object.
 */
using System;
using System.Collections.Generic;
using Catel.Data;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerIntegrationCommonSettings : NotifyObject
{
	private string _iviUserName;
	private IntegrationSettings _settingsOriginal;
	private readonly Action _checkForUnsavedChanges;
	private bool _iviUserNameSupported;

	public string IviUserName
	{
		get => _iviUserName;
		set => SetProperty(ref _iviUserName, value);
	}

	public IReadOnlyList<string> UsersCollection { get; }

	public bool IviUserNameSupported
	{
		get => _iviUserNameSupported;
		set => 		SetProperty(ref _iviUserNameSupported, value);
	}

	public VideoServerIntegrationCommonSettings(IntegrationSettings integrationSettings, bool iviUserNameSupported,
		Action checkForUnsavedChanges, IReadOnlyList<string> users)
	{
		_checkForUnsavedChanges = checkForUnsavedChanges;
		IviUserNameSupported = iviUserNameSupported;
		UsersCollection = users;
		// This must follow the callback assignment, because setting IviUserName here can raise
		// OnPropertyChanged, which invokes the callback.
		InitPropertiesFrom(integrationSettings);
	}

	public void InitPropertiesFrom(IntegrationSettings integrationSettings)
	{
		_settingsOriginal = integrationSettings;
		IviUserName = integrationSettings.IviUserName;
	}
	
	protected override void OnPropertyChanged(string propertyName)
	{
		switch (propertyName)
		{
			case nameof(IviUserName):
				_settingsOriginal.IviUserName = IviUserName;
				_checkForUnsavedChanges();
				break;
		}

		base.OnPropertyChanged(propertyName);
	}
	
	public bool Equals(IntegrationSettings other)
	{
		return _settingsOriginal.Equals(other);
	}
}
