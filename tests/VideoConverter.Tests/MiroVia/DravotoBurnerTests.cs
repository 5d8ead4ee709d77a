using System;
using System.IO;
using DiscUtils.Iso9660;
using VideoConverter.Models;
using ConverterCommon.Models.Manager;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class DravotoBurnerTests
    {
        [Fact]
        public void WithoutADiscTheDriveReportsNoDiscAndErasingFails()
        {
            var burner = DravotoBurner.CreateBurner();
            burner.Init(DravotoBurner.BurnProjectType.DVD, "E:");
            burner.CheckDiscProperties();
            Assert.Equal(DravotoBurner.DiscState.NoDisc, burner.CurrentDiscState);
            Assert.Equal(DravotoBurner.DiscType.None, burner.CurrentDiscType);

            var finished = 0;
            DravotoBurner.ProcessFinishedHandler handler = () => finished++;
            burner.EraseFinished += handler;
            try
            {
                burner.Erase();
            }
            finally
            {
                burner.EraseFinished -= handler;
            }

            Assert.Equal(OperationState.Error, burner.EraseState);
            Assert.Equal(1, finished);
            Assert.Equal(100, burner.Progress);
        }

        [Fact]
        public void BurningAFolderWithoutVideoTsFailsAtOnceAndEndsTheBurn()
        {
            var burner = DravotoBurner.CreateBurner();
            burner.Init(DravotoBurner.BurnProjectType.DVD, "E:");
            var finished = 0;
            DravotoBurner.ProcessFinishedHandler handler = () => finished++;
            burner.BurnFinished += handler;
            try
            {
                burner.Burn(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "MOVIE");
            }
            finally
            {
                burner.BurnFinished -= handler;
            }

            Assert.Equal(OperationState.Error, burner.BurnState);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void CancellingBeforeTheBurnStartsEndsTheBurnAsCancelled()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "VIDEO_TS"));
            File.WriteAllText(Path.Combine(folder, "VIDEO_TS", "VIDEO_TS.IFO"), "clip");
            var burner = DravotoBurner.CreateBurner();
            burner.Init(DravotoBurner.BurnProjectType.DVD, "E:");
            var finished = 0;
            DravotoBurner.ProcessFinishedHandler handler = () => finished++;
            burner.BurnFinished += handler;
            try
            {
                JobThread.Run(() =>
                {
                    burner.Burn(folder, "MOVIE");
                    burner.Cancel();
                    JobThread.RunUntil(() => finished > 0);
                });
            }
            finally
            {
                burner.BurnFinished -= handler;
                Directory.Delete(folder, true);
            }

            Assert.Equal(OperationState.Cancelled, burner.BurnState);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void BurningToTheImageDeviceWritesTheDiscFolderAsAnIsoImage()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string iso = folder + ".iso";
            string title = Path.Combine(folder, "VIDEO_TS", "VTS_01_1.VOB");
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "VIDEO_TS"));
                File.WriteAllText(Path.Combine(folder, "VIDEO_TS", "VIDEO_TS.IFO"), "clip");
                File.Copy(OneClipJobTestBase.MediaClip, title);
                var burner = DravotoBurner.CreateBurner();
                burner.Init(DravotoBurner.BurnProjectType.DVD, iso, true);

                // the burn starts on the dispatcher: it runs until the burn ends
                JobThread.Run(() =>
                {
                    burner.Burn(folder, "MOVIE");
                    JobThread.RunUntil(() => burner.BurnState != OperationState.Working);
                });

                Assert.Equal(OperationState.Finished, burner.BurnState);
                using (var stream = File.OpenRead(iso))
                using (var image = new CDReader(stream, true))
                {
                    Assert.Equal("MOVIE", image.VolumeLabel);
                    Assert.True(image.FileExists(@"VIDEO_TS\VIDEO_TS.IFO"));
                    using (var copy = new MemoryStream())
                    {
                        using (var file = image.OpenFile(@"VIDEO_TS\VTS_01_1.VOB", FileMode.Open))
                            file.CopyTo(copy);
                        Assert.Equal(File.ReadAllBytes(title), copy.ToArray());
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
                File.Delete(iso);
            }
        }
    }
}
