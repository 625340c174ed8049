using Xunit;

// The app keeps its container, Forms' platform services and the Android stand-in's main loop in
// statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
