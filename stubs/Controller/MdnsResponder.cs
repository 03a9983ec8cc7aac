// Stand-in for a lighting controller: its mDNS side, on the loopback interface only. It answers a
// DNS-SD PTR query for `_services._dns-sd._udp.local.` (sent to 224.0.0.251:5353) with a unicast
// reply to the query's source address and port (RFC 6762 section 6.7), sent from the controller's own
// address: PTR `_services._dns-sd._udp.local.` -> `{name}._http._tcp.local.` plus `{name}.local.` A
// {address}. The app takes the text before the first "." of the PTR target as the mDNS name.
// The querier sends with IP_MULTICAST_IF 127.0.0.1; that works on loopback here as it is. Where joining
// the group fails: ip link set lo multicast on; ip route add 224.0.0.0/4 dev lo
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;

namespace Stubs.Controller
{
    /// <summary>Answers DNS-SD service enumeration queries that arrive on loopback.</summary>
    internal sealed class MdnsResponder : IDisposable
    {
        private const int MdnsPort = 5353;
        private const string ServicesName = "_services._dns-sd._udp.local";
        private static readonly IPAddress MdnsGroup = IPAddress.Parse("224.0.0.251");

        private readonly IPAddress _address;
        private readonly string _name;
        private readonly Action<string> _print;
        private readonly Socket _listen;
        private readonly Socket _send;

        public MdnsResponder(IPAddress address, string name, Action<string> print)
        {
            _address = address;
            _name = name;
            _print = print;
            try
            {
                // Every controller on the machine binds 5353 with address reuse, so each gets the query.
                _listen = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _listen.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _listen.Bind(new IPEndPoint(MdnsGroup, MdnsPort));
                _listen.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(MdnsGroup, IPAddress.Loopback));
                _send = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                _send.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _send.Bind(new IPEndPoint(address, MdnsPort));
            }
            catch (SocketException e)
            {
                _print($"mDNS off ({e.Message}); loopback multicast needs: ip link set lo multicast on; ip route add 224.0.0.0/4 dev lo");
                Dispose();
                return;
            }
            _ = ListenAsync();
        }

        public void Dispose()
        {
            _listen?.Dispose();
            _send?.Dispose();
        }

        private async Task ListenAsync()
        {
            var buffer = new byte[9000];
            while (true)
            {
                SocketReceiveFromResult received;
                try
                {
                    received = await _listen.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0));
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                var source = (IPEndPoint)received.RemoteEndPoint;
                if (!IPAddress.IsLoopback(source.Address))
                {
                    continue;
                }
                Request query;
                try
                {
                    query = Request.FromArray(buffer.Take(received.ReceivedBytes).ToArray());
                }
                catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
                {
                    continue;
                }
                if (query.Questions.Any(IsServicesQuestion))
                {
                    Reply(query, source);
                }
            }
        }

        private static bool IsServicesQuestion(Question question) =>
            string.Equals(question.Name.ToString().TrimEnd('.'), ServicesName, StringComparison.OrdinalIgnoreCase)
            && (question.Type == RecordType.PTR || question.Type == RecordType.ANY);

        private void Reply(Request query, IPEndPoint source)
        {
            var response = new Response { Id = query.Id, AuthorativeServer = true };
            foreach (var question in query.Questions.Where(IsServicesQuestion))
            {
                response.Questions.Add(new Question(question.Name, RecordType.PTR, RecordClass.IN));
            }
            var target = new Domain($"{_name}._http._tcp.local");
            var ttl = TimeSpan.FromSeconds(10);
            response.AnswerRecords.Add(new ResourceRecord(new Domain(ServicesName), target.ToArray(), RecordType.PTR, RecordClass.IN, ttl));
            response.AdditionalRecords.Add(new IPAddressResourceRecord(new Domain($"{_name}.local"), _address, ttl));
            try
            {
                _send.SendTo(response.ToArray(), source);
                _print($"mDNS: answered {source} with {target}");
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                _print("mDNS reply failed: " + e.Message);
            }
        }
    }
}
