/*
 * Both format properties return the constructor's list whatever PluginType is passed, so the
 * supported-format tests show that the registry filters by Metadata.Type. Disposed lets tests see
 * whether the registry disposed the plugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mapping.Abstractions.Interfaces;
using Mapping.Abstractions.Model;
using Mapping.Abstractions.PluginModel;

namespace Mapping.Core.Tests
{
    /// <summary>
    /// A caller's plug-in for the formats given: import hands back Map, export writes a small file,
    /// and with throws set both throw.
    /// </summary>
    public class TestPlugin : IImportPlugin, IExportPlugin
    {
        private readonly bool _throws;

        public TestPlugin(string id, PluginType type, bool throws, params string[] formats)
        {
            Metadata = new PluginMetadata { Id = id, Name = id, Type = type, SupportedFormats = formats };
            _throws = throws;
        }

        public PluginMetadata Metadata { get; }
        public IEnumerable<string> SupportedImportFormats => Metadata.SupportedFormats;
        public IEnumerable<string> SupportedExportFormats => Metadata.SupportedFormats;
        /// <summary>
        /// Each plugin has one Map instance, so tests can use Assert.Same to check that an import
        /// passed it through unchanged.
        /// </summary>
        public WaferMapBase<IDieData> Map { get; } = new WaferMapBase<IDieData>();
        public bool Disposed { get; private set; }

        /// <summary>
        /// It is virtual so a subclass can refuse initialisation, as RefusingPlugin does.
        /// </summary>
        public virtual bool Initialize() => true;

        public ImportResult<T> Import<T>(string filePath, ImportOptions options) where T : class
        {
            if (_throws) throw new InvalidOperationException("broken");
            return new ImportResult<T> { Success = true, Data = Map as T };
        }

        public ExportResult Export<T>(string filePath, T data, ExportOptions options) where T : class
        {
            if (_throws) throw new InvalidOperationException("broken");
            // Writes three bytes, which gives the service a non-zero file size to report.
            File.WriteAllText(filePath, "map");
            return new ExportResult { Success = true, FilePath = filePath };
        }

        public void Dispose() => Disposed = true;
    }
}
