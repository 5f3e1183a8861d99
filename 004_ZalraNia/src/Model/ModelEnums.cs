/*
 * Enumerations used across the model; some set explicit numbers, and the others take the default
 * 0-based order.
 */
namespace ZalraNia.Model
{
    public enum DatabaseType
    {
        Local,
        External
    }

    public enum Evaluation
    {
        FAIL = -1,
        SKIP = 0,
        PASS = 1,
        Other = 2
    }

    public enum InspectorType
    {
        TesterOnlyInspector,
        FullInspector,
        ProgramOnlyInspector
    }

    public enum State
    {
        /// <summary>
        /// State starts at 1, so default(State) is 0 and matches no named member.
        /// </summary>
        Normal = 1,
        Expired = 2,
        Approaching = 3,
    }

    public enum TemplateType
    {
        TreeFieldSet = 1,
        TreeFiledSetForDevice = 2,
        TreeFiledSetForContainer = 3
    }

    public enum TreeType
    {
        /// <summary>
        /// Unknown is listed first, so it is TreeType's default value, 0.
        /// </summary>
        Unknown,
        Customer,
        Building,
        Device,
        UserDefined,
        Object
    }
}
