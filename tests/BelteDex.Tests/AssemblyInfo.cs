// The tests share the two channels, the display and the settings, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
