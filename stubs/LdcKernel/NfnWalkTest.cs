// Stand-in: the walk test of a panel as the native kernel's NFN property service reports it: what a
// tree item offers, the panel's test state and the answer to a walk-test command. With no panel,
// they are what a test hands in.
namespace Matrix.Common
{
    /// <summary>The walk tests that a tree item offers.</summary>
    public sealed class NfnWalkTestConfiguration
    {
        public bool HasWalkTest { get; set; }

        public bool HasZoneWalkTest { get; set; }

        public bool HasLoopWalkTest { get; set; }

        public bool HasDetectorWalkTest { get; set; }

        public int MinZone { get; set; }

        public int MaxZone { get; set; }
    }

    /// <summary>The walk test that runs on a panel; None when none runs.</summary>
    public enum NfnNodeWalkTestState
    {
        None,
        ShouldTestBasic,
        ShouldTestAdvanced
    }

    public enum NfnWalkTestCommandResultType
    {
        Success,
        Failure
    }

    /// <summary>The panel's answer to a walk-test command.</summary>
    public sealed class NfnWalkTestCommandResult
    {
        public NfnWalkTestCommandResultType ResultType { get; set; }
    }
}
