// Engine state is static (one player loop, one set of scenes), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
