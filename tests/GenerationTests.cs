/*
 * Checks how levels turn the A, B and E lists into questions: distributions, cuts by
 * ProblemsLevelUses, sign and order randomizing, safety modifiers, rounding, either-or operations
 * and passing criteria. Most tests build a LevelData in code with the internal Level helper, which
 * other test classes also call, and then read the questions from play.Level. Answer and the
 * passing-criteria test instead answer through the question panels on screen.
 * UnityEngine.Random.InitState is seeded before each randomized level so that its questions repeat
 * from run to run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static ProblemDistribution;

namespace Tests
{
    public class GenerationTests
    {
        /// <summary>Opens a level built in code (all questions on one page) and runs the frames that make its questions.</summary>
        internal static ActiveLevel Level(Play play, string listA, string listB, Action<LevelData> set = null)
        {
            // All three lesson ids point back to "g". ProblemsToDisplay 30 keeps every question on
            // one page, and with ProblemsLevelUses at 0 the tests see every generated question
            // kept.
            LevelData ld = new LevelData { LessonID = "g", PassedLessonID = "g", FailedLessonID = "g", LessonNameTag = "#AddExercise",
                instructionsTag = "#InstructionsAdd", ProblemsToDisplay = 30, ProblemsLevelUses = 0, ListAStr = listA, ListBStr = listB };
            // The caller's changes run before the conversion, so string lists they set, such as
            // ListEStr, are parsed too.
            set?.Invoke(ld);
            ld.Convert_ABE_StrListsToFloats();
            // The helper is called many times on one Play, so any level already open is closed
            // before it is replaced.
            play.GM.activeLevel?.CloseLevel();
            play.GM.activeLevel = new ActiveLevel(ld);
            play.GM.gui.ShowQuestionPanel();
            // Three frames let the new level make its questions; the helper then returns
            // play.Level, not the object built here.
            play.Frames(3);
            return play.Level;
        }

        [Fact]
        public void DistributionsMakeTheirQuestionCountsAndProblemsLevelUsesCutsThem()
        {
            using Play play = new Play();
            // The default distribution pairs the lists by index: 1 + 3 = 4 and 2 + 4 = 6. Setting
            // ProblemsLevelUses to 1 cuts the level to one question.
            Assert.Equal(new[] { 4.0, 6 }, Level(play, "1,2", "3,4").questions.Select(q => q.C));
            Assert.Single(Level(play, "1,2", "3,4", l => l.ProblemsLevelUses = 1).questions);
            // Every distribution over 2 A values and 3 B values must cover all 2 × 3 = 6 pairs,
            // and a ProblemsLevelUses of 4 must cut that to 4 questions.
            foreach (ProblemDistribution pd in new[] { aForAllB, EvenAForAllB, bForAllA, EvenBForAllA })
            {
                ActiveLevel all = Level(play, "1,2", "3,4,5", l => l.problemDistribution = pd);
                // Pairs are compared as (min, max) so the check does not depend on which field
                // holds which value.
                Assert.Equal(6, all.questions.Select(q => (Math.Min(q.A, q.B), Math.Max(q.A, q.B))).Distinct().Count());
                Assert.Equal(4, Level(play, "1,2", "3,4,5", l => { l.problemDistribution = pd; l.ProblemsLevelUses = 4; }).questions.Count);
            }
            // The even variants share the questions out: each a twice, or each b once.
            ActiveLevel evenA = Level(play, "1,2", "3,4,5", l => { l.problemDistribution = EvenAForAllB; l.ProblemsLevelUses = 4; });
            // Four questions over two A values give two each. Min picks the A value because 1 and
            // 2 are below every B value.
            Assert.Equal(new[] { 2, 2 }, evenA.questions.GroupBy(q => Math.Min(q.A, q.B)).Select(g => g.Count()));
            ActiveLevel evenB = Level(play, "1,2", "3,4,5", l => { l.problemDistribution = EvenBForAllA; l.ProblemsLevelUses = 3; });
            // Three questions over three B values use each of them once. Max picks the B value
            // because every B value exceeds both A values.
            Assert.Equal(new[] { 3.0, 4, 5 }, evenB.questions.Select(q => Math.Max(q.A, q.B)).OrderBy(v => v));
            Assert.Empty(play.Errors);
        }

        [Fact]
        public void SignAndOrderRandomizingKeepTheValuesMagnitudes()
        {
            using Play play = new Play();
            // The fixed seed makes the sign choice repeatable, so the later check for at least one
            // negative value holds.
            UnityEngine.Random.InitState(3);
            ActiveLevel pair = Level(play, "1,2,3,4", "5,6,7,8", l => { l.signRandomizeList = RandomizeLists.ABE; l.orderRandomizeList = RandomizeLists.ABE;
                l.ListEStr = "10,20,30,40"; l.numRangeEUsePerQ = Tuple.Create(1, 2); });
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, pair.questions.Select(q => Math.Abs(q.A)).OrderBy(v => v));
            Assert.Equal(new[] { 5.0, 6, 7, 8 }, pair.questions.Select(q => Math.Abs(q.B)).OrderBy(v => v));
            // Each of the four E values is used exactly once across the four questions, whatever
            // its sign.
            Assert.Equal(new[] { 10.0, 20, 30, 40 }, pair.questions.SelectMany(q => q.E).Select(Math.Abs).OrderBy(v => v));
            Assert.Contains(pair.questions, q => q.A < 0 || q.B < 0);
            ActiveLevel forAll = Level(play, "1,2", "3,4", l => { l.problemDistribution = EvenAForAllB; l.signRandomizeList = RandomizeLists.AB; l.orderRandomizeList = RandomizeLists.AB; });
            // With EvenAForAllB all four magnitude pairs must survive the randomizing: (1,3),
            // (1,4), (2,3) and (2,4).
            Assert.Equal(new[] { (1.0, 3.0), (1, 4), (2, 3), (2, 4) }, forAll.questions.Select(q => (Math.Abs(q.A), Math.Abs(q.B))).OrderBy(p => p));
            Assert.All(pair.questions.Concat(forAll.questions), q => Assert.Equal(q.A + q.B, q.C));
            double[] many = Enumerable.Range(1, 300).Select(v => (double)v).ToArray();
            ActiveLevel longLists = null;
            // Generation from two 300-value lists runs in a task with a 30-second limit, so a
            // generation that never ends fails the test instead of hanging it.
            Assert.True(Task.Run(() => longLists = Level(play, string.Join(",", many), string.Join(",", many), l => l.orderRandomizeList = RandomizeLists.A)).Wait(30000));
            Assert.Equal(many, longLists.questions.Select(q => q.A).OrderBy(v => v));
            // Sorted, the A values match the list exactly, but in question order they differ, so
            // the order was shuffled.
            Assert.NotEqual(many, longLists.questions.Select(q => q.A));
        }

        [Fact]
        public void SafetyModifiersKeepAnswersPositiveWholeAndDivisionsByZeroAway()
        {
            using Play play = new Play();
            UnityEngine.Random.InitState(1);
            play.Open("t1");   // AddOrSub with SubPositiveAnswer
            Assert.Contains(play.Level.questions, q => q.operation == OperationTypes.Sub);
            // Every answer is non-negative and matches its operation: A + B for Add and A − B for
            // Sub.
            Assert.All(play.Level.questions, q => Assert.True(q.C >= 0 && q.C == (q.operation == OperationTypes.Add ? q.A + q.B : q.A - q.B)));
            // DivWholeAnswer turns A into A × B so that the quotient is whole: 2 × 4 = 8 gives 8 /
            // 4 = 2, and 3 × 5 = 15 gives 15 / 5 = 3.
            ActiveLevel whole = Level(play, "2,3", "4,5", l => { l.operation = OperationTypes.Div; l.problemSafteyModifiers = ProblemSafteyModifiers.DivWholeAnswer; });
            Assert.Equal(new[] { (8.0, 4.0, 2.0), (15, 5, 3) }, whole.questions.Select(q => (q.A, q.B, q.C)));
            // Without a modifier, 1 / 3 gives 0.33 and 0 / 2 gives 0. The zero divisor in 5 / 0 is
            // replaced by 1, so the answer is 5.
            ActiveLevel plain = Level(play, "1,0,5", "3,2,0", l => l.operation = OperationTypes.Div);
            Assert.Equal(new[] { (1.0, 3.0, 0.33), (0, 2, 0), (5, 1, 5) }, plain.questions.Select(q => (q.A, q.B, q.C)));
            Assert.Contains("1 / 3 = <|>", play.Show());
        }

        [Fact]
        public void AnswersAreRoundedAndListValuesShownAsWritten()
        {
            using Play play = new Play();
            // With one answer digit, 1.1 × 1.1 = 1.21 rounds to 1.2, while 2 × 3 stays 6.
            ActiveLevel level = Level(play, "1.1,2", "1.1,3", l => { l.operation = OperationTypes.Mult; l.RoundingAnswerDigits = 1; });
            Assert.Equal(new[] { 1.2, 6 }, level.questions.Select(q => q.C));
            // Typing the rounded 1.2 counts as a right answer to the first question.
            play.Do("type 1.2");
            Assert.True(level.questions[0].PassedLastGuess);
            // The values appear on screen as written in the lists, and their sum is 0.35.
            Level(play, "0.1", "0.25", l => l.problemDistribution = aForAllB);
            Assert.Contains("0.1 + 0.25 = <|>", play.Show());
            Assert.Equal(0.35, play.Level.questions[0].C);
        }

        [Fact]
        public void EitherOrOperationsBecomeARealOperation()
        {
            using Play play = new Play();
            UnityEngine.Random.InitState(2);
            ActiveLevel single = Level(play, "1,2,3,4,5,6", "6,5,4,3,2,1", l => l.operation = OperationTypes.AddOrSub);
            // AddOrSub becomes Add or Sub for each question; with seed 2 both kinds appear.
            Assert.Equal(new[] { OperationTypes.Add, OperationTypes.Sub }, single.questions.Select(q => q.operation).Distinct().OrderBy(o => o));
            // AnyOppAndAnyOpp with answer fields C and D must become a two-operation kind between
            // MultAndAdd and DivAndMult, with more than one kind among the questions.
            ActiveLevel both = Level(play, "1,2,3,4,5,6", "6,5,4,3,2,1", l => { l.operation = OperationTypes.AnyOppAndAnyOpp; l.answerField = AnswerField.CAndD;
                l.problemSafteyModifiers = ProblemSafteyModifiers.DivWholeAnswer; });
            Assert.All(both.questions, q => Assert.InRange(q.operation, OperationTypes.MultAndAdd, OperationTypes.DivAndMult));
            Assert.True(both.questions.Select(q => q.operation).Distinct().Count() > 1);
            Assert.DoesNotContain("Not Found", play.Show());
        }

        /// <summary>Answers the first open question on screen through its panel, rightly or not.</summary>
        static void Answer(Play play, bool right)
        {
            // The question is the first whose panel still has an unfinished question. The cast on
            // the next line is needed because the variable's type is QuestionPanelBase.
            QuestionPanelBase panel = play.Scene.ISet.panels.Question.GetComponentsInChildren<QuestionSinglePanelControl>().First(p => !p.Question.IsFinished);
            ((QuestionSinglePanelControl)panel).InputC.text = (panel.Question.C + (right ? 0 : 1)).ToString();
            // CheckAnswer grades the typed text; a wrong answer is C + 1.
            panel.CheckAnswer();
        }

        [Fact]
        public void PassingCriteriaDecideWhetherTheLevelIsPassed()
        {
            using Play play = new Play();
            LevelData e1 = play.GM.Levels.First(l => l.LessonID == "e1");   // 4 questions, 50% and 20 s a question to pass
            // With one attempt per problem, a single wrong answer finishes its question.
            e1.MaxProblemAttempts = 1;
            // Each case gives the criteria, how many of the first questions are answered rightly,
            // the seconds passed before each answer, and whether the level should pass. For
            // example, 2 of 4 is 50%, which passes Percentage, while with TimePerQuestion 4 right
            // answers at 30 s each fail against the 20 s limit and 0 right answers fail even when
            // quick.
            foreach (var (criteria, right, seconds, passed) in new[] {
                (PassingCriteria.Percentage, 2, 30f, true), (PassingCriteria.Percentage, 1, 1f, false),
                (PassingCriteria.TimePerQuestion, 1, 1f, true), (PassingCriteria.TimePerQuestion, 4, 30f, false), (PassingCriteria.TimePerQuestion, 0, 1f, false),
                (PassingCriteria.Both, 4, 1f, true), (PassingCriteria.Both, 4, 30f, false), (PassingCriteria.Both, 1, 1f, false) })
            {
                e1.passingCriteria = criteria;
                play.Open("e1");
                for (int q = 0; q < 4; q++)
                {
                    // One frame advances the given seconds before answering, and the six frames
                    // afterwards let the panel move on to the next question.
                    play.Frames(1, seconds);
                    Answer(play, q < right);
                    play.Frames(6);
                }
                Assert.True(play.Level.IsFinished);
                // The case's inputs are part of both tuples, so a failing assertion shows which
                // case failed.
                Assert.Equal((criteria, right, seconds, passed), (criteria, right, seconds, play.Level.HasPassed));
                Assert.Contains(passed ? "Passed!" : "Failed!", play.Show());
            }
        }
    }
}
