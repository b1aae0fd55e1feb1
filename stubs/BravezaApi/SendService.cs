// Stand-in for the generated web-service proxy of the Braveza SMS gateway (parent 2201). It talks
// to the client endpoint "BravezaApi", which serves the ISendService contract. As in a generated
// proxy, each "...Specified" flag says whether the argument before it is sent: one that is not
// sent reaches the gateway as its default. The out flags after each result come back true.
using System.Linq;
using System.ServiceModel;
using SMSPanel.Domain.Models;

namespace SMSPanel.WCFSendService.BravezaApi
{
    public class SendService : ClientBase<ISendService>
    {
        public SendService() : base("BravezaApi")
        {
        }

        public void SendSMS(string userName, string password, string fromNumber, string[] toNumbers, string messageContent,
            bool isFlash, bool isFlashSpecified, ref long[] recId, ref byte[] status, out int result, out bool resultSpecified)
        {
            result = Channel.SendSMS(userName, password, fromNumber, toNumbers, messageContent, isFlashSpecified && isFlash,
                ref recId, ref status);
            resultSpecified = true;
        }

        public void GetCredit(string userName, string password, out decimal result, out bool resultSpecified)
        {
            result = Channel.GetCredit(userName, password);
            resultSpecified = true;
        }

        public void GetDeilvery(string userName, string password, long recId, bool recIdSpecified, out long result,
            out bool resultSpecified)
        {
            result = Channel.GetDeilvery(userName, password, recIdSpecified ? recId : 0);
            resultSpecified = true;
        }

        public MessageInfo[] GetMessages(string userName, string password, int messageType, bool messageTypeSpecified,
            string[] fromNumbers, int index, bool indexSpecified, int count, bool countSpecified)
        {
            return Channel.GetMessages(userName, password, messageTypeSpecified ? messageType : 0, fromNumbers,
                indexSpecified ? index : 0, countSpecified ? count : 0).ToArray();
        }

        public void GetInboxCount(string userName, string password, bool isRead, bool isReadSpecified, out int result,
            out bool resultSpecified)
        {
            result = Channel.GetInboxCount(userName, password, isReadSpecified && isRead);
            resultSpecified = true;
        }

        public void SendBatchSms(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, bool isFlashSpecified, out int result, out bool resultSpecified,
            out int batchSmsId, out bool batchSmsIdSpecified)
        {
            result = Channel.SendBatchSms(userName, password, fromNumber, toNumbers, messageContent,
                isFlashSpecified && isFlash, out batchSmsId);
            resultSpecified = batchSmsIdSpecified = true;
        }

        public void GetBatchDelivery(string userName, string password, int batchSmsId, bool batchSmsIdSpecified, int index,
            bool indexSpecified, int count, bool countSpecified, out int result, out bool resultSpecified,
            out string[] numbers, out int[] deliveryStatus)
        {
            result = Channel.GetBatchDelivery(userName, password, batchSmsIdSpecified ? batchSmsId : 0, out numbers,
                out deliveryStatus, indexSpecified ? index : 0, countSpecified ? count : 0);
            resultSpecified = true;
        }

        public string GetSenderNumbers(string userName, string password)
        {
            return Channel.GetSenderNumbers(userName, password);
        }

        public void SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, bool isFlashSpecified, out int result, out bool resultSpecified,
            out int smsId, out bool smsIdSpecified)
        {
            result = Channel.SendSmsLikeToLike(userName, password, fromNumber, toNumbers, messageContents,
                isFlashSpecified && isFlash, out smsId);
            resultSpecified = smsIdSpecified = true;
        }

        public void GetDeliveryLikeToLike(string userName, string password, int smsId, bool smsIdSpecified, out int result,
            out bool resultSpecified, out string[] numbers, out int[] deliveryStatus)
        {
            result = Channel.GetDeliveryLikeToLike(userName, password, smsIdSpecified ? smsId : 0, out numbers,
                out deliveryStatus);
            resultSpecified = true;
        }

        public void ExtractTelecomBlacklistNumbers(string userName, string password, string numbers, out int result,
            out bool resultSpecified, out string[] blacklistNumbers)
        {
            result = Channel.ExtractTelecomBlacklistNumbers(userName, password, numbers, out blacklistNumbers);
            resultSpecified = true;
        }

        public void NumberIsInTelecomBlacklist(string userName, string password, string number, out int result,
            out bool resultSpecified)
        {
            result = Channel.NumberIsInTelecomBlacklist(userName, password, number);
            resultSpecified = true;
        }

        public void CheckSmsContent(string userName, string password, string message, out int result,
            out bool resultSpecified)
        {
            result = Channel.CheckSmsContent(userName, password, message);
            resultSpecified = true;
        }
    }
}
