/*
 * Drives ActionList the way a caller would. GetReadyAct hands out the next step, and SetRun marks
 * it running. SetResult or SetOk finishes it, and GetActListStat reports on the whole list. The
 * tests check the bootloader order, that a running step holds back the next one, and what an
 * unfinished list and an empty list report.
 */
using System.Collections.Generic;
using VeldaLix.Models;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// The step lists each update process runs through. SetNg can't be reached here: it names
    /// Gloval, whose window field needs WPF.
    /// </summary>
    public class ActionListTests
    {
        [Fact]
        public void BootloaderStepsRunOneAtATimeInOrder()
        {
            var act = new ActionList(eProcKind.BOOTLODER);
            var order = new List<enumActKind>();

            // The loop ends on FNISH. While a step runs, GetReadyAct gives NONE, so the loop only
            // moves on after SetResult.
            for (enumActKind next = act.GetReadyAct(); next != enumActKind.FNISH; next = act.GetReadyAct())
            {
                order.Add(next);
                act.SetRun(next);
                Assert.Equal(enumActKind.NONE, act.GetReadyAct());
                Assert.Equal(next, act.GetRunKind());
                Assert.Equal(eStat.RUNNING, act.GetActListStat());
                act.SetResult(next, true);
            }

            Assert.Equal(new List<enumActKind> { enumActKind.CON1, enumActKind.GET_BAND, enumActKind.GET_MODE1,
                enumActKind.RESET1, enumActKind.CON2, enumActKind.GET_MODE2 }, order);
            Assert.Equal(eStat.OK_DONE, act.GetActListStat());
        }

        [Fact]
        public void ListStaysIdleUntilEveryStepIsDoneOrSkipped()
        {
            var act = new ActionList(eProcKind.NORMALUP);

            // After CON1 is marked OK, the next ready step is GET_MODE1 and the list still reads
            // IDEL, not RUNNING.
            act.SetOk(enumActKind.CON1);
            Assert.Equal(eStat.IDEL, act.GetActListStat());
            Assert.Equal(enumActKind.GET_MODE1, act.GetReadyAct());

            // SkipAction settles the remaining steps, after which the list reads OK_DONE and hands
            // out FNISH.
            act.SkipAction();
            Assert.Equal(eStat.OK_DONE, act.GetActListStat());
            Assert.Equal(enumActKind.FNISH, act.GetReadyAct());
        }

        [Fact]
        public void UnknownProcessKindHasNoStepsAndIsDoneAtOnce()
        {
            var act = new ActionList(eProcKind.NONE);

            Assert.Equal(enumActKind.FNISH, act.GetReadyAct());
            Assert.Equal(eStat.OK_DONE, act.GetActListStat());
        }
    }
}
