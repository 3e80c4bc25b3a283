using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;

public class D7ConfigCheck
{
    readonly ITestOutputHelper output;
    public D7ConfigCheck(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void EveryGetterParses()
    {
        GameRun.Boot();
        var fails = new List<string>();
        int calls = 0;
        foreach (MethodInfo m in typeof(SaGameConfig).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            if (m.Name.StartsWith("On")) continue;
            ParameterInfo[] ps = m.GetParameters();
            List<object[]> argSets = new List<object[]>();
            ParameterInfo first = ps.FirstOrDefault(p => !p.IsOut);
            if (first == null) argSets.Add(new object[ps.Length]);
            else if (first.ParameterType == typeof(int))
                for (int v = 1; v <= 30; v++) { var a = new object[ps.Length]; a[first.Position] = v; argSets.Add(a); }
            else if (first.ParameterType == typeof(BrPropId))
                foreach (BrPropId v in Enum.GetValues(typeof(BrPropId))) { var a = new object[ps.Length]; a[first.Position] = v; argSets.Add(a); }
            foreach (object[] a in argSets)
            {
                foreach (ParameterInfo p in ps) if (!p.IsOut && a[p.Position] == null && p.HasDefaultValue) a[p.Position] = p.DefaultValue;
                try { m.Invoke(null, a); calls++; }
                catch (TargetInvocationException e) { fails.Add(m.Name + "(" + string.Join(",", a.Take(1)) + "): " + e.InnerException.GetType().Name + " " + e.InnerException.Message); }
            }
            // the daily bonus second list
            if (m.Name == "GetDailyBonusOfDay")
                for (int d = 1; d <= 7; d++) { try { m.Invoke(null, new object[] { d, null, null, 2 }); calls++; } catch (TargetInvocationException e) { fails.Add("DailyBonus2nd " + d + ": " + e.InnerException.Message); } }
        }
        output.WriteLine("calls " + calls);
        output.WriteLine("donuts4 groups " + SaGameConfig.GetDonutsBonus(4).Count + " first " + string.Join(":", SaGameConfig.GetDonutsBonus(4)[0][0]));
        List<int> e, c; SaGameConfig.GetPetCareLevelupInfo(out e, out c); output.WriteLine("pet " + string.Join(",", e) + " / " + string.Join(",", c));
        List<int> it, n; SaGameConfig.GetIAPNewContents(out it, out n); output.WriteLine("iapnew " + string.Join(",", it) + " / " + string.Join(",", n));
        output.WriteLine("price3 " + SaGameConfig.GetItemsPrice()[3] + " wheel " + SaGameConfig.GetPetCareWheelContents().Count + " plane4 " + SaGameConfig.GetWinningStreakItemPackageContents(BrPropId.WinningPlanePack4).Count);
        foreach (string f in fails) output.WriteLine(f);
        Assert.Empty(fails);
    }
}
