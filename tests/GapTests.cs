/*
 * Exercises a mixed set of game behaviours through the Play harness: E values joining the ABE
 * switch, the debug console's level log, editor-only keys, a settings reset, a translation
 * download that cannot connect, and unit definitions turned into BaseUnit components. Each test
 * makes its own Play in a using block, and levels built in code come from GenerationTests.Level.
 * The checks read screen text from Show, the recorded Errors and Log, and static state such as
 * SafeArea.Sim and the PlayerPrefManager settings.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Crystal;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GapTests
    {
        [Fact]
        public void EValuesTakePartInSwitchingABE()
        {
            using Play play = new Play();
            // Four E values shared over two questions, with an E range of 2 to 3 a question, leave
            // each question exactly two, as the first assertion in the loop checks.
            ActiveLevel level = GenerationTests.Level(play, "1,2", "3,4", l => { l.switchFields = SwitchFields.ABE; l.ListEStr = "10,20,30,40"; l.numRangeEUsePerQ = Tuple.Create(2, 3); });
            // Switching may move values among A, B and E, so each question is checked by its
            // sorted pool: question 0 must hold 1, 3, 10 and 20 in some order, and question 1 the
            // rest.
            double[][] expected = { new[] { 1.0, 3, 10, 20 }, new[] { 2.0, 4, 30, 40 } };
            for (int i = 0; i < 2; i++)
            {
                QuestionBase q = level.questions[i];
                Assert.Equal(2, q.E.Count);
                Assert.Equal(expected[i], q.E.Append(q.A).Append(q.B).OrderBy(v => v));
                // C must equal the sum of whatever ended up in A and B after the switch, not the
                // sum of the original pair.
                Assert.Equal(q.A + q.B, q.C);
            }
        }

        [Fact]
        public void LogAllLevelsListsEachLevelInTheConsole()
        {
            using Play play = new Play();
            play.Do("click MenuButton");
            play.Do("click Debug Console");
            play.Do("click Log all levels");
            string screen = play.Show();
            Assert.Contains("Log: LessonID <t1> named <#AddSubTest> is a Test, passed goes to <t2> and failed to <q1>.", screen);
            // Exactly six lines carry the log prefix, one for each of the six levels in the
            // default set.
            Assert.Equal(6, screen.Split('\n').Count(l => l.StartsWith("Log: LessonID <")));
        }

        [Fact]
        public void EditorKeysAnswerTheQuestionsOnScreenAndCycleTheSafeAreaDevice()
        {
            // Editor mode is on only for this first Play; the second Play below presses the same
            // keys without it to show they do nothing there.
            using (Play play = new Play(o => o.Editor = true))
            {
                play.Open("e1");
                // End answers the questions on screen: the first two pass, the other two stay
                // open, and the bar moves on to page 3-4 of 4.
                play.Do("key End");
                Assert.Equal(new[] { true, true, false, false }, play.Level.questions.Select(q => q.PassedLastGuess));
                Assert.Contains("0:00 | 3-4 / 4", play.Show());
                // Each Home press steps SafeArea.Sim to the next device in this order, so four
                // presses run the whole cycle and end back at None.
                foreach (SafeArea.SimDevice device in new[] { SafeArea.SimDevice.NotchedPhone, SafeArea.SimDevice.NotchedPhoneLandscape, SafeArea.SimDevice.Tablet, SafeArea.SimDevice.None })
                {
                    play.Do("key Home");
                    Assert.Equal(device, SafeArea.Sim);
                }
            }
            using (Play play = new Play())
            {
                play.Open("e1");
                // SafeArea.Sim is static, so its value is kept here to prove Home leaves it
                // unchanged outside the editor.
                SafeArea.SimDevice before = SafeArea.Sim;
                play.Do("key End");
                play.Do("key Home");
                Assert.DoesNotContain(play.Level.questions, q => q.HasGuessed);
                Assert.Contains("1-2 / 4", play.Show());
                Assert.Equal(before, SafeArea.Sim);
            }
        }

        [Fact]
        public void ResettingSettingsRestoresDefaultsAndRetranslatesTheNextFrame()
        {
            using Play play = new Play();
            play.Do("click MenuButton");
            play.Do("click Settings");
            // Every setting is moved away from its default first, so that the reset below has
            // something to restore.
            play.Do("click ShowInstructionsButton");
            play.Do("click OpenDyslexicButton");
            play.Do("pick ScreenScaling 2");
            play.Do("slide ScaleSlider 1.5");
            Assert.Contains("[Instructions: hidden]", play.Show());
            PlayerPrefManager.ResetSettingsPrefs();
            Assert.Equal((true, false, PlayerPrefManager.ScreenScalingOptions.AutoScaled, 1f),
                (PlayerPrefManager.ShowInstructions, PlayerPrefManager.UsingOpenDyslexic, PlayerPrefManager.ScreenScalingOption, PlayerPrefManager.ScreenScale));
            Assert.Contains("[Use OpenDyslexic Font]", play.Show());   // the texts wait for the notice
            // One frame is needed before the settings texts show the restored values; the line
            // above shows they are still stale until then.
            play.Frames(1);
            string screen = play.Show();
            Assert.Contains("[Instructions: shown]", screen);
            Assert.Contains("[Don't use OpenDyslexic Font]", screen);
            Assert.Contains("Screen scaling [Auto scaled v]", screen);
            Assert.DoesNotContain("<->", screen);
        }

        [Fact]
        public void TranslationLoadStopsAfterAFailedRequest()
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped at once, so
            // the translation request meets a closed port and fails to connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using Play play = new Play(o => o.TranslationsLocation = $"http://127.0.0.1:{port}/TranslationTable.xlsx");
            LoadingTranslateDataExcel loader = play.Scene.Translate.LoadingTranslateDataExcel;
            // The loop waits up to 500 rounds of 10 ms, about five seconds, while the request is
            // pending, and runs a frame each time so the loader can see the result.
            for (int i = 0; i < 500 && loader.XLSXState == XLSXLoading.State.SentRequest; i++)
            {
                Thread.Sleep(10);
                play.Frames(1);
            }
            play.Frames(2);
            Assert.Equal(XLSXLoading.State.RequestErrored, loader.XLSXState);
            // The failure must be reported as a logged error naming the address, never as an
            // exception.
            Assert.DoesNotContain(play.Log, l => l.type == LogType.Exception);
            Assert.Contains(play.Errors, e => e.StartsWith("Could not load <http://127.0.0.1:"));
        }

        [Fact]
        public void UnitDefinitionsMakeBaseUnitsAndAreFoundByName()
        {
            using Play play = new Play();
            EquivalentUnits length = new GameObject("Length").AddComponent<EquivalentUnits>();
            // Each definition relates two amounts of named units: meter becomes 1 and centimeter
            // 1/100. The next line chains from centimeter, so millimeter is 1/100 / 10 = 1/1000.
            length.DefineUnit("1:meter=100:centimeter");
            length.DefineUnit("1:centimeter=10:millimeter");
            BaseUnit[] units = length.GetComponents<BaseUnit>();
            Assert.Equal(new[] { "meter", "centimeter", "millimeter" }, units.Select(u => u.NameTag));
            Assert.Equal(new[] { 1f, 1f / 100, 1f / 1000 }, units.Select(u => u.Value));
            // Only meter, the unit with value 1, is not a fraction here.
            Assert.Equal(new[] { false, true, true }, units.Select(u => u.IsFraction));
            Assert.All(units, u => Assert.True(u.Indivisible));
            // Lookup by unit name returns the EquivalentUnits that owns the unit, and null for an
            // undefined name.
            Assert.All(units, u => Assert.Same(length, UnitTypeRefrence.GetUnitEquivalent(u.NameTag)));
            Assert.Null(UnitTypeRefrence.GetUnitEquivalent("furlong"));
            // A device whose decimal separator is a comma must still read 2.54 with a dot: an inch
            // is 2.54 centimeters, so 2.54 × 1/100 meter.
            Play.OnCommaDecimalDevice(() => length.DefineUnit("2.54:centimeter=1:inch"));
            Assert.Equal(2.54f / 100, length.GetComponents<BaseUnit>().Last().Value);
            // A definition without the '=' and one with a non-numeric amount are both rejected
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => length.DefineUnit("1:meter 100:centimeter"));
            Assert.Throws<ArgumentException>(() => length.DefineUnit("one:meter=100:centimeter"));
        }
    }
}
