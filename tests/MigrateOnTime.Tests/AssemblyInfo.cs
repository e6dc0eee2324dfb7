// The parts share static state (the in-memory repository and its "step", AutoMapper's Mapper, the
// kernels), so the test collections run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
