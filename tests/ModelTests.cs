using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PhoneBar.GUI.GUIModels;
using PhoneBar.Model;
using PhoneBar.Model.Data;
using PhoneBar.MotionAPI;
using PhoneBar.MotionAPI.Interfaces;
using Sipek.Common;
using Solbemex.GUI.GUIModels;
using Solbemex.Utils;
using Xunit;
using static PhoneBar.Tests.StandInServer;

namespace PhoneBar.Tests
{
    /// <summary>
    /// xUnit passes the collection's shared StandInServers to the constructor and runs the
    /// collection's test classes one after another rather than in parallel.
    /// </summary>
    [Collection("server")]
    public class QueuesStatusModelTests
    {
        private readonly StandInServers _servers;

        public QueuesStatusModelTests(StandInServers servers)
        {
            _servers = servers;
        }

        [Fact]
        public void QueuesAvailable_HoldsTheUsersQueuesWithTheirCounts_ThenAnUpdatedCount()
        {
            var api = Cally.Instance.GetWebApi(_servers.V2.Url, "ana", "ana-secret");
            Await<IWebApiResponse<IUserResponse>>(cb => api.Login("ana", "ana-secret", cb));

            var model = new QueuesStatusModel(api, 1);
            var watch = Stopwatch.StartNew();
            // Polls every 50 ms for up to 20 s until two queues are listed; on timeout the loop
            // just ends, and the exact comparison below then fails.
            while (model.QueuesAvailable.Count < 2 && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            Thread.Sleep(200);
            // The entries are sorted as strings, so their arrival order does not matter: Billing:5
            // comes before Sales:3.
            Assert.Equal(new[] { "Billing:5", "Sales:3" }, model.QueuesAvailable.Select(q => $"{q.Name}:{q.WaitingCallCount}").OrderBy(q => q));

            // The update names queue 1, Sales, and the entry with Id 1 is expected to go from 3 to
            // 8 waiting calls.
            model.UpdateQueueCounter(new Solbemex.Model.Queue { id = 1, name = "Sales", waiting = 8 });
            Assert.Equal(8, model.QueuesAvailable.Single(q => q.Id == 1).WaitingCallCount);
        }
    }

    public class TransferModelTests
    {
        private static Call Call(int session, EStateId state) => new Call { Session = session, StateId = state };

        [Fact]
        public void TransferMode_IsAttendedOnlyForAnActiveCallWithAnotherCall()
        {
            var active = Call(0, EStateId.ACTIVE);
            // With a single call, even an active one, the mode is Blind and only the blind control
            // is Visible.
            var alone = new TransferModel(new ObservableCollection<Call> { active }, active);
            Assert.Equal(new object[] { TransferMode.Blind, "Visible", "Collapsed" }, new object[] { alone.TransferMode, alone.VisibilityBlindTransfer, alone.VisibilityAttendedTransfer });

            // An active selected call plus a held one gives Attended, and the two visibilities
            // swap.
            var withAnother = new TransferModel(new ObservableCollection<Call> { active, Call(1, EStateId.HOLDING) }, active);
            Assert.Equal(new object[] { TransferMode.Attended, "Collapsed", "Visible" }, new object[] { withAnother.TransferMode, withAnother.VisibilityBlindTransfer, withAnother.VisibilityAttendedTransfer });

            var incoming = Call(1, EStateId.INCOMING);
            // A selected call that is INCOMING stays Blind, even though another call exists.
            var notActive = new TransferModel(new ObservableCollection<Call> { active, incoming }, incoming);
            Assert.Equal(new object[] { TransferMode.Blind, "Visible", "Collapsed" }, new object[] { notActive.TransferMode, notActive.VisibilityBlindTransfer, notActive.VisibilityAttendedTransfer });
        }
    }

    public class CommonUtilsTests
    {
        [Fact]
        public void TypedFragments_AreCheckedAndPastedNumbersCleaned()
        {
            Assert.True(CommonUtils.Instance.IsValidInput("+5511*9#"));
            Assert.False(CommonUtils.Instance.IsValidInput("1a"));
            Assert.False(CommonUtils.Instance.IsValidInput(" "));

            // The spaces, parentheses, dash and trailing letters are dropped, which leaves the
            // plus sign and 13 digits.
            Assert.Equal("+5511987654321", CommonUtils.Instance.EpurateValue("+55 (11) 98765-4321 ext"));
        }
    }
}
