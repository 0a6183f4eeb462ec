using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class F2UFSMTests
{
    class LoggingState : F2UFSMState
    {
        string _name;
        List<string> _log;

        public LoggingState(string name, List<string> log) { _name = name; _log = log; }
        public override void OnEnter() { _log.Add(_name + ".enter"); }
        public override void OnExecute() { _log.Add(_name + ".execute"); }
        public override void OnExit() { _log.Add(_name + ".exit"); }
    }

    [Fact]
    public void AStateIsEnteredBeforeItRunsAndTheFirstTrueTransitionAddedIsTaken()
    {
        List<string> log = new List<string>();
        LoggingState a = new LoggingState("a", log), b = new LoggingState("b", log), c = new LoggingState("c", log);
        bool leaveA = false;
        a.AddTransition(c, () => false);
        a.AddTransition(b, () => leaveA);
        a.AddTransition(c, () => leaveA);
        F2UFSM fsm = new F2UFSM();
        fsm.AddState(a);
        fsm.CurrentState = a;
        Assert.Empty(log);

        fsm.Update();
        leaveA = true;
        fsm.Update();
        fsm.Update();
        fsm.CurrentState = c;
        fsm.Update();
        Assert.Equal(new[] { "a.enter", "a.execute", "a.execute", "a.exit", "b.enter", "b.execute", "b.exit", "c.enter", "c.execute" }, log);
    }
}

public class F2UManagersTests
{
    [Fact]
    public void AManagerCreatedThroughF2UManagersIsAwakeAtOnce()
    {
        Engine.Reset();
        FPLObjectPoolManager manager = F2UManagers.Instance.CreateNewManagerInstance<FPLObjectPoolManager>();
        Assert.Same(manager, FPLObjectPoolManager.Instance);
        Assert.Same(F2UManagers.Instance.transform, manager.transform.parent);
    }
}

public class TrackerTests
{
    [Fact]
    public void TheTrackingUrlCarriesTheSessionAndTheEvent()
    {
        ValdeFen.Analytics.Tracker.Initialize("http://analytics.example/DataTracker.aspx", "Gin Rummy", "p&1", "visitor", "session", "1.0.0", "", "800x480");
        ValdeFen.Analytics.Tracker tracker = ValdeFen.Analytics.Tracker.CreateEventTracker("Game", "Start");
        tracker.AddMeasure("sessioncount", 3);
        tracker.AddDimension("os", "gp");
        Assert.Equal("http://analytics.example/DataTracker.aspx?app=Gin%20Rummy&partner=p%261&vid=visitor&sid=session&ver=1.0.0&uid=&res=800x480"
                     + "&category=Game&action=Start&m.sessioncount=3&d.os=gp", tracker.GetTrackingUrl());
    }
}

public class MiniJSONTests
{
    [Fact]
    public void AHashtableSurvivesARoundTrip()
    {
        Hashtable table = new Hashtable { { "name", "Ann \"A\"" }, { "score", 120L }, { "ratio", 0.5 }, { "won", true }, { "rounds", new ArrayList { 1L, "two", null } } };
        Hashtable back = table.toJson().hashtableFromJson();
        Assert.Equal(table.Count, back.Count);
        foreach (DictionaryEntry entry in table)
        {
            if (entry.Value is ArrayList)
                Assert.Equal((ArrayList)entry.Value, (ArrayList)back[entry.Key]);
            else
                Assert.Equal(entry.Value, back[entry.Key]);
        }
        Assert.Equal("{\"a\":\"b\"}", new Dictionary<string, string> { { "a", "b" } }.toJson());
        Assert.Null("[1]".hashtableFromJson());
        Assert.Null("not json".arrayListFromJson());
    }
}
