/*
 * Feeds search rounds into ListMain. DellMarkStart opens a round, and ChgList adds or updates the
 * row of each IP that answers. DellMarkEnd closes the round and drops rows that have stayed silent
 * too long. ObserCollectList is the row collection the tests read.
 */
using System.Linq;
using VeldaLix.Models;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// The device list as LocateWindowViewModel.MergeBackGround merges each search round into it.
    /// </summary>
    public class ListMainTests
    {
        private static void Round(ListMain list, params string[] answeringIps)
        {
            list.DellMarkStart();
            foreach (string ip in answeringIps)
            {
                list.ChgList("LORVEVEX-R5220", ip, 0, "DE1 ");
            }
            list.DellMarkEnd();
        }

        [Fact]
        public void ADeviceAnsweringAgainUpdatesItsRowAndANewOneIsAdded()
        {
            var list = new ListMain();
            var rows = list.ObserCollectList;

            Assert.True(list.ChgList("LORVEVEX-R5220", "10.0.0.5", 0, "DE1 "));
            // DelCounter is made nonzero so that the next answer can be seen to reset it.
            rows[0].DelCounter = 3;
            // The same IP with a new band updates the row in place instead of adding another.
            Assert.True(list.ChgList("LORVEVEX-R5220", "10.0.0.5", 0, "DE2 "));
            Assert.True(list.ChgList("LORVEVEX-DR3120", "10.0.0.6", 0, "HH1 "));

            Assert.Equal(new[] { "10.0.0.5", "10.0.0.6" }, rows.Select(r => r.IpAdrRow));
            Assert.Equal("DE2 ", rows[0].BandCodeRow);
            Assert.Equal(0, rows[0].DelCounter);
            Assert.Same(rows[1], list.SearchList("10.0.0.6"));
        }

        [Fact]
        public void ADeviceIsDroppedAtItsSeventhSilentRound()
        {
            var list = new ListMain();
            var rows = list.ObserCollectList;
            Round(list, "10.0.0.5", "10.0.0.6");

            for (int i = 0; i < 6; i++)
            {
                Round(list, "10.0.0.6");
            }
            Assert.Equal(2, rows.Count);

            Round(list, "10.0.0.6");
            Assert.Equal(new[] { "10.0.0.6" }, rows.Select(r => r.IpAdrRow));
        }
    }
}
