using Avalonia.Headless;
using Xunit;

// The tests share process-wide state (the settings folder, ErrorMessages.ErrorHandler), so they run one at a time,
// on one headless application: starting a new one for each test now and then failed in its cleanup.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
