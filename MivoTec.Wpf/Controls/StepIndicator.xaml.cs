/*
 * Draws a row of equal segments, one per step, each Pending, Active or Done. The control is its
 * own DataContext, so the ItemsControl binds to Items. Each StepItem raises PropertyChanged on
 * State, and the template triggers then recolor its segment. Setting StepCount rebuilds the items,
 * and setting CurrentStep clamps the value and recomputes every state. AdvanceTo and CompleteAll
 * queue their work on the dispatcher at Render priority, while Configure and the setters run on
 * the calling thread.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MivoTec.Wpf.Controls;

public partial class StepIndicator : UserControl
{
    /// <summary>
    /// Six segments exist until a caller sets StepCount.
    /// </summary>
    private int _stepCount = 6;
    private int _currentStep;

    public int StepCount
    {
        get => _stepCount;
        // Values below 1 become 1, and every set discards the items and builds new ones.
        set { _stepCount = Math.Max(1, value); Rebuild(); }
    }

    public int CurrentStep
    {
        get => _currentStep;
        // Clamped to 0..StepCount-1: with 6 steps, 9 becomes 5 and -2 becomes 0.
        set { _currentStep = Math.Max(0, Math.Min(value, StepCount - 1)); UpdateStates(); }
    }

    public ObservableCollection<StepItem> Items { get; } = new();

    public StepIndicator()
    {
        InitializeComponent();
        DataContext = this;
        Rebuild();
    }

    /// <summary>Sets the step count and the current step.</summary>
    public void Configure(int stepCount, int currentStep = 0)
    {
        // StepCount is set first so that CurrentStep is clamped against the new count. Rebuild
        // briefly uses the old current step, which the next line replaces.
        StepCount = stepCount;
        CurrentStep = currentStep;
    }

    /// <summary>Advance to a given step (fire-and-forget from any thread).</summary>
    public void AdvanceTo(int stepIndex0Based)
    {
        _ = Dispatcher.InvokeAsync(() => CurrentStep = stepIndex0Based, System.Windows.Threading.DispatcherPriority.Render);
    }

    /// <summary>Fill all segments (boot complete).</summary>
    public void CompleteAll()
    {
        _ = Dispatcher.InvokeAsync(() =>
        {
            // The field is written directly, skipping UpdateStates, because UpdateStates would
            // leave the last segment Active instead of Done.
            _currentStep = StepCount - 1;
            for (int i = 0; i < Items.Count; i++)
                Items[i].State = StepVisualState.Done;
        }, System.Windows.Threading.DispatcherPriority.Render);
    }

    private void Rebuild()
    {
        Items.Clear();
        for (int i = 0; i < StepCount; i++)
            Items.Add(new StepItem { Index = i, State = StepVisualState.Pending });
        UpdateStates();
    }

    private void UpdateStates()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            // With CurrentStep 2 of 5, segments 0 and 1 are Done, 2 is Active, and 3 and 4 are
            // Pending.
            if (i < CurrentStep)  Items[i].State = StepVisualState.Done;
            else if (i == CurrentStep) Items[i].State = StepVisualState.Active;
            else Items[i].State = StepVisualState.Pending;
        }
    }
}

public enum StepVisualState { Pending, Active, Done }

public sealed class StepItem : System.ComponentModel.INotifyPropertyChanged
{
    public int Index { get; init; }
    private StepVisualState _state;
    public StepVisualState State
    {
        get => _state;
        // Raises PropertyChanged on every set, even when the value is unchanged.
        set { _state = value; OnPropertyChanged(); }
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
}
