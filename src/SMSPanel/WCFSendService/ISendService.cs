/*
 * Every operation except Dummy takes the caller's userName and password first, and most answer
 * with an integer result code while extra values come back through ref and out parameters.
 * SendService hosts these operations, and the tests reach it over a ChannelFactory channel built
 * on this interface.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SMSPanel.Domain.Models;

namespace SMSPanel.WCFSendService
{
    /// <summary>
    /// The SOAP contract of SendService. The upstream gateway behind WebServiceSmsManager serves
    /// the same contract.
    /// </summary>
    [ServiceContract]
    public interface ISendService
    {
        /// <summary>
        /// recId and status are ref so the reply fills them. The tests expect one delivery id and
        /// one status byte per number in toNumbers, in the same order.
        /// </summary>
        [OperationContract]
        int SendSMS(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, ref long[] recId, ref byte[] status);

        [OperationContract]
        decimal GetCredit(string userName, string password);

        /// <summary>
        /// GetDeilvery and GetDelivery are separate operations with the same parameters. The tests
        /// expect both to give the status for a recId from SendSMS, and -2 for an id never issued.
        /// </summary>
        [OperationContract]
        long GetDeilvery(string userName, string password, long recId);

        [OperationContract]
        long GetDelivery(string userName, string password, long recId);

        /// <summary>
        /// index is a page number starting at 1 and count is the page size. In the tests,
        /// messageType 1 reads the inbox and 2 reads sent messages.
        /// </summary>
        [OperationContract]
        List<MessageInfo> GetMessages(string userName, string password, int messageType, string[] fromNumbers,
            int index, int count);

        [OperationContract]
        List<MessageInfo> GetMessagesByDateRange(string userName, string password, int messageType, string[] fromNumbers,
            DateTime fromDate, DateTime toDate);

        [OperationContract]
        int GetInboxCount(string userName, string password, bool isRead);

        [OperationContract]
        int SendBatchSms(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId);

        /// <summary>
        /// In the tests, a sendDelay of 60 dates the batch about an hour ahead, so it counts
        /// minutes.
        /// </summary>
        [OperationContract]
        int SendBatchSmsDelay(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId, int? sendDelay);

        [OperationContract]
        int GetBatchDelivery(string userName, string password, int batchSmsId, out string[] numbers,
            out int[] deliveryStatus, int index, int count);

        [OperationContract]
        string GetSenderNumbers(string userName, string password);

        [OperationContract]
        int SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, out int smsId);

        [OperationContract]
        int GetDeliveryLikeToLike(string userName, string password, int smsId, out string[] numbers,
            out int[] deliveryStatus);

        [OperationContract]
        int ExtractTelecomBlacklistNumbers(string userName, string password, string numbers,
            out string[] blacklistNumbers);

        [OperationContract]
        int NumberIsInTelecomBlacklist(string userName, string password, string number);

        [OperationContract]
        int CheckSmsContent(string userName, string password, string message);

        [OperationContract]
        int Dummy(int number);
    }
}
