using System;
using System.IO;
using System.Net;
using ProblemHandler;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.ProblemHandler
{
    [Collection("Serial")]
    public class ReportUploadTests : IDisposable
    {
        private readonly string _logPath = Path.GetTempFileName();

        public ReportUploadTests() => File.WriteAllText(_logPath, "crash log line");

        public void Dispose() => File.Delete(_logPath);

        private bool Send(int status, string answer, string version, out LocalHttpServer server)
        {
            server = new LocalHttpServer(request => (status, answer));
            using (server.AsDefaultProxy())
                return new ReportUpload(_logPath, "user@example.com", version).Send();
        }

        [Fact]
        public void UploadedAnswerIsSuccessAndAnythingElseFailure()
        {
            Assert.True(Send(200, "<html>report.txt has been uploaded</html>", "1.2", out var server));
            using (server)
            {
                var request = server.Requests[0];
                Assert.Equal("POST", request.Method);
                Assert.Equal("http://reports.example/uploader.php?version=1.2", request.Url);
                Assert.Contains("name=\"uploadedfile\"", request.Body);
                Assert.Contains("user@example.com\ncrash log line--", request.Body);
            }

            Assert.False(Send(200, "upload failed", null, out var other));
            using (other)
                Assert.Equal("http://reports.example/uploader.php", other.Requests[0].Url);
        }

        [Fact]
        public void ServerErrorThrows()
        {
            LocalHttpServer server = null;
            Assert.Throws<WebException>(() => Send(500, "has been uploaded", null, out server));
            server.Dispose();
        }
    }
}
