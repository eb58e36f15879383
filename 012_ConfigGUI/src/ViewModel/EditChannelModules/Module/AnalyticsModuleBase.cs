/*
 * Base for analytics module pages that draw detector zones on the channel image.
 * OnParameterInitialized unpacks Parameter as (ChannelInfo, ISaveSettingsProvider, ImageSize),
 * subscribes to the save and size events, and puts a new ConstructorFigure into the shared
 * PluginContainer. Once the figure has loaded, its Shapes are bound two-way to this Shapes, and
 * its add and remove events go to the virtual ShapesOnAdd and ShapesOnRemove. A save calls Apply,
 * which updates the figure's rules and takes over its collection; Cancel detaches and drops the
 * figure, and Dispose unsubscribes, then applies, then cancels.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConfigGUI.Model.Data;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public abstract class AnalyticsModuleBase<TView> : HttpServiceViewModel<TView, DataModel>
    where TView : UserControl
{
    /// <summary>
    /// Null until OnParameterInitialized and again after Cancel; Apply, the size handler and Cancel
    /// check for null before use.
    /// </summary>
    protected RendaTra.ConstructorFigure _constructorFigure;
    /// <summary>
    /// Read through the class name, so every module page puts its figure into the same container.
    /// </summary>
    public ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;
    
    /// <summary>
    /// Провайдер сохранения настроек
    /// </summary>
    public ISaveSettingsProvider SaveSettingsProvider { get; protected set; }

    #region параметры детектирования
    
    /// <summary>
    /// Supplied by each derived page; Sensitivity changes are written into it.
    /// </summary>
    public abstract DetectorSettings Detector { get; }
    
    /// <summary>
    /// Регулировка чувствительности детектора ( задается пользователем)
    /// </summary>
    private float _sensitivity;
    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }
    
    /// <summary>
    /// Инициализация
    /// </summary>
    /// <param name="sensitivity"></param>
    protected void OnParameterSensitivityInitialized(float sensitivity)
    {
        // Sets the field without RaisePropertyChanged, so OnPropertyChanged does not copy the
        // value back into Detector.
        _sensitivity = sensitivity;
    }
    
    #endregion
        
    #region параметры view
    
    /// <summary>
    /// Размер картинки
    /// </summary>
    private ImageSize _imageSize;
    public ImageSize ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }
    
    /// <summary>
    /// Канал, которому принадлежит плагин аналитики
    /// </summary>
    public ChannelInfo ChannelInfo { get; set; }
    
    /// <summary>
    /// коллекция объектов фигуры. Связана с одноименной коллекцией в _constructorFigure. Приходится передавать сюда из-за остутствии прямого доступа _constructorFigure в .xaml
    /// </summary>
    public ObservableCollection<RendaTra.ShapeRule> Shapes { get; set; } = new ();
    

    #endregion
    
    #region private
    /// <summary>
    /// Volatile so Dispose reads the latest value across threads; once set, later Dispose calls
    /// return at once.
    /// </summary>
    protected volatile bool _isDisposed = false;
    #endregion

    /// <summary>
    /// Конструктор вью
    /// </summary>
    /// <param name="httpService"></param>
    public AnalyticsModuleBase([NotNull] AnalyticServiceHttp httpService) : base(httpService)
    {
        // Stays subscribed until Dispose; the base handler does nothing, and derived pages may
        // override it.
        Shapes.CollectionChanged += ShapesOnCollectionChanged;
    }
    
    #region обработка событий фигуры
    protected virtual void ShapesOnCollectionChanged(object a, NotifyCollectionChangedEventArgs __)
    {
    }
    
    /// <summary>
    /// настройка размера фигуры при редактировании
    /// </summary>
    /// <param name="shapeRule"></param>
    protected void SetSizeEdit(RendaTra.ShapeRule shapeRule)
    {
        // Locks every existing shape and puts the new one on top with ZIndex 100 before adding it.
        foreach (RendaTra.ShapeRule r in Shapes) r.IsEditable = false;

        shapeRule.ZIndex = 100;
        Shapes.Add(shapeRule);
    }

    protected void CancelSizeEdit()
    {
        // Only unlocks the shapes; a shape added by SetSizeEdit stays in Shapes.
        foreach (RendaTra.ShapeRule r in Shapes) r.IsEditable = true;
    }
    
    #endregion

    #region обработка настроек детектора
    
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        switch (propertyName)
        {
            case nameof(Sensitivity): 
                // Each change of Sensitivity goes straight into the detector settings.
                Detector.Sensitivity = Sensitivity; 
                break;
        }
    }
    
    /// <summary>
    /// Инициализация страницы
    /// </summary>
    protected override void OnParameterInitialized()
    {
        (ChannelInfo channeInfo, ISaveSettingsProvider saveSettingsProvider, ImageSize imageSize) = 
            ((ChannelInfo channelInfo, ISaveSettingsProvider ssp, ImageSize imageSize))Parameter;
        // Parameter must be this three-item tuple, or the cast throws InvalidCastException.
        ChannelInfo = channeInfo;
        
        OnParameterSensitivityInitialized(Detector.Sensitivity);

        SaveSettingsProvider = saveSettingsProvider;
        // Enables the save button and routes its event to Apply.
        SaveSettingsProvider.IsSaveBtnEnabled = true;
        SaveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        
        Sensitivity = Detector.Sensitivity;

        ImageSize = imageSize;
        // The size handler is removed again in Dispose.
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;

        // A zero or negative image side falls back to 256; a 0×480 image, for example, gives a
        // 256×480 figure.
        _constructorFigure = new RendaTra.ConstructorFigure
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
        };
        // The Shapes binding is made in the Loaded handler, not here.
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;
        
        PluginContainer.Content = _constructorFigure;
    }

    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs e)
    {
        Apply();
    }

    private void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
    {
        // Sizes with either side zero are ignored.
        if (ImageSize.Width == 0 || ImageSize.Height == 0) return;
        
        if (_constructorFigure is not null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
        else
        {
            // Without a figure, the zones are initialized instead of resized.
            InitDetectorSettings();
        }

        // The derived hook runs for every non-zero size, with or without a figure.
        ImageSizeOnSizeChanged();
    }

    protected virtual void ImageSizeOnSizeChanged()
    {
    }

    /// <summary>
    /// Инициализация области детектирования (ROI) и зоны детектирования
    /// </summary>
    protected virtual void InitDetectorSettings()
    {
    }

    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        Binding binding = new Binding
        {
            Mode = BindingMode.TwoWay,
            Source = this,
            Path = new PropertyPath("Shapes"),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };
        // The two-way binding keeps this Shapes and the figure's ShapesProperty in step, updating
        // on each property change.
        BindingOperations.SetBinding(_constructorFigure, RendaTra.ConstructorFigure.ShapesProperty, binding);

        // Removing before adding leaves a single handler when Loaded fires more than once.
        _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;
        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }
    
    /// <summary>
    /// Добавление примитива в фигуру
    /// (требует переопределения в производных)
    /// </summary>
    /// <param name="e"></param>
    protected virtual void ShapesOnAdd(object sender, NotifyCollectionChangedEventArgs e)
    {
    }
    
    /// <summary>
    /// Удаление примитива
    /// (требует переопределения в производных)
    /// </summary>
    /// <param name="e"></param>
    protected virtual void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
    }

    private void ShapesOnCollectionChanged2(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Replace, Move and Reset are ignored; any other action value throws
        // ArgumentOutOfRangeException.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                ShapesOnAdd(sender, e);
                break;
            case NotifyCollectionChangedAction.Remove:
                ShapesOnRemove(sender, e);
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Сохранение примитивов
    /// </summary>
    protected virtual void Apply()
    {
        // Before initialization or after Cancel there is no figure, and Apply does nothing.
        if (_constructorFigure is not null)
        {
            _constructorFigure.UpdateRules();
            // Shapes now refers to the figure's collection; the handler subscribed in the
            // constructor stays on the earlier collection.
            Shapes = _constructorFigure.Shapes; 
        }
    }

    /// <summary>
    /// Asks the active server to take the channel's anchors anew.
    /// </summary>
    protected Task<bool> ResetAnchorsVectors(int channelId)
        => ResetAnchorsVectorsAsync(GetServerUri(Model.Data.ActiveServer.Data), channelId);

    /// <summary>
    /// Отмена
    /// </summary>
    protected virtual void Cancel()
    {
        if (_constructorFigure is not null)
        {
            // Clears the bindings and unhooks both handlers before the figure is dropped, so the
            // old figure no longer updates Shapes.
            BindingOperations.ClearAllBindings(_constructorFigure);
            _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
            if (_constructorFigure.Shapes is not null) _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;
            _constructorFigure = null;
        }
        // Shapes is cleared whether or not a figure existed, and the container is emptied last.
        Shapes.Clear();

        PluginContainer.Content = null;
    }
    
    /// <summary>
    /// Уничтожение объектов модели
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed) return;

        _isDisposed = true;

        // Apply runs before Cancel because Cancel sets the figure to null; any exception, such as
        // a null ImageSize or SaveSettingsProvider when OnParameterInitialized never ran, is
        // swallowed and skips the remaining steps.
        try
        {
            ImageSize.SizeChanged -= ImageSizeOnSizeChanged;

            Shapes.CollectionChanged -= ShapesOnCollectionChanged;
            
            SaveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
            Apply();
            Cancel();
        }
        catch (Exception)
        {
        }
    }

    #endregion
}
