/*
 * Tests the core without a level: a StateMachine fed RecordingState instances that log each Enter,
 * Execute and Exit into one shared list, and the service locator across two scenes registered with
 * StandIn.Player and loaded in turn.
 */
using System.Collections.Generic;
using CalveDex.Manager;
using CalveDex.StateMachine;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The shared core every job stands on: the state machine and the service locator.</summary>
    public class CoreTests
    {
        /// <summary>
        /// Each call appends its kind and the state's name to the list it was given, so a single
        /// list records the order of calls across several states.
        /// </summary>
        sealed class RecordingState : IState
        {
            readonly string _name;
            readonly List<string> _log;
            public RecordingState(string name, List<string> log) { _name = name; _log = log; }
            public void Enter() => _log.Add("enter " + _name);
            public void Execute() => _log.Add("execute " + _name);
            public void Exit() => _log.Add("exit " + _name);
        }

        [Fact]
        public void StateMachineExitsBeforeEnteringAndSwitchesBack()
        {
            var log = new List<string>();
            var idle = new RecordingState("idle", log);
            var attack = new RecordingState("attack", log);
            var machine = new StateMachine();

            // The expected log shows that the first ChangeState has nothing to exit. Each later
            // change exits the current state before entering the new one, and
            // SwitchToPreviousState exits attack and enters idle again, swapping current and
            // previous.
            machine.ChangeState(idle);
            machine.ChangeState(attack);
            machine.ExecuteStateUpdate();
            machine.SwitchToPreviousState();

            Assert.Equal(new[] { "enter idle", "exit idle", "enter attack", "execute attack", "exit attack", "enter idle" }, log);
            Assert.Same(idle, machine.CurrentlyRunningState);
            Assert.Same(attack, machine.PreviousState);
        }

        [Fact]
        public void LocatorFindsTheSceneManagerAndKeepsUtilityManagerAcrossSceneLoads()
        {
            // Reset clears earlier registrations. Scene 0 builds both managers, and scene 1 builds
            // only a SampleManager.
            StandIn.Player.Reset();
            StandIn.Player.RegisterScene(0, "First", () =>
            {
                new GameObject("Utility", typeof(UtilityManager));
                new GameObject("Sample", typeof(SampleManager));
            });
            StandIn.Player.RegisterScene(1, "Second", () => new GameObject("Sample", typeof(SampleManager)));
            StandIn.Player.LoadScene(0);

            UtilityManager utility = UtilityManager.Services;
            SampleManager firstSample = SampleManager.Services;
            Assert.NotNull(utility);
            Assert.NotNull(firstSample);

            StandIn.Player.LoadScene(1);

            // After the second load, the first SampleManager compares equal to null under
            // UnityEngine.Object's == for destroyed objects. The UtilityManager stays alive and is
            // still the one the locator returns, and the new SampleManager comes from the scene
            // named Second.
            Assert.True(firstSample == null);
            Assert.Same(utility, UtilityManager.Services);
            Assert.False(utility == null);
            Assert.Equal("Second", SampleManager.Services.gameObject.scene.name);
        }
    }
}
