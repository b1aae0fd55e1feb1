/*
 * NUnit tests that call WebServiceSmsManager's delivery-report methods with fixed credentials and
 * message ids, plus a helper that maps a numeric delivery status to Persian text. Each test writes
 * any exception to the console and rethrows it so NUnit records the failure; neither test asserts
 * on returned values.
 */
using System;
using NUnit.Framework;
using SMSPanel.WCFSendService;

namespace WCFSendService.Tests
{
	[TestFixture]
	class TestWcf
	{
		[Test]
		public void TestGetDelivery()
		{
			try
			{
				var iSmsManager = new WebServiceSmsManager();
				// The result is not checked, so this test passes whenever the call does not throw.
				var result = iSmsManager.GetDelivery("demo.user", "PASSWORD_PLACEHOLDER", 1704470535);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				// A bare throw rethrows the same exception with its original stack trace.
				throw;
			}
		}
		[Test]
		public void TestBatchDelivery()
		{
			try
			{
				var iSmsManager = new WebServiceSmsManager();
				var SmsId = 254832503;
				string[] mobileNumbers;
				int[] deliveryStatuses;
				// The call fills mobileNumbers and deliveryStatuses as out parameters; the arrays
				// are read only when it returns 0.
				int GetBatchDeliveryResult = iSmsManager.GetBatchDelivery("sample.user", "PASSWORD_PLACEHOLDER", SmsId, out mobileNumbers, out deliveryStatuses, 1, 10);
				if (GetBatchDeliveryResult == 0)
				{
					int i = 0;
					var resultText = "";
					foreach (string mobileNumber in mobileNumbers)
					{
						// The shared index i pairs each number with the status at the same
						// position, so deliveryStatuses must be at least as long as mobileNumbers.
						resultText += $"\nmobile={mobileNumber}, delivery status = {TranslateGetDeliveryResult(deliveryStatuses[i])}";
						i++;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}
		/// <summary>
		/// Each code from -5 through 10 has its own message; any other code matches no case and
		/// returns string.Empty.
		/// </summary>
		public string TranslateGetDeliveryResult(int deliveryStatus)
		{
			string deliveryStatusResult = string.Empty;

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
