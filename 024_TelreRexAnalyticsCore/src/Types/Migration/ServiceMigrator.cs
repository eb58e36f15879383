using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core.Types.Migration;

/// <summary>
/// Менеджер управления сервис миграцией.
/// </summary>
/// <see cref="IServiceMigration"/>
public class ServiceMigrator : IServiceMigrator
{
    private readonly IServiceMigrationManager _migrationManager;
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly ILogger<IServiceMigrator> _logger;

    private bool _isLoaded = false;
    private readonly Func<Type, object> _resolve;
    
    /// <summary>
    /// Текущая миграции сервиса.
    /// </summary>
    public MigrationData CurrentMigration { get; private set; } = null;

    /// <summary>
    /// Может ли выполняться что-либо кроме самой миграции.
    /// </summary>
    public bool IsActivated => CurrentMigration != null;

    /// <summary>
    /// Все доступные миграции.
    /// </summary>
    public IReadOnlyDictionary<string, MigrationData> Migrations { get; private set; } = null;

    /// <summary>
    /// Construction scans and instantiates every marked migration. If an id is stored, that
    /// migration is started at once. Construction throws if the scan fails or the stored id matches
    /// no migration.
    /// </summary>
    private ServiceMigrator(IHostApplicationLifetime hostApplicationLifetime,
        IServiceMigrationManager migrationManager, ILogger<IServiceMigrator> logger, Func<Type, object> resolve)
    {
            _hostApplicationLifetime = hostApplicationLifetime;
            _migrationManager = migrationManager ?? throw new ArgumentNullException(nameof(migrationManager));
            _resolve = resolve ?? throw new ArgumentNullException(nameof(resolve));
            _logger = logger;
            
            Load();
    }

    /// <summary>
    /// The same delegate also resolves the constructor arguments of every migration. A null manager
    /// throws here, while a null lifetime or logger is accepted.
    /// </summary>
    public ServiceMigrator(Func<Type, object> resolve) : this(
            (IHostApplicationLifetime) resolve(typeof(IHostApplicationLifetime)),
            (IServiceMigrationManager) resolve(typeof(IServiceMigrationManager)),
            (ILogger<IServiceMigrator>) resolve(typeof(ILogger<IServiceMigrator>)),
            resolve
        )
    {
        
    }

    /// <summary>
    /// Запрос на запуск миграции.
    /// </summary>
    /// <param name="id">Идентификатор запускаемой миграции.</param>
    private void MigrationRequest(string id)
    {
        // Throws for an id that is not among the scanned migrations.
        if(!Migrations.TryGetValue(id, out var migration))
            throw new MigrationException($"Unable to create migration '{id}'");

        // Handlers are attached before Prepare, so a completion raised during Prepare is still
        // handled.
        InitMigration(migration.Instance);
        migration.Instance.Prepare();
    }
    
    /// <summary>
    /// Инициализация миграции.
    /// </summary>
    /// <exception cref="MigrationException"></exception>
    private void InitMigration(IServiceMigration instance)
    {
        if (instance == null)  throw new MigrationException($"Failed initialize migration!");
        
        // Handlers are only added, never removed, and the instance is shared through Migrations.
        // Each call on the same instance adds another pair.
        instance.PrepareCompletedAsync += PrepareCompleted;
        instance.MigrationCompletedAsync += MigrationCompleted;
    }
    
