using System.Collections.Generic;
using System.Linq;
using Xunit;

// The branches of LForm.MakePlan that the patch job rests on, with version.json as the portal serves it.
public class PlanTests
{
    /// <summary>
    /// Three 40-byte deltas chain the bridge build 267 up to 270; each prev must equal the build
    /// before it.
    /// </summary>
    const string Deltas = ",\"deltas\":[{\"prev\":267,\"build\":268,\"file\":\"d268\",\"size\":40},{\"prev\":268,\"build\":269,\"file\":\"d269\",\"size\":40},{\"prev\":269,\"build\":270,\"file\":\"d270\",\"size\":40}]";
    /// <summary>
    /// A rollup from 267 straight to 269; each test appends its size, weighed against 80 bytes for
    /// d268 plus d269.
    /// </summary>
    const string Roll = ",\"rollups\":[{\"base\":267,\"build\":269,\"file\":\"r269\",\"size\":";
    static object Plan(string more, int bridge = 267, int have = 0, bool noRoll = false, int latest = 270, int pv = 2)
    {
        var info = H.J.DeserializeObject("{\"pv\":" + pv + ",\"latest\":" + latest + ",\"bridge\":{\"build\":267,\"file\":\"patch_267.pck\"}" + more + "}");
        // have is 0 or 1: the local chain is empty or already holds d268.
        var chain = new List<object>(new[] { H.J.DeserializeObject("{\"build\":268,\"file\":\"d268\"}") }.Take(have));
        return H.Call(H.LF, "MakePlan", info, bridge, chain, noRoll);
    }
    static bool Ok(object p) { return (bool)H.G(p, "ok"); }
    static string[] Files(object p, string f = "files") { return ((List<object>)H.G(p, f)).Select(e => (string)((IDictionary<string, object>)e)["file"]).ToArray(); }

    [Fact]
    public void DeltaChain_FromTheLocalTop()
    {
        var p = Plan(Deltas, have: 1);
        Assert.True(Ok(p)); Assert.False((bool)H.G(p, "reset"));
        Assert.Equal(new[] { "d269", "d270" }, Files(p));
        Assert.Equal(new[] { "d268", "d269", "d270" }, Files(p, "chain"));
    }

    [Fact]
    public void Rollup_WhenCheaperThanTheDeltas()
    {
        // 70 is under 80, so the rollup wins and the plan restarts from the base.
        var p = Plan(Deltas + Roll + "70}]");
        Assert.True((bool)H.G(p, "reset"));
        Assert.Equal(new[] { "r269", "d270" }, Files(p));
        Assert.Equal(Files(p), Files(p, "chain"));
        // At 90 the two deltas are cheaper.
        Assert.Equal(new[] { "d268", "d269", "d270" }, Files(Plan(Deltas + Roll + "90}]")));
        Assert.Equal(new[] { "d268", "d269", "d270" }, Files(Plan(Deltas + Roll + "70}]", noRoll: true)));   // the fallback when the rollup fails
    }

    [Fact]
    public void UpToDate_KeepsTheChain()
    {
        var p = Plan(Deltas, have: 1, latest: 268);
        Assert.True(Ok(p));
        Assert.Empty(Files(p));
        Assert.Equal(new[] { "d268" }, Files(p, "chain"));
    }

    [Fact]
    public void NoPlan_ForAnOldFormat_ABrokenChain_OrAnotherBase()
    {
        Assert.False(Ok(Plan(Deltas, pv: 1)));
        // 999 breaks the link after d268.
        Assert.False(Ok(Plan(Deltas.Replace("\"prev\":268", "\"prev\":999"))));
        var older = Plan(Deltas, bridge: 266);                        // the portal's base is newer: fetch the bridge patch
        Assert.False(Ok(older));
        Assert.Equal("patch_267.pck", ((IDictionary<string, object>)H.G(older, "bridge"))["file"]);
        Assert.Null(H.G(Plan(Deltas, bridge: 268), "bridge"));        // a newer local base: nothing to fetch
    }
}
