using System;
using System.IO;
using VideoConverter.Models;
using ConverterCommon.Models.Manager;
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
        public void BurningAFolderWithoutVideoTsFailsAtOnce()
        {
            var burner = DravotoBurner.CreateBurner();
            burner.Init(DravotoBurner.BurnProjectType.DVD, "E:");

            burner.Burn(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "MOVIE");

            Assert.Equal(OperationState.Error, burner.BurnState);
        }
    }
}
