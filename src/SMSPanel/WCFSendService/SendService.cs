/*
 * A WCF service that forwards each SMS operation to one of two backends, chosen by the caller's
 * top parent user id. Most operations first resolve that id through InMemoryCache, which on a miss
 * runs a stored procedure via Dapper on a new SQL connection. Parent 2191 is served by a
 * WebServiceSmsManager created and disposed within the call. Parent 2201 is served by one static
 * Braveza client, whose out parameters and message objects are mapped back onto this service's
 * return shapes. Unknown parents throw, except in batch sending, which returns -888;
 * GetMessagesByDateRange skips the lookup and always uses WebServiceSmsManager.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Dapper;
using SMSPanel.Common;
using SMSPanel.Domain.Models;

namespace SMSPanel.WCFSendService
{
    /// <summary>
    /// PerCall gives every request its own SendService instance, so the only state shared between
    /// concurrent requests is the static bravezaApi field and whatever InMemoryCache holds.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SendService : ISendService
    {
        /// <summary>
        /// Created once when the type initializes and reused by every call routed to parent 2201,
        /// including calls running at the same time.
        /// </summary>
        static readonly SMSPanel.WCFSendService.BravezaApi.SendService bravezaApi = new BravezaApi.SendService();

        /// <summary>
        /// Each read builds a new, unopened SqlConnection from the SmsPanelContext connection
        /// string; the caller owns it and must dispose it, as GetParentUserId does with its using
        /// block.
        /// </summary>
        private static IDbConnection SmsPanelDbConnection
        {
            get
            {
                return new SqlConnection(ConfigurationManager.ConnectionStrings["SmsPanelContext"].ConnectionString);
            }
        }

        /// <summary>
        /// Takes the first int the stored procedure returns for the user name. If it returns no
        /// row, FirstOrDefault yields 0, so the ParentUser has Id 0 and falls into the default
        /// branch of every router.
        /// </summary>
        private static ParentUser GetParentUserId(string userName)
        {
            using (var con = SmsPanelDbConnection)
            {
                var parentUserId =
                    con.Query<int>(
                        "uspUsers_GetTopParentUserIdByUsername @userName", new { userName })
                        .FirstOrDefault();

                return new ParentUser { Id = parentUserId, UserName = userName };
            }
        }

        /// <summary>
        /// Copies values by property name from source to dest, using the static types T and TU
        /// rather than the runtime types. Name matching is exact and case-sensitive, and properties
        /// that exist on only one side are left alone. For example, a readable Text on T and a
        /// writable Text on TU copy across, while a Text on TU that is only readable is skipped.
        /// SetValue throws if matching properties have types that cannot be assigned.
        /// </summary>
        public static void CopyPropertiesTo<T, TU>(T source, TU dest)
        {
            var sourceProps = typeof(T).GetProperties().Where(x => x.CanRead).ToList();
            var destProps = typeof(TU).GetProperties().Where(x => x.CanWrite).ToList();

            foreach (var sourceProp in sourceProps)
            {
                // Any followed by First scans destProps twice for each source property; with
                // several same-named candidates only the first is used.
                if (destProps.Any(x => x.Name == sourceProp.Name))
                {
                    var p = destProps.First(x => x.Name == sourceProp.Name);
                    if (p.CanWrite)
                    { // check if the property can be set or no.
                        // Null index arguments work only for non-indexed properties.
                        p.SetValue(dest, sourceProp.GetValue(source, null), null);
                    }
                }

            }

        }

        [Obsolete("This method is obsolete, Please use SendBatchSms")]
        public int SendSMS(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, ref long[] recId, ref byte[] status)
        {
            // The cache key is the user name with "parentUser" appended, and 600 is the lifetime
            // argument passed to InMemoryCache. The database is queried only when no cached entry
            // exists for the key. Every routed operation below repeats this lookup with the same
            // key, so they share one cached entry per user.
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                // Parent 2191 goes through WebServiceSmsManager and parent 2201 through the shared
                // Braveza client; any other parent, including the 0 from an unknown user, ends in
                // the default branch.
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        returnValue = api.SendSms("SendSMS", userName, password, fromNumber, toNumbers, messageContent, isFlash, ref recId, ref status, out returnValue);
                    break;
                case 2201:
                    bool isNotBlocked;
                    // The Braveza client reports its result only through the out returnValue;
                    // isNotBlocked must be declared to satisfy the signature but is not read.
                    bravezaApi.SendSMS(userName, password, fromNumber, toNumbers, messageContent, isFlash, true, ref recId, ref status,
                        out returnValue, out isNotBlocked);
                    break;
                default:
                    // Reached for any parent id other than 2191 or 2201, so callers receive a
                    // fault rather than a return code.
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        /// <summary>
        /// Routes a credit query the same way as SendSMS and returns each backend's decimal
        /// unchanged.
        /// </summary>
        public decimal GetCredit(string userName, string password)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            decimal returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        returnValue = api.GetCredit(userName, password);
                    break;
                case 2201:
                    bool isNotBlocked;
                    bravezaApi.GetCredit(userName, password, out returnValue, out isNotBlocked);
                    break;
                default:

                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        [Obsolete("this method is obsolete, please use GetBatchDelivery")]
        public long GetDeilvery(string userName, string password, long recId)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            long returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        returnValue = api.GetDelivery(userName, password, recId);
                    break;
                case 2201:
                    bool isNotBlocked;
                    bravezaApi.GetDeilvery(userName, password, recId, true, out returnValue, out isNotBlocked);
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        [Obsolete("this method is obsolete, please use GetBatchDelivery")]
        public long GetDelivery(string userName, string password, long recId)
        {
            // Both spellings stay available and give identical results, because this one simply
            // delegates.
            return GetDeilvery(userName, password, recId);
        }


        /// <summary>
        /// index and count are passed through unchanged to either backend.
        /// </summary>
        public List<MessageInfo> GetMessages(string userName, string password, int messageType, string[] fromNumbers,
            int index, int count)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            switch (parentUser.Id)
            {
                case 2191:
                    try
                    {
                        using (var api = new WebServiceSmsManager())
                            return api.GetMessages(userName, password, messageType, fromNumbers, index, count);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and then rethrown with a bare throw, which keeps the
                        // original stack trace for the WCF fault.
                        QuickLog.Log("GetMessages error", QuickLog.GetExceptionErrorMessage(ex));
                        throw;
                    }
                case 2201:
                    // Braveza returns its own message type, so each element is converted into a
                    // MessageInfo by matching property names.
                    var bravezaApiMessages = bravezaApi.GetMessages(userName, password, messageType, true, fromNumbers, index, true, count, true);
                    // The list is presized to the array length, because exactly one MessageInfo is
                    // added per element.
                    var messages = new List<MessageInfo>(bravezaApiMessages.Length);

                    for (var i = 0; i < bravezaApiMessages.Length; i++)
                    {
                        var message = new MessageInfo();
                        CopyPropertiesTo(bravezaApiMessages[i], message);
                        messages.Add(message);
                    }

                    return messages;
                default:
                    throw new SystemException("Fatal error!!!");
            }
        }

        /// <summary>
        /// No parent lookup happens here, so users under parent 2201 are also sent to
        /// WebServiceSmsManager.
        /// </summary>
        public List<MessageInfo> GetMessagesByDateRange(string userName, string password, int messageType, string[] fromNumbers,
            DateTime fromDate, DateTime toDate)
        {
            using (var api = new WebServiceSmsManager())
                return api.GetMessagesByDateRange(userName, password, messageType, fromNumbers, fromDate, toDate);
        }

        /// <summary>
        /// isRead is forwarded to the backend, which applies it to the inbox count.
        /// </summary>
        public int GetInboxCount(string userName, string password, bool isRead)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        returnValue = api.GetInboxCount(userName, password, isRead);
                    break;
                case 2201:
                    bool isNotBlocked;
                    bravezaApi.GetInboxCount(userName, password, isRead, true, out returnValue, out isNotBlocked);
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        public int SendBatchSms(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash,out int batchSmsId)
        {
            // Passes no delay, so _SendBatchSms uses its default of null.
            return _SendBatchSms(userName, password, fromNumber, toNumbers, messageContent, isFlash, out batchSmsId);
        }

        public int SendBatchSmsDelay(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId,int? sendDelay)
        {
            // The only entry point that forwards a caller-supplied sendDelay.
            return _SendBatchSms(userName, password, fromNumber, toNumbers, messageContent, isFlash, out batchSmsId,sendDelay);
        }

        /// <summary>
        /// Shared body of both batch entry points. Unlike the other operations, an unknown parent
        /// returns the code -888 with batchSmsId 0 instead of throwing. Any exception, including
        /// one from the parent lookup, is logged with the request details and then rethrown.
        /// </summary>
        private int _SendBatchSms(string userName, string password, string fromNumber, string[] toNumbers,
            string messageContent, bool isFlash, out int batchSmsId, int? sendDelay = null)
        {

            try
            {

                var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

                int returnValue;
                switch (parentUser.Id)
                {
                    case 2191:

                    {
                        // recId and status exist only because SendSms takes them by ref; their
                        // values are not read afterwards.
                        long[] recId =null;
                        byte[] status=null;
                            using (var api = new WebServiceSmsManager())
                        return api.SendSms("SendBatchSms", userName, password, fromNumber, toNumbers, messageContent, isFlash, ref recId, ref status,out batchSmsId, sendDelay);
                    }
                    case 2201:
                        bool isNotBlocked, sendCountExceeded;
                        bravezaApi.SendBatchSms(userName, password, fromNumber, toNumbers, messageContent, isFlash, true, out returnValue, out isNotBlocked, out batchSmsId,
                            out sendCountExceeded);
                        break;
                    default:
                        // The out parameter has to be assigned before returning, so 0 stands for
                        // no batch.
                        batchSmsId = 0;
                        return -888;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                // Builds a comma-terminated list; for example, {"a","b"} becomes "a,b,".
                var allNumbers = toNumbers.Aggregate("", (current, number) => current + (number + ","));
                // The logged text carries the user name, sender, recipients, content and flash
                // flag, but not the password.
                var toLog =
                    $"userName:{userName} fromNumber:{fromNumber} toNumbers:{allNumbers} messageContent:{messageContent} isFlash:{isFlash}";

                var exceptionErrorLong = QuickLog.GetExceptionErrorMessage(ex);

                QuickLog.Log("SendBatchSms error", toLog + "\n***ERROR:" + exceptionErrorLong);
                // A bare throw rethrows the original exception with its stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// index and count are forwarded to the backend and select which part of the batch's
        /// delivery data comes back.
        /// </summary>
        public int GetBatchDelivery(string userName, string password, int batchSmsId, out string[] numbers,
            out int[] deliveryStatus, int index, int count)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        returnValue = api.GetBatchDelivery(userName, password, batchSmsId, out numbers, out deliveryStatus,
                            index, count);
                    break;
                case 2201:
                    string[] bravezaNumbers;
                    int[] bravezaStatuses;
                    bool isNotBlocked;
                    bravezaApi.GetBatchDelivery(userName, password, batchSmsId, true, index, true, count, true,
                        out returnValue,
                        out isNotBlocked,
                        out bravezaNumbers, out bravezaStatuses);

                    // Copying the Braveza outs into this method's out parameters assigns them on
                    // this path; the default branch throws, so it needs no assignment.
                    deliveryStatus = bravezaStatuses;
                    numbers = bravezaNumbers;
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the backend's string as is; this code does not parse it.
        /// </summary>
        public string GetSenderNumbers(string userName, string password)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.GetSenderNumbers(userName, password);
                case 2201:
                    // The Braveza client's return value is passed straight back, without the
                    // out-parameter pattern used elsewhere.
                    return bravezaApi.GetSenderNumbers(userName, password);
                default:
                    throw new SystemException("Fatal error!!!");
            }
        }

        /// <summary>
        /// Both arrays are forwarded unchanged to the selected backend; this code does not check
        /// their lengths.
        /// </summary>
        public int SendSmsLikeToLike(string userName, string password, string fromNumber, string[] toNumbers,
            string[] messageContents, bool isFlash, out int smsId)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;

            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.SendSmsLikeToLike(userName, password, fromNumber, toNumbers, messageContents, isFlash,
                            out smsId);
                case 2201:
                    bool isNotBlocked, sendCountExceeded;
                    // Braveza supplies the result code, the message id and two flags, all through
                    // out parameters; only returnValue and smsId are used.
                    bravezaApi.SendSmsLikeToLike(userName, password, fromNumber, toNumbers, messageContents, isFlash, true,
                        out returnValue,
                        out isNotBlocked, out smsId, out sendCountExceeded);
                    break;

                default:
                    throw new SystemException("Fatal error!!!");

            }

            return returnValue;
        }

        /// <summary>
        /// Returns delivery data for an smsId, as produced by SendSmsLikeToLike.
        /// </summary>
        public int GetDeliveryLikeToLike(string userName, string password, int smsId, out string[] numbers,
            out int[] deliveryStatus)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.GetDeliveryLikeToLike(userName, password, smsId, out numbers, out deliveryStatus);
                case 2201:
                    string[] bravezaNumbers;
                    int[] bravezaStatuses;
                    bool isNotBlocked;
                    bravezaApi.GetDeliveryLikeToLike(userName, password, smsId, true, out returnValue,
                        out isNotBlocked, out bravezaNumbers,
                        out bravezaStatuses);

                    // The Braveza outs are copied into this method's outs so they are set before
                    // the final return.
                    deliveryStatus = bravezaStatuses;
                    numbers = bravezaNumbers;
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        /// <summary>
        /// numbers is passed to the backend as a single string; the matching numbers come back
        /// through blacklistNumbers.
        /// </summary>
        public int ExtractTelecomBlacklistNumbers(string userName, string password, string numbers,
            out string[] blacklistNumbers)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.ExtractTelecomBlacklistNumbers(userName, password, numbers, out blacklistNumbers);

                case 2201:
                    bool sendCountExceeded;
                    // The Braveza client fills blacklistNumbers directly, because it receives this
                    // method's own out parameter.
                    bravezaApi.ExtractTelecomBlacklistNumbers(userName, password, numbers, out returnValue, out sendCountExceeded,
                        out blacklistNumbers);
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the selected backend's int result for one number unchanged.
        /// </summary>
        public int NumberIsInTelecomBlacklist(string userName, string password, string number)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));

            int returnValue;
            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.NumberIsInTelecomBlacklist(userName, password, number);
                case 2201:
                    bool sendCountExceeded;
                    bravezaApi.NumberIsInTelecomBlacklist(userName, password, number, out returnValue, out sendCountExceeded);
                    break;
                default:
                    throw new SystemException("Fatal error!!!");
            }

            return returnValue;
        }

        /// <summary>
        /// Unlike most methods, returnValue is declared inside the 2201 case, because both routed
        /// branches return directly.
        /// </summary>
        public int CheckSmsContent(string userName, string password, string message)
        {
            var parentUser = InMemoryCache.GetOrSet(userName + "parentUser", 600, () => GetParentUserId(userName));


            switch (parentUser.Id)
            {
                case 2191:
                    using (var api = new WebServiceSmsManager())
                        return api.CheckSmsContent(userName, password, message);
                case 2201:

                    int returnValue;
                    bool sendCountExceeded;
                    bravezaApi.CheckSmsContent(userName, password, message, out returnValue, out sendCountExceeded);
                    return returnValue;
                default:
                    throw new SystemException("Fatal error!!!");
            }
        }

        /// <summary>
        /// Returns its argument unchanged, for example 5 for 5, without any cache, database or
        /// backend access.
        /// </summary>
        public int Dummy(int number)
        {
            return number;
        }
    }
}
