/*
 * Holds the person groups that belong to one server, plus the currently selected group, and raises
 * change notifications for both through SetProperty. Groups come from IPersonGroupService,
 * resolved through Catel's dependency resolver, and are kept only when their SourceServer equals
 * the marker given to the constructor. The public initializer and UpdateGroup run one at a time
 * through a one-slot semaphore. UpdateGroup selects a group already in the list, and otherwise
 * starts a background reload that selects it afterwards. UpdatingSelf is true while the control
 * sets the selection itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Catel.IoC;
using Catel.MVVM;

using TelreRex.Client.SDK;

namespace TelreRex.PersonCheckpoint.Controls;

public class ServerVideAnalyticsPersonGroupsControl : NotifyObject
{
    /// <summary>
    /// Compared with each group's SourceServer to filter the service's full group list down to this
    /// server.
    /// </summary>
    private readonly Marker _serverMarker;

    /// <summary>
    /// Семафор для синхронизации вызовов методов асинхронрного обновления элементов и актуализации свойства <see cref="ServerVideAnalyticsPersonGroupsControl.AvailableElements"/> 
    /// </summary>
    private readonly SemaphoreSlim _syncSlim;

    private IReadOnlyList<GroupList> _availableElements;

    /// <summary>
    /// Последний обновлённый список доступных элементов
    /// </summary>
    public IReadOnlyList<GroupList> AvailableElements
    {
        get => _availableElements;
        private set
        {
            SetProperty(ref _availableElements, value, nameof(AvailableElements));
        }
    }

    private GroupList _selectedGroup;

    /// <summary>
    /// Текущий выбранный элемент
    /// </summary>
    public GroupList SelectedGroup
    {
        get => _selectedGroup;
        set
        {
            SetProperty(ref _selectedGroup, value, nameof(SelectedGroup));
        }
    }

    /// <summary>
    /// Признак обновления элементов интерфейса внутри себя
    /// </summary>
    public bool UpdatingSelf { get; set; }

    /// <summary>
    /// Конструктор .ctor
    /// </summary>
    /// <param name="serverMarker">GUID сервера в поисковом хранилище</param>
    public ServerVideAnalyticsPersonGroupsControl(Marker serverMarker)
    {
        this._serverMarker = serverMarker;
        // Initial count of one, so only one caller at a time may hold the semaphore.
        _syncSlim = new SemaphoreSlim(1);

        // Starts empty rather than null, so lookups work before the first load; UpdateGroup on an
        // empty list always takes the reload branch.
        _availableElements = Array.Empty<GroupList>();
    }

    private async Task<IReadOnlyList<GroupList>> GetGroupsAsync(CancellationToken cancellationToken)
    {
        // Resolves the service on every call and returns a new list containing only this server's
        // groups.
        return (await this.GetDependencyResolver().Resolve<IPersonGroupService>().GetAllGroupsAsync(cancellationToken))
                                            .Where(x => x.SourceServer.Equals(this._serverMarker))
                                            .ToList();
    }

    /// <summary>
    /// Инициализировать доступные группы
    /// </summary>
    public async Task InitializeAvailableGroupsAsync(CancellationToken cancellationToken)
    {
        var acquired = false;
        try
        {
            await this._syncSlim.WaitAsync(cancellationToken);
            // Set only after the wait succeeds, so a cancelled wait does not release a slot it
            // never took.
            acquired = true;

            AvailableElements = await GetGroupsAsync(cancellationToken).ConfigureAwait(true);
        }
        catch (Exception)
        {
            // Any failure, including cancellation, leaves AvailableElements unchanged and returns
            // without signalling the caller.
            return;
        }
        finally
        {
            if (acquired)
            {
                this._syncSlim.Release();
            }
        }
    }

    /// <summary>
    /// Does not take the semaphore; it reloads the list, then selects groupId if found, and leaves
    /// the selection unchanged for a null or unknown id.
    /// </summary>
    private async Task InitializeAvailableGroupsAsync(CancellationToken cancellationToken, string groupId)
    {
        this.UpdatingSelf = true;

        AvailableElements = await GetGroupsAsync(cancellationToken).ConfigureAwait(true);

        if (groupId != null)
        {
            var group = AvailableElements.FirstOrDefault(x => x.ID == groupId);
            if (group != null)
            {
                SelectedGroup = group;
            }
        }

        this.UpdatingSelf = false;
    }

    /// <summary>
    /// Обновить текуший элемент
    /// </summary>
    /// <param name="groupId">Идентификатор выбранного элемента</param>
    public async void UpdateGroup(string groupId)
    {
        try
        {
            await this._syncSlim.WaitAsync().ConfigureAwait(true);

            var group = this.AvailableElements.FirstOrDefault(x => x.ID == groupId);

            if (group != null)
            {
                this.UpdatingSelf = true;
                this.SelectedGroup = group;
                this.UpdatingSelf = false;
            }
            else
            {
                // The reload is not awaited; the finally block releases the semaphore at once, and
                // the reload then runs outside it.
                _ = Task.Run(async () =>
                {
                    await this.InitializeAvailableGroupsAsync(CancellationToken.None, groupId);
                });
            }
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            this._syncSlim.Release();
        }
    }
}
