/*
 * Times how long a number of render cycles take. It calls an initialize callback, then a step
 * callback once per completed WPF render, and reports the elapsed milliseconds when done.
 * Completed renders are detected through the private RenderComplete event of the current media
 * context, reached by reflection, and each one queues the next step at Loaded priority. Running
 * profilers are kept in a static list until they complete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Reflection;
using System.Windows.Media;
using JetBrains.Annotations;
using System.Windows.Threading;

namespace TelreRex.Play.Rendering
{
  public class RenderProfiler : DependencyObject
  {
    private RenderProfiler(int loop, Action initilize, Action step, Action<long> completed)
    {
      Loop = loop;
      Initialize = initilize;
      Step = step;
      Completed = completed;
    }

    #region Properties

    private int Loop { get; set; }
    private Action Initialize { get; set; }
    private Action Step { get; set; }
    private Action<long> Completed { get; set; }

    #endregion

    #region Methods

    public static void StartProfilter(int loop, Action initializeCallback, Action stepCallback, Action<long> completeCallback)
    {
      // Declared first so the completion lambda can remove this instance from the list that holds
      // it while it waits on render callbacks.
      RenderProfiler profiler = null;
      profiler = new RenderProfiler(loop, initializeCallback, stepCallback, result =>
      {
        completeCallback(result);
        _aliveProfiler.Remove(profiler);
      });

      _aliveProfiler.Add(profiler);

      profiler.BeginTest();
    }

    #region Implementation

    private void BeginTest()
    {
      Initialize();
      // Hooked before the first step so that the render the step causes is seen.
      HookMediaContextRenderCompleteEvent();
      _stopwatch = Stopwatch.StartNew();
      _renderCounter = 0;
      TriggerRender();
    }

    private void BackupTrigger()
    {
      // Keeps triggering and rescheduling itself at ApplicationIdle while the counter is at most
      // Loop.
      if (_renderCounter <= Loop)
      {
        TriggerRender();
        Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(BackupTrigger));
      }
    }

    private void EndTest()
    {
      _stopwatch.Stop();
      UnHookMediaContextRenderCompleteEvent();
      Completed(_stopwatch.ElapsedMilliseconds);
    }

    private void HookMediaContextRenderCompleteEvent()
    {
      var assembly = Assembly.GetAssembly(typeof(DrawingContext));
      var mediaContextType = assembly.GetType("System.Windows.Media.MediaContext", true);
      var propertyInfo = mediaContextType.GetProperty("CurrentMediaContext",
        BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty);
      var eventInfo = mediaContextType.GetEvent("RenderComplete",
        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
      var addMethod = eventInfo.GetAddMethod(true);
      var mediaContext = propertyInfo.GetValue(null, null);
      // Binds the private ProcessRenderComplete method to this instance by name.
      var del = Delegate.CreateDelegate(typeof(EventHandler), this, "ProcessRenderComplete");
      addMethod.Invoke(mediaContext, new object[] { del });
    }

    private void UnHookMediaContextRenderCompleteEvent()
    {
      var assembly = Assembly.GetAssembly(typeof(DrawingContext));
      var mediaContextType = assembly.GetType("System.Windows.Media.MediaContext", true);
      var propertyInfo = mediaContextType.GetProperty("CurrentMediaContext",
        BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty);
      var eventInfo = mediaContextType.GetEvent("RenderComplete",
        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty);
      var removeMethod = eventInfo.GetRemoveMethod(true);
      var mediaContext = propertyInfo.GetValue(null, null);
      // A fresh delegate for the same target and method compares equal to the one added in the
      // hook, so removing it detaches that one.
      var del = Delegate.CreateDelegate(typeof(EventHandler), this, "ProcessRenderComplete");
      removeMethod.Invoke(mediaContext, new object[] { del });
    }

    private void ProcessRenderComplete([UsedImplicitly]  object sender, EventArgs e)
    {
      // Posting at Loaded priority runs the next step after the render callback has returned
      // rather than inside it.
      Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(TriggerRender));
    }

    private void TriggerRender()
    {
      // The counter is tested before it is incremented: with Loop 3, the triggers at 0, 1 and 2
      // call Step and the fourth ends the test, so the time covers three steps and the render
      // after the last one.
      if (_renderCounter++ < Loop)
      {
        Step();
        return;
      }
      EndTest();
    }
    #endregion
    #endregion
    #region Fields

    [NotNull]
    static readonly private List<RenderProfiler> _aliveProfiler = new ();

    private Stopwatch _stopwatch;
    private int _renderCounter = 1;

    #endregion
  }
}
