/*
 * Drives the SDK's online features end to end against the in-process service: email, device,
 * custom and social-login accounts, bindings and saved account data, group messages over raw and
 * web sockets, language switching, purchase validation and bug reports. Each test opens a console
 * scene through OnlineConsole, which stops the test early unless the SDK reports itself online,
 * and most tests sign in through Login before touching a feature. TestHost.WaitFor moves a mark
 * past each text it finds, so the waits in a test must follow the order in which the log is
 * written.
 */
using System;
using System.Linq;
using Norvelia;
using Norvelia.Core.Client.TCP;
using Norvelia.Core.Shared.Models;
using Norvelia.Core.Shared.Models.Client;
using Xunit;
using Modules = Norvelia.Core.Client.Modules.Manager;

/// <summary>The SDK's online jobs against the service stand-in, run in this process.</summary>
public class SdkServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of this class for each test and disposes it afterwards, so every
    /// test gets a freshly started service, and Dispose stops it even when an assert fails.
    /// </summary>
    public SdkServiceTests() { SdkService.Service.Start(); }

    public void Dispose() { SdkService.Service.Stop(); }

    /// <summary>
    /// With data left null, TestHost makes a new temp folder; passing an earlier run's DataPath
    /// makes this run start from whatever that run stored there.
    /// </summary>
    static TestHost OnlineConsole(string scene = "Initializer", string data = null)
    {
        var host = new TestHost(scene, data);
        Assert.Contains("Online [True]", host.WaitFor("Norvelia Initialized!"));
        // Lets a tenth of a second of frames run past initialization before the first command is
        // sent.
        host.Do("wait 0.1");
        return host;
    }

    /// <summary>
    /// Waits for the success answer and then the loaded account; because each WaitFor only searches
    /// after the previous match, the two texts must be logged in this order.
    /// </summary>
    static void Login(TestHost host, string button)
    {
        host.Do("click " + button);
        host.WaitFor("Login Response returned with status [SUCCESS]");
        host.WaitFor("OnAccountLoaded called with account");
    }

    [Fact]
    public void EmailAccountIsCreatedLoggedInAndRefusesAWrongPassword()
    {
        using (var host = OnlineConsole())
        {
            host.Do("type 1 me@example.com");
            host.Do("type 2 secret12");
            host.Do("click Email - Create");
            host.WaitFor("Login Response returned with status [SUCCESS]");
            host.WaitFor("OnAccountLoaded called with account");
            host.Do("click Logout");
            host.WaitFor("Logout Response returned with status [SUCCESS]");

            host.Do("type 1 me@example.com");
            host.Do("type 2 wrongpass");
            host.Do("click Email - Login");
            // The same email with a wrong password is refused, and the same form with the right
            // password then succeeds, so the refusal comes from the password alone.
            host.WaitFor("Login Response returned with status [FAILED_INVALID_PASSWORD]");
            host.Do("type 2 secret12");
            host.Do("click Email - Login");
            host.WaitFor("Login Response returned with status [SUCCESS]");
        }
    }

    [Fact]
    public void DeviceCustomAndFacebookAccountsCreateAndLogIn()
    {
        using (var host = OnlineConsole())
        {
            // Each method is tried with Create and then Login; logging out after each one means
            // the next button starts from a signed-out console.
            foreach (string button in new[] { "Device - Create", "Device - Login", "Facebook - Create", "Facebook - Login" })
            {
                Login(host, button);
                host.Do("click Logout");
                host.WaitFor("Logout Response returned with status [SUCCESS]");
                host.Do("wait 0.1");
            }

            // The custom buttons open with the email fields; the identifier is the third field.
            host.Do("type 1 me@example.com");
            host.Do("type 2 secret12");
            host.Do("type 3 player-7");
            Login(host, "Custom - Create");
            host.Do("click Logout");
            host.WaitFor("Logout Response returned with status [SUCCESS]");
            host.Do("wait 0.1");
            // player-7 already exists on the service, so creating it a second time is refused with
            // FAILED_BAD_DATA, while logging in with it still succeeds.
            host.Do("click Custom - Create");
            host.WaitFor("Login Response returned with status [FAILED_BAD_DATA]");
            Login(host, "Custom - Login");
        }
    }

    [Fact]
    public void BindingsAndAccountDataAreKeptAndTheNextRunLoadsThem()
    {
        string data;
        using (var host = OnlineConsole())
        {
            data = host.DataPath;
            Login(host, "Device - Create");
            host.Do("click Bind Facebook");
            host.WaitFor("Binding Response returned with status [SUCCESS]");
            host.Do("wait 0.1");
            // Two bindings: the device login the account was created with, plus the newly bound
            // one.
            Assert.Contains("Bindings [2]", host.Do("show"));
            host.Do("click Unbind Facebook");
            host.WaitFor("Unbinding Response returned with status [SUCCESS]");

            // Field 1 now holds the account name; the next run checks that Name [Ada] comes back
            // from the service.
            host.Do("type 1 Ada");
            host.Do("click Save Account");
            host.WaitFor("Account Save [Success]");
        }

        // The next run logs in with the stored login and loads the saved account from the service.
        using (var host = OnlineConsole("Initializer", data))
        {
            // No button is clicked here, so this login can only come from what the first run
            // stored in the reused folder.
            host.WaitFor("Login Response returned with status [SUCCESS]");
            Assert.Contains("Name [Ada]", host.WaitFor("OnAccountLoaded called with account"));
        }
    }

    [Fact]
    public void JsonClientTestSceneGetsTheServiceAnswer()
    {
        using (var host = new TestHost("JsonClientTest"))
        {
            // Waits at most five seconds for the scene's logged JSON answer carrying Action 0.
            host.WaitFor("\"Action\":\"0\"", 5f);
        }
    }

    [Fact]
    public void TwoSocketClientsInOneGroupGetEachOthersMessages()
    {
        using (var host = OnlineConsole())
        {
            Login(host, "Device - Create");
            // The first client's socket; the group events below reach static Groups handlers that
            // capture these locals.
            Norvelia.Manager.Connect();
            host.WaitFor("Connected to server!");
            string received = null, entered = null, groupId = null;
            Groups.OnGroupMessageReceived += (group, sender, message) => received = message;
            Groups.OnGroupMemberEntered += (group, member) => entered = member;
            Groups.OnGroupJoined += group => groupId = group;
            // The second client later serializes this same model, so both clients ask for a group
            // with the same name, type, region and capacity.
            var join = new JoinGroupModel { Name = "arena", Type = 1, Region = "eu", Capacity_Minimum = 2, Capacity_Maximum = 2 };
            Groups.Join(join);
            host.WaitFor("Requesting to join group: Serialized");

            // A second client: another account on its own socket, through the SDK's TCP client.
            SessionModel other = null;
            // Creates a second account through a web op with a custom identifier; the callback
            // turns the response into the session whose Id and SessionToken sign the second
            // socket's ops.
            Modules.SendWebOp(new OpModel
            {
                Action = "User_Create",
                ApplicationId = Modules.Settings.ApplicationId,
                OrganizationId = Modules.Settings.OrganizationId,
                Data = Modules.Serialize(new CreateUserModel { AuthenticationInfo = new AuthenticationModel { Id = "second", Method = (int)AuthenticationMethods.Custom } }),
            }, (ok, response) => other = Modules.Deserialize<SessionModel>(response));
            // Waiting for text that is never logged simply runs frames for the full second, giving
            // the web op time to answer.
            host.Runner.WaitFor("never", 1f);
            Assert.NotNull(other);

            var client = new JsonTCPClient<SocketOpModel>();
            string seen = "";
            client.OnMessageRecieved += op => seen += op.Action + ":" + op.Data + ";";
            client.Connect("localhost", 11500);
            Func<int, string, string, SocketOpModel> op2 = (action, instance, payload) => new SocketOpModel
            {
                Action = action, UserId = other.Id, Token = other.SessionToken, ApplicationId = Modules.Settings.ApplicationId, Instance = instance, Data = payload,
            };
            // Up to 60 steps of 0.05 s, about 3 s, calling Update each step until the server's
            // first message has been collected.
            for (int i = 0; i < 60 && seen == ""; i++) { client.Update(); host.Runner.WaitFor("never", 0.05f); }
            // Connected again on the same client, it goes on reading after the first answer.
            client.Disconnect();
            // Cleared so the next loop waits for a message received on the new connection, not the
            // old one.
            seen = "";
            client.Connect("localhost", 11500);
            for (int i = 0; i < 60 && seen == ""; i++) { client.Update(); host.Runner.WaitFor("never", 0.05f); }
            // Action 1 carries the serialized join; action 2 below carries text for the group
            // named in Instance.
            client.SendMessage(op2(1, string.Empty, Modules.Serialize(join)));
            for (int i = 0; i < 60 && (entered == null || groupId == null); i++) { client.Update(); host.Runner.WaitFor("never", 0.05f); }
            // entered is set by the first client's member-entered handler, so it must name the
            // second account.
            Assert.Equal(other.Id, entered);

            client.SendMessage(op2(2, groupId, "hello from two"));
            Groups.SendMessage(groupId, "hello from one");
            // Loops until each side holds the other's message: received for the first client, seen
            // for the second.
            for (int i = 0; i < 60 && (received == null || !seen.Contains("hello from one")); i++) { client.Update(); host.Runner.WaitFor("never", 0.05f); }
            Assert.Equal("hello from two", received);
            Assert.Contains("hello from one", seen);
            client.Disconnect();

            // A web socket that cannot connect raises its error and ends disconnected, not connecting forever.
            var web = new JsonWebClient<SocketOpModel>();
            // error keeps the message of the socket's error and state the last debug message; the
            // loop runs up to 100 steps of 0.05 s, about 5 s.
            string error = null, state = "";
            web.OnError += e => error = e.Message;
            web.OnDebugMessage += m => state = m;
            web.Connect("localhost", 11500);
            for (int i = 0; i < 100 && error == null; i++) { web.Update(); host.Runner.WaitFor("never", 0.05f); }
            // One more Update after the error, so that a state message raised after it is
            // delivered before the state is checked.
            web.Update();
            Assert.NotNull(error);
            Assert.Equal("StateChanged: Disconnected", state);
        }
    }

    [Fact]
    public void LanguageSetWithoutAHandlerIsSwitched()
    {
        using (var host = OnlineConsole())
        {
            Login(host, "Device - Create");
            // A null callback: the switch is checked by polling CurrentLanguage for up to 100
            // steps of 0.05 s instead.
            Localization.SetLanguage(Languages.English, null);
            for (int i = 0; i < 100 && Localization.CurrentLanguage != Languages.English; i++) { host.Runner.WaitFor("never", 0.05f); }
            Assert.Equal(Languages.English, Localization.CurrentLanguage);
        }
    }

    [Fact]
    public void PurchaseIsAnsweredNotPaidAndAReportReachesTheService()
    {
        using (var host = OnlineConsole())
        {
            Login(host, "Device - Create");
            bool? paid = null, sent = null;
            // Both answers come back through callbacks; bool? lets the loop tell no answer yet
            // (null) from an answer of false.
            Transactions.Validate("t-1", "chapter2", 0.99m, ok => paid = ok);
            Reports.Submit(ReportType.Bug_NeedsRestart, "the door sticks", "me@example.com", ok => sent = ok);
            for (int i = 0; i < 100 && (paid == null || sent == null); i++) { host.Runner.WaitFor("never", 0.05f); }
            // The validation is answered, but with false.
            Assert.False(paid);
            Assert.True(sent);
            // The report's text and its contact email must both appear in a single report kept by
            // the service.
            Assert.Contains(SdkService.Service.Reports, r => r.Contains("the door sticks") && r.Contains("me@example.com"));
        }
    }
}
