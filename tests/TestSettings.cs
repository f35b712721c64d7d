// Test classes start servers, processes and WinForms on one Mono runtime: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
