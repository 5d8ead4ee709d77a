using System;
using System.IO;
using Common.Tools;
using ConverterCommon.Models;
using Microsoft.Win32;
using Xunit;

namespace VideoConverter.Tests.ConverterCommon
{
    [Collection("Serial")]
    public class TempFolderManagerTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.ConverterCommon." + Guid.NewGuid().ToString("N");
        private readonly Options _options;

        public TempFolderManagerTests()
        {
            _options = new Options(new Regedit(_path));
        }

        public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(_path, false);

        [Fact]
        public void JobTempFolderIsCreatedKeptInTheOptionsAndDeleted()
        {
            var manager = new TempFolderManager(_options);

            string folder = manager.CreateTempFolder(1024);
            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, _options.TempFolder);
            File.WriteAllText(Path.Combine(folder, "part.vob"), "x");

            manager.DeleteTempFolder();
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void NoTempFolderWithoutTheFreeSpaceTheJobNeeds()
        {
            var manager = new TempFolderManager(_options);
            string before = _options.TempFolder;

            Assert.Null(manager.CreateTempFolder(long.MaxValue));
            Assert.Equal(before, _options.TempFolder);
            Assert.False(manager.CheckFreeSpace(long.MaxValue, Path.GetTempPath()));
            Assert.True(manager.CheckFreeSpace(0, Path.GetTempPath()));
        }
    }
}