    /// <summary>
    /// Подготовка к миграции завершена.
    /// </summary>
    private Task PrepareCompleted(object sender, EventArgs e)
    {
        // After the restart, Load finds the stored id and calls Start on that migration.
        _hostApplicationLifetime.RestartService();
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Миграция завершена.
    /// </summary>
    private async Task MigrationCompleted(object sender, EventArgs e)
    {
        // The stored id is cleared before the restart, so the next host starts without an active
        // migration.
        await RequestModeAsync(false, null);
        _hostApplicationLifetime.RestartService();
    }

    /// <summary>
    /// Запуск составляющих менеджера сервис миграции.
    /// </summary>
    private void Load()
    {
        if(!_isLoaded)
        {
            try
            {
                FindAndSetMigrations();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Failed load migrations");
                throw;
            }
        }
        
        // Migrations are scanned once per instance. A scan failure is logged and rethrown, so
        // construction fails.
        _isLoaded = true;
        
        // With no stored id this is a normal start: CurrentMigration stays null and IsActivated
        // stays false.
        if (!_migrationManager.IsActivated)
            return;

        // The stored id persists on disk, so an unknown id fails every start until the file is
        // removed.
        if(!Migrations.TryGetValue(_migrationManager.ActiveMigrationId, out var migrationInstance))
            throw new MigrationException($"Failed to find migration with id = '{_migrationManager.ActiveMigrationId}'");

        CurrentMigration = migrationInstance;

        InitMigration(CurrentMigration.Instance);
        
        CurrentMigration.Instance.Start();
    }
    
    /// <summary>
    /// Поиск и запись найденных миграций в словарь <see cref="Migrations"/>.
    /// </summary>
    private void FindAndSetMigrations()
    {
        var migrations = LoadMigrations();
        Migrations = migrations.ToDictionary(x => x.Id, v => v);
    }

    /// <summary>
    /// Поиск миграций в сборке.
    /// </summary>
    /// <exception cref="MigrationException"></exception>
    private MigrationData[] LoadMigrations()
    {
        IEnumerable<TypeInfo> definedTypes;
        var assembly = typeof(IServiceMigrator).Assembly;
        
        try
        {
            // Only this assembly is scanned. Migrations defined elsewhere are never found.
            definedTypes = typeof(IServiceMigrator).Assembly.DefinedTypes;
        }
        catch (ReflectionTypeLoadException ex)
        {
            // When some types fail to load, the ones that did load are scanned. Null entries stand
            // for the failed types.
            definedTypes = ex.Types
                .Where(t => t != null)
                .Select(t => t.GetTypeInfo());
        }
        
        // A type needs both the attribute and IServiceMigration among its interfaces. A marked
        // class without the interface is skipped silently. Every match is instantiated here, so
        // its dependencies must be resolvable at startup.
        var migrationInfos = definedTypes
            .Select(type => (type, attribute: type.GetCustomAttribute<ServiceMigrationNameAttribute>()))
            .Where(a => a.attribute != null)
            .Where(a => a.type.ImplementedInterfaces.Any(x => x == typeof(IServiceMigration)))
            .Select(a => new MigrationData(a.attribute.MigrationId, a.attribute.Description, CreateMigration(a.type, _resolve)));

        // Materializing here runs CreateMigration once per type, and later steps reuse these
        // instances.
        var migrations = migrationInfos as MigrationData[] ?? migrationInfos.ToArray();
        
        if(migrations.Length == 0)
            return Array.Empty<MigrationData>();

        var exists = migrations
            .GroupBy(x => x.Id)
            .ToDictionary(x => x.Key, v => v.Count());

        // Only the first duplicated id is reported. ToDictionary in FindAndSetMigrations would
        // also throw on a duplicate, but with a less specific message.
        if (exists.Any(x => x.Value > 1))
        {
            throw new MigrationException($"Duplicate service migration id found in the assembly ({assembly.GetName().Name}). " +
                                         $"Service Migration duplicate [{exists.First(x => x.Value > 1).Key}]");
        }
        
        return migrations;
    }

    /// <see cref="IServiceMigrator.RequestModeAsync(bool, string?)"/>
    public async Task<bool> RequestModeAsync(bool enable, string id = null)
    {
        /*  Миграция была отключена?
         *  Здесь неважно какая была бы миграция,
         *  мы не можем запустить именно ту что выбрали.
         *  Другой причины, почему миграция отключилась быть не может.
         */
        if (!enable)
        {
            // Disabling goes straight to the manager, and the id is not checked.
            var mode = await _migrationManager.RequestModeAsync(enable, id);
            return mode;
        }
        
        // Сначала мы проверяем может ли была такая миграция создана.
        if (!Migrations.TryGetValue(id, out var migrationInst))
            return false;

        // Можно ли уже запускать?
        var isCanRun = await migrationInst.Instance.IsAvailableAsync();
        if (!isCanRun)
        {
            return false;
        }
        
        // The id must be stored before Prepare runs. The restart that follows PrepareCompleted
        // reads it back in Load to call Start.
        var result = await _migrationManager.RequestModeAsync(enable, id);
        if (result)
            MigrationRequest(id);
        
        return result;
    }

    /// <summary>
    /// The type needs exactly one public constructor. Each of its parameters is resolved by type
    /// through resolve. Any failure is wrapped in MigrationException with the type name.
    /// </summary>
    private static IServiceMigration CreateMigration(TypeInfo type, Func<Type, object> resolve)
    {
        try
        {
            // Проверяем что у класса есть общедоступный конструктор.
            var constructor = type.GetConstructors().Single(item => item.IsPublic);
            // Узнаем что в него нужно положить для удачной инициализации и записываем
            var parameters = constructor.GetParameters();
            // Нужные типы для конструктора миграции.
            var parameterTypes = parameters.Select(x => x.ParameterType).ToArray();
            // Здесь уже инициализируем требуемые зависимости конструктора.
            var parameterObjs = parameterTypes.Select(resolve).ToArray();
            // Инициализируем объект.
            var instance = (IServiceMigration) constructor.Invoke(parameterObjs);
            
            return instance;
        }
        catch (Exception inner)
        {
            throw new MigrationException($"Unable to create migration '{type.Name}'", inner);
        }
    }
}
