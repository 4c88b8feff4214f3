/*
 * Shows a WPF window as a modal dialog on its own newly created STA thread, so the calling thread
 * is not blocked unless it calls ThreadJoin. The three start methods share static fields, and each
 * call overwrites the thread, window and token source. ThreadJoin and GetResult therefore act on
 * the most recently started window. Closing the window cancels the token source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Windows.View;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project
{
  internal static class PluginStartWindowHelpers
  {
    private static Thread _thread;
    private static CancellationTokenSource _cancellationTokenSource;
    private static Window _window;

    /// <summary>
    /// Takes a window the caller has already built, then runs the same show sequence as the other
    /// two start methods.
    /// </summary>
    public static void StartWindow(Window window)
    {
      _cancellationTokenSource = new CancellationTokenSource();
      _thread = new Thread(() =>
      {
        _window = window;
        _window.ShowActivated = true;
        _window.Closed += (sender, args) => _cancellationTokenSource.Cancel();
        // Invoke on the thread's own dispatcher runs synchronously, so the window is activated and
        // made topmost before ShowDialog blocks.
        Dispatcher.CurrentDispatcher.Invoke(() => PutWindowForeground(_window));
        _window.ShowDialog();
        // ShowDialog returns only after the window closes. Shutting down this thread's dispatcher
        // then lets the thread finish, which is what ThreadJoin waits for.
        Dispatcher.CurrentDispatcher.InvokeShutdown();
      });
      // WPF windows require a single-threaded apartment, and the apartment must be set before
      // Start.
      _thread.SetApartmentState(ApartmentState.STA);
      _thread.Start();
    }

    public static void StartWindowUsers()
    {
      _cancellationTokenSource = new CancellationTokenSource();
      _thread = new Thread(() =>
      {
        _window = new WindowUsers();
        _window.ShowActivated = true;
        _window.Closed += (sender, args) => _cancellationTokenSource.Cancel();
        Dispatcher.CurrentDispatcher.Invoke(() => PutWindowForeground(_window));
        _window.ShowDialog();
        Dispatcher.CurrentDispatcher.InvokeShutdown();
      });
      _thread.SetApartmentState(ApartmentState.STA);
      _thread.Start();
    }

    public static void StartWindowPrintOrderDocuments(IList<int> documentNumbers)
    {
      _cancellationTokenSource = new CancellationTokenSource();
      _thread = new Thread(() =>
      {
        _window = new WindowPrintOrderDocuments(documentNumbers);
        _window.ShowActivated = true;
        _window.Closed += (sender, args) => _cancellationTokenSource.Cancel();
        Dispatcher.CurrentDispatcher.Invoke(() => PutWindowForeground(_window));
        _window.ShowDialog();
        Dispatcher.CurrentDispatcher.InvokeShutdown();
      });

      _thread.SetApartmentState(ApartmentState.STA);
      _thread.Start();
    }

    /// <summary>
    /// Blocks until the last started window thread ends. It throws if no start method has been
    /// called yet, because _thread is still null.
    /// </summary>
    public static void ThreadJoin()
    {
      _thread.Join();
    }

    /// <summary>
    /// Only WindowUsers supplies a result. Any other window, or no window, gives a default report
    /// type and two nulls. Call this after ThreadJoin so the dialog has closed.
    /// </summary>
    public static (WindowUsers.TypeReport, string, string) GetResult() =>
      _window is WindowUsers window ? window.Result : (default(WindowUsers.TypeReport), null, null);

    private static void PutWindowForeground(Window window)
    {
      // Failures here are swallowed so that a failed activation does not stop the dialog from
      // being shown.
      try
      {
        window.Activate();
        window.Topmost = true;
        window.Focus();
      }
      catch (Exception)
      {
        // ignored
      }
    }
  }
}
