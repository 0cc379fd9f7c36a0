/*
 * Runs the library end to end as a top-level program. It builds a circular wafer layout, indexes
 * the dies by coordinate and walks a cursor over them. It then registers the CSV plugin, exports
 * the map to a temporary folder and reads it back, and shows that an unknown format fails. The
 * exit code is 0 only when export and import both succeed and the reimported die count matches the
 * built one.
 */
using System;
using System.IO;
using System.Linq;
using Mapping.Abstractions.Interfaces;
using Mapping.Abstractions.Model;
using Mapping.Core;
using Mapping.Core.Maths;
using Mapping.Core.Services;
using Mapping.Example;

// 1. 布局：100 直径的圆形晶圆，5 x 5 的 die，间距 2，边缘 3，原点在中心
var layout = new MapLayout
{
    DieWidth = 5,
    DieHeight = 5,
    HorizontalSpacing = 2,
    VerticalSpacing = 2,
    Diameter = 100,
    EdgeClearance = 3,
    OriginLocation = OriginLocation.Center
};
var dies = Generic<DieData>.BuildingMap(layout, isCircle: true);
Console.WriteLine($"Layout: {dies.Count} dies");

// 2. 按坐标索引并按扫描顺序遍历
var collection = new DieCollection<IDieData>(dies.Select(d => new Die<IDieData>(d.X, d.Y, d)));
collection.CursorMoved += die => Console.WriteLine($"Cursor moved to ({die.X}, {die.Y})");
Console.WriteLine($"Cursor starts at ({collection.Current.X}, {collection.Current.Y})");
for (int i = 0; i < 3; i++)
{
    collection.MoveNext();
}
collection.SetCursor(0, 0);
var (top, bottom, left, right) = collection.GetNeighbors(collection.Current);
string At(Die<IDieData> die) => die == null ? "none" : $"({die.X}, {die.Y})";
Console.WriteLine($"Neighbours: top {At(top)}, bottom {At(bottom)}, left {At(left)}, right {At(right)}");

// 3. 插件与格式
var pluginService = new PluginService();
pluginService.RegisterPlugin(new CsvPlugin());
var service = new ImportExportService(pluginService);
Console.WriteLine($"Import formats: {string.Join(", ", service.GetSupportedImportFormats())}");
Console.WriteLine($"Export formats: {string.Join(", ", service.GetSupportedExportFormats())}");

// 4. 导出、再导入
var folder = Path.Combine(Path.GetTempPath(), "Mapping.Example-" + Guid.NewGuid().ToString("N"));
var path = Path.Combine(folder, "map.csv");
var map = new WaferMapBase<IDieData> { Dies = dies.Cast<IDieData>().ToList() };
var exported = await service.ExportDataAsync(path, map, "csv");
Console.WriteLine($"Export: success {exported.Success}, {exported.FilePath}, {exported.FileSize} bytes");
var imported = await service.ImportDataAsync<WaferMapBase<IDieData>>(path);
Console.WriteLine($"Import: success {imported.Success}, {imported.Data?.Dies.Count ?? 0} dies");

// 5. 未知格式
var unknown = await service.ExportDataAsync<object>(path, map, "xyz");
Console.WriteLine($"Export as xyz: success {unknown.Success}, {string.Join("; ", unknown.Errors)}");

// Removes the temporary folder and its contents.
Directory.Delete(folder, true);
return exported.Success && imported.Success && imported.Data.Dies.Count == dies.Count ? 0 : 1;
