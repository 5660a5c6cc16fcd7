using Xunit;

// The library tests move the working folder, which every test's relative library paths follow.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
