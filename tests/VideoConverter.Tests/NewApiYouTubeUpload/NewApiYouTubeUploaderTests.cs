using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;
using NewApiYouTubeUpload;
using Xunit;

namespace VideoConverter.Tests.NewApiYouTubeUpload
{
    [Collection("Serial")]
    public class NewApiYouTubeUploaderTests : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
        private readonly string _file = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N") + ".mp4");
        private readonly string _oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        /// <summary>
        /// Signs "user" in as the broker keeps it: a fresh token in its data store folder, so no sign-in page opens.
        /// </summary>
        public NewApiYouTubeUploaderTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
            string store = new FileDataStore(GoogleWebAuthorizationBroker.Folder).FolderPath;
            File.WriteAllText(Path.Combine(store, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user"),
                "{\"access_token\":\"token\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"refresh\",\"Issued\":\""
                + DateTime.Now.ToString("o") + "\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}");
            File.WriteAllBytes(_file, new byte[4 * 262144]);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldData);
            Directory.Delete(_data, true);
            File.Delete(_file);
        }

        [Fact]
        public void UploadReportsProgressThenTheVideoId()
        {
            var uploader = new NewApiYouTubeUploader(new YouTubeAuthorizationProvider(url => throw new InvalidOperationException(url)), false);
            var progress = new List<int>();
            string id = null;
            var done = new ManualResetEventSlim();
            uploader.ProgressChanged += progress.Add;
            uploader.ResponseReceived += videoId =>
            {
                id = videoId;
                done.Set();
            };

            uploader.Upload(_file, "Title", "Description", new[] { "tag" }, "private");

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { 25, 50, 75, 100 }, progress);
            Assert.False(string.IsNullOrEmpty(id));
        }
    }
}
