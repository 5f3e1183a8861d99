// Stands in for PATDataLink.CommunicationHandlers, the maker's meter-communication library, which
// is not in this repo: only the measurement types and procedure-setting enums the code names.
namespace PATDataLink.CommunicationHandlers
{
    public static class CommunicationHandler
    {
        /// <summary>
        /// Measurement (test step) types. The code spells several of them more than one way; each
        /// extra spelling is an alias of the same value, so a step stored under one spelling reads
        /// back as the other.
        /// </summary>
        public enum MeasurementType
        {
            Null = 0,
            BarCode,
            UsefulnessTest,
            VisualInspection,
            HV,
            Idelta,
            IEC,
            IPE,
            Isub,
            It,
            RCD,
            RISO,
            RPE,
            IClamp,
            Power,

            visualInspection = VisualInspection,
            HighVoltage = HV,
            ISUB = Isub,
            Riso = RISO,
            Rpe = RPE,
            IclampAutoZero = IClamp,
            POWER = Power,
            iPower = Power,
        }
    }
}

namespace PATDataLink.CommunicationHandlers.ProcedureSettings.RPESettings
{
    /// <summary>Test current of the protective-earth resistance step.</summary>
    public enum RPECurrent { None = 0, _0_2A, _10mA, _25mA }
}

namespace PATDataLink.CommunicationHandlers.ProcedureSettings.RISOSettings
{
    /// <summary>Test voltage of the insulation-resistance step.</summary>
    public enum RISOVoltage { None = 0, _100V, _250V, _500V }
}

namespace PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings
{
    /// <summary>Test voltage of the high-voltage step; U1500/U3000 are aliases of AC1500V/AC3000V.</summary>
    public enum HVMode { None = 0, AC1500V, AC3000V, U1500 = AC1500V, U3000 = AC3000V }
}
