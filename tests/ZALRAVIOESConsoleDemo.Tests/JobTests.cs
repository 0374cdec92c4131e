/*
 * Runs the console program and the form web service as separate mono processes and checks what
 * they do together. xUnit builds one StandIn for the whole JobTests class, so the service starts
 * once before the first test and is killed after the last one. Each test gets a fresh JobTests
 * instance with its own temporary folder for response files. Tests either call the program and
 * read its exit code and UTF-16 response file, or call the service directly through the generated
 * test-system and live-system clients.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace BrineRel.Tests
{
    /// <summary>
    /// Starts the built stand-in of stubs/FormWebService for the tests and stops it afterwards.
    /// </summary>
    public class StandIn : IDisposable
    {
        // The test's output folder, with its project folder swapped for another project's.
        public static string Output(string inProjectFolder)
        {
            // Swaps the test project's path segment for another project's. For example,
            // ".../tests/ZALRAVIOESConsoleDemo.Tests/bin/Debug/" with "src" becomes
            // ".../src/bin/Debug/". If the segment is absent, the path comes back unchanged.
            return AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "ZALRAVIOESConsoleDemo.Tests"), inProjectFolder);
        }

        static readonly string StubOutput = Output(Path.Combine("stubs", "FormWebService"));

        /// <summary>
        /// Static initializers run in textual order, so StubOutput is already set when this line
        /// runs.
        /// </summary>
        public static readonly string Templates = Path.Combine(StubOutput, "templates");

        readonly Process _process;

        public StandIn()
        {
            _process = Mono(Path.Combine(StubOutput, "FormWebService.exe"));
            // Blocks until the service writes its first "listening" line, which it does only after
            // host.Open. Tests therefore never call an endpoint that is not open yet. Null means
            // the output closed because the process ended.
            if (_process.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("The stand-in did not start: " + _process.StandardError.ReadToEnd());
            }
        }

        public static Process Mono(params string[] inArgs)
        {
            // Each argument is quoted so that paths containing spaces stay single arguments.
            ProcessStartInfo info = new ProcessStartInfo("mono", string.Join(" ", inArgs.Select(a => "\"" + a + "\"")))
            {
                // Redirecting the output streams requires UseShellExecute to be false.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            return Process.Start(info);
        }

        public void Dispose()
        {
            // The service sleeps forever and never exits by itself, so it is killed, and the wait
            // ensures it is gone before the fixture is released.
            _process.Kill();
            _process.WaitForExit();
        }
    }

    public class JobTests : IClassFixture<StandIn>, IDisposable
    {
        static readonly string Control = Path.Combine(StandIn.Templates, "sample-control.xml");
        static readonly string Data = Path.Combine(StandIn.Templates, "sample-data.xml");
        const string FormNamespace = "urn:forms:address-change";

        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public JobTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        static int RunProgram(params string[] inArgs)
        {
            string program = Path.Combine(StandIn.Output("src"), "ZALRAVIOESConsoleDemo.exe");
            using (Process process = StandIn.Mono(new[] { program }.Concat(inArgs).ToArray()))
            {
                // Draining stderr asynchronously while stdout is read to its end keeps the child
                // from blocking on a full pipe.
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        string Submit(params string[] inSystem)
        {
            string response = Path.Combine(_folder, "response.xml");
            // The file already exists with other content, so the later checks prove the program
            // overwrites it.
            File.WriteAllText(response, "an older response that is replaced");
            Assert.Equal(0, RunProgram(new[] { "demo", "secret", Control, Data, response }.Concat(inSystem).ToArray()));
            byte[] bytes = File.ReadAllBytes(response);
            // FF FE is the UTF-16 little-endian byte order mark. The remaining bytes are decoded
            // with Encoding.Unicode after skipping those two.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            string reply = Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
            Assert.StartsWith("<formResponse ", reply);
            // The service writes the namespace attribute directly before valid, so matching both
            // in one string also checks validity for this form.
            Assert.Contains("namespace=\"" + FormNamespace + "\" valid=\"true\"", reply);
            return reply;
        }

        [Fact]
        public void SubmitsToTheTestSystemWithoutASystemName()
        {
            Assert.Contains("system=\"test\"", Submit());
        }

        [Fact]
        public void SubmitsToTheLiveSystem()
        {
            Assert.Contains("system=\"live\"", Submit("live"));
        }

        [Fact]
        public void FetchesAFormSchema()
        {
            using (ZALRAVIOTestsystem.FormWebServiceClient client = new ZALRAVIOTestsystem.FormWebServiceClient())
            {
                client.ClientCredentials.UserName.UserName = "demo";
                client.ClientCredentials.UserName.Password = "secret";
                Assert.Equal(File.ReadAllText(Path.Combine(StandIn.Templates, "address-change.xsd")), client.GetFormSchema(FormNamespace));
            }
        }

        [Fact]
        public void ListsTheFormTemplates()
        {
            using (ZALRAVIOLivesystem.FormWebServiceClient client = new ZALRAVIOLivesystem.FormWebServiceClient())
            {
                client.ClientCredentials.UserName.UserName = "demo";
                client.ClientCredentials.UserName.Password = "secret";
                Assert.Equal("address-change", client.GetAllFormTemplatesForSite()[FormNamespace]);
            }
        }

        /// <summary>
        /// Cases and their expected codes: 1 has no response path, 2 names a missing data file, 4
        /// names the unknown system "prod" or uses a wrong password, and 5 writes into a folder
        /// that does not exist.
        /// </summary>
        [Theory]
        [InlineData(1, "demo", "secret", "{control}", "{data}")]
        [InlineData(2, "demo", "secret", "{control}", "{folder}/missing.xml", "{folder}/response.xml")]
        [InlineData(4, "demo", "secret", "{control}", "{data}", "{folder}/response.xml", "prod")]
        [InlineData(4, "demo", "wrong", "{control}", "{data}", "{folder}/response.xml")]
        [InlineData(5, "demo", "secret", "{control}", "{data}", "{folder}/missing/response.xml")]
        public void EndsWithTheExitCodeOfTheMistake(int inExitCode, params string[] inArgs)
        {
            string[] args = inArgs.Select(a => a.Replace("{control}", Control).Replace("{data}", Data).Replace("{folder}", _folder)).ToArray();
            Assert.Equal(inExitCode, RunProgram(args));
        }
    }
}
