// Stand-in for the report screen's back-end web API (a server that can't be had here): a minimal API on
// http://localhost:5080 that answers the form's POSTs from the pages, drop-down lists and data sets in data.json,
// filters a data set by the form's where string, and keeps saved layouts while it runs.
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
OrderedDictionary<(string?, string?, string?, string?), string> layouts = new();

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://localhost:5080");
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
WebApplication app = builder.Build();

string? Text(JsonObject body, string name) => body[name]?.ToString();

// The data set that a report page's PageAPI route or a search page's SPName reads, as a typed table.
DataTable Table(string source)
{
    JsonArray rows = data["DataSets"]![data["Sources"]![source]!.GetValue<string>()]!.AsArray();
    DataTable table = new();
    foreach ((string name, JsonNode? value) in rows[0]!.AsObject())
    {
        table.Columns.Add(name, value!.GetValueKind() switch
        {
            JsonValueKind.Number => value.ToJsonString().Contains('.') ? typeof(decimal) : typeof(int),
            JsonValueKind.True or JsonValueKind.False => typeof(bool),
            _ => DateTime.TryParseExact(value.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _) ? typeof(DateTime) : typeof(string)
        });
    }
    foreach (JsonNode? row in rows)
    {
        table.Rows.Add(table.Columns.Cast<DataColumn>().Select(column => row![column.ColumnName] is JsonNode value
            ? Convert.ChangeType(value.ToString(), column.DataType, CultureInfo.InvariantCulture) : DBNull.Value).ToArray());
    }
    return table;
}

string PageSource(JsonObject body) =>
    (data["Pages"]![Text(body, "pPageID")!]?[0]?["PageAPI"] ?? data["SearchPages"]![Text(body, "pPageID")!]![0]!["SPName"])!.ToString();

// The rows for which the given SQL where string holds: table aliases, CONVERT(DATE, …) and a leading or trailing
// AND are lifted so that the rest is a DataView filter.
object Rows(string source, string? where)
{
    where = Regex.Replace(where ?? "", @"CONVERT\s*\(\s*DATE\s*,\s*([^)]+?)\s*\)", "$1", RegexOptions.IgnoreCase);
    where = Regex.Replace(where, @"'[^']*'|\b[A-Za-z_]\w*\.(?=[A-Za-z_])", match => match.Value.StartsWith('\'') ? match.Value : "");
    where = Regex.Replace(where, @"^\s*AND\b|\bAND\s*$", "", RegexOptions.IgnoreCase).Trim();
    DataTable table = Table(source);
    return new DataView(table, where, "", DataViewRowState.CurrentRows).Cast<DataRowView>()
        .Select(row => table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => row[column.ColumnName] is DBNull ? null : row[column.ColumnName]));
}

(string?, string?, string?, string?) Layout(JsonObject body) =>
    (Text(body, "pPageID"), Text(body, "pLoggedInUserID"), Text(body, "pControlType"), Text(body, "pFormatName"));

app.MapPost("api/Common/GetPivotReportDetails", (JsonObject body) => data["Pages"]![Text(body, "pPageID")!]);
app.MapPost("api/GenericSearchRegister/GetSearchPageDictionary", (JsonObject body) => data["SearchPages"]![Text(body, "pPageID")!]);
app.MapPost("api/GenericSearchRegister/GetDropDownDataDictionary", (JsonObject body) => data["Lists"]![Text(body, "pDataSource")!]);
app.MapPost("api/GenericPageRegister/GetGenericPageRegisterDataType", (JsonObject body) =>
    Table(PageSource(body)).Columns.Cast<DataColumn>().Select(column => new
    {
        ResultName = column.ColumnName,
        ResultType = Array.IndexOf(new[] { typeof(int), typeof(decimal), typeof(string), typeof(bool), typeof(DateTime) }, column.DataType) + 1
    }));
app.MapPost("api/GenericSearchRegister/GetSearchGridDictionary", (JsonObject body) => Rows(Text(body, "pSPName")!, Text(body, "pWhereString")));
foreach ((string source, _) in data["Sources"]!.AsObject().Where(source => source.Key.StartsWith("api/")))
{
    app.MapPost(source, (JsonObject body) => Rows(source, Text(body, "pWhereString")));
}

app.MapPost("api/Common/InsertOrUpdateGridLayout", (JsonObject body) => layouts[Layout(body)] = Text(body, "pGridLayoutSetup")!);
app.MapPost("api/Common/GetGridLayoutFormatList", (JsonObject body) =>
    layouts.Keys.Where(key => (key.Item1, key.Item2, key.Item3) == (Layout(body).Item1, Layout(body).Item2, Layout(body).Item3)).Select(key => new { FormatName = key.Item4 }));
app.MapPost("api/Common/GetGridLayout", (JsonObject body) => layouts.GetValueOrDefault(Layout(body), "False"));
app.MapPost("api/Common/DeleteGridLayout", (JsonObject body) => layouts.Remove(Layout(body)));

app.Run();
