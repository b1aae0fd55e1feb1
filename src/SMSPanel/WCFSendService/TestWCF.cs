/*
 * Calls a WebServiceSmsManager's delivery-report methods and turns the numeric delivery statuses
 * it returns into Persian text. TestGetDelivery queries one numeric identifier, while
 * TestBatchDelivery reads one page of a batch's report. On a zero result, TestBatchDelivery pairs
 * each returned mobile with the status at the same position. Both tests print any exception and
 * rethrow it, so NUnit still records the failure.
 */
using NUnit.Framework;
using System;

namespace SMSPanel.WCFSendService
{
    [TestFixture]
    class TestWCF
    {
        [Test]
        public void TestGetDelivery()
        {
            try
            {

                WebServiceSmsManager wcf = new WebServiceSmsManager();
                // The return value is discarded, so this test fails only if the call throws.
                wcf.GetDelivery("test.user", "PASSWORD_PLACEHOLDER", 1704470535L);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // A bare throw rethrows the same exception with its original stack trace after it
                // has been written to the console.
                throw;
            }
        }

        [Test]
        public void TestBatchDelivery()
        {
            try
            {

                WebServiceSmsManager wcf = new WebServiceSmsManager();
                int batchCode = 118373842;
                // The two out parameters come back as parallel collections, where position n in
                // deliveryStatuses belongs to position n in mobiles.
                int getBatchResult = wcf.GetBatchDelivery("demo.user", "PASSWORD_PLACEHOLDER"
                    , batchCode, out var mobiles, out var deliveryStatuses, 1, 10);
                // Only a zero return is treated as success, so any other code skips building the
                // report and the test passes quietly.
                if(getBatchResult == 0)
                {
                    // The counter i walks deliveryStatuses in step with the foreach over mobiles,
                    // which relies on deliveryStatuses having an entry at each position that
                    // mobiles reaches.
                    var i = 0;
                    var resultString = "";
                    foreach (var mobile in mobiles)
                    {
                        resultString = resultString + "\nmobile=" + mobile +
                            ", delivery status = " + TranslateGetDeliveryResult(deliveryStatuses[i]);
                        i++;
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// Covers the codes from -5 to 10. Negative codes carry the service's reasons for having no
        /// report, and codes from 0 upward carry delivery states.
        /// </summary>
        public string TranslateGetDeliveryResult(int deliveryStatus)
        {

            // Any code without a matching case, such as 11 or -6, leaves this empty string as the
            // result.
            var deliveryStatusResult = string.Empty;
            switch (deliveryStatus)
            {
                case -5:
                    deliveryStatusResult = "براي گرفتن گزارش تحويل حداقل يک دقيقه بعد از ارسال اقدام نماييد";
                    break;
                case -4:
                    deliveryStatusResult = "به علت اينکه پيام در صف ارسال مخابرات مي باشد، امکان گرفتن گزارش تحويل وجود ندارد";
                    break;
                case -3:
                    deliveryStatusResult = "به علت اينکه مهلت يک هفته اي گرفتن گزارش پايان يافته است، امکان گرفتن گزارش تحويل  وجود ندارد";
                    break;
                case -2:
                    deliveryStatusResult = "پيام با اين کد وجود ندارد (SmsId نامعتبر است)";
                    break;
                case -1:
                    deliveryStatusResult = "خطا در ارتباط با سرويس دهنده";
                    break;
                case 0:
                    deliveryStatusResult = "ارسال شده به مخابرات";
                    break;
                case 1:
                    deliveryStatusResult = "رسيده به گوشي";
                    break;
                case 2:
                    deliveryStatusResult = "نرسيده به گوشي";
                    break;
                case 3:
                    deliveryStatusResult = "خطاي مخابراتي";
                    break;
                case 4:
                    deliveryStatusResult = "خطاي نامشخص";
                    break;
                case 5:
                    deliveryStatusResult = "رسيده به مخابرات";
                    break;
                case 6:
                    deliveryStatusResult = "نرسيده به مخابرات";
                    break;
                case 7:
                    deliveryStatusResult = "مسدود شده توسط مقصد";
                    break;
                case 8:
                    deliveryStatusResult = "نامشخص";
                    break;
                case 9:
                    deliveryStatusResult = "مخابرات پيام را مردود اعلام کرد";
                    break;
                case 10:
                    deliveryStatusResult = "کنسل شده توسط اپراتور";
                    break;
            }

            return deliveryStatusResult;
        }
    }
}
