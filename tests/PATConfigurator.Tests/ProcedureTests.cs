/*
 * Exercises the procedure configuration controls and the procedure database together. Steps builds
 * fresh HV, Isub and power controls reset to their defaults. The main test fills them from
 * parameters and collects their configurations into a Procedure. It then saves, reads back,
 * reopens, merges, edits and deletes that procedure through PAT815_TestProcedures on a temporary
 * file. The other tests check single controls: a disabled step, limits close to their range ends,
 * and a power step without a fixed time.
 */
using System;
using System.IO;
using System.Linq;
using PAT815;
using PAT815.ApplicationData;
using PATConfigurator.Procedures.configurateTestMetod;
using PATDataLink.CommunicationHandlers.ProcedureSettings.HVTestSettings;
using Xunit;
using static PAT815.ApplicationData.ApplicationSettingClass;
using static PAT815.ApplicationData.PAT815_TestProcedures;
using MT = PATDataLink.CommunicationHandlers.CommunicationHandler.MeasurementType;

public class ProcedureTests
{
    private static readonly xmlConfiguration.PAT8XX[] meters = { xmlConfiguration.PAT8XX.PAT815 };

    private static TestParameter Param(MT typ, defaultSettinTestParameter setting)
    {
        return new TestParameter { typ = typ, setting = setting };
    }

    private static controlTestBaseConfigurate[] Steps()
    {
        controlTestBaseConfigurate[] steps = { new controlHVConfigurate(), new controlISUBConfigurate(), new controlPowerTestConfigurate() };
        foreach (controlTestBaseConfigurate s in steps)
            s.SetDefault();
        return steps;
    }

    /// <summary>
    /// Procedures are compared by step type and serialized setting text, joined in step order, so
    /// two procedures match only when the order and every setting agree.
    /// </summary>
    private static string Text(Procedure p)
    {
        return string.Join("|", p.configuration.Select(t => t.typ + ":" + SerializeDefaulSettng(t.setting)));
    }

    [Fact]
    public void ProcedureWithThreeStepsSavesAndReopensThroughTheControls()
    {
        // A unique temporary file keeps repeated runs from sharing a database.
        string file = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid() + ".sqlite");
        controlTestBaseConfigurate[] steps = Steps();
        steps[0].FillConfiguration(Param(MT.HighVoltage, new defaultSettinTestParameterHV { U = (int)HVMode.AC3000V, limitI = 0.0012m, time = 30 }));
        steps[1].FillConfiguration(Param(MT.Isub, new defaultSettinTestParameterIsub { time = -1, Limit = 0.0005f }));
        steps[2].FillConfiguration(Param(MT.Power, new defaultSettinTestParameterPower { time = 20, clamp = true }));
        Procedure proc = new Procedure { ShortName = "P1", Name = "Kettles", Description = "yearly" };
        foreach (controlTestBaseConfigurate s in steps)
            proc.configuration.Add(s.GetConfiguration());

