/*
 * Tests PluginService: discovery of plugin assemblies under a Plugins folder beside the test
 * binaries, the rules for repeated ids and formats, format lookup, unregistering and disposal.
 * These tests share the Plugins collection with the service tests, so none of those run while the
 * copied assembly is on disk.
 */
using System;
using System.IO;
using System.Linq;
using Mapping.Abstractions.PluginModel;
using Mapping.Core.Services;
using Xunit;

namespace Mapping.Core.Tests
{
    [Collection("Plugins")]
    public class PluginServiceTests
    {
        [Fact]
        public void FindsThePluginsInADllUnderPlugins()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Plugins", "sub");
            Directory.CreateDirectory(folder);
            // Copies this test assembly into a subfolder, so discovery must search below Plugins;
            // the new PluginService finds it without any RegisterPlugin call.
            File.Copy(typeof(FolderPlugin).Assembly.Location, Path.Combine(folder, "Found.dll"), true);
            try
            {
                var service = new PluginService();

                // Only folder is expected: RefusingPlugin's Initialize returns false, and
                // TestPlugin, which has no parameterless constructor, is not listed either.
                Assert.Equal(new[] { "folder" }, service.GetAvailablePlugins().Select(m => m.Id));
                Assert.NotNull(service.GetImportPluginForExtension("fld"));
            }
            finally
            {
                // Removing the copy keeps later PluginService instances in this run from finding
                // it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RegisterPlugin_KeepsTheFirstIdAndTheFirstClaimOfAFormat()
        {
            var service = new PluginService();
            var first = new TestPlugin("first", PluginType.Both, false, "wmp");
            var sameId = new TestPlugin("first", PluginType.Both, false, "txt");
            var second = new TestPlugin("second", PluginType.Both, false, "WMP", "csv");

            service.RegisterPlugin(first);
            service.RegisterPlugin(sameId);
            service.RegisterPlugin(second);

            // sameId is dropped because its id repeats, so txt never appears; second keeps csv,
            // but WMP stays with first.
            Assert.Equal(new[] { "first", "second" }, service.GetAvailablePlugins().Select(m => m.Id));
            // Lookups ignore case, and an import lookup accepts a leading dot, while an export
            // format given with a dot finds nothing.
            Assert.Same(first, service.GetImportPluginForExtension(".WMP"));
            Assert.Same(first, service.GetImportPluginForExtension("wmp"));
            Assert.Same(second, service.GetExportPluginForFormat("CSV"));
            Assert.Null(service.GetExportPluginForFormat(".csv"));
            Assert.Equal(new[] { "csv", "wmp" }, service.GetSupportedImportFormats());
            Assert.Equal(new[] { "csv", "wmp" }, service.GetSupportedExportFormats());
        }

        [Fact]
        public void UnregisterPlugin_DropsItsFormatsAndDisposesIt()
        {
            var service = new PluginService();
            var plugin = new TestPlugin("p", PluginType.Both, false, "wmp");
            service.RegisterPlugin(plugin);

            // An unknown id returns false; a registered one is removed and disposed, and its
            // formats are released.
            Assert.False(service.UnregisterPlugin("unknown"));
            Assert.True(service.UnregisterPlugin("p"));

            Assert.True(plugin.Disposed);
            Assert.Null(service.GetImportPluginForExtension("wmp"));
            Assert.Empty(service.GetSupportedExportFormats());
            Assert.Empty(service.GetAvailablePlugins());
        }

        [Fact]
        public void Dispose_DisposesEveryPluginAndEmptiesTheRegistry()
        {
            var service = new PluginService();
            var a = new TestPlugin("a", PluginType.Import, false, "wmp");
            var b = new TestPlugin("b", PluginType.Export, false, "csv");
            service.RegisterPlugin(a);
            service.RegisterPlugin(b);

            service.Dispose();

            Assert.True(a.Disposed && b.Disposed);
            Assert.Empty(service.GetAvailablePlugins());
            Assert.Empty(service.GetSupportedImportFormats());
            Assert.Empty(service.GetSupportedExportFormats());
        }
    }
}
