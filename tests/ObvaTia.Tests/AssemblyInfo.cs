using Xunit;

// Keycodes.Instance and the crash log are shared by the tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
