using System.Collections.Generic;

public static class OrganizeLevels
{
    /// <summary>
    /// Worksheet lists each test and its possible remediations separed by one or at most two blank lines.
    /// This is to help make adding and spliting tests into parts easy. Tests should endup contiguious.
    /// This will pulls those tests together into contiguous sequence
    /// So :
    /// LessonID PassLessonID FailLessonID etc...
    /// 1a1	1a2	1a0	PassToMadDecomp	TC	...
    /// 1a2	Alert Quiz Failure, mad subtractions...
    /// 1a0	Alert Quiz Failure, mad subtractions...
    /// <blank line>
    /// 1a5	PASSED_TEST	1a4	PassToMadDecomp	TC	...
    /// 1a6	Passing test...
    /// 1a4	remediation plan...
    /// 
    /// becomes:
    /// LessonID PassLessonID FailLessonID etc...
    /// 1a1	1a2	1a0	PassToMadDecomp	TC	...
    /// 1a2	Alert Quiz Failure, mad subtractions...
    /// 1a0	Alert Quiz Failure, mad subtractions...
    /// 1a5	PASSED_TEST	1a4	PassToMadDecomp	TC	...
    /// 1a6	Passing test...
    /// 1a4	remediation plan...
    /// 
    /// with one blank line seperating the two tests' related lines
    /// 
    /// </summary>
    /// <param name="inLevels">in unordered levels</param>
    /// <returns>and out ordered levels with tests and thier remediations contigous</returns>
    public static List<LevelData> GroupByTests(List<LevelData> inLevels)
    {
        List<LevelData> levels = new List<LevelData>(inLevels);
        // Store the lesson as being sorted, and where... Under the assumption of starting out unsorted, will test I guess...
        Dictionary<string, bool> alreadySorted = new Dictionary<string, bool>();
        Dictionary<string, int> levelIndex = new Dictionary<string, int>();
        Dictionary<string, LevelData> levelID = new Dictionary<string, LevelData>();
        int i = 0;
        string nextLesson = "";
        string testID = "";
        foreach (LevelData level in levels)
        {
            alreadySorted[level.LessonID] = false;
            levelIndex[level.LessonID] = i;
            levelID[level.LessonID] = level;
            i++;
        }

        // Starting at 0, go down list and organize levels such that their children are all contiguous.
        // This is a condition of the level generation, so only level types are also sorted.
        i = 0;
        while (i < levels.Count)
        {
            if (!SetNextTestToBeAtIndex(i)) break;
            i++;
        }
        return levels;

        void SwapIndexes(string A, string B)
        {
            int indA = levelIndex[A];
            int indB = levelIndex[B];
            //swap in the list
            // this is my swap algo
            LevelData tmpLD = new LevelData();
            tmpLD.CopyLevelData(levels[indA]);
            levels[indA].CopyLevelData(levels[indB]);
            levels[indB].CopyLevelData(tmpLD);
            // update the dictionaries
            levelIndex[A] = indB;
            levelIndex[B] = indA;
            levelID[A] = levels[indB]; //levels[indA] now has B's original data
            levelID[B] = levels[indA]; //and visa versa
        }
        void SetChildren(int nextIndex, string prevLevelID)
        {
            // We do not check if prevLevel was already sorted
            // prevLevel is the row that was just sorted in the prev recursive call
            // nextLesson is the next row to be sorted
            // Recursively set all children of nextLesson to be the next rows
            if (levelID[prevLevelID].levelType == LevelType.Quiz)
                nextLesson = levelID[prevLevelID].PassedLessonID;
            else
                nextLesson = levelID[prevLevelID].FailedLessonID;

            // This is a weird condition due to the fact that tests will be named as pass next lesson for some quizzes,
            // even though the other quiz lesson goes to the same can test.
            // A single pass on a quiz should not resort a test
            if (levelID[nextLesson].levelType == LevelType.Quiz && alreadySorted[nextLesson])
                nextLesson = levelID[nextLesson].PassedLessonID;

            if (!alreadySorted[nextLesson])
            {
                // Once we hit a test, the test is sorted and we should fall completely out of the recursion
                if (levelID[nextLesson].levelType == LevelType.Test || nextIndex >= levels.Count) return;

                // rows off, so grab the correct one
                if (levelIndex[nextLesson] != nextIndex)
                    SwapIndexes(nextLesson, levels[nextIndex].LessonID);

                // Mark and goto the next
                alreadySorted[nextLesson] = true;
                i++;
                SetChildren(nextIndex + 1, nextLesson);
            }
        }
        bool SetNextTestToBeAtIndex(int index)
        {
            // Find test at/after index, pull it to index (if it is not already at index)
            // Call SetChildren on this test, so that the tests children are sorted properly
            bool sorting = false;
            for (int j = index; j < levels.Count; j++)
            {
                if (levels[j].levelType == LevelType.Test)
                {
                    testID = levels[j].LessonID; //set ID to the next test
                    sorting = true;
                    alreadySorted[testID] = true; //do not want to sort it again
                    if (j != index)
                        // The test needs to be at index, so swap it with whatever is at index (which would be a remediation created, which we can put wherever rightnow)
                        SwapIndexes(testID, levels[index].LessonID);

                    // Get all of the tests's children
                    SetChildren(index + 1, testID);
                    break;
                }
            }
            return sorting;
        }
    } // public static List<LevelData> GroupByTests(List<LevelData> inLevels)
} // public static class OrganizeLevels
