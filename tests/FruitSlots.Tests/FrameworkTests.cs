/*
 * Checks the framework's parts one at a time against a TestHost: a state machine whose states
 * declare their enter, exit, loop, one-shot and bound methods through attributes, the model's
 * change events, conversion of event arguments, timed paths on the stepped frame clock, components
 * bound to model changes, and text lookup. The state classes have no reference to the test, so
 * they record every method run into the static Calls list. Each phase clears that list first, so
 * its assertion sees only the calls made since then.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Tools;

namespace FruitSlots.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Static because the nested states can reach it only that way; being shared, it holds
        /// whatever every state instance has appended since the last Clear.
        /// </summary>
        private static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Methods declared here run for each derived state, and Name tells which state ran them;
        /// the asserted traces show the base enter running before the derived one.
        /// </summary>
        private abstract class BaseState : AState
        {
            [Enter]
            private void Enter() => Calls.Add(Name + ".base-enter");

            [Exit]
            private void Exit() => Calls.Add(Name + ".base-exit");

            /// <summary>
            /// With 0.25 s updates, the first test's trace fires this 0.25 s after entering and
            /// then every 0.5 s: at 0.25, 0.75 and 1.25 within five updates.
            /// </summary>
            [Loop(0.5f, 0.25f)]
            private void Tick() => Calls.Add(Name + ".loop");

            [Bind("Ping")]
            protected virtual void OnPing(int n) => Calls.Add(Name + ".base-ping");
        }

        [State("A")]
        private class A : BaseState
        {
            [Enter]
            private void Enter() => Calls.Add("A.enter");

            [One(1f)]
            private void Once() => Calls.Add("A.one");

            /// <summary>
            /// The override replaces the bound base method: Invoke("Ping", 7) records only A.ping7,
            /// with no base-ping entry.
            /// </summary>
            [Bind("Ping")]
            protected override void OnPing(int n) => Calls.Add("A.ping" + n);
        }

        [State("B")]
        private class B : BaseState
        {
        }

        [State("Jump")]
        private class Jump : BaseState
        {
            /// <summary>
            /// Changing state inside an enter method ends Jump's remaining enter methods (After
            /// never runs), and Jump's exit methods run, base before derived, before B enters.
            /// </summary>
            [Enter]
            private void Go() => Parent.Change("B");

            [Enter]
            private void After() => Calls.Add("Jump.after");

            [Exit]
            private void Leave() => Calls.Add("Jump.exit");
        }

        /// <summary>
        /// Clears Calls before Start so that the start state's enter calls are the first entries;
        /// every state must be added before Start names one of them.
        /// </summary>
        private static FSM NewFsm(string start)
        {
            Calls.Clear();
            var fsm = new FSM();
            fsm.Add(new A());
            fsm.Add(new B());
            fsm.Add(new Jump());
            fsm.Start(start);
            return fsm;
        }

        [Fact]
        public void StateMethodsOfTheStateAndItsBasesRunWhenAndAsOftenAsTheyShould()
        {
            using var host = new TestHost();
            FSM fsm = NewFsm("A");
            Assert.Equal(new[] { "A.base-enter", "A.enter" }, Calls);

            Calls.Clear();
            for (int i = 0; i < 5; i++)
            {
                fsm.Update(0.25f);
            }

            // loop at 0.25, 0.75, 1.25; one at 1.0
            Assert.Equal(new[] { "A.loop", "A.loop", "A.one", "A.loop" }, Calls);

            Calls.Clear();
            fsm.Invoke("Ping", 7);
            Assert.Equal(new[] { "A.ping7" }, Calls);

            Calls.Clear();
            fsm.Change("B");
            // B was entered at the change, so one 0.25 s update reaches its first loop.
            fsm.Update(0.25f);
            // No method is bound to "Other", so the call adds nothing to the trace.
            fsm.Invoke("Other");
            Assert.Equal(new[] { "A.base-exit", "B.base-enter", "B.loop" }, Calls);
            Assert.Equal("B", fsm.CurrentStateName);
        }

        [Fact]
        public void ChangeFromAStateMethodEndsTheOldStatesRest()
        {
            using var host = new TestHost();
            FSM fsm = NewFsm("Jump");

            // Jump's base enter runs, then its Go changes state: Jump exits, B enters, Jump's After never runs
            Assert.Equal(new[] { "Jump.base-enter", "Jump.base-exit", "Jump.exit", "B.base-enter" }, Calls);
            Assert.Equal("B", fsm.CurrentStateName);
        }

        [Fact]
        public void ModelSetFiresOnlyOnChangeAndRefreshAlways()
        {
            using var host = new TestHost();
            var seen = new List<int>();
            Settings.Model.EventManager.AddAction<int>(Constants.OnChanged("X"), seen.Add);

            Settings.Model.Set("X", 1);
            Settings.Model.Set("X", 1);
            Settings.Model.Set("X", 2);
            // Set with the unchanged value 1 fires nothing, while Refresh fires with the current
            // value 2, which gives 1, 2, 2.
            Settings.Model.Refresh("X");

            Assert.Equal(new[] { 1, 2, 2 }, seen);
        }

        private enum Color3 { Red, Green, Blue }

        [Fact]
        public void EventArgumentsAreConvertedToTheHandlersTypes()
        {
            using var host = new TestHost();
            EventManager events = Settings.Model.EventManager;
            long got = 0;
            Color3 color = Color3.Red;
            bool flag = false;
            int plain = 0;
            System.Action<long> onLong = v => got = v;
            events.AddAction("Ev", onLong);
            events.AddAction<Color3, bool>("Ev", (c, b) => (color, flag) = (c, b));
            events.AddAction("Ev", () => plain++);

            // Each handler takes as many arguments as it declares, converted to its types, and the
            // rest are ignored: the long handler gets 2L, the (Color3, bool) handler gets 2 as
            // Blue and 1L as true, and the parameterless one just runs.
            events.Invoke("Ev", 2, 1L, "extra");
            Assert.Equal(2L, got);
            Assert.Equal((Color3.Blue, true), (color, flag));
            Assert.Equal(1, plain);

            // Only the long handler is removed, so got stays 2 while plain still counts the second
            // call.
            events.RemoveAction("Ev", onLong);
            events.Invoke("Ev", 1, 0L);
            Assert.Equal(2L, got);
            Assert.Equal(2, plain);
        }

        private class Mover : MonoBehaviourLight
        {
        }

        [Fact]
        public void PathWaitsAndEasingsFinishOnTimeOnTheSteppedClock()
        {
            using var host = new TestHost();
            var mover = new GameObject("Mover").AddComponent<Mover>();
            float value = -1;
            bool done = false;
            // Wait 0.5 s, then ease from 0 to 10 over 1 s: after 0.75 s the easing is 0.25 s in,
            // so value is 2.5; at 1.25 s it is still playing, and at 1.5 s it ends on 10 and the
            // action runs.
            mover.Path = EasingPath.EasingLinear(CPath.Create().Wait(0.5f), 1f, 0f, 10f, v => value = v).Action(() => done = true);

            TestHost.Step(0.75f, 0.25f);
            Assert.Equal(2.5f, value);
            TestHost.Step(0.5f, 0.25f);
            Assert.False(done);
            Assert.True(mover.Path.IsPlaying);
            FrameLoop.Step(0.25f);
            Assert.Equal(10f, value);
            Assert.True(done);
            Assert.False(mover.Path.IsPlaying);

            // one long frame carries its leftover through every step
            done = false;
            mover.Path = CPath.Create().Wait(0.5f).EasingLinear(1f, 0f, 10f, v => value = v).Action(() => done = true);
            FrameLoop.Step(2f);
            Assert.True(done);
        }

        private class Listener : MonoBehaviourExtBind
        {
            public readonly List<int> Seen = new List<int>();

            [Bind]
            private void OnXChanged(int x) => Seen.Add(x);
        }

        [Fact]
        public void BindMethodIsCalledWhileEnabledOnly()
        {
            using var host = new TestHost();
            var listener = new GameObject("Listener").AddComponent<Listener>();

            Settings.Model.Set("X", 1);
            listener.enabled = false;
            Settings.Model.Set("X", 2);
            listener.enabled = true;
            Settings.Model.Set("X", 3);
            Object.Destroy(listener.gameObject);
            // Object.Destroy takes effect at the end of a Unity frame, so a zero-length step runs
            // before the next Set, which then reaches no listener.
            FrameLoop.Step(0);
            Settings.Model.Set("X", 4);

            Assert.Equal(new[] { 1, 3 }, listener.Seen);
        }

        [Fact]
        public void TextFillsArgumentsAndFallsBackToEnglish()
        {
            using var host = new TestHost();
            Assert.Equal("Total bet: 5.00", ZalmeNo.Text.Text.Get("app.fruit_slot.totalBet", "5.00"));

            Settings.Model.Set("Language", "RU");
            Assert.Equal("Старт (3)", ZalmeNo.Text.Text.Get("app.fruit_slot.buttons.start_bet", 3));

            // A language with no texts falls back to English, and a key with no text at all comes
            // back as the key itself.
            Settings.Model.Set("Language", "xx");
            Assert.Equal("Start (3)", ZalmeNo.Text.Text.Get("app.fruit_slot.buttons.start_bet", 3));
            Assert.Equal("no.such.key", ZalmeNo.Text.Text.Get("no.such.key"));
        }
    }
}
