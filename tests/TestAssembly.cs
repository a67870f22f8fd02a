// Tests of several parts swap process-wide settings (SetupParameters.Default, the Web API host): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
