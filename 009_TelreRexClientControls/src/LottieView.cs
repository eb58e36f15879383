/*
 * Lottie animation view whose playback follows a bindable Playing flag, handing AnimationControl
 * and a DelayMs delay to a DelayedAction. A static counter shared by all instances tracks loaded
 * views, and AnimationControl won't start playback once that counter reaches sixteen or while the
 * view isn't visible. Loading increments the counter and recreates the delayed action if it is
 * missing; unloading decrements it, stops the animation and disposes the action.
 */
using System;
using System.Threading;
using System.Windows;
using TelreRex.UICommon.Behavior;

namespace TelreRex.Client.Controls;

public class LottieView : LottieSharp.WPF.LottieAnimationView
{
    /// <summary>
    /// Shared across every instance; holds the number of views currently loaded.
    /// </summary>
    private static int _parallelCount;
    
    public bool Playing
    {
        get { return (bool)GetValue(PlayingProperty); }
        set { SetValue(PlayingProperty, value); }
    }

    public static readonly DependencyProperty PlayingProperty =
        DependencyProperty.Register(nameof(Playing), typeof(bool), typeof(LottieView),
            new PropertyMetadata(false));


    public int DelayMs
    {
        get { return (int)GetValue(DelayMsProperty); }
        set { SetValue(DelayMsProperty, value);}
    }

    public static readonly DependencyProperty DelayMsProperty =
        DependencyProperty.Register(nameof(DelayMs), typeof(int), typeof(LottieView),
            new PropertyMetadata(0));

    private DelayedAction? _delayedAction;

    private const int MaxParallelCount = 16;

    public LottieView()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Interlocked.Increment(ref _parallelCount);
        // Removing before adding keeps exactly one Unloaded handler, since OnUnloaded detaches
        // itself and a view can be loaded again later.
        Unloaded -= OnUnloaded;
        Unloaded += OnUnloaded;

        // OnInitialized already creates the action, so this branch runs after an earlier unload
        // disposed it.
        if (_delayedAction == null)
        {
            _delayedAction = new DelayedAction(AnimationControl, TimeSpan.FromMilliseconds(DelayMs));
            _delayedAction.Invoke();
        }
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        
        _delayedAction = new DelayedAction(AnimationControl, TimeSpan.FromMilliseconds(DelayMs));
        _delayedAction.Invoke();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        Interlocked.Decrement(ref _parallelCount);
        Unloaded -= OnUnloaded;
        StopAnimation();
        DisposeDelayedAction();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Property changes are ignored until a resource path is set.
        if (base.GetValue(LottieSharp.WPF.LottieAnimationView.ResourcePathProperty) == null)
            return;

        if (e.Property == PlayingProperty)
        {
            var value = (bool)GetValue(PlayingProperty);

            // Copies Playing into the base IsPlaying, which AnimationControl reads to choose
            // between playing and stopping.
            IsPlaying = value;
    
            _delayedAction?.Invoke();
        }
    }

    private void DisposeDelayedAction()
    {
        _delayedAction?.Dispose();
        _delayedAction = null;
    }

    private void AnimationControl()
    {
        if (IsPlaying)
        {
            // The count includes this view itself, so while sixteen views are loaded none of them
            // starts; the request is dropped, not queued.
            if (_parallelCount >= MaxParallelCount || Visibility != Visibility.Visible)
                return;
            
            PlayAnimation();
        }
        else
        {
            StopAnimation();
        }
    }
}
