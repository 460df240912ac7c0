using Xunit;

// The app's statics (MvvmCross' container, the Forms application, the Android main loop) are one per
// process, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
