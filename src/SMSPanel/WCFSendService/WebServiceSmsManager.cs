/*
 * Forwards panel calls for one upstream gateway over a WCF channel. Each wrapper hands its
 * arguments to the matching contract operation unchanged and returns its result, with out values
 * passed straight through. SendSms is the one method that chooses between two operations.
 * GetDeilvery, SendBatchSms and Dummy have no wrapper here. A fault from the gateway reaches the
 * caller as a FaultException. After a communication error, the ClientBase channel is faulted and a
 * new instance is needed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SMSPanel.Domain.Models;

namespace SMSPanel.WCFSendService
{
    /// <summary>
    /// Client of the upstream gateway that serves parent 2191. That gateway speaks the ISendService
    /// contract, at the client endpoint "WebServiceSmsManager" of the configuration.
    /// </summary>
    public class WebServiceSmsManager : ClientBase<ISendService>
    {
        /// <summary>
        /// The name selects a client endpoint in the application configuration, and construction
        /// fails if no such endpoint exists.
        /// </summary>
        public WebServiceSmsManager() : base("WebServiceSmsManager")
        {
        }

        /// <summary>
        /// "SendBatchSms" sends through SendBatchSmsDelay and leaves recId and status as they are;
        /// any other methodName sends through SendSMS, whose result is also given as batchSmsId.
        /// </summary>
        public int SendSms(string methodName, string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, ref long[] recId, ref byte[] status, out int batchSmsId,
            int? sendDelay = null)
        {
            // The comparison is exact and case-sensitive, so "sendBatchSms" takes the SendSMS
            // path. Only this branch forwards sendDelay; the SendSMS path ignores it.
            if (methodName == "SendBatchSms")
                return Channel.SendBatchSmsDelay(userName, password, fromNumber, toNumbers, messageContent, isFlash,
                    out batchSmsId, sendDelay);

            // Suppose a send to two numbers succeeds with result 1. The method then returns 1, and
            // batchSmsId is also 1, not an id of the batch. The real per-number ids arrive in
            // recId.
            batchSmsId = Channel.SendSMS(userName, password, fromNumber, toNumbers, messageContent, isFlash, ref recId,
                ref status);
            return batchSmsId;
        }

        public decimal GetCredit(string userName, string password)
        {
            return Channel.GetCredit(userName, password);
        }

        /// <summary>
        /// Only the GetDelivery spelling is wrapped. The gateway's GetDeilvery operation cannot be
        /// reached through this class.
        /// </summary>
        public long GetDelivery(string userName, string password, long recId)
        {
            return Channel.GetDelivery(userName, password, recId);
        }

        /// <summary>
        /// index and count reach the gateway unchanged, so paging follows the gateway's own rules.
        /// </summary>
        public List<MessageInfo> GetMessages(string userName, string password, int messageType, string[] fromNumbers,
            int index, int count)
        {
            return Channel.GetMessages(userName, password, messageType, fromNumbers, index, count);
        }

        public List<MessageInfo> GetMessagesByDateRange(string userName, string password, int messageType,
            string[] fromNumbers, DateTime fromDate, DateTime toDate)
        {
            return Channel.GetMessagesByDateRange(userName, password, messageType, fromNumbers, fromDate, toDate);
        }

        public int GetInboxCount(string userName, string password, bool isRead)
        {
            return Channel.GetInboxCount(userName, password, isRead);
        }

        /// <summary>
        /// The gateway fills numbers and deliveryStatus even if the result code reports a failure,
        /// so check the result before reading them.
        /// </summary>
        public int GetBatchDelivery(string userName, string password, int batchSmsId, out string[] numbers,
            out int[] deliveryStatus, int index, int count)
        {
            return Channel.GetBatchDelivery(userName, password, batchSmsId, out numbers, out deliveryStatus, index,
                count);
        }

        public string GetSenderNumbers(string userName, string password)
        {
            return Channel.GetSenderNumbers(userName, password);
        }

        /// <summary>
        /// messageContents is meant to pair with toNumbers by position, one body per number.
        /// </summary>
        public int SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, out int smsId)
        {
            return Channel.SendSmsLikeToLike(userName, password, fromNumber, toNumbers, messageContents, isFlash,
                out smsId);
        }

        public int GetDeliveryLikeToLike(string userName, string password, int smsId, out string[] numbers,
            out int[] deliveryStatus)
        {
            return Channel.GetDeliveryLikeToLike(userName, password, smsId, out numbers, out deliveryStatus);
        }

        public int ExtractTelecomBlacklistNumbers(string userName, string password, string numbers,
            out string[] blacklistNumbers)
        {
            return Channel.ExtractTelecomBlacklistNumbers(userName, password, numbers, out blacklistNumbers);
        }

        public int NumberIsInTelecomBlacklist(string userName, string password, string number)
        {
            return Channel.NumberIsInTelecomBlacklist(userName, password, number);
        }

        public int CheckSmsContent(string userName, string password, string message)
        {
            return Channel.CheckSmsContent(userName, password, message);
        }
    }
}
