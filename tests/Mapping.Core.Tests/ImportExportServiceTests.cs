/*
 * Tests ImportExportService against a PluginService holding TestPlugin instances: a wmp importer,
 * a throwing bad exporter, a csv/bin plugin of both kinds and a csv/txt exporter. Each test gets a
 * fresh temporary folder, which is deleted afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Mapping.Abstractions.Interfaces;
using Mapping.Abstractions.Model;
using Mapping.Abstractions.PluginModel;
using Mapping.Core.Services;
using Xunit;

namespace Mapping.Core.Tests
{
    [Collection("Plugins")]
    public class ImportExportServiceTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly PluginService _plugins = new PluginService();
        private readonly TestPlugin _wmp = new TestPlugin("wmp", PluginType.Import, false, "wmp");
        private readonly ImportExportService _service;

        public ImportExportServiceTests()
        {
            _plugins.RegisterPlugin(_wmp);
            _plugins.RegisterPlugin(new TestPlugin("broken", PluginType.Export, true, "bad"));
            _plugins.RegisterPlugin(new TestPlugin("both", PluginType.Both, false, "csv", "bin"));
            _plugins.RegisterPlugin(new TestPlugin("export", PluginType.Export, false, "csv", "txt"));
            _service = new ImportExportService(_plugins);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public async Task ImportDataAsync_GivesThePluginsDataForTheFileExtension()
        {
            // The upper-case extension checks that the import lookup ignores case.
            var path = Path.Combine(_folder, "map.WMP");
            File.WriteAllText(path, "map");

            var result = await _service.ImportDataAsync<object>(path);

            Assert.True(result.Success);
            Assert.Same(_wmp.Map, result.Data);
        }

        [Theory]
        [InlineData("absent.wmp", false)]
        [InlineData("map.xyz", true)]
        [InlineData("map.bad", true)]
        public async Task ImportDataAsync_ReportsAMissingFileAnUnknownExtensionOrAPluginsException(string name, bool exists)
        {
            var path = Path.Combine(_folder, name);
            if (exists) File.WriteAllText(path, "map");

            var result = await _service.ImportDataAsync<object>(path);

            Assert.False(result.Success);
            Assert.Single(result.Errors);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ExportDataAsync_CreatesTheFolderAndFillsFileSizeOrFails(bool mapOverload)
        {
            var map = new WaferMapBase<IDieData>();
            var path = Path.Combine(_folder, "new", "map.csv");
            // One branch fixes T to object, the other lets the call bind to map's own type; both
            // paths are checked alike.
            Func<string, Task<ExportResult>> export = format => mapOverload
                ? _service.ExportDataAsync<object>(path, map, format)
                : _service.ExportDataAsync(path, map, format);

            var result = await export("csv");

            Assert.True(result.Success);
            Assert.Equal(new FileInfo(path).Length, result.FileSize);
            // FileSize is taken from the written file, here TestPlugin's three-byte text.
            Assert.True(result.FileSize > 0);
            Assert.False((await export("xyz")).Success);
            // bad resolves to the throwing exporter, so its exception must come back as a failed
            // result.
            Assert.False((await export("bad")).Success);
        }

        [Fact]
        public void SupportedFormatsFollowEachPluginsType()
        {
            // The lists are sorted and free of duplicates. Import formats come from the wmp and
            // both plugins, export formats from broken, both and export, with csv listed once.
            Assert.Equal(new[] { "bin", "csv", "wmp" }, _service.GetSupportedImportFormats());
            Assert.Equal(new[] { "bad", "bin", "csv", "txt" }, _service.GetSupportedExportFormats());
        }
    }
}
