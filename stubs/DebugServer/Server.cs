// Small working replacement of the testers' debug server that the Debugger talks to: keeps testers, categories,
// reports, comments, votes and screenshots in memory and answers from them; binds to 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace DebugServer
{
    public class Tester { public int id; public string deviceId; public bool allowed; public string internal_description; }
    public class Category { public int id; public string name; }
    public class Settings { public List<Tester> testers = new List<Tester>(); public List<Category> categories = new List<Category>(); }

    /// <summary>A report, or a comment when parent is the id of the report it answers.</summary>
    public class Report
    {
        public int id, category, parent;
        public string name, text, author, date, version, data;
        public bool important;
        public string status = "new";
        public List<string> votes = new List<string>();
        public List<string> screenshots = new List<string>();
    }

    /// <summary>
    /// The debug server: admits the devices on its testers list, and keeps sessions, reports, comments,
    /// votes and screenshots in memory, answering from them.
    /// </summary>
    public class Server
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        public readonly Settings settings;
        public readonly List<Report> reports = new List<Report>();
        public readonly Dictionary<int, byte[]> screenshots = new Dictionary<int, byte[]>();
        /// <summary>Session pings per device id.</summary>
        public readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
        WebApplication app;

        public Server(string settingsPath)
        {
            settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(settingsPath), json);
        }

        /// <summary>Serves until the process is stopped.</summary>
        public void Run(string url) { Build(url).Run(); }

        public void Start(string url) { Build(url).StartAsync().Wait(); }

        public void Stop() { app.StopAsync().Wait(); app.DisposeAsync().AsTask().Wait(); }

        static void Log(string line) { Console.WriteLine("[debug server] " + line); }

        WebApplication Build(string url)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.Urls.Add(url);
            app.MapGet("/debug/login", (string version, string deviceId, string name, string type) => Login(version, deviceId, name, type));
            app.MapGet("/debug/session", (int testerId, string deviceId) => Session(testerId, deviceId));
            app.MapPost("/debug/report", (int testerId, string deviceId, string versionId, HttpRequest request) => OldReport(testerId, versionId, request.Form));
            app.MapPost("/debug/report2", (HttpRequest request) => Report2(request));
            app.MapPost("/debug/vote", (HttpRequest request) => Vote(request.Form));
            app.MapGet("/debug/categories", () => Results.Json(new { settings.categories }, json));
            app.MapGet("/debug/reports", (int subreports, int category) => Reports(subreports, category));
            app.MapPost("/debug/screenshot", (HttpRequest request) => Screenshot(request.Form));
            app.MapGet("/debug/screenshot/{id:int}", (int id) => GetScreenshot(id));
            return app;
        }

        IResult Login(string version, string deviceId, string name, string type)
        {
            var tester = settings.testers.FirstOrDefault(t => t.deviceId == deviceId);
            string error = tester == null ? "Device " + deviceId + " is not on the testers list"
                : !tester.allowed ? "Tester " + tester.id + " is not allowed" : "";
            Log("login " + deviceId + " (" + name + ", " + type + ", version " + version + "): " + (error == "" ? "admitted" : error));
            return Results.Json(new { tester, allowed = error == "", error }, json);
        }

        IResult Session(int testerId, string deviceId)
        {
            lock (this)
            {
                if (!settings.testers.Any(t => t.id == testerId && t.deviceId == deviceId && t.allowed))
                    return Results.Text("Unknown tester", statusCode: 403);
                sessions[deviceId] = sessions.GetValueOrDefault(deviceId) + 1;
                Log("session " + deviceId + " ping " + sessions[deviceId]);
                return Results.Text("ok");
            }
        }

        Report Add(Report report)
        {
            report.id = reports.Count + 1;
            report.date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
            reports.Add(report);
            return report;
        }

        IResult OldReport(int testerId, string versionId, IFormCollection form)
        {
            lock (this)
            {
                var r = Add(new Report { text = form["description"], data = form["data"], version = versionId, author = "tester " + testerId });
                Log("report " + r.id + " from tester " + testerId);
                return Results.Text("Report " + r.id + " saved");
            }
        }

        IResult Report2(HttpRequest request)
        {
            var form = request.Form;
            lock (this)
            {
                int parent = int.Parse(form["report_id"]);
                if (parent != 0 && !reports.Any(r => r.id == parent)) return Results.Text("No report " + parent, statusCode: 404);
                var ids = ((string)form["screenshots"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                var r = Add(new Report {
                    parent = parent, name = form["name"], text = form["text"], author = form["author"],
                    category = int.Parse(form["category"]), data = form["data"], version = form["version"],
                    screenshots = ids.Select(id => "http://" + request.Host + "/debug/screenshot/" + id).ToList(),
                });
                Log((parent == 0 ? "report " + r.id + " '" + r.name + "' in category " + r.category : "comment " + r.id + " on report " + parent)
                    + " by " + r.author + ", logs: " + (r.data == "" ? "none" : r.data) + ", screenshots: " + ids.Length);
                return Results.Text(parent == 0 ? "Report " + r.id + " saved" : "Comment " + r.id + " saved");
            }
        }

        IResult Vote(IFormCollection form)
        {
            lock (this)
            {
                var report = reports.FirstOrDefault(r => r.id == int.Parse(form["report_id"]));
                if (report == null) return Results.Text("No report " + form["report_id"], statusCode: 404);
                string author = form["author"];
                report.votes.Remove(author);
                if (form["status"] == "1") report.votes.Add(author);
                Log("vote " + form["status"] + " by " + author + " on report " + report.id + ": " + report.votes.Count + " vote(s)");
                return Results.Text("Votes: " + report.votes.Count);
            }
        }

        IResult Reports(int subreports, int category)
        {
            lock (this)
            {
                var list = reports.Where(r => subreports != 0 ? r.parent == subreports : r.parent == 0 && r.category == category).ToList();
                return Results.Json(new { reports = list }, json);
            }
        }

        IResult Screenshot(IFormCollection form)
        {
            var file = form.Files["screenshot"];
            if (file == null) return Results.Text("No screenshot", statusCode: 400);
            var bytes = new MemoryStream();
            file.CopyTo(bytes);
            lock (this)
            {
                int id = screenshots.Count + 1;
                screenshots[id] = bytes.ToArray();
                Log("screenshot " + id + " from " + form["name"] + ", frame " + form["frameCount"] + ", " + bytes.Length + " bytes");
                return Results.Text(id.ToString());
            }
        }

        IResult GetScreenshot(int id)
        {
            lock (this)
                return screenshots.TryGetValue(id, out var png) ? Results.Bytes(png, "image/png") : Results.NotFound();
        }
    }
}
