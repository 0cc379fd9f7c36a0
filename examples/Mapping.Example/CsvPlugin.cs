/*
 * Reads and writes wafer maps as comma-separated text, one die per line in the field order Row,
 * Col, X, Y, BinCode, IsValid, IsInsideWafer. Import builds a WaferMapBase<IDieData> filled with
 * DieData objects and hands it back cast to T. Export reads the data as that same map type and
 * writes one line per die. Both directions report the single csv format.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mapping.Abstractions.Interfaces;
using Mapping.Abstractions.Model;
using Mapping.Abstractions.PluginModel;

namespace Mapping.Example
{
    /// <summary>
    /// CSV 导入导出插件：每行一个 die，Row,Col,X,Y,BinCode,IsValid,IsInsideWafer
    /// </summary>
    public class CsvPlugin : IImportPlugin, IExportPlugin
    {
        /// <summary>
        /// The metadata and both format properties share this one array, so all three report the
        /// same list.
        /// </summary>
        private static readonly string[] Formats = { "csv" };

        public PluginMetadata Metadata { get; } = new PluginMetadata
        {
            Id = "csv",
            Name = "CSV",
            Type = PluginType.Both,
            SupportedFormats = Formats
        };

        public IEnumerable<string> SupportedImportFormats => Formats;
        public IEnumerable<string> SupportedExportFormats => Formats;

        public bool Initialize() => true;

        public ImportResult<T> Import<T>(string filePath, ImportOptions options) where T : class
        {
            var map = new WaferMapBase<IDieData>();
            foreach (var line in File.ReadLines(filePath))
            {
                // NotHasChip is not among the fields, so an imported die keeps its default of
                // false.
                var fields = line.Split(',');
                map.Dies.Add(new DieData
                {
                    Row = int.Parse(fields[0]),
                    Col = int.Parse(fields[1]),
                    X = int.Parse(fields[2]),
                    Y = int.Parse(fields[3]),
                    BinCode = fields[4],
                    IsValid = bool.Parse(fields[5]),
                    IsInsideWafer = bool.Parse(fields[6])
                });
            }
            // Data is non-null only when T is WaferMapBase<IDieData> or a type it converts to by
            // reference, such as object.
            return new ImportResult<T> { Success = true, Data = map as T };
        }

        public ExportResult Export<T>(string filePath, T data, ExportOptions options) where T : class
        {
            var map = data as WaferMapBase<IDieData>;
            File.WriteAllLines(filePath, map.Dies.Select(d =>
                string.Join(",", d.Row, d.Col, d.X, d.Y, d.BinCode, d.IsValid, d.IsInsideWafer)));
            return new ExportResult { Success = true, FilePath = filePath };
        }

        public void Dispose()
        {
        }
    }
}