        using (PAT815_TestProcedures db = new PAT815_TestProcedures(file, true, xmlConfiguration.PAT8XX.PAT815))
        {
            Assert.True(db.CreateNew(file));
            Assert.True(db.AddNewProcedure(proc, meters) > 0);
            // The list must hold just this procedure, and Single checks that while giving its ID.
            Procedure back = db.Procedure_GetDetail(Assert.Single(db.Procedure_GetList(null)).ID);
            Assert.Equal(Text(proc), Text(back));
            Assert.Contains("U\x02" + "2\x01", Text(back));

            controlTestBaseConfigurate[] reopened = Steps();
            // Each read-back step goes to the control whose _typPomiaru matches its type, so the
            // controls need not follow the stored order.
            foreach (TestParameter t in back.configuration)
                reopened.Single(s => s._typPomiaru == t.typ).FillConfiguration(t);
            Procedure again = new Procedure { ShortName = "P1", Name = "Kettles", Description = "yearly" };
            foreach (controlTestBaseConfigurate s in reopened)
                again.configuration.Add(s.GetConfiguration());
            // Both procedures carry the same settings here, and Merge is expected to return true.
            // After the edits below, comparing the first procedure with the stored one gives
            // false.
            Assert.True(db.Merge(back, again));
            Assert.True(((defaultSettinTestParameterPower)again.configuration[2].setting).clamp);

            back.Name = "Kettles 2";
            // The power step is replaced by a visual inspection step, so index 2 is now the visual
            // test.
            back.configuration.RemoveAt(2);
            back.configuration.Add(Param(MT.VisualInspection, new defaultSettinTestParameterVisualityTest { items = new[] { "Cable?" } }));
            Assert.True(db.UpdateProcedure(back, meters));
            Assert.False(db.Merge(proc, db.Procedure_GetDetail(back.ID)));
            // UpdateAllVisualTest is expected to change the stored procedure's visual step items
            // from Cable? to Plug?.
            Assert.True(db.UpdateAllVisualTest(Param(MT.VisualInspection, new defaultSettinTestParameterVisualityTest { items = new[] { "Plug?" } })));
            Procedure updated = db.Procedure_GetDetail(back.ID);
            Assert.Equal("Kettles 2", updated.Name);
            Assert.Equal("Plug?", ((defaultSettinTestParameterVisualityTest)updated.configuration[2].setting).items[0]);

            db.DeleteProcedure(updated);
            Assert.Empty(db.Procedure_GetList(null));
        }
        // The file is deleted only after the using block has disposed the database object.
        File.Delete(file);
    }

    [Fact]
    public void DisabledStepGivesNoParameterAndIsValid()
    {
        controlTestBaseConfigurate[] steps = Steps();
        // Only limitI differs from the defaults. 0.5 is far above the 0.0024 that the range test
        // accepts, so validation fails while the step is enabled.
        steps[0].FillConfiguration(Param(MT.HV, new defaultSettinTestParameterHV { limitI = 0.5m }));
        Assert.False(steps[0].ValidateConfiguration());
        steps[0].checkBoxEnable.Checked = false;
        Assert.True(steps[0].ValidateConfiguration());
        // A disabled step passes validation and gives no parameter at all.
        Assert.Null(steps[0].GetConfiguration());
    }

    [Fact]
    public void StepLimitsOutsideTheirRangesFailValidation()
    {
        controlTestBaseConfigurate[] steps = Steps();
        steps[0].FillConfiguration(Param(MT.HV, new defaultSettinTestParameterHV { U = 1, time = 10, limitI = 0.0024m }));
        // The HV current limit accepts 0.0024 and rejects 0.0026. The Isub limit accepts 0.0098
        // and rejects 0.0100, so each bound lies between its pair.
        Assert.True(steps[0].ValidateConfiguration());
        steps[0].FillConfiguration(Param(MT.HV, new defaultSettinTestParameterHV { U = 1, time = 10, limitI = 0.0026m }));
        Assert.False(steps[0].ValidateConfiguration());
        steps[1].FillConfiguration(Param(MT.Isub, new defaultSettinTestParameterIsub { time = 5, Limit = 0.0098f }));
        Assert.True(steps[1].ValidateConfiguration());
        steps[1].FillConfiguration(Param(MT.Isub, new defaultSettinTestParameterIsub { time = 5, Limit = 0.0100f }));
        Assert.False(steps[1].ValidateConfiguration());
    }

    [Fact]
    public void ContinuousPowerStepStoresTimeMinusOne()
    {
        controlTestBaseConfigurate power = Steps()[2];
        // time -1 marks a continuous power step. It must validate and come back unchanged as -1f.
        power.FillConfiguration(Param(MT.POWER, new defaultSettinTestParameterPower { time = -1 }));
        Assert.True(power.ValidateConfiguration());
        Assert.Equal(-1f, ((defaultSettinTestParameterPower)power.GetConfiguration().setting).time);
    }
}
