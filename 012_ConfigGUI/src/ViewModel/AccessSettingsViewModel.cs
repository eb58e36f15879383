/*
 * Lets the user edit which login names belong to four role groups on the active server, add and
 * remove entries, drag them between groups, and send the result back over HTTP. Initialize builds
 * the groups from the server's stored access settings and keeps a serialized snapshot of them.
 * Back compares a fresh snapshot with that one to decide whether to offer saving. Save runs
 * ValidateGroups, turns the groups into name-to-password dictionaries and sends them. It then
 * either navigates to ManageServers, when the current login's data changed and the user agrees, or
 * reloads the groups and takes a new snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.Services;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using Newtonsoft.Json;
using AccessSettings = TelreRex.Analytics.SDK.AccessSettings;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Entries built by CreateUserGroup keep a null Password, while entries made by AddUser start with
/// an empty one; IsCurrentUserChangeData relies on that difference.
/// </summary>
public sealed class User : EditChannelModules.NotifyObject
{
  private string _username;

  public string Username
  {
    get => _username;
    set => RaisePropertyChanged(ref _username, value);
  }

  private string _password;

  public string Password
  {
    get => _password;
    set => RaisePropertyChanged(ref _password, value);
  }

  /// <summary>
  /// Recomputed from the name on each read with an exact, case-sensitive match, so "Admin" is
  /// false; it drives both the view's sort order and the last validation rule.
  /// </summary>
  public bool IsAdmin => Username == "admin";

  /// <summary>
  /// True only for entries created through AddUser, and ValidateGroups demands a non-blank password
  /// just for these.
  /// </summary>
  public bool NotSavedOnServer { get; init; }

  /// <summary>
  /// Private parameterless constructor for Newtonsoft deserialization.
  /// </summary>
  [JsonConstructor]
  private User()
  {
  }

  public User(string name)
  {
    Username = name;
    NotSavedOnServer = false;
  }
}

public sealed class Group : EditChannelModules.NotifyObject
{
  /// <summary>
  /// Computed from Role on every read; a role outside the four known values gets a placeholder
  /// title.
  /// </summary>
  public string Title => GetGroupTitle();

  private string GetGroupTitle()
  {
    return Role switch
    {
      GroupRole.Admin => "Администраторы",
      GroupRole.OperatorDb => "Операторы БД",
      GroupRole.Operator => "Операторы",
      GroupRole.User => "Пользователи",
      _ => "???",
    };
  }

  public GroupRole Role { get; }

  public ObservableCollection<User> Users { get; }

  /// <summary>
  /// JsonIgnore keeps the view out of Newtonsoft serialization, so only the data properties are
  /// written.
  /// </summary>
  [JsonIgnore]
  public ListCollectionView UsersView { get; }

  public Group(GroupRole role, IEnumerable<User> users)
  {
    Role = role;
    Users = new ObservableCollection<User>(users);

    // Sorting by IsAdmin descending and then Username puts "admin" first, e.g. {bob, admin, ann}
    // displays as admin, ann, bob.
    UsersView = (ListCollectionView)CollectionViewSource.GetDefaultView(Users);
    UsersView.SortDescriptions.Add(new SortDescription("IsAdmin", ListSortDirection.Descending));
    UsersView.SortDescriptions.Add(new SortDescription("Username", ListSortDirection.Ascending));
  }
}

[UsedImplicitly]
public sealed class AccessSettingsViewModel : HttpServiceViewModel<View.AccessSettings, DataModel>
{
  /// <summary>
  /// Serialized groups as they were after the last Initialize; Back compares against it.
  /// </summary>
  private string _originalGroupState;

  private ObservableCollection<Group> _groupItems;

  public ICommand SaveChangesCommand { get; set; }

  public ObservableCollection<Group> GroupItems
  {
    get => _groupItems;
    private set => RaisePropertyChanged(ref _groupItems, value);
  }

  private object _selectedItem;

  /// <summary>
  /// Typed as object and compared by reference in RemoveUser, so clearing works only when the
  /// removed instance is the selected one.
  /// </summary>
  public object SelectedItem
  {
    get => _selectedItem;
    set => RaisePropertyChanged(ref _selectedItem, value);
  }

  public ICommand AddUserCommand { get; }
  public ICommand RemoveUserCommand { get; }
  public GroupDropHandler GroupDropHandler { get; } = new();

  /// <summary>
  /// Set for the duration of Save so that a second save started meanwhile returns at once.
  /// </summary>
  private bool _isAction;

  public AccessSettingsViewModel(AnalyticServiceHttp httpService) : base(httpService)
  {
    SaveChangesCommand = new CommandHandler(SaveChangesAsync);

    AddUserCommand = new CommandWithOneParameterHandler<GroupRole>(AddUser);
    RemoveUserCommand = new CommandWithOneParameterHandler<User>(RemoveUser);
  }

  private void RemoveUser(User user)
  {
    // User does not override Equals, so Contains finds the exact instance; First throws if no
    // group holds it.
    var group = GroupItems.First(g => g.Users.Contains(user));

    group.Users.Remove(user);

    if (SelectedItem == user)
      SelectedItem = null;
  }

  private void AddUser(GroupRole groupRole)
  {
    var group = GroupItems.First(g => g.Role == groupRole);

    // Empty name and password make ValidateGroups reject the save until both are filled in.
    var item = new User(string.Empty) { Password = string.Empty, NotSavedOnServer = true };
    group.Users.Add(item);

    SelectedItem = item;
  }

  protected override void OnModelInitalized()
  {
    base.OnModelInitalized();

    // Initialize reads Model, so it runs after the base handler.
    Initialize();
  }

  private void Initialize()
  {
    var settings = Model.Data.ActiveServer.Data.AccessSettings;

    // The group order Admin, OperatorDb, Operator, User matches the order ConstructAccess reads
    // them back in.
    GroupItems = new ObservableCollection<Group>(new[]
    {
      CreateUserGroup(GroupRole.Admin, settings.Admins),
      CreateUserGroup(GroupRole.OperatorDb, settings.OperatorsDb),
      CreateUserGroup(GroupRole.Operator, settings.Operators),
      CreateUserGroup(GroupRole.User, settings.Users)
    });

    // Taken right after building the groups, so an immediate Back finds no changes.
    _originalGroupState = GetCurrentGroupState();
  }

  private static Group CreateUserGroup(GroupRole role, IReadOnlyDictionary<string, string> members)
  {
    // Only the dictionary keys are used; the values are discarded and the new entries keep a null
    // Password.
    return new(role, members.Select(x => new User(x.Key)));
  }
  
  /// <summary>
  /// Сериализация информации о существующих группах. Используется для сравнения, внесённых изменений 
  /// или нет, для вывода диалога о сохранении.
  /// </summary>
  private string GetCurrentGroupState()
  {
    return SerializeService.Serialize(GroupItems.ToArray());
  }

  protected override async void Back()
  {
    base.Back();

    var currentState = GetCurrentGroupState();
    var originalState = _originalGroupState;
    
    // Equal snapshots mean nothing was edited, so the page closes without asking.
    if (currentState == originalState)
    {
      NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(
        Model, ViewContainer, _httpService);
    }
    else
    {
      var window = new YesNoSimpleModalDialog
      {
        Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
        MainText = "Настройки групп пользователей были изменены. Сохранить настройки?"
      };

      var result = await MaterialDesignDialogHelper.ShowDialog<bool>(window);

      if (result)
      {
        var redirect = await Save();

        // A validation or server error leaves the user on this page to correct it.
        if (!string.IsNullOrWhiteSpace(ConnectError))
          return;

        // A true result means Save has already navigated to ManageServers, so a second navigation
        // is skipped.
        if (redirect)
          return;
      }
    
      // Reached when the user declines saving, which discards the edits, or after a successful
      // save with no redirect.
      NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(
        Model, ViewContainer, _httpService);
    }
  }

  private async Task<bool> Save()
  {
    // A call made while another save is running returns false and does nothing else.
    if (_isAction)
      return false;
    
    try
    {
      _isAction = true;

      // Both messages are cleared first because ValidateGroups and the update report failures only
      // through ConnectError.
      ConnectError = null;
      SuccessStatus = null;

      IsConnect = true;

      // Validation runs before ConstructAccess, whose ToDictionary would throw on duplicate names.
      ValidateGroups();
      if (!string.IsNullOrWhiteSpace(ConnectError))
        return false;

      var activeServer = Model.Data.ActiveServer.Data;

      var serviceUri = GetServerUri(activeServer);
      var access = ConstructAccess();

      var saveResult = await UpdateGroupsAsync(serviceUri, access);
      if (saveResult && string.IsNullOrWhiteSpace(ConnectError))
      {
        SuccessStatus = "Данные успешно сохранены";

        var needRedirect = false;
        // When the current login's entry was changed, the stored password is replaced and the user
        // can choose to sign in again.
        if (IsCurrentUserChangeData(out var newPassword))
        {
          if (newPassword != null)
            Model.Data.ActiveServer.Data.Password = newPassword;
          
          var infoDialog = new InfoDialogWithRedirectButton
          {
            Title = "ИЗМЕНЕНИЕ ДАННЫХ ТЕКУЩЕГО ПОЛЬЗОВАТЕЛЯ",
            MainText =
              "Данные текущего пользователя были изменены. Для дальнейшей работы авторизуйтесь заново.",
            RedirectText = "Перейти на начальную страницу"
          };

          // The dialog's result decides whether to leave for ManageServers.
          needRedirect = await MaterialDesignDialogHelper.ShowDialog<bool>(infoDialog);
        }
        
        if (needRedirect)
        {
          NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(
            Model, ViewContainer);

          return true;
        }
        else
        {
          // Reloading from the server and calling Initialize again resets the snapshot, so Back
          // afterwards sees no pending changes.
          var settingsGroup = await GetGroupAsync(serviceUri);

          Model.Data.ActiveServer.UpdateGroups(settingsGroup);

          Initialize();

          return false;
        }
      }
      else if (string.IsNullOrWhiteSpace(ConnectError))
      {
        // Covers an update that failed without reporting its own message.
        ConnectError = "Ошибка обработки данных на сервере при сохранении источника";
      }

      return false;
    }
    finally
    {
      _isAction = false;
      IsConnect = false;
    }
  }
  
  /// <summary>
  /// Был ли изменён пароль текущего пользователя. Если да, надо выполнить запрос на авторизацию.
  /// </summary>
  private bool IsCurrentUserChangeData(out string newPassword)
  {
    // Returns true when the current login is in no group, for example after it was renamed or
    // removed. It also returns true when its Password is non-null, meaning it was typed in here. A
    // loaded entry left untouched still has a null Password and returns false.
    newPassword = null;
    
    var currentUserLogin = Model.Data.ActiveServer.Data.Login;
    var currUserGroup = GroupItems.FirstOrDefault(g => g.Users.Any(u => u.Username == currentUserLogin));

    if (currUserGroup == null)
      return true;
    
    var user = currUserGroup.Users.First(u => u.Username == currentUserLogin);

    if (user.Password != null)
    {
      newPassword = user.Password;
      return true;
    }
    
    return false;
  }

  private AccessSettings ConstructAccess()
  {
    return new AccessSettings
    {
      Admins = GetGroupMembers(GroupRole.Admin),
      OperatorsDb = GetGroupMembers(GroupRole.OperatorDb),
      Operators = GetGroupMembers(GroupRole.Operator),
      Users = GetGroupMembers(GroupRole.User)
    };
  }

  private Dictionary<string, string> GetGroupMembers(GroupRole role)
  {
    // Keys are usernames and values are passwords, which are null for loaded entries that were not
    // edited.
    return GroupItems.First(g => g.Role == role).Users.ToDictionary(x => x.Username, x => x.Password);
  }

  private void ValidateGroups()
  {
    // A deferred query, so it is enumerated again by both the blank-name check and the duplicate
    // check.
    var usernames = GroupItems
      .SelectMany(g => g.Users)
      .Select(u => u.Username);

    // Checks run in order and only the first failure sets the message: blank names, then blank
    // passwords on new entries, then duplicates, then the admin rule.
    var haveEmptyName = usernames.Any(string.IsNullOrWhiteSpace);
    if (haveEmptyName)
    {
      ConnectError = "Нельзя сохранять пользователей с пустым именем";
    }
    else
    {
      var haveEmptyPassword =
        GroupItems
          .SelectMany(g => g.Users.Where(u => u.NotSavedOnServer))
          .Select(u => u.Password)
          .Any(string.IsNullOrWhiteSpace);

      if (haveEmptyPassword)
      {
        ConnectError = "Нельзя сохранять пользователей с пустым паролем";
      }
      else
      {
        // Case-sensitive grouping, so "Bob" and "bob" count as different names.
        var haveSameNames =
          usernames.GroupBy(s => s).Any(g => g.Count() > 1);
        if (haveSameNames)
        {
          ConnectError = "Нельзя сохранять пользователей с одинаковыми именами";
        }
        else
        {
          var group = GroupItems.First(g => g.Role == GroupRole.Admin);
          // An empty Administrators group gives null. "First" follows the same order as the sorted
          // view, which puts "admin" first.
          var first = group.Users.OrderByDescending(u => u.IsAdmin).FirstOrDefault();

          // Because IsAdmin sorts first, this passes exactly when the Administrators group holds
          // an entry named exactly "admin".
          if (first == null || !first.IsAdmin)
            ConnectError = "В группе 'Администраторы' первый пользователь должен иметь имя 'admin'";
        }
      }
    }
  }

  /// <summary>
  /// Wraps Save for the command; the redirect result is ignored because Save navigates on its own.
  /// </summary>
  private async void SaveChangesAsync()
  {
    await Save();
  }
}

/// <summary>
/// A drag target that lets a user entry move onto a group header, but never the "admin" entry.
/// </summary>
public class GroupDropHandler : IDropTarget
{
    public void DragOver(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
        var sourceUser = dropInfo.Data as User;
        var targetItem = dropInfo.TargetItem;

        if (sourceUser == targetItem || sourceUser is null || targetItem == null)
            return;
        
        // The "admin" entry cannot be dragged anywhere, which keeps it in the Administrators
        // group.
        if (sourceUser.Username == "admin")
            return;

        // A Group target gets a highlight and the copy/move effects; a User target returns before
        // any effect is set, so no drop is allowed there.
        if (targetItem is Group)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }
        else if (targetItem is User)
        {
            return;
        }

        dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
    }

    public void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
        // Both sides are unwrapped from the sorted view to the underlying user collection. If the
        // target is not a view, the Group under the pointer supplies its Users instead.
        var sourceCollection = (dropInfo.DragInfo.SourceCollection as ListCollectionView)?.SourceCollection as ObservableCollection<User>;
        var sourceUser = dropInfo.Data as User;

        var targetCollection = (dropInfo.TargetCollection as ListCollectionView)?.SourceCollection as ObservableCollection<User>;
        if (targetCollection == null)
        {
            targetCollection = (dropInfo.TargetItem as Group)?.Users;
        }
        
        if (sourceUser is not null && targetCollection is not null &&
            sourceCollection is not null)
        {
            // Dropping onto the same group leaves it unchanged.
            if (sourceCollection == targetCollection)
                return;
            
            // The same instance is moved, so edits made to it carry over to its new group.
            sourceCollection.Remove(sourceUser);
            targetCollection.Add(sourceUser);
        }
    }
}
