using Xunit;

// The engine stand-in and the game's rules are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
