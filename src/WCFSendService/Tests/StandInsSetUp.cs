using System.ServiceModel;
using NUnit.Framework;

/// <summary>
/// For every test of this assembly: the stand-ins, and SendService hosted as Program hosts it.
/// </summary>
[SetUpFixture]
public class StandInsSetUp
{
    public static ServiceHost Host;

    [OneTimeSetUp]
    public void Start()
    {
        StandIns.Program.Start();
        Host = SMSPanel.WCFSendService.Program.Open();
    }

    [OneTimeTearDown]
    public void Stop()
    {
        Host.Close();
    }
}
