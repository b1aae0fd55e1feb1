// Stand-in for an upstream SMS gateway (the one behind WebServiceSmsManager, or Braveza's): the
// ISendService contract served from memory for the users under one top parent account, with the
// telecom blacklist and filtered words of telecom.csv. A flash message is only shown on the receiver's
// screen, so it is not kept in the receiver's inbox.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SMSPanel.Domain.Models;
using SMSPanel.WCFSendService;

namespace StandIns
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Gateway : ISendService
    {
        static readonly Dictionary<string, string[]> Lists =
            User.Lines("telecom.csv").Select(line => line.Split(',')).ToDictionary(f => f[0], f => f.Skip(1).ToArray());

        readonly List<User> users;
        readonly List<(string Owner, int Type, MessageInfo Message)> messages = new List<(string, int, MessageInfo)>();
        readonly Dictionary<long, List<(string Number, int Status)>> deliveries = new Dictionary<long, List<(string, int)>>();
        long lastId;

        public Gateway(int parentId)
        {
            var all = User.Load();
            users = all.Where(u => User.TopParentId(all, u.UserName) == parentId).ToList();
        }

        User Find(string userName, string password) =>
            users.FirstOrDefault(u => u.UserName == userName && u.Password == password);

        /// <summary>Charges one credit a number and records each message; returns the new delivery ids.</summary>
        long[] Send(string userName, string password, string fromNumber, string[] toNumbers, string[] bodies,
            bool isFlash, bool idPerNumber, int? sendDelay, out int result)
        {
            var user = Find(userName, password);
            result = user == null ? -1 : user.Credit < toNumbers.Length ? 2 : 1;
            if (result != 1)
                return null;
            user.Credit -= toNumbers.Length;
            var ids = new List<long>();
            var time = DateTime.Now.AddMinutes(sendDelay ?? 0);
            for (var i = 0; i < toNumbers.Length; i++)
            {
                if (i == 0 || idPerNumber)
                {
                    ids.Add(++lastId);
                    deliveries[lastId] = new List<(string, int)>();
                }
                deliveries[lastId].Add((toNumbers[i], Lists["Blacklist"].Contains(toNumbers[i]) ? 7 : 1));
                Store(userName, 2, i);
                var receiver = users.FirstOrDefault(u => u.SenderNumbers.Contains(toNumbers[i]));
                if (receiver != null && !isFlash)
                    Store(receiver.UserName, 1, i);
            }

            void Store(string owner, int type, int i) => messages.Add((owner, type, new MessageInfo
            {
                MessageId = messages.Count + 1, Sender = fromNumber, Receiver = toNumbers[i], Body = bodies[i],
                ActionDateTime = time, IsRead = type == 2
            }));

            return ids.ToArray();
        }

        IEnumerable<MessageInfo> Messages(string userName, string password, int messageType, string[] fromNumbers) =>
            Find(userName, password) == null ? new MessageInfo[0] : messages
                .Where(m => m.Owner == userName && m.Type == messageType).Select(m => m.Message)
                .Where(m => fromNumbers == null || fromNumbers.Length == 0 ||
                            fromNumbers.Contains(messageType == 1 ? m.Receiver : m.Sender));

        int Report(string userName, string password, long id, int skip, int take, out string[] numbers,
            out int[] deliveryStatus)
        {
            numbers = null;
            deliveryStatus = null;
            if (Find(userName, password) == null)
                return -1;
            if (!deliveries.TryGetValue(id, out var sent))
                return -2;
            var page = sent.Skip(skip).Take(take).ToList();
            numbers = page.Select(s => s.Number).ToArray();
            deliveryStatus = page.Select(s => s.Status).ToArray();
            return 1;
        }

        public int SendSMS(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, ref long[] recId, ref byte[] status)
        {
            var ids = Send(userName, password, fromNumber, toNumbers, toNumbers.Select(n => messageContent).ToArray(),
                isFlash, true, null, out var result);
            if (ids != null)
            {
                recId = ids;
                status = ids.Select(id => (byte)deliveries[id][0].Status).ToArray();
            }
            return result;
        }

        public decimal GetCredit(string userName, string password) => Find(userName, password)?.Credit ?? -1;

        public long GetDeilvery(string userName, string password, long recId)
        {
            var result = Report(userName, password, recId, 0, 1, out _, out var status);
            return result == 1 ? status[0] : result;
        }

        public long GetDelivery(string userName, string password, long recId) => GetDeilvery(userName, password, recId);

        public List<MessageInfo> GetMessages(string userName, string password, int messageType, string[] fromNumbers,
            int index, int count)
        {
            var page = Messages(userName, password, messageType, fromNumbers).Skip((index - 1) * count).Take(count).ToList();
            if (messageType == 1)
                page.ForEach(m => m.IsRead = true);
            return page;
        }

        public List<MessageInfo> GetMessagesByDateRange(string userName, string password, int messageType,
            string[] fromNumbers, DateTime fromDate, DateTime toDate) =>
            Messages(userName, password, messageType, fromNumbers)
                .Where(m => m.ActionDateTime >= fromDate && m.ActionDateTime <= toDate).ToList();

        public int GetInboxCount(string userName, string password, bool isRead) =>
            Find(userName, password) == null ? -1 : Messages(userName, password, 1, null).Count(m => m.IsRead == isRead);

        public int SendBatchSms(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId) =>
            SendBatchSmsDelay(userName, password, fromNumber, toNumbers, messageContent, isFlash, out batchSmsId, null);

        public int SendBatchSmsDelay(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId, int? sendDelay) =>
            SendSmsLikeToLike(userName, password, fromNumber, toNumbers, toNumbers.Select(n => messageContent).ToArray(),
                isFlash, sendDelay, out batchSmsId);

        public int GetBatchDelivery(string userName, string password, int batchSmsId, out string[] numbers,
            out int[] deliveryStatus, int index, int count) =>
            Report(userName, password, batchSmsId, (index - 1) * count, count, out numbers, out deliveryStatus);

        public string GetSenderNumbers(string userName, string password)
        {
            var user = Find(userName, password);
            return user == null ? null : string.Join(",", user.SenderNumbers);
        }

        public int SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, out int smsId) =>
            SendSmsLikeToLike(userName, password, fromNumber, toNumbers, messageContents, isFlash, null, out smsId);

        int SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, int? sendDelay, out int smsId)
        {
            var ids = Send(userName, password, fromNumber, toNumbers, messageContents, isFlash, false, sendDelay, out var result);
            smsId = (int)(ids?[0] ?? 0);
            return result;
        }

        public int GetDeliveryLikeToLike(string userName, string password, int smsId, out string[] numbers,
            out int[] deliveryStatus) =>
            Report(userName, password, smsId, 0, int.MaxValue, out numbers, out deliveryStatus);

        public int ExtractTelecomBlacklistNumbers(string userName, string password, string numbers,
            out string[] blacklistNumbers)
        {
            blacklistNumbers = Find(userName, password) == null
                ? null
                : numbers.Split(',').Where(Lists["Blacklist"].Contains).ToArray();
            return blacklistNumbers == null ? -1 : 1;
        }

        public int NumberIsInTelecomBlacklist(string userName, string password, string number) =>
            Find(userName, password) == null ? -1 : Lists["Blacklist"].Contains(number) ? 1 : 0;

        public int CheckSmsContent(string userName, string password, string message) =>
            Find(userName, password) == null ? -1 : Lists["FilteredWords"].Any(message.Contains) ? 0 : 1;

        public int Dummy(int number) => number;
    }
}
