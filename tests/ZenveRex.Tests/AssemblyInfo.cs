using Xunit;

// The tests share the output folder's Data, DataConfig and Cache folders and the static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
