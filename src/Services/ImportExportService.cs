/*
 * Runs file import and export through plugins taken from the injected plugin service, moving each
 * plugin call onto the thread pool. Exceptions are turned into error messages on the returned
 * result instead of being thrown. Import checks that the file exists and picks a plugin by
 * extension. Export picks a plugin by format name, creates the target folder, runs the plugin and
 * records the written file's size. The format lists come from plugin metadata.
 */
using Mapping.Abstractions.PluginModel;
using Mapping.Abstractions.Model;
using Mapping.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Mapping.Core.Services
{
    /// <summary>
    /// 导入导出服务，负责处理数据的导入和导出操作
    /// </summary>
    public class ImportExportService
    {
        private readonly IPluginService _pluginService;

        public ImportExportService(IPluginService pluginService)
        {
            _pluginService = pluginService;
        }

        /// <summary>
        /// 异步导入数据文件
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="filePath">文件路径</param>
        /// <param name="options">导入选项</param>
        /// <returns>导入结果</returns>
        public async Task<ImportResult<WaferMapBase<IDieData>>> ImportDataAsync<T>(string filePath, ImportOptions options = null) where T : class
        {
            // The early exits below return this object as it is, carrying the added error and
            // whatever Success value ImportResult starts with.
            var result = new ImportResult<WaferMapBase<IDieData>>();

            try
            {
                // 验证文件存在性
                if (!File.Exists(filePath))
                {
                    result.Errors.Add($"文件不存在: {filePath}");
                    return result;
                }

                // 获取合适的导入插件
                string extension = Path.GetExtension(filePath);
                // Path.GetExtension keeps the leading dot, as in ".csv", and gives an empty string
                // for a name without an extension; both cases are left to the lookup to normalize
                // or reject.
                var plugin = _pluginService.GetImportPluginForExtension(extension);
                
                if (plugin == null)
                {
                    result.Errors.Add($"不支持的文件格式: {extension}");
                    return result;
                }

                // 使用异步方式进行导入操作，避免阻塞UI线程
                // 直接调用插件的泛型导入方法
                result = await Task.Run(() => plugin.Import<WaferMapBase<IDieData>>(filePath, options));
            }
            catch (Exception ex)
            {
                // This is reached when the plugin or the lookup throws, so the result is still the
                // local one created above, not a plugin result.
                result.Success = false;
                result.Errors.Add($"导入过程中发生错误: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// 异步导出数据到文件
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="data">要导出的数据</param>
        /// <param name="format">指定的导出格式</param>
        /// <param name="options">导出选项</param>
        /// <returns>导出结果</returns>
        public async Task<ExportResult> ExportDataAsync<T>(string filePath, WaferMapBase<IDieData> data, string format, ExportOptions options = null)
        {
            // T appears in no parameter of this overload, so callers must name it explicitly. The
            // plugin is always called with WaferMapBase<IDieData>, whatever the runtime type of
            // data is.
            var result = new ExportResult();

            try
            {
                // 获取合适的导出插件
                var plugin = _pluginService.GetExportPluginForFormat(format);
                
                // The format is passed on as given. PluginService only lowercases it, so "CSV"
                // finds a plugin but ".csv" does not, unlike the import path.
                if (plugin == null)
                {
                    result.Errors.Add($"不支持的导出格式: {format}");
                    return result;
                }

                // 确保目标目录存在
                string targetDir = Path.GetDirectoryName(filePath);
                // GetDirectoryName gives an empty string for a bare file name, which resolves
                // against the current directory and needs no folder. The folder is created before
                // the plugin runs, so it remains even if the export fails.
                if (!string.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                // 使用异步方式进行导出操作，避免阻塞UI线程
                // 直接调用插件的泛型导出方法
                result = await Task.Run(() => plugin.Export<WaferMapBase<IDieData>>(filePath, data, options));
                
                // 如果导出成功，计算文件大小
                if (result.Success && File.Exists(result.FilePath))
                {
                    // The size is read from the path the plugin reports in FilePath, not from
                    // filePath, and is left unset when that file is not found.
                    result.FileSize = new FileInfo(result.FilePath).Length;
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Errors.Add($"导出过程中发生错误: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// 异步导出数据到文件
        /// </summary>
        /// <typeparam name="T">数据类型</typeparam>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="data">要导出的数据</param>
        /// <param name="format">指定的导出格式</param>
        /// <param name="options">导出选项</param>
        /// <returns>导出结果</returns>
        public async Task<ExportResult> ExportDataAsync<T>(string filePath, T data, string format, ExportOptions options = null) where T : WaferMapBase<IDieData>
        {
            // Unlike the overload above, T is inferred from data and passed to the plugin, so the
            // plugin receives the concrete map type.
            var result = new ExportResult();

            try
            {
                // 获取合适的导出插件
                var plugin = _pluginService.GetExportPluginForFormat(format);
                
                if (plugin == null)
                {
                    result.Errors.Add($"不支持的导出格式: {format}");
                    return result;
                }

                // 确保目标目录存在
                string targetDir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                // 使用异步方式进行导出操作，避免阻塞UI线程
                result = await Task.Run(() => plugin.Export<T>(filePath, data, options));
                
                // 如果导出成功，计算文件大小
                if (result.Success && File.Exists(result.FilePath))
                {
                    result.FileSize = new FileInfo(result.FilePath).Length;
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Errors.Add($"导出过程中发生错误: {ex.Message}");
            }

            return result;
        }
        /// <summary>
        /// 获取支持的导入格式列表
        /// </summary>
        /// <returns>支持的格式列表</returns>
        public IEnumerable<string> GetSupportedImportFormats()
        {
            // Collects format names from plugins whose metadata type is Import or Both. Distinct
            // is case-sensitive, so "CSV" and "csv" from different plugins both appear, while a
            // name several plugins share appears once.
            return _pluginService.GetAvailablePlugins()
                .Where(p => p.Type == PluginType.Import || p.Type == PluginType.Both)
                .SelectMany(p => p.SupportedFormats)
                .Distinct()
                .OrderBy(f => f);
        }

        /// <summary>
        /// 获取支持的导出格式列表
        /// </summary>
        /// <returns>支持的格式列表</returns>
        public IEnumerable<string> GetSupportedExportFormats()
        {
            // Uses the same selection for plugins typed Export or Both, with the same
            // case-sensitive de-duplication and default string ordering.
            return _pluginService.GetAvailablePlugins()
                .Where(p => p.Type == PluginType.Export || p.Type == PluginType.Both)
                .SelectMany(p => p.SupportedFormats)
                .Distinct()
                .OrderBy(f => f);
        }
    }
}
