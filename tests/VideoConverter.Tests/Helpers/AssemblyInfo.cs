using Xunit;

// Tests share process-wide state (the default web proxy, the registry, static services): they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
