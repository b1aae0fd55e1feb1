/*
 * Runs SendService end to end over SOAP. Connect builds a channel from the first endpoint of the
 * host that StandInsSetUp opened, and each test checks result codes and out values. Users and
 * Senders feed parameterized tests, so most checks run once per parent account. The host and its
 * accounts stay up across the whole fixture, so tests avoid depending on each other's sends. They
 * compare credit and inbox counts before and after their own send, and they tag bodies with a
 * fresh Guid. The SendSms helper asserts success and per-number statuses on every send it makes.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using NUnit.Framework;
using SMSPanel.WCFSendService;

namespace WCFSendService.Tests
{
    /// <summary>
    /// Each job called over SOAP on the hosted SendService, for a user under 2191 and one under 2201.
    /// </summary>
    [TestFixture]
    public class SendServiceTests
    {
        /// <summary>
        /// Every account in these tests uses Password. Sends to Blacklisted are expected to report
        /// status 7, and sends to Phone status 1.
        /// </summary>
        const string Password = "secret", Phone = "09120000001", Blacklisted = "09127777777";

        // Two levels under 2191 and one under 2201: the user, its sender numbers, and a user on the
        // same gateway (with one credit) with its sender number.
        static readonly object[] Senders =
        {
            new object[] { "demo.user", "10003002,10003003", "reseller.user", "10003001" },
            new object[] { "sample.user", "20004001,20004002", "panel.2201", "10002201" }
        };

        /// <summary>
        /// One account per parent, for tests that need neither sender numbers nor a peer.
        /// </summary>
        static readonly string[] Users = { "demo.user", "sample.user" };

        /// <summary>
        /// Created once for the whole fixture and shared by every test.
        /// </summary>
        ISendService client;

        [OneTimeSetUp]
        public void Connect()
        {
            // Reusing the host's own binding and address means the tests follow whatever
            // configuration the service was opened with.
            var endpoint = StandInsSetUp.Host.Description.Endpoints[0];
            client = new ChannelFactory<ISendService>(endpoint.Binding, endpoint.Address).CreateChannel();
        }

        /// <summary>
        /// The params overload sends a non-flash message.
        /// </summary>
        long[] SendSms(string user, string from, string body, params string[] toNumbers) =>
            SendSms(user, from, body, false, toNumbers);

        long[] SendSms(string user, string from, string body, bool isFlash, string[] toNumbers)
        {
            long[] recId = null;
            byte[] status = null;
            // recId and status start as null, and the reply must replace them.
            Assert.That(client.SendSMS(user, Password, from, toNumbers, body, isFlash, ref recId, ref status), Is.EqualTo(1));
            // The expected statuses follow toNumbers in order: sending (Phone, Blacklisted)
            // expects [1, 7].
            Assert.That(status, Is.EqualTo(toNumbers.Select(n => n == Blacklisted ? 7 : 1)));
            return recId;
        }

        [TestCaseSource(nameof(Users))]
        public void SendSmsCostsOneCreditPerNumber(string user)
        {
            var credit = client.GetCredit(user, Password);
            // An empty fromNumber is accepted. Two numbers cost two credits, even though one of
            // them is blacklisted.
            SendSms(user, "", "hi", Phone, Blacklisted);
            Assert.That(client.GetCredit(user, Password), Is.EqualTo(credit - 2));
        }

        [TestCaseSource(nameof(Users))]
        public void GetDeliveryReportsEachRecId(string user)
        {
            var recId = SendSms(user, "", "hi", Phone, Blacklisted);
            // recId[0] belongs to Phone and recId[1] to Blacklisted, and each delivery spelling is
            // checked once.
            Assert.That(client.GetDelivery(user, Password, recId[0]), Is.EqualTo(1));
            Assert.That(client.GetDeilvery(user, Password, recId[1]), Is.EqualTo(7));
        }

        [TestCaseSource(nameof(Senders))]
        public void GetMessagesReturnsSentMessagesFieldForField(string user, string senderNumbers, string peer,
            string peerNumber)
        {
            // The test sends from the second sender number and later queries the first. This shows
            // that fromNumbers filters sent messages by their sender.
            var from = senderNumbers.Split(',')[1];
            var body = Guid.NewGuid().ToString();
            SendSms(user, from, body, Phone);
            // Page 1 of size 1000 must hold the new body exactly once, otherwise Single throws.
            var sent = client.GetMessages(user, Password, 2, new[] { from }, 1, 1000).Single(m => m.Body == body);
            // A sent message is expected to come back already marked read.
            Assert.That(new object[] { sent.Sender, sent.Receiver, sent.IsRead }, Is.EqualTo(new object[] { from, Phone, true }));
            Assert.That(sent.MessageId, Is.Positive);
            Assert.That(sent.ActionDateTime, Is.EqualTo(DateTime.Now).Within(1).Minutes);
            Assert.That(client.GetMessages(user, Password, 2, new[] { senderNumbers.Split(',')[0] }, 1, 1000)
                .Select(m => m.Body), Does.Not.Contain(body));
        }

        [TestCaseSource(nameof(Senders))]
        public void GetInboxCountCountsUnreadMessagesToOwnNumber(string user, string senderNumbers, string peer,
            string peerNumber)
        {
            // The peer owns peerNumber, so the sends below land in the peer's inbox.
            var unread = client.GetInboxCount(peer, Password, false);
            var from = senderNumbers.Split(',')[0];
            // A flash message is only shown, so it must not reach the peer's inbox.
            SendSms(user, from, "flash", true, new[] { peerNumber });
            Assert.That(client.GetInboxCount(peer, Password, false), Is.EqualTo(unread));
            var body = Guid.NewGuid().ToString();
            SendSms(user, from, body, peerNumber);
            Assert.That(client.GetInboxCount(peer, Password, false), Is.EqualTo(unread + 1));
            // Reading the inbox uses messageType 1 with no number filter.
            Assert.That(client.GetMessages(peer, Password, 1, null, 1, 1000).Select(m => m.Body), Does.Contain(body));
            // The count is expected to be 0, not just one lower. Page 1 of size 1000 takes in
            // every message, and reading marks all of them read.
            Assert.That(client.GetInboxCount(peer, Password, false), Is.EqualTo(0));
        }

        [Test]
        public void GetMessagesByDateRangeFindsBatchAtItsDelayedTime()
        {
            var body = Guid.NewGuid().ToString();
            // The batch id is discarded because only the message's date matters here.
            client.SendBatchSmsDelay("demo.user", Password, "10003002", new[] { Phone }, body, false, out _, 60);
            string[] Bodies(int fromMinutes, int toMinutes) => client.GetMessagesByDateRange("demo.user", Password, 2,
                null, DateTime.Now.AddMinutes(fromMinutes), DateTime.Now.AddMinutes(toMinutes)).Select(m => m.Body).ToArray();
            // The message must fall in the window 59 to 61 minutes from now and outside the window
            // -1 to 1 minute. This shows it is dated at the delayed time, not at the send time.
            Assert.That(Bodies(59, 61), Does.Contain(body));
            Assert.That(Bodies(-1, 1), Does.Not.Contain(body));
        }

        [TestCaseSource(nameof(Users))]
        public void GetBatchDeliveryPagesABatchSend(string user)
        {
            var credit = client.GetCredit(user, Password);
            Assert.That(client.SendBatchSms(user, Password, "", new[] { Phone, Blacklisted, "09120000002" }, "hi", false,
                out var batchSmsId), Is.EqualTo(1));
            // Three numbers cost three credits, whether or not they are blacklisted.
            Assert.That(client.GetCredit(user, Password), Is.EqualTo(credit - 3));
            Assert.That(client.GetBatchDelivery(user, Password, batchSmsId, out var numbers, out var statuses, 1, 2),
                Is.EqualTo(1));
            // Page 1 of size 2 gives the first two numbers in the order they were sent.
            Assert.That(numbers, Is.EqualTo(new[] { Phone, Blacklisted }));
            Assert.That(statuses, Is.EqualTo(new[] { 1, 7 }));
            // Page 2 of size 2 skips two entries, which leaves only the third number.
            client.GetBatchDelivery(user, Password, batchSmsId, out numbers, out statuses, 2, 2);
            Assert.That(numbers, Is.EqualTo(new[] { "09120000002" }));
        }

        [TestCaseSource(nameof(Senders))]
        public void GetSenderNumbersListsOwnNumbers(string user, string senderNumbers, string peer, string peerNumber)
        {
            // The numbers come back as one comma-joined string, in the same order as in Senders.
            Assert.That(client.GetSenderNumbers(user, Password), Is.EqualTo(senderNumbers));
        }

        [TestCaseSource(nameof(Users))]
        public void GetDeliveryLikeToLikeReportsEachNumber(string user)
        {
            // Each number gets its own body: "a" goes to Phone and "b" to Blacklisted.
            Assert.That(client.SendSmsLikeToLike(user, Password, "", new[] { Phone, Blacklisted }, new[] { "a", "b" }, false,
                out var smsId), Is.EqualTo(1));
            Assert.That(client.GetDeliveryLikeToLike(user, Password, smsId, out var numbers, out var statuses),
                Is.EqualTo(1));
            Assert.That(numbers, Is.EqualTo(new[] { Phone, Blacklisted }));
            Assert.That(statuses, Is.EqualTo(new[] { 1, 7 }));
        }

        [TestCaseSource(nameof(Users))]
        public void ExtractTelecomBlacklistNumbersKeepsListedOnes(string user)
        {
            // The numbers go in as one comma-separated string, and only the blacklisted ones come
            // back.
            Assert.That(client.ExtractTelecomBlacklistNumbers(user, Password, Phone + "," + Blacklisted, out var listed),
                Is.EqualTo(1));
            Assert.That(listed, Is.EqualTo(new[] { Blacklisted }));
        }

        [TestCaseSource(nameof(Users))]
        public void NumberIsInTelecomBlacklist(string user)
        {
            // The answer is 1 for a listed number and 0 for any other number.
            Assert.That(client.NumberIsInTelecomBlacklist(user, Password, Blacklisted), Is.EqualTo(1));
            Assert.That(client.NumberIsInTelecomBlacklist(user, Password, Phone), Is.EqualTo(0));
        }

        [TestCaseSource(nameof(Users))]
        public void CheckSmsContentRefusesFilteredWords(string user)
        {
            // 1 accepts the content and 0 refuses it.
            Assert.That(client.CheckSmsContent(user, Password, "see you"), Is.EqualTo(1));
            Assert.That(client.CheckSmsContent(user, Password, "casino tonight"), Is.EqualTo(0));
        }

        [Test]
        public void DummyEchoesItsNumber()
        {
            // Dummy takes no credentials.
            Assert.That(client.Dummy(42), Is.EqualTo(42));
        }

        [Test]
        public void HostServesWsdl()
        {
            // Serving the WSDL makes Mono swap in System.Web's configuration system, which outside a
            // web host reads only machine.config; a standalone exe still finds its own config file,
            // but this test AppDomain would lose it, so the original system is put back.
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            // The field is read before the download, so the finally block can restore it even when
            // the request or the assertion fails.
            var original = configSystem.GetValue(null);
            try
            {
                // Asking the base address with ?wsdl returns the service description. Finding an
                // operation name in it shows the metadata is published.
                var wsdl = new WebClient().DownloadString(StandInsSetUp.Host.BaseAddresses[0] + "?wsdl");
                Assert.That(wsdl, Does.Contain("GetDeliveryLikeToLike"));
            }
            finally
            {
                configSystem.SetValue(null, original);
            }
        }

        [TestCase("nobody")]
        [TestCase("other.user")]
        public void UnknownParentFaultsExceptBatchSendWhichReturnsMinus888(string user)
        {
            // These two names belong to no account under either parent.
            Assert.Throws<FaultException>(() => client.GetCredit(user, Password));
            Assert.That(client.SendBatchSms(user, Password, "", new[] { Phone }, "hi", false, out var batchSmsId),
                Is.EqualTo(-888));
            // A refused batch send still sets its out value, to 0.
            Assert.That(batchSmsId, Is.EqualTo(0));
        }

        [TestCaseSource(nameof(Users))]
        public void WrongPasswordReturnsMinusOne(string user)
        {
            // A wrong password gives -1 credit instead of a fault.
            Assert.That(client.GetCredit(user, "wrong"), Is.EqualTo(-1));
        }

        [TestCaseSource(nameof(Senders))]
        public void SendWithTooLittleCreditReturnsTwo(string user, string senderNumbers, string peer, string peerNumber)
        {
            long[] recId = null;
            byte[] status = null;
            // The peer holds one credit, so a send to two numbers at one credit each is refused
            // with 2.
            Assert.That(client.SendSMS(peer, Password, peerNumber, new[] { Phone, Phone }, "hi", false, ref recId, ref status),
                Is.EqualTo(2));
            // Nothing is charged for the refused send, so the credit is still 1.
            Assert.That(client.GetCredit(peer, Password), Is.EqualTo(1));
        }

        [TestCaseSource(nameof(Users))]
        public void UnknownIdsReturnMinusTwo(string user)
        {
            // 999999 is an id never issued here, and all three delivery lookups answer -2 for it.
            Assert.That(client.GetDelivery(user, Password, 999999), Is.EqualTo(-2));
            Assert.That(client.GetBatchDelivery(user, Password, 999999, out _, out _, 1, 10), Is.EqualTo(-2));
            Assert.That(client.GetDeliveryLikeToLike(user, Password, 999999, out _, out _), Is.EqualTo(-2));
        }
    }
}
