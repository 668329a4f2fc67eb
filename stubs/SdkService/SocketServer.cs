// Stands in for the SDK's socket server: Connected on connect, then group queue, join, message and leave between clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SdkService
{
    /// <summary>
    /// Frames are a 4-byte length (BitConverter order) and a UTF-8 SocketOpModel (Action, UserId, Token,
    /// ApplicationId, Instance, Data). The client sends Action 1 join, 2 message to the others, 3 message to all,
    /// 4 leave; the server answers with SocketResponses values.
    /// </summary>
    static class SocketServer
    {
        public const int Port = 11500;

        // SocketResponses (Norvelia.Core.Shared.Models)
        const int Connected = 0;
        const int Group_Queued = 2;
        const int Group_Joined = 3;
        const int Group_Closed = 4;
        const int Group_Message_Received = 5;
        const int Member_Entered = 6;
        const int Member_Exited = 7;

        class Client
        {
            public int Number;
            public TcpClient Tcp;
            public Stream Stream;
        }

        class Member
        {
            public string Id;
            public JToken UserData;
            public Client Client;
        }

        class Group
        {
            public string Id;
            public string ApplicationId;
            public JObject Request;   // the first JoinGroupModel: Name, Type, Region, capacities, SharedData
            public int Minimum;
            public int Maximum;
            public bool Ready;
            public List<Member> Members = new List<Member>();
        }

        static TcpListener listener;
        static List<Client> clients = new List<Client>();
        static List<Group> groups = new List<Group>();
        static int lastClient;
        static int lastGroup;

        #region Start and Stop

        public static void Start()
        {
            lock (Service.Sync)
            {
                clients = new List<Client>();
                groups = new List<Group>();
                lastClient = 0;
                lastGroup = 0;
            }

            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "SdkService.Socket" }.Start(listener);
        }

        public static void Stop()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }

            lock (Service.Sync)
            {
                foreach (var client in clients)
                {
                    client.Tcp.Close();
                }
                clients.Clear();
                groups.Clear();
            }
        }

        static void AcceptLoop(object state)
        {
            var current = (TcpListener)state;
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = current.AcceptTcpClient();
                }
                catch
                {
                    return;
                }

                tcp.NoDelay = true;
                var client = new Client { Tcp = tcp, Stream = tcp.GetStream() };
                lock (Service.Sync)
                {
                    client.Number = ++lastClient;
                    clients.Add(client);
                    Service.Log("socket {0} connected", client.Number);
                    Send(client, Connected, null, null, null);
                }
                new Thread(ReadLoop) { IsBackground = true, Name = "SdkService.Client" }.Start(client);
            }
        }

        static void ReadLoop(object state)
        {
            var client = (Client)state;
            try
            {
                while (true)
                {
                    var length = BitConverter.ToInt32(Read(client.Stream, 4), 0);
                    if (length < 0) break;
                    var text = Encoding.UTF8.GetString(Read(client.Stream, length));

                    lock (Service.Sync)
                    {
                        Receive(client, text);
                    }
                }
            }
            catch
            {
            }

            lock (Service.Sync)
            {
                if (clients.Remove(client))
                {
                    var left = groups.Where(g => g.Members.Any(m => m.Client == client)).ToList()
                                     .Select(g => Leave(g, g.Members.First(m => m.Client == client))).ToList();
                    Service.Log("socket {0} disconnected{1}", client.Number, left.Count == 0 ? string.Empty : ": " + string.Join("; ", left));
                }
            }
            client.Tcp.Close();
        }

        static byte[] Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Every op goes out with the six SocketOpModel members; a client gone meanwhile is skipped.
        /// </summary>
        static void Send(Client client, int action, string instance, string userId, string data)
        {
            var op = new JObject
            {
                ["Action"] = action,
                ["UserId"] = userId,
                ["Token"] = null,
                ["ApplicationId"] = null,
                ["Instance"] = instance,
                ["Data"] = data,
            };
            var payload = Encoding.UTF8.GetBytes(op.ToString(Formatting.None));
            var frame = BitConverter.GetBytes(payload.Length).Concat(payload).ToArray();
            try
            {
                client.Stream.Write(frame, 0, frame.Length);
            }
            catch
            {
            }
        }

        #endregion

        #region Groups

        static void Receive(Client client, string text)
        {
            JObject op = null;
            try { op = JObject.Parse(text); } catch { }

            if (op == null)
            {
                Service.Log("socket {0} bad op {1}", client.Number, Service.Short(text));
                return;
            }

            var outcome = Run(client, op);
            Service.Log("socket {0} op {1} user={2} instance={3} data={4} -> {5}", client.Number, (string)op["Action"], (string)op["UserId"] ?? "-",
                        (string)op["Instance"] ?? "-", Service.Short((string)op["Data"]), outcome);
        }

        static string Run(Client client, JObject op)
        {
            int action;
            int.TryParse((string)op["Action"], out action);
            var userId = (string)op["UserId"];
            var instance = (string)op["Instance"];
            var data = (string)op["Data"];

            if (action < 1 || action > 4) return "ignored: unknown action";
            if (!Service.IsSession(userId, (string)op["Token"])) return "ignored: no session";

            if (action == 1)
            {
                return Join(client, userId, (string)op["ApplicationId"], data);
            }

            var group = groups.FirstOrDefault(g => g.Id == instance);
            var member = group == null ? null : group.Members.FirstOrDefault(m => m.Client == client && m.Id == userId);
            if (member == null) return "ignored: not in that group";

            if (action == 4)
            {
                return Leave(group, member);
            }

            // 2 goes to the other members, 3 to every member including the sender.
            var receivers = group.Members.Where(m => action == 3 || m != member).ToList();
            foreach (var other in receivers)
            {
                Send(other.Client, Group_Message_Received, group.Id, userId, data);
            }
            return string.Format("sent to {0} member(s)", receivers.Count);
        }

        /// <summary>
        /// Joins the first open group of the same application, Name, Type and Region that this user is not in, else
        /// a new one. Below Capacity_Minimum members the joiner is queued; the join that reaches it sends Group_Joined
        /// to every member; the others hear Member_Entered.
        /// </summary>
        static string Join(Client client, string userId, string applicationId, string data)
        {
            JObject request = null;
            try { request = JObject.Parse(data); } catch { }
            if (request == null) return "ignored: no JoinGroupModel";

            var group = groups.FirstOrDefault(g => g.ApplicationId == applicationId && g.Members.Count < g.Maximum && g.Members.All(m => m.Id != userId)
                                                 && new[] { "Name", "Type", "Region" }.All(k => JToken.DeepEquals(g.Request[k], request[k])));
            if (group == null)
            {
                int minimum = (int?)request["Capacity_Minimum"] ?? 1;
                int maximum = (int?)request["Capacity_Maximum"] ?? 0;
                group = new Group
                {
                    Id = "group" + (++lastGroup),
                    ApplicationId = applicationId,
                    Request = request,
                    Minimum = Math.Max(1, minimum),
                    Maximum = maximum < 1 ? int.MaxValue : maximum,
                };
                groups.Add(group);
            }

            var member = new Member { Id = userId, UserData = request["UserData"], Client = client };
            var others = group.Members.ToList();
            group.Members.Add(member);

            foreach (var other in others)
            {
                Send(other.Client, Member_Entered, group.Id, userId, MemberJson(member));
            }

            if (!group.Ready && group.Members.Count >= group.Minimum)
            {
                group.Ready = true;
                foreach (var each in group.Members)
                {
                    Send(each.Client, Group_Joined, group.Id, each.Id, GroupJson(group));
                }
            }
            else
            {
                Send(client, group.Ready ? Group_Joined : Group_Queued, group.Id, userId, GroupJson(group));
            }
            return string.Format("{0} {1}, {2} of {3} members", group.Ready ? "joined" : "queued", group.Id, group.Members.Count, group.Minimum);
        }

        /// <summary>
        /// The leaver's group is closed for it; the rest hear Member_Exited. A joined group that falls below
        /// Capacity_Minimum, or an empty one, closes.
        /// </summary>
        static string Leave(Group group, Member member)
        {
            group.Members.Remove(member);
            Send(member.Client, Group_Closed, group.Id, member.Id, null);

            foreach (var other in group.Members)
            {
                Send(other.Client, Member_Exited, group.Id, member.Id, null);
            }

            if (group.Members.Count == 0 || (group.Ready && group.Members.Count < group.Minimum))
            {
                foreach (var other in group.Members)
                {
                    Send(other.Client, Group_Closed, group.Id, other.Id, null);
                }
                groups.Remove(group);
                return "left, " + group.Id + " closed";
            }
            return "left " + group.Id;
        }

        static string MemberJson(Member member)
        {
            return MemberObject(member).ToString(Formatting.None);
        }

        static JObject MemberObject(Member member)
        {
            return new JObject { ["Id"] = member.Id, ["UserData"] = member.UserData };
        }

        /// <summary>
        /// GroupModel: the join request's settings, Id and Members.
        /// </summary>
        static string GroupJson(Group group)
        {
            var model = (JObject)group.Request.DeepClone();
            model.Remove("UserData");
            model["Id"] = group.Id;
            model["Members"] = new JArray(group.Members.Select(MemberObject));
            return model.ToString(Formatting.None);
        }

        #endregion
    }
}
