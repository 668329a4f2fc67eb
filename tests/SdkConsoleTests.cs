using Xunit;

/// <summary>The SDK console (scene Initializer) with no service running, and signed in to the service.</summary>
public class SdkConsoleTests
{
    [Fact]
    public void ConsoleStartsOfflineAndItsButtonsAnswer()
    {
        string data;
        using (var host = new GameRun(scene: "Initializer"))
        {
            data = host.DataPath;
            string start = host.WaitFor("Norvelia Initialized!");
            Assert.Contains("Op [Application_Get_Version] failed", start);
            Assert.Contains("gui [Device - Create]", host.Do("show"));

            // The email buttons stay inert until the email and password are well formed.
            host.Do("type 1 a@b");
            host.Do("type 2 12");
            Assert.Contains("no button 'Email - Create'", host.Do("click Email - Create"));
            host.Do("type 1 a@b.com");
            host.Do("type 2 secret12");
            Assert.Contains("Login Response returned with status [FAILED_REQUIRES_ONLINE]", host.Do("click Email - Create"));

            // The custom buttons follow the identifier alone.
            Assert.Contains("no button 'Custom - Login'", host.Do("click Custom - Login"));
            host.Do("type 3 player-7");
            Assert.Contains("Login Response returned with status [FAILED_REQUIRES_ONLINE]", host.Do("click Custom - Login"));

            Assert.Contains("no notification shown", host.Do("tap-notification"));
            host.Do("click Schedule Notification");
            host.WaitFor("Push Received");

            host.Do("click Shutdown");
            host.Do("wait 1");
            Assert.DoesNotContain("no button", host.Do("click Init"));
            host.WaitFor("Norvelia Initialized!");

            // After Shutdown and Init, one notification is received once.
            int seen = host.Log.Length;
            host.Do("click Schedule Notification");
            host.WaitFor("Push Received");
            host.Sleep(1);
            Assert.Equal(2, host.Log.Substring(seen).Split(new[] { "Push Received" }, System.StringSplitOptions.None).Length);

            // Tapped, the shown notification reaches the one click handler once.
            Assert.Equal(2, host.Do("tap-notification").Split(new[] { "Push Clicked:\nTitle [Scheduled]\nMessage [Hello World]" }, System.StringSplitOptions.None).Length);

            // An event goes to the analytics modules of its type only: Firebase is none of those here.
            host.Eval(() => { Norvelia.Analytics.LogEvent(Norvelia.Analytics.AnalyticsTypes.Unity, "c", "a", "unity-event"); Norvelia.Analytics.LogEvent(Norvelia.Analytics.AnalyticsTypes.Firebase, "c", "a", "firebase-event"); return ""; });
            Assert.Contains("unity-event", host.Log);
            Assert.DoesNotContain("firebase-event", host.Log);
        }

        // The next run goes on from the last notification id, so it does not reuse an id still pending from the earlier run.
        using (var host = new GameRun(data, "Initializer"))
        {
            host.WaitFor("Norvelia Initialized!");
            host.Do("click Schedule Notification");
            Assert.Contains("notification [3] shown", host.WaitFor("Push Received"));
        }
    }

    [Fact]
    public void SignedInConsoleEditsTheAccountNumbers()
    {
        SdkService.Service.Start();
        try
        {
            using (var host = new GameRun(scene: "Initializer"))
            {
                host.WaitFor("Norvelia Initialized!");
                host.Do("type 1 a@b.com", "type 2 secret12", "click Email - Create");
                host.WaitFor("OnAccountLoaded");

                // Level cleared and EXP not a number keep their values; Trophies takes the number.
                Assert.DoesNotContain("Exception", host.Do("type 2 ", "type 3 x", "type 4 7"));
                string shown = host.Do("show");
                Assert.Contains("field 2: 1\n", shown);
                Assert.Contains("field 3: 0\n", shown);
                Assert.Contains("field 4: 7\n", shown);
            }
        }
        finally
        {
            SdkService.Service.Stop();
        }
    }
}
