/*
 * Shows progress while a DiagML file loads on a background worker. The worker's thread calls
 * SetStatusLoading, SetStatusCount and SetStatusComplete, and each posts to the UI thread, updates
 * the first DatumItems entry whose DatumType matches, and redraws the status control only if the
 * shared lastRefresh stamp is over 100 ms old. Cancel raises ProjectData.CancelPending and asks
 * Worker to stop. SetOKState, called when loading ends, enables OK, hides Cancel and restores the
 * cursor.
 */
using Avalonia.Controls;
using Avalonia.Input;
using EVRALIX.Project.Forms;
using Avalonia.Threading;
using EVRALIX.Project;
using System;
using System.ComponentModel;

namespace EVRALIX.Views;

public partial class LoadDialog : Window
{
    public bool LeaveOpen { get; set; }

    public LoadDialog()
    {
        InitializeComponent();
        Label_Loading.Text = "Loading DiagML File...";
        LeaveOpen = false;
    }

    /// <summary>
    /// Shows the full file name in the label and its tooltip, and sets a wait cursor that only
    /// SetOKState(true) turns back to an arrow.
    /// </summary>
    public LoadDialog(string diagMLFilename)
    {
        InitializeComponent();
        Label_Loading.Text = "Loading DiagML File:  " + diagMLFilename;
        ToolTip.SetTip(Label_Loading, diagMLFilename);
        Cursor = new Cursor(StandardCursorType.Wait);
        LeaveOpen = false;
    }

    public BackgroundWorker Worker { get; set; }

    /// <summary>
    /// Shared throttle stamp for CallbackPaint and the status setters; it is only read and written
    /// inside UI-thread posts, so the worker thread never touches it.
    /// </summary>
    DateTime lastRefresh = DateTime.Now;
    public void CallbackPaint()
    {
        // Avalonia/Skia: must refresh the UI thread
        Dispatcher.UIThread.Post(() =>
        {
            // Uses a 300 ms gap, wider than the 100 ms of the status setters, so paint callbacks
            // redraw less often.
            if (lastRefresh.AddMilliseconds(300) < DateTime.Now)
            {
                diagMLLoadStatusControl.RefreshItems();
                lastRefresh = DateTime.Now;
            }
        });
    }

    public DatumTypeItem[] DatumItems
    {
        get => diagMLLoadStatusControl.datumItems;
        set
        {
            if (diagMLLoadStatusControl != null)
                diagMLLoadStatusControl.datumItems = value;
        }
    }

    public void SetStatusCount(DatumType datumType, int count)
    {
        // Avalonia: must Post to the UI thread to avoid cross-threading exception
        Dispatcher.UIThread.Post(() =>
        {
            if (DatumItems == null) return;

            // Stops at the first match, so any later item with the same DatumType keeps its old
            // value.
            foreach (var datumTypeItem in DatumItems)
            {
                if (datumTypeItem.DatumType == datumType)
                {
                    datumTypeItem.Count = count;
                    break;
                }
            }

            // Example: with the last refresh at t=0, a count set at t=80 ms is stored but not
            // drawn; the next call after t=100 ms draws it and resets the stamp.
            if (lastRefresh.AddMilliseconds(100) < DateTime.Now)
            {
                diagMLLoadStatusControl.RefreshItems();
                lastRefresh = DateTime.Now;
            }
        });
    }

    public void SetStatusComplete(DatumType datumType)
    {
        // Avalonia: must Post to the UI thread to avoid cross-threading exception
        Dispatcher.UIThread.Post(() =>
        {
            if (DatumItems == null) return;

            foreach (var datumTypeItem in DatumItems)
            {
                if (datumTypeItem.DatumType == datumType)
                {
                    datumTypeItem.Status = DatumStatus.Complete;
                    break;
                }
            }

            if (lastRefresh.AddMilliseconds(100) < DateTime.Now)
            {
                diagMLLoadStatusControl.RefreshItems();
                lastRefresh = DateTime.Now;
            }
        });
    }

    public void SetStatusLoading(DatumType datumType)
    {
        // Avalonia: must Post to the UI thread to avoid cross-threading exception
        Dispatcher.UIThread.Post(() =>
        {
            if (DatumItems == null) return;

            foreach (var datumTypeItem in DatumItems)
            {
                if (datumTypeItem.DatumType == datumType)
                {
                    datumTypeItem.Status = DatumStatus.Loading;
                    break;
                }
            }

            if (lastRefresh.AddMilliseconds(100) < DateTime.Now)
            {
                diagMLLoadStatusControl.RefreshItems();
                lastRefresh = DateTime.Now;
            }
        });
    }

    private void Button_OK_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Close();
    }

    private void Button_Cancel_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        ProjectData.CancelPending = true;
        // CancelAsync only requests a stop and returns at once, the window stays open, and the
        // call is skipped when Worker is null.
        Worker?.CancelAsync();     // Start async process to cancel
    }

    public void SetOKState(bool enabled)
    {
        Dispatcher.UIThread.Post(() =>
        {
            Button_OK.IsEnabled = enabled;
            // OK and Cancel swap: while loading only Cancel is usable, and once enabled only OK
            // remains to close the window.
            Button_Cancel.IsVisible = !enabled;

            // Restore cursor if parsing complete
            if (enabled)
            {
                this.Cursor = new Cursor(StandardCursorType.Arrow);
                this.Title = "Completed";
            }
        });
    }
}
