// Stand-in for Zeroconf: a real DNS-SD browse (PTR query for _services._dns-sd._udp.local.) sent to
// the mDNS group 224.0.0.251:5353 on the loopback interface only, from an ephemeral port, so the
// responders answer by legacy unicast (RFC 6762 section 6.7) to that port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;
using Stubs;

namespace Zeroconf
{
    public enum ScanQueryType
    {
        Ptr
    }

    /// <summary>How a browse runs.</summary>
    public class BrowseDomainsOptions
    {
        /// <summary>Attempts; a later attempt is made only when the one before failed.</summary>
        public int Retries { get; set; } = 2;

        /// <summary>The wait before the next attempt.</summary>
        public TimeSpan RetryDelay { get; set; } = TimeSpan.FromSeconds(2);

        public ScanQueryType ScanQueryType { get; set; } = ScanQueryType.Ptr;

        /// <summary>How long answers are collected after the query is sent.</summary>
        public TimeSpan ScanTime { get; set; } = TimeSpan.FromSeconds(2);
    }

    public static class ZeroconfResolver
    {
        private const string ServicesDomain = "_services._dns-sd._udp.local";
        private static readonly IPEndPoint MulticastEndPoint = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);

        /// <summary>
        /// Browses the service domains on loopback. The result maps each PTR target (e.g.
        /// "lxtwo-1234._http._tcp.local.") to the responders that named it, each as
        /// "IP: label", the label being the first label of the responder's first PTR target.
        /// The callback, when given, gets (PTR target, "IP: label") for each answer.
        /// </summary>
        public static async Task<ILookup<string, string>> BrowseDomainsAsync(BrowseDomainsOptions options, Action<string, string> callback = null, CancellationToken cancellationToken = default)
        {
            var responses = new Dictionary<string, Response>();
            var query = BuildQuery();

            await PhoneHost.AppWork(async () =>
            {
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        await ScanAsync(query, options.ScanTime, responses, callback, cancellationToken).ConfigureAwait(false);
                        return responses;
                    }
                    catch (SocketException) when (attempt < options.Retries)
                    {
                        await Task.Delay(options.RetryDelay, cancellationToken).ConfigureAwait(false);
                    }
                }
            }).ConfigureAwait(false);

            lock (responses)
            {
                return (from response in responses
                        from pointer in response.Value.AnswerRecords.OfType<PointerResourceRecord>()
                        select new { Domain = pointer.PointerDomainName + ".", response.Key })
                    .ToLookup(r => r.Domain, r => r.Key);
            }
        }

        private static byte[] BuildQuery()
        {
            var request = new Request { Id = 0, RecursionDesired = false };
            request.Questions.Add(new Question(new Domain(ServicesDomain), RecordType.PTR, RecordClass.IN));
            return request.ToArray();
        }

        /// <summary>Sends the query once and keeps the answers that come in for scanTime.</summary>
        private static async Task ScanAsync(byte[] query, TimeSpan scanTime, Dictionary<string, Response> responses, Action<string, string> callback, CancellationToken cancellationToken)
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Bound to loopback and sending multicast through it: the query never leaves the machine.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
            await socket.SendToAsync(query, SocketFlags.None, MulticastEndPoint, cancellationToken).ConfigureAwait(false);

            using var scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            scan.CancelAfter(scanTime);
            var buffer = new byte[9000];
            while (true)
            {
                SocketReceiveFromResult received;
                try
                {
                    received = await socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), scan.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var address = ((IPEndPoint)received.RemoteEndPoint).Address;
                Keep(address, buffer.AsSpan(0, received.ReceivedBytes).ToArray(), responses, callback);
            }
        }

        private static void Keep(IPAddress address, byte[] message, Dictionary<string, Response> responses, Action<string, string> callback)
        {
            Response response;
            try
            {
                if (!Header.FromArray(message).Response)
                {
                    return;
                }

                response = Response.FromArray(message);
            }
            catch (Exception)
            {
                // Not a DNS message this browse can read.
                return;
            }

            var pointers = response.AnswerRecords.OfType<PointerResourceRecord>().ToList();
            var label = pointers.Select(p => p.PointerDomainName.ToString().Split('.')[0]).FirstOrDefault();
            var key = string.IsNullOrEmpty(label) ? address.ToString() : $"{address}: {label}";
            lock (responses)
            {
                responses[key] = response;
            }

            foreach (var pointer in pointers)
            {
                callback?.Invoke(pointer.PointerDomainName + ".", key);
            }
        }
    }
}
