using Xunit;

// The tests share process-wide state (the settings folder, ErrorMessages.ErrorHandler), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
