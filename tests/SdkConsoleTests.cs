using Xunit;

/// <summary>The SDK console (scene Initializer) with no service running.</summary>
public class SdkConsoleTests
{
    [Fact]
    public void ConsoleStartsOfflineAndItsButtonsAnswer()
    {
        using (var host = new GameRun(scene: "Initializer"))
        {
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
        }
    }
}
