/*
 * Discovers plugin types by reflection, first in the running assembly and then in every DLL under
 * a Plugins folder next to the application. Each type is created through a parameterless
 * constructor and kept only if Initialize returns true. RegisterPlugin files each plugin under its
 * metadata Id and, for import and export plugins, under every lowercased format it declares; the
 * lookup methods read those per-format tables. Loading happens once in the constructor and
 * swallows failures per plugin, per file and overall, so a broken plugin is simply absent.
 * UnregisterPlugin and Dispose remove plugins from the tables and dispose them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mapping.Abstractions.PluginModel;
using Mapping.Core.Extensions;

namespace Mapping.Core.Services
{
    /// <summary>
    /// 插件服务，负责发现、加载和管理所有类型的插件
    /// </summary>
    public class PluginService : IPluginService
    {
        private readonly string _pluginsDirectory;
        /// <summary>
        /// Holds every registered plugin keyed by metadata Id; the first plugin registered with a
        /// given Id wins.
        /// </summary>
        private readonly ConcurrentDictionary<string, IPlugin> _plugins = new ConcurrentDictionary<string, IPlugin>();
        /// <summary>
        /// Keyed by lowercased format. Lookups strip leading dots from the request, so a declared
        /// format must omit the dot to be found. One plugin can appear under several formats, and
        /// the first plugin to claim a format keeps it.
        /// </summary>
        private readonly ConcurrentDictionary<string, IImportPlugin> _importPlugins = new ConcurrentDictionary<string, IImportPlugin>();
        /// <summary>
        /// Keyed by lowercased format as declared; lookups only lowercase the requested format.
        /// </summary>
        private readonly ConcurrentDictionary<string, IExportPlugin> _exportPlugins = new ConcurrentDictionary<string, IExportPlugin>();

        public PluginService()
        {
            // BaseDirectory is the application's folder, so plugins are looked for next to the
            // executable rather than in the working directory.
            _pluginsDirectory = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, 
                "Plugins");
                
            if (!Directory.Exists(_pluginsDirectory))
            {
                Directory.CreateDirectory(_pluginsDirectory);
            }

            // Runs during construction, so discovery and initialization finish before the
            // constructor returns.
            LoadPlugins();
        }

        /// <summary>
        /// 从插件目录加载所有插件
        /// </summary>
        private void LoadPlugins()
        {
            // Internal plugins register first, so an external plugin that reuses an Id or format
            // already taken by a built-in one is ignored. An exception escaping
            // LoadExternalPlugins, such as a directory read error, ends external loading.
            try
            {
                // 先加载内置插件
                LoadInternalPlugins();
                
                // 再加载外部插件
                LoadExternalPlugins();
            }
            catch (Exception)
            {
                // 忽略异常，确保程序能继续运行
            }
        }

        /// <summary>
        /// 加载内置插件（如果有）
        /// </summary>
        private void LoadInternalPlugins()
        {
            try
            {
                // 查找实现了IPlugin接口的类型
                var pluginTypes = Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

                foreach (var type in pluginTypes)
                {
                    try
                    {
                        // Only concrete types assignable to IPlugin reach here. A type without a
                        // public parameterless constructor makes CreateInstance throw, and the
                        // catch skips it.
                        var plugin = Activator.CreateInstance(type) as IPlugin;
                        // A plugin whose Initialize returns false is dropped without being
                        // registered.
                        if (plugin != null && plugin.Initialize())
                        {
                            RegisterPlugin(plugin);
                        }
                    }
                    catch (Exception)
                    {
                        // 单个插件初始化失败时继续加载其他插件
                    }
                }
            }
            catch (Exception)
            {
                // 忽略异常，不抛出
            }
        }

        /// <summary>
        /// 从外部目录加载DLL插件
        /// </summary>
        private void LoadExternalPlugins()
        {
            if (!Directory.Exists(_pluginsDirectory)) return;

            // AllDirectories makes the search recursive, so DLLs in subfolders are loaded as well,
            // including ones that contain no plugin types.
            var pluginFiles = Directory.GetFiles(_pluginsDirectory, "*.dll", SearchOption.AllDirectories);
            
            foreach (var file in pluginFiles)
            {
                try
                {
                    // 动态加载程序集
                    var assembly = Assembly.LoadFrom(file);
                    
                    // 查找实现了IPlugin接口的类型
                    Type[] types;
                    try
                    {
                        // GetTypes throws ReflectionTypeLoadException when some types fail to
                        // load. Its Types array holds null for those, and the catch filters them
                        // out so the loadable types are still checked.
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        // 部分类型加载失败时，仍检查已加载的类型
                        types = ex.Types.Where(t => t != null).ToArray();
                    }
                    var pluginTypes = types
                        .Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

                    foreach (var type in pluginTypes)
                    {
                        try
                        {
                            var plugin = Activator.CreateInstance(type) as IPlugin;
                            if (plugin != null && plugin.Initialize())
                            {
                                RegisterPlugin(plugin);
                            }
                        }
                        catch (Exception)
                        {
                            // 单个插件初始化失败时继续加载其他插件
                        }
                    }
                }
                catch (Exception)
                {
                    // 程序集加载失败时继续处理其他文件
                }
            }
        }

        /// <summary>
        /// 获取所有可用插件的信息
        /// </summary>
        public IEnumerable<PluginMetadata> GetAvailablePlugins()
        {
            // Ordered by metadata Name, so the list does not follow registration order.
            return _plugins.Values.Select(p => p.Metadata).OrderBy(m => m.Name);
        }

        /// <summary>
        /// 手动注册插件
        /// </summary>
        public void RegisterPlugin(IPlugin plugin)
        {
            if (plugin == null) throw new ArgumentNullException(nameof(plugin));

            var metadata = plugin.Metadata;
            
            // A second plugin with an existing Id is ignored silently by TryAdd, and none of its
            // formats are registered.
            if (_plugins.TryAdd(metadata.Id, plugin))
            {
                // 如果是导入插件，也添加到导入插件字典中
                if (plugin is IImportPlugin importPlugin)
                {
                    foreach (var format in importPlugin.SupportedImportFormats)
                    {
                        // TryAdd keeps the first plugin per format, so a later plugin declaring
                        // "csv" or "CSV" is not used for that format.
                        _importPlugins.TryAdd(format.ToLowerInvariant(), importPlugin);
                    }
                }

                // 如果是导出插件，也添加到导出插件字典中
                if (plugin is IExportPlugin exportPlugin)
                {
                    foreach (var format in exportPlugin.SupportedExportFormats)
                    {
                        _exportPlugins.TryAdd(format.ToLowerInvariant(), exportPlugin);
                    }
                }
            }
        }

        /// <summary>
        /// 取消注册插件
        /// </summary>
        public bool UnregisterPlugin(string pluginId)
        {
            // Format entries are found by comparing each mapped plugin's metadata Id, and the keys
            // are collected into a list before any removal.
            if (_plugins.TryRemove(pluginId, out var plugin))
            {
                // 从导入插件字典中移除
                var importFormatsToRemove = _importPlugins
                    .Where(kv => kv.Value.Metadata.Id == pluginId)
                    .Select(kv => kv.Key)
                    .ToList();
                    
                foreach (var format in importFormatsToRemove)
                {
                    _importPlugins.TryRemove(format, out _);
                }

                // 从导出插件字典中移除
                var exportFormatsToRemove = _exportPlugins
                    .Where(kv => kv.Value.Metadata.Id == pluginId)
                    .Select(kv => kv.Key)
                    .ToList();
                    
                foreach (var format in exportFormatsToRemove)
                {
                    _exportPlugins.TryRemove(format, out _);
                }

                // The plugin is disposed only after it has been taken out of all three tables.
                plugin.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据文件格式获取合适的导入插件
        /// </summary>
        public IImportPlugin GetImportPluginForExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension)) return null;
            
            // TrimStart removes every leading dot and case is folded, so ".CSV" and "csv" both
            // look up "csv". Null comes back when no plugin has claimed the format.
            string format = extension.TrimStart('.').ToLowerInvariant();
            return _importPlugins.GetValueOrDefault(format);
        }

        /// <summary>
        /// 根据导出格式获取合适的导出插件
        /// </summary>
        public IExportPlugin GetExportPluginForFormat(string format)
        {
            if (string.IsNullOrEmpty(format)) return null;
            
            // Only case is folded here, so a format given as ".csv" matches nothing.
            string normalizedFormat = format.ToLowerInvariant();
            return _exportPlugins.GetValueOrDefault(normalizedFormat);
        }

        /// <summary>
        /// 获取支持的导入格式列表
        /// </summary>
        public IEnumerable<string> GetSupportedImportFormats()
        {
            // Lists the formats actually routed after lowercasing and first-wins collisions, which
            // can differ from the metadata-based lists.
            return _importPlugins.Keys.OrderBy(k => k);
        }

        /// <summary>
        /// 获取支持的导出格式列表
        /// </summary>
        public IEnumerable<string> GetSupportedExportFormats()
        {
            return _exportPlugins.Keys.OrderBy(k => k);
        }

        public void Dispose()
        {
            // An exception from one plugin's Dispose is swallowed so the rest are still disposed;
            // the tables are cleared only afterwards.
            foreach (var plugin in _plugins.Values)
            {
                try
                {
                    plugin.Dispose();
                }
                catch (Exception)
                {
                    // 清理出错时继续清理其他插件
                }
            }
            _plugins.Clear();
            _importPlugins.Clear();
            _exportPlugins.Clear();
        }
    }
}
