/*
 * Tests APIManager's GET and POST coroutines against a local HttpListener that records every
 * request and answers by path. The constructor picks a free port, starts the listener and its
 * serve loop, and points a new APIManager at it. Run starts a request coroutine and collects each
 * callback. It steps the engine until the last reported state is final or ten seconds pass. The
 * tests check the order of LoadingState values, the parsed JSON, the form body sent, and the error
 * states for bad JSON, a 404, a bad form value and missing settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using Xunit;
using Param = System.Collections.Generic.KeyValuePair<string, nl.SOLLETIX.Utils.Enums.APITypes>;

namespace Game.Tests.Library
{
    /// <summary>Runs the requests against a small HTTP server on loopback that the test starts.</summary>
    public class APIManagerTests : TestBase
    {
        /// <summary>
        /// Closed in Dispose. Closing it makes the serve loop's pending GetContextAsync throw,
        /// which ends the loop.
        /// </summary>
        readonly HttpListener m_server = new HttpListener();
        /// <summary>
        /// Filled from the serve loop's thread, so each add is done under a lock.
        /// </summary>
        readonly List<string> m_received = new List<string>();
        readonly APIManager m_api;

        public APIManagerTests()
        {
            // Binding port 0 lets the system pick a free port. The probe is stopped so that the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_server.Prefixes.Add(url + "/");
            m_server.Start();
            // Serve runs on the thread pool until the listener is closed.
            Task.Run(Serve);
            m_api = new GameObject("Api").AddComponent<APIManager>();
            // The form content type is set here, and the POST test expects it back in the request.
            m_api.SetAPIManager(url, "application/x-www-form-urlencoded");
        }

        /// <summary>GET /levels gives a list, POST /levels an id, /broken a body that is not JSON, anything else 404.</summary>
        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await m_server.GetContextAsync(); }
                catch (Exception) { return; }
                var request = context.Request;
                // The whole body is read before answering so that it can be recorded with the
                // request.
                string body = new StreamReader(request.InputStream).ReadToEnd();
                lock (m_received) m_received.Add(request.HttpMethod + " " + request.Url.AbsolutePath + " " + request.ContentType + " " + body);
                // GET /levels returns a levels list and POST /levels returns an id of 7. /broken
                // returns "not json" with status 200, and any other path returns 404 with the body
                // "missing".
                string answer = request.Url.AbsolutePath == "/broken" ? "not json"
                    : request.Url.AbsolutePath != "/levels" ? null
                    : request.HttpMethod == "GET" ? "{\"levels\":[{\"name\":\"first\"}]}" : "{\"id\":7}";
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "missing");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public override void Dispose()
        {
            m_server.Close();
            base.Dispose();
        }

        /// <summary>Runs the request's coroutine until it reports a final state; the answer arrives on another thread.</summary>
        List<CallBackResponse<JsonData>> Run(Func<Action<CallBackResponse<JsonData>>, IEnumerator> request)
        {
            var seen = new List<CallBackResponse<JsonData>>();
            // A response counts as final once it has succeeded or failed; states before that only
            // add entries.
            Func<bool> done = () => seen.Count > 0 && (seen.Last().HasSucceeded || seen.Last().HasFailed);
            m_api.StartCoroutine(request(seen.Add));
            // Steps the engine every 2 ms so that the coroutine sees the reply arriving from the
            // listener thread.
            for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10; Thread.Sleep(2)) Engine.Step();
            Assert.True(done());
            return seen;
        }

        static LoadingState[] States(List<CallBackResponse<JsonData>> seen) { return seen.Select(r => r.LoadingState).ToArray(); }

        [Fact]
        public void GetReportsItsStatesAndHandsBackTheParsedJson()
        {
            var seen = Run(callback => m_api.GETRequest("levels", callback));

            // A GET reports no Idle or Parsing states, unlike a POST.
            Assert.Equal(new[] { LoadingState.RequestingAPI, LoadingState.Processing, LoadingState.Finished }, States(seen));
            Assert.Equal("first", (string)seen.Last().Data["levels"][0]["name"]);
        }

        [Fact]
        public void PostSendsTheFormWithTheContentTypeAndHandsBackTheParsedJson()
        {
            var form = new Dictionary<string, Param> { { "name", new Param("My level", APITypes.APIString) }, { "size", new Param("12", APITypes.INT) } };
            var seen = Run(callback => m_api.POSTRequest("levels", form, callback));

            Assert.Equal(new[] { LoadingState.Idle, LoadingState.Parsing, LoadingState.RequestingAPI, LoadingState.Processing, LoadingState.Finished }, States(seen));
            Assert.Equal(7, (int)seen.Last().Data["id"]);
            // The space is sent as %20, and the fields are joined with & in the order they were
            // added.
            Assert.Equal(new[] { "POST /levels application/x-www-form-urlencoded name=My%20level&size=12" }, m_received);
        }

        [Fact]
        public void BadAnswersBadFormsAndMissingSettingsEndInErrorStates()
        {
            // /broken answers 200 with a body that is not JSON, which gives ParsingError. The
            // unknown path's 404 gives RequestError.
            Assert.Equal(LoadingState.ParsingError, Run(callback => m_api.GETRequest("broken", callback)).Last().LoadingState);
            Assert.Equal(LoadingState.RequestError, Run(callback => m_api.GETRequest("nothing", callback)).Last().LoadingState);

            var badInt = new Dictionary<string, Param> { { "size", new Param("1.5", APITypes.INT) } };
            // 1.5 is not a valid INT, so the request stops at Error right after Idle.
            Assert.Equal(new[] { LoadingState.Idle, LoadingState.Error }, States(Run(callback => m_api.POSTRequest("levels", badInt, callback))));
            Assert.Equal(LoadingState.Error, Run(callback => m_api.POSTRequest("levels", null, callback)).Last().LoadingState);
            // With an empty content type, even a valid form ends in Error.
            m_api.SetAPIManager(apiContentType: "");
            var good = new Dictionary<string, Param> { { "name", new Param("x", APITypes.APIString) } };
            Assert.Equal(LoadingState.Error, Run(callback => m_api.POSTRequest("levels", good, callback)).Last().LoadingState);
            // Only the two GETs reached the server; none of the three failed POSTs was sent.
            Assert.Equal(2, m_received.Count);
        }
    }
}
