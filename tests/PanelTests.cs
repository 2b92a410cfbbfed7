/*
 * Checks the Load Level panel: tests that hold quizzes, quizzes that hold exercises, expand
 * buttons that cycle through states, play history rows, the show-all button, the delete countdown
 * and the column layout. Finish plays a level to its end through the UI, and Rows opens the panel
 * or clicks a button and returns the screen lines below the two header lines. Play history carries
 * over to a new Play through the first Play's Data, standing for a later start of the game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class PanelTests
    {
        /// <summary>Plays a level to its end, typing the right or a wrong answer into each selected field; a test is then graded.</summary>
        internal static void Finish(Play play, string id, bool right)
        {
            play.Open(id);
            // The loop takes at most 98 steps. Each step clicks GradeButton when every answer is
            // filled, types into the selected field when one is active, or else runs a frame. A
            // wrong answer is -i, so it changes from step to step.
            for (int i = 1; play.Level.IsStillRunning && i < 99; i++)
            {
                GameObject field = EventSystem.current.currentSelectedGameObject;
                if (play.Level.AllAnswersFilled) play.Do("click GradeButton");
                else if (field != null && field.activeInHierarchy)
                    play.Do("type " + (right ? field.transform.parent.GetComponent<QuestionPanelBase>().Question.Answer1 : -i));
                else play.Frames(1);
            }
            Assert.False(play.Level.IsStillRunning);
        }

        /// <summary>The level panel's rows (below the info bar and the top bar).</summary>
        internal static string[] Rows(Play play, string click = null)
        {
            // "panel" opens the panel through the menu, any other string names a button to click,
            // and null only reads the screen.
            if (click == "panel") { play.Do("click MenuButton"); play.Do("click Load Level"); }
            else if (click != null) play.Do("click " + click);
            return play.Show().Split('\n').Skip(2).ToArray();
        }

        const string T1 = "[Addition and Subtraction Test {";

        [Fact]
        public void TestsHoldQuizzesWhichHoldExercisesAndNeverPlayedOnesToggleHideAndShowLevels()
        {
            using Play play = new Play();
            Rows(play, "panel");
            // Expand buttons are numbered by their visible order. An exercise with no history
            // shows ExpandCantShow, and clicking it reports that it is disabled.
            play.Do("click Expand#1");
            Assert.Equal(new[] {
                T1 + "NotAttempted}] [Expand#1 {ExpandShowLevels}]",
                "[Addition Quiz {NotAttempted}] [Expand#2 {ExpandShowLevels}]",
                "[Addition Exercise {NotAttempted}] [Expand#3 {ExpandCantShow}]",
                "[Multiplication Test {NotAttempted}] [Expand#4 {ExpandHide}]" }, Rows(play, "Expand#2"));
            Assert.Equal("Expand#3 is disabled", play.Commands.Execute("click Expand#3"));
            // Hiding t1 leaves two rows and renumbers the buttons, so Multiplication Test's button
            // becomes Expand#2.
            Assert.Equal(new[] { T1 + "NotAttempted}] [Expand#1 {ExpandHide}]", "[Multiplication Test {NotAttempted}] [Expand#2 {ExpandHide}]" }, Rows(play, "Expand#1"));
            // Showing t1 again brings back the exercise row, so the quiz stayed expanded while its
            // test was hidden.
            Assert.StartsWith("[Addition Exercise", Rows(play, "Expand#1")[2]);
            Assert.Equal("[Addition Quiz {NotAttempted}] [Expand#2 {ExpandHide}]", Rows(play, "Expand#2")[1]);
            Assert.StartsWith("[Multiplication Test", Rows(play)[2]);
            Assert.Empty(play.Errors);
        }

        [Fact]
        public void PlayedLevelsShowTheirIconAndHistoryNewestFirstAndCycleThroughHistoryAndLevels()
        {
            using Play play = new Play();
            Finish(play, "t1", false);
            string[] rows = Rows(play, "panel");
            // After the failed play the test's icon is WrongAnswer. The clicks below walk its
            // cycle: history and levels together, then closed, then history only, then levels
            // only.
            Assert.Equal(T1 + "WrongAnswer}] [Expand#1 {ExpandShowLevels}]", rows[0]);
            Assert.StartsWith("[Addition Quiz", rows[1]);
            rows = Rows(play, "Expand#1");
            Assert.Equal(T1 + "WrongAnswer}] [Expand#1 {ExpandShowAll}]", rows[0]);
            Assert.StartsWith("0/8 correct", rows[1]);
            Assert.EndsWith("Addition and Subtraction Test Failed!", rows[1]);
            Assert.StartsWith("[Addition Quiz", rows[2]);
            Assert.StartsWith("[Multiplication Test", Rows(play, "Expand#1")[1]);
            rows = Rows(play, "Expand#1");
            Assert.Equal(T1 + "WrongAnswer}] [Expand#1 {ExpandShowHistory}]", rows[0]);
            Assert.StartsWith("[Multiplication Test", rows[2]);
            Assert.StartsWith("[Addition Quiz", Rows(play, "Expand#1")[1]);

            Finish(play, "t1", true);
            Finish(play, "e1", true);
            // The test's icon follows its newest play, which passed.
            Assert.Equal(T1 + "CorrectAnswer}] [Expand#1 {ExpandShowLevels}]", Rows(play, "panel")[0]);
            play.Do("click Expand#1");
            rows = Rows(play, "Expand#2");
            // History is newest first, so the passed 8/8 play comes before the failed 0/8 one.
            Assert.StartsWith("8/8 correct", rows[1]);
            Assert.EndsWith("Passed!", rows[1]);
            Assert.StartsWith("0/8 correct", rows[2]);
            Assert.Equal("[Addition Exercise {CorrectAnswer}] [Expand#3 {ExpandHide}]", rows[4]);
            // The exercise's button then shows its 4/4 history, and one more click hides it again.
            rows = Rows(play, "Expand#3");
            Assert.Equal("[Addition Exercise {CorrectAnswer}] [Expand#3 {ExpandShowHistory}]", rows[4]);
            Assert.StartsWith("4/4 correct", rows[5]);
            Assert.StartsWith("[Multiplication Test", Rows(play, "Expand#3")[5]);
            Assert.Empty(play.Errors);
        }

        [Fact]
        public void AFailedQuizOpensAtTheNextStartButItsRowsStayHiddenUnderItsClosedTest()
        {
            // This first Play is not in a using block; its saved Data starts the second Play,
            // standing for the next start of the game.
            Play first = new Play();
            first.Open("q1");
            // Each of the two pages is failed through both of its inputs by running out of
            // attempts, so the quiz ends failed.
            for (int page = 0; page < 2; page++)
            {
                PlayTests.FailByAttempts(first);
                first.Do("click InputC");
                PlayTests.FailByAttempts(first);
                first.Frames(5);
            }
            Assert.False(first.Level.HasPassed || first.Level.IsStillRunning);
            using Play play = new Play(null, first.Data);
            // Both top rows open collapsed, and the test keeps its NotAttempted icon, even though
            // its quiz failed.
            Assert.Equal(new[] { T1 + "NotAttempted}] [Expand#1 {ExpandHide}]", "[Multiplication Test {NotAttempted}] [Expand#2 {ExpandHide}]" }, Rows(play, "panel"));
            string[] rows = Rows(play, "Expand#1");
            // Inside t1 the failed quiz is already opened, showing its history row and then the
            // exercise.
            Assert.Equal("[Addition Quiz {WrongAnswer}] [Expand#2 {ExpandShowAll}]", rows[1]);
            Assert.EndsWith("Addition Quiz Failed!", rows[2]);
            Assert.StartsWith("[Addition Exercise", rows[3]);
        }

        [Fact]
        public void ShowAllHistoryExpandsEveryLevelAndCollapsesThemAgain()
        {
            using Play play = new Play();
            Finish(play, "e1", true);
            Rows(play, "panel");
            // ShowAllHistory opens every row: the levels with history show it, and Division
            // Exercise, never played, has nothing to show. A second press closes everything back
            // to the two top rows.
            string[] rows = Rows(play, "ShowAllHistoryButton");
            Assert.Equal(new[] {
                T1 + "NotAttempted}] [Expand#1 {ExpandShowAll}]",
                "[Addition Quiz {NotAttempted}] [Expand#2 {ExpandShowAll}]",
                "[Addition Exercise {CorrectAnswer}] [Expand#3 {ExpandShowHistory}]" }, rows.Take(3));
            Assert.StartsWith("4/4 correct", rows[3]);
            Assert.Equal("[Division Exercise {NotAttempted}] [Expand#6 {ExpandCantShow}]", rows[6]);
            Assert.Equal(new[] { T1 + "NotAttempted}] [Expand#1 {ExpandHide}]", "[Multiplication Test {NotAttempted}] [Expand#2 {ExpandHide}]" },
                Rows(play, "ShowAllHistoryButton"));
        }

        [Fact]
        public void DeletePlayHistoryCountsDownAndDeletesOnTheTenthPress()
        {
            using Play play = new Play();
            Rows(play, "panel");
            Assert.DoesNotContain("DeletePlayHistoryButton", play.Show());
            Finish(play, "e1", true);
            Rows(play, "panel");
            // Each press lowers the count: the first leaves 9, presses two to nine leave 1, and
            // the tenth deletes all history and hides the button.
            play.Do("click DeletePlayHistoryButton");
            Assert.StartsWith("== Presses left to delete play history: 9\n", play.Show());
            for (int i = 2; i < 10; i++) play.Do("click DeletePlayHistoryButton");
            Assert.StartsWith("== Presses left to delete play history: 1\n", play.Show());
            play.Do("click DeletePlayHistoryButton");
            Assert.DoesNotContain("DeletePlayHistoryButton", play.Show());
            Assert.Equal("[Addition Exercise {NotAttempted}] [Expand#3 {ExpandCantShow}]", Rows(play, "ShowAllHistoryButton")[2]);
            Assert.DoesNotContain("correct", play.Show());
            Assert.Equal("", PlayerPrefManager.PlayHistory);
        }

        /// <summary>Left edge and width of the blank, title and expand columns.</summary>
        static float[] Columns(LoadLevelMenuItemControl item)
        {
            RectTransform[] cells = { (RectTransform)item.BlankFillImg.transform, (RectTransform)item.LoadLevelButton.transform, (RectTransform)item.ExpandButton.transform };
            // anchoredPosition.x is taken as the cell's centre, so subtracting half the width
            // gives its left edge.
            return cells.SelectMany(c => new[] { c.anchoredPosition.x - c.sizeDelta.x / 2, c.sizeDelta.x }).ToArray();
        }

        [Fact]
        public void LevelItemsDropTheBlankColumnForTestsShareTheSpareWidthForQuizzesAndLayOutExercises()
        {
            using Play play = new Play();
            LoadLevelMenuItemControl[] items = play.Scene.ISet.panels.Level.GetComponentsInChildren<LoadLevelMenuItemControl>(true);
            Assert.Equal(new[] { "Addition and Subtraction Test", "Addition Quiz", "Addition Exercise" }, items.Take(3).Select(i => i.LevelText.text));
            Assert.False(items[0].BlankFillImg.gameObject.activeSelf);
            // With the blank cell hidden, the title starts at -450 with width 600 and the expand
            // column begins at -450 + 600 = 150.
            Assert.Equal(new[] { -450f, 600, 150, 120 }, Columns(items[0]).Skip(2));
            Assert.True(items[1].BlankFillImg.gameObject.activeSelf);
            // In a quiz the blank cell fills -450 to -380, the title runs 700 to end at 320, and
            // the expand column then takes 130.
            Assert.Equal(new[] { -450f, 70, -380, 700, 320, 130 }, Columns(items[1]));
            float[] exercise = Columns(items[2]);
            // An exercise starts at the same left edge, and each of its columns begins where the
            // previous one ends.
            Assert.Equal(-450f, exercise[0]);
            Assert.Equal(exercise[0] + exercise[1], exercise[2]);
            Assert.Equal(exercise[2] + exercise[3], exercise[4]);
        }
    }
}
