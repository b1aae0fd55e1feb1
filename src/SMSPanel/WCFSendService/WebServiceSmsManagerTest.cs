/*
 * NUnit test that calls WebServiceSmsManager.SendSms directly with null ref arrays and passes
 * whenever the call returns without throwing.
 */
using NUnit.Framework;

namespace SMSPanel.WCFSendService
{
    [TestFixture]
    public class WebServiceSmsManagerTest
    {

        [Test]
        public void SendSmsTest()
        {
            var api = new WebServiceSmsManager();
            long[] recId=null;
            byte[] status=null;
            int batchSmsId;
            api.SendSms("","testuser","","10001111",new[] {"%SMSNUMBER"},"تست",false, ref recId, ref status, out batchSmsId);
        }

    }
}
