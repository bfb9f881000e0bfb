// The IM and TRTC SDKs are process-wide singletons: test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
